/*
 * Drives the login screen: Start shows the guest/Facebook panel or the logged-in panel depending
 * on a saved LOGIN_ID, and the buttons begin either a guest login or a Facebook login. A guest
 * login runs ConnectToServer as a coroutine on Main, which connects, polls for up to about
 * nineteen seconds and then sends cs_login. LoginSuccess is static and guarded by a flag that
 * Start resets, so it acts once per visit to this screen, building the user, loading its data and
 * moving on to the wand screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using Facebook.Unity;


public class Login : MonoBehaviour
{
    
	private static string _Host = "203.0.113.10";
	private static string _Port = "1930";

	public GameObject _Cons0;
	public GameObject _Cons1;

	public Image _Avatar;
    private static Texture2D _ImageAvatar = null;
	private static bool _IsLogin = false;

	protected void Start()
	{
		_IsLogin = false;
		Main.instance.GAnalytics().LogScreen(SceneManager.GetActiveScene().name);
		string logined = PlayerPrefs.GetString("LOGIN_ID", String.Empty);
		if(logined.Equals(String.Empty))
		{
			SetCons(0);
		}
		else
		{
			SetCons(1);
			// A cached avatar from User wins over one stored earlier by UpdateAvatar while this
			// screen was not loaded.
			if(User._CacheAvatar != null)
			{
				_ImageAvatar = (Texture2D)User._CacheAvatar;
			}
			UpdateAvatar(_ImageAvatar);
		}
	}

	private void SetCons(int idx)
	{
		_Cons0.SetActive(idx == 0);
		_Cons1.SetActive(idx == 1);
	}

    public void PlayNow()
    {
		Main.instance.DoVibrateButton();
		string device_id = PlayerPrefs.GetString("DEVICE_ID", String.Empty);
		// The device id is saved on first use, so later guest logins send the same username.
		if(String.IsNullOrEmpty(device_id))
		{
			device_id = SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString("DEVICE_ID", device_id);
		}
		DoLogin("gt", device_id, String.Empty);
    }

	public void LoginFacebook()
	{
		Main.instance.DoVibrateButton();
		Main.instance.FB().Login();
	}

	public void PlayWand()
	{
		Main.instance.DoVibrateButton();
		Main.instance.FB().Login();
	}

	public void Logout()
	{
		Main.instance.DoVibrateButton();
		if(FB.IsLoggedIn)
		{
			FB.LogOut();
		}
		PlayerPrefs.DeleteKey("LOGIN_ID");
		User._CacheAvatar = null;
		SetCons(0);
	}

	public static void LoginSuccess(String mode, User.Data data, int reputation)
	{
		// Repeated success calls are ignored until Start resets the flag.
		if(_IsLogin)
		{
			return;
		}

		_IsLogin = true;
		Main.instance.GAnalytics().LogEvent("Login", "Login", mode, 0);

		User player = User.NewConsoleUser(data);
		if(Main.instance.IsOnline())
		{
			player.LoadDataOnline();
		}
		else
		{
			player.LoadDataOffline();
		}
		player.rep = reputation;
		Main.instance.GoToWand();
	}

	public static void UpdateAvatar(Texture2D texture)
	{
		// When the login screen isn't loaded, the texture is kept in _ImageAvatar for Start to
		// apply later; a null texture leaves the sprite unchanged.
		GameObject login = GameObject.Find("Login");
		if(login != null)
		{
			Login l = login.GetComponent<Login>();
			if(texture != null)
			{
				l._Avatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5F, 0.5F));
			}
		}
		else
		{
			_ImageAvatar = texture;
		}
	}

	public static void DoLogin(String login_type, String username, String name)
	{
		LoginToServer(login_type, username, name);
		return;
	}






	static private void LoginToServer(String login_type, String username, String name)
	{
		Main.instance.StartCoroutine(ConnectToServer(login_type, username, name));
		return;
	}

	static private IEnumerator ConnectToServer(String login_type, String username, String name)
	{
		TCP.ClearRemote();

		Remote remote = new Remote();
		// GAME_SERVER_HOST and GAME_SERVER_PORT override the built-in defaults when they are set.
		remote.Connect(Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? _Host, int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? _Port));
		remote.ProcessEvents();
		yield return new WaitForSeconds(0.1f);

		// The waits grow by 0.1 s per try (0, 0.1 ... 1.9 s), so twenty tries cover about 19 s
		// before giving up.
		for(int i = 0; i < 20; i++)
		{
			if(remote.Connected())
			{
				break;
			}
			if(remote.ConnectFailed())
			{
				break;
			}
			remote.ProcessEvents();
			yield return new WaitForSeconds(0.1f * i);
		}

		if(remote.Connected())
		{
			print("connect!");
			TCP.SetRemote(remote);
			// Builds the login fields as quoted key-value pairs, adding the app version for the
			// server.
			String param = System.String.Format("\"login_type\":\"{0}\",\"username\":\"{1}\",\"name\":\"{2}\",\"client_version\":\"{3}\"", 
				                login_type, username, name, Application.version);
			remote.GetPacket().SendData("cs_login", param);
		}
		else
		{
			MSGBox.Open(MSGBox.Type.OK, "Could not connect to server.");
		}
	}
}
