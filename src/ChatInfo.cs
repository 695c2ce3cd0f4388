/// <summary>
/// Holds only the Channel enum, whose single value is LOBBY.
/// </summary>
public class ChatInfo {
	public enum Channel {
		LOBBY
	}
}
