/*
 * Acts as a second game client over a raw TcpClient to the test server. The constructor connects,
 * starts a background reader, logs in as a guest and waits for sc_user_data. Each message is an
 * 8-byte header followed by JSON: the JSON length as four BitConverter bytes, then four zero
 * bytes. The reader thread parses every message and adds it to _Got under a lock. Wait scans _Got
 * on the test thread while advancing game frames, so the game can answer what the peer sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

// A second player: a plain socket client speaking the game's protocol.
public class Peer : IDisposable
{
    TcpClient _Tcp;
    /// <summary>
    /// Messages are never removed, so Wait returns the first match ever received, and repeated
    /// Waits return the same message; UserId relies on this.
    /// </summary>
    List<JsonElement> _Got = new List<JsonElement>();

    public Peer(int port, string username)
    {
        _Tcp = new TcpClient("127.0.0.1", port);
        new Thread(Read) { IsBackground = true }.Start();
        Send("cs_login", "\"login_type\":\"gt\",\"username\":\"" + username + "\",\"name\":\"" + username + "\",\"client_version\":\"1.0\"");
        Wait("sc_user_data");
    }

    public int UserId { get { return Wait("sc_user_data").GetProperty("user_id").GetInt32(); } }

    public void Send(string type, string data)
    {
        // data is inserted as raw JSON member text, so the caller must quote and escape it.
        byte[] content = Encoding.UTF8.GetBytes("{\"type\":\"" + type + "\",\"data\":{" + data + "}}");
        byte[] frame = new byte[8 + content.Length];
        // Bytes 4 to 7 stay zero, matching the header RuleTests expects.
        BitConverter.GetBytes(content.Length).CopyTo(frame, 0);
        content.CopyTo(frame, 8);
        _Tcp.GetStream().Write(frame, 0, frame.Length);
    }

    void Read()
    {
        try {
            BinaryReader reader = new BinaryReader(_Tcp.GetStream());
            while (true) {
                int size = reader.ReadInt32();
                // The second header int is read and ignored.
                reader.ReadInt32();
                JsonElement msg = JsonDocument.Parse(reader.ReadBytes(size)).RootElement;
                lock (_Got) {
                    _Got.Add(msg);
                }
            }
        } catch (Exception) {
        }
    }

    // The data of the first message of that type, waiting for it while the game runs frames.
    public JsonElement Wait(string type, Func<JsonElement, bool> match = null)
    {
        // Up to 1800 frames, then a TimeoutException carrying the type.
        for (int frame = 0; frame < 1800; ++frame) {
            lock (_Got) {
                foreach (JsonElement msg in _Got) {
                    if (msg.GetProperty("type").GetString() == type && (match == null || match(msg.GetProperty("data")))) {
                        return msg.GetProperty("data");
                    }
                }
            }
            GameHost.Frame();
        }
        throw new TimeoutException(type);
    }

    public void Dispose()
    {
        _Tcp.Close();
    }
}
