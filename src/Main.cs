/*
 * Main is a persistent singleton that carries app-wide state across scene loads: the signed-in
 * user, the friend and chat lists, device settings, and ad cooldowns. Awake forces startup through
 * the login scene and keeps the first instance alive with DontDestroyOnLoad. Service accessors
 * such as GAnalytics, GAds, FB and Sound find their object by name, or create and persist it on
 * first use. Scene changes go through GoTo methods, which clear the current scene's controllers
 * before loading. Update counts down the ad cooldowns and pumps TCP network events every frame.
 * Vibration calls are wrapped in Android runnables that are cached by key.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVIRIO;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour {
  private static Main _Instance;
  private AndroidJavaObject _UnityActivity;
  private AndroidJavaObject _VoiceDetect;
  private bool _IsSound;
  private bool _IsVibrate;
  private bool _MicReady;
  private bool _IsFlashlight;
  /// <summary>
  /// Cache of Android runnables by key, so repeated vibrate calls reuse one wrapper instead of
  /// building a new one each time.
  /// </summary>
  private Dictionary<string, AndroidJavaRunnable> _AndroidRun
      = new Dictionary<string, AndroidJavaRunnable>();
  /// <summary>
  /// Compared against "Player", "PlayerBot" and "Bot" by the IsBattle methods; it starts empty, so
  /// all three return false until something sets it.
  /// </summary>
  public string _BattleType = string.Empty;

  public User _User;
  public BattleData _RemoteBattle;
  private float _CoolAds;
  private float _CoolWandAds;

  private long[] vibrate_pattern = new long[3] {0, 30, 500};
  public static Main instance
  {
    get {
      return _Instance;
    }
  }
  public AndroidJavaObject unity_activity
  {
    get {
      return _UnityActivity;
    }
  }

  public AndroidJavaObject voice_detect
  {
    get {
      return _VoiceDetect;
    }

    set {
      _VoiceDetect = value;
    }
  }

  public bool is_sound
  {
    get {
      return _IsSound;
    }
    set {
      _IsSound = value;
    }
  }

  public bool is_vibrate
  {
    get {
      return _IsVibrate;
    }
    set {
      _IsVibrate = value;
    }
  }

  public bool is_mic_ready
  {
    get {
      return _MicReady;
    }
    set {
      _MicReady = value;
    }
  }
  

  public bool is_flashlight
  {
    get {
      return _IsFlashlight;
    }
    set {
      _IsFlashlight = value;
    }
  }

  void Awake()
  {
    // With no instance yet and any scene other than login loaded, this copy loads login and
    // returns without registering itself; the login scene's own Main then becomes the instance.
    if (_Instance == null) {
      if (!SceneManager.GetActiveScene().name.Equals("login")) {
        SceneManager.LoadScene("login");
        return;
      }
    }
    // A second Main arriving with a later scene load finds the first one here and removes its own
    // GameObject.
    if (_Instance != null) {
      // singleton instance exists and differs from this instance. destroy it.
      Destroy(gameObject);
      return;
    }
    _Instance = this;
    DontDestroyOnLoad(gameObject);

    // The service objects are created here, after DontDestroyOnLoad, so they exist before any
    // scene code asks for them.
    FB().Init();
    GAds().DoShowBanerView();
    GAnalytics().StartSession();

    AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    _UnityActivity = cls.GetStatic<AndroidJavaObject>("currentActivity");
    // Each setting is on unless its "no_" key exists in PlayerPrefs, so a fresh install starts
    // with sound, vibration and flashlight enabled.
    _IsSound = !PlayerPrefs.HasKey("no_sound");
    _IsVibrate = !PlayerPrefs.HasKey("no_vibrate");
    _IsFlashlight = !PlayerPrefs.HasKey("no_flashlight");
  }

  // Use this for initialization
  protected void Start () {
    GPGS().Login(value => {});
  }

  public bool IsBattlePlayer()
  {
    return _BattleType.Equals("Player");
  }

  public bool IsBattlePlayerBot()
  {
    return _BattleType.Equals("PlayerBot");
  }

  public bool IsBattleBot()
  {
    return _BattleType.Equals("Bot");
  }

  public bool IsOnline()
  {
    return true;
  }

  /// <summary>
  /// Calls the active scene's controller cleanup first, because GameObject.Find only sees objects
  /// in the loaded scene. It then drops the session data and the TCP remote before loading login.
  /// </summary>
  public void GoToLogin()
  {
    if (SceneManager.GetActiveScene().name.Equals("wand")) {
      GameObject go = GameObject.Find("Control");
      Control cc = go.GetComponent<Control>();
      cc.WandClear();
    } else if (SceneManager.GetActiveScene().name.Equals("battle")) {
      GameObject ao = GameObject.Find("BattleControl");
      BattleControl bc = ao.GetComponent<BattleControl>();
      bc.Clear();
    }
    Clear();
    if (TCP.GetRemote() != null) {
      TCP.ClearRemote();
    }
    SceneManager.LoadScene("login");
  }

  public void GoToWand()
  {
    if (SceneManager.GetActiveScene().name.Equals("battle")) {
      GameObject go = GameObject.Find("BattleControl");
      BattleControl bc = go.GetComponent<BattleControl>();
      bc.Clear();
      AIBattleControl bcc = go.GetComponent<AIBattleControl>();
      bcc.Clear();
    }
    SceneManager.LoadScene("wand");
  }

  /// <summary>
  /// Expects a Control object in the current scene; Find would return null otherwise, and
  /// GetComponent would throw.
  /// </summary>
  public void GoToOfflineBattle()
  {
    instance
        .GAnalytics()
        .LogEvent("Battle", "Start", _BattleType, 0);
    GameObject go = GameObject.Find("Control");
    Control cc = go.GetComponent<Control>();
    cc.WandClear();
    SceneManager.LoadScene("battle");
  }

  public void GoToOnlineBattle()
  {
    instance
        .GAnalytics()
        .LogEvent("Battle", "Start", _BattleType, 0);
    GameObject go = GameObject.Find("Control");
    Control cc = go.GetComponent<Control>();
    cc.WandClear();
    SceneManager.LoadScene("battle");
  }

  /// <summary>
  /// Finds the persistent object by name, or instantiates the GAv3 prefab from Resources and gives
  /// it that name so later calls find it.
  /// </summary>
  public GoogleAnalyticsV3 GAnalytics()
  {
    GameObject go = GameObject.Find("GAnalytics");
    if (go == null) {
      go = Instantiate(Resources.Load("GAv3")) as GameObject;
      go.name = "GAnalytics";
      DontDestroyOnLoad(go);
    }
    return go.GetComponent<GoogleAnalyticsV3>();
  }

  public Admob GAds()
  {
    GameObject go = GameObject.Find("GAds");
    if (go == null) {
      go = Instantiate(Resources.Load("GAds")) as GameObject;
      go.name = "GAds";
      DontDestroyOnLoad(go);
      // Setup runs only when the object is first created, so the InterstitialFinish callback is
      // registered once.
      go.GetComponent<Admob>().Setup(InterstitialFinish);
    }
    return go.GetComponent<Admob>();
  }

  public GPGS GPGS()
  {
    return GetComponent<GPGS>();
  }

  public FBManager FB()
  {
    GameObject go = GameObject.Find("FBManager");
    if (go == null) {
      go = new GameObject();
      go.name = "FBManager";
      go.AddComponent<FBManager>();
      DontDestroyOnLoad(go);
    }
    return go.GetComponent<FBManager>();
  }

  public SoundManager Sound()
  {
    GameObject go = GameObject.Find("SoundManager");
    if (go == null) {
      go = new GameObject();
      go.name = "SoundManager";
      go.AddComponent<SoundManager>();
      DontDestroyOnLoad(go);
    }
    return go.GetComponent<SoundManager>();
  }

  public AndroidJavaRunnable GetRunable(string key)
  {
    AndroidJavaRunnable run = null;
    if (_AndroidRun.TryGetValue(key, out run)) {
      return run;
    }
    return null;
  }

  /// <summary>
  /// Dictionary.Add throws on a duplicate key, so callers check GetRunable first.
  /// </summary>
  public void SetRunable(string key, AndroidJavaRunnable run)
  {
    _AndroidRun.Add(key, run);
  }

  public void DoVibrateButton()
  {
    if (!instance.is_vibrate) {
      return;
    }
    // Skipped when the vibrate setting is off; the shared pattern then gives the cache key
    // "0_30_500_-1".
    DoVibrate(vibrate_pattern, -1);
  }

  public void DoVibrate(long[] pattern, int repeat)
  {
    if (instance.unity_activity != null) {
      // Builds the cache key from every pattern value plus repeat, joined with "_"; pattern {0,
      // 30, 500} with repeat -1 gives "0_30_500_-1". Equal contents share one runnable.
      string key = string.Empty;
      for (int i=0; i<pattern.Length; ++i) {
        key += pattern[i].ToString() + "_";
      }
      key += repeat.ToString();
      AndroidJavaRunnable run = GetRunable(key);
      if (run == null) {
        run = new AndroidJavaRunnable(() => {
          AndroidJavaClass cls = new AndroidJavaClass("com.dravirio.voicerecognition.Utils");
          cls.CallStatic("Vibrate", instance.unity_activity, pattern, repeat);
        });
        SetRunable(key, run);
      }
      // The call is posted to the Android UI thread through the activity; without an activity, as
      // outside Android, nothing happens.
      instance.unity_activity.Call("runOnUiThread", run);
    }
  }

  public void DoVibrateCancel()
  {
    if (instance.unity_activity != null) {
      AndroidJavaRunnable run = GetRunable("vibrate_cancel");
      if (run == null) {
        run = new AndroidJavaRunnable(() => {
          AndroidJavaClass cls = new AndroidJavaClass("com.dravirio.voicerecognition.Utils");
          cls.CallStatic("VibrateCancel");
        });
        SetRunable("vibrate_cancel", run);
      }
      instance.unity_activity.Call("runOnUiThread", run);
    }
  }

  public void DoExit()
  {
    if (SceneManager.GetActiveScene().name.Equals("login")) {
      // On the login scene, exiting first posts a runnable that clears voice capture, then quits.
      // On any other scene, exiting returns to login instead.
      if (instance.is_mic_ready && instance.voice_detect != null) {
        instance.unity_activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
          instance.voice_detect.Call("CaptureClear");
          instance.voice_detect = null;
        }));
      }
      Application.Quit();
    } else {
      instance.GoToLogin();
    }
  }

  public void CloseAllControlUI()
  {
    GameObject go;
    go = GameObject.Find("Control");
    if (go != null) {
      go.GetComponent<Control>().CloseUI();
    }
    go = GameObject.Find("Battle");
    if (go != null) {
      go.GetComponent<Battle>().CloseUI();
    }
    go = GameObject.Find("Setting");
    if (go != null) {
      go.GetComponent<Setting>().CloseUI();
    }
  }

  /// <summary>
  /// Picks a bot at the user's rank, or at rank - 1 when one exists there: the draw from 0 to 9999
  /// is below 9000 nine times in ten, so low wins 90% of the time and high 10%.
  /// </summary>
  public BotDB.BotEntry Matching()
  {
    WizardRank rank = RankMap(_User.rep);
    BotDB.BotEntry low = BotDB.GetRandByRank(rank);
    BotDB.BotEntry high = BotDB.GetRandByRank(rank-1);
    if (high != null) {
      return Random.Range(0, 10000) < 9000 ? low : high;
    }
    return low;
  }

  public WizardRank RankMap(int rep)
  {
    // The first matching range wins, so the lower-bound checks never change the result. Negative
    // values fall to F, and 1,000,000 or more gives SSS; for example, 6000 maps to B.
    if (rep < 250) {
      return WizardRank.F;
    } else if (250 <= rep && rep < 500) {
      return WizardRank.E;
    } else if (500 <= rep && rep < 1000) {
      return WizardRank.D;
    } else if (1000 <= rep && rep < 5000) {
      return WizardRank.C;
    } else if (5000 <= rep && rep < 7500) {
      return WizardRank.B;
    } else if (7500 <= rep && rep < 10000) {
      return WizardRank.BB;
    } else if (10000 <= rep && rep < 50000) {
      return WizardRank.BBB;
    } else if (50000 <= rep && rep < 75000) {
      return WizardRank.A;
    } else if (75000 <= rep && rep < 100000) {
      return WizardRank.AA;
    } else if (100000 <= rep && rep < 500000) {
      return WizardRank.AAA;
    } else if (500000 <= rep && rep < 750000) {
      return WizardRank.S;
    } else if (750000 <= rep && rep < 1000000) {
      return WizardRank.SS;
    } else {
      return WizardRank.SSS;
    }
  }

  public string RankMapString(int rep)
  {
    // Uses the same thresholds as RankMap; 6000 gives "b-" and 7500 gives "b".
    if (rep < 250) {
      return "f";
    } else if (250 <= rep && rep < 500) {
      return "e";
    } else if (500 <= rep && rep < 1000) {
      return "d";
    } else if (1000 <= rep && rep < 5000) {
      return "c";
    } else if (5000 <= rep && rep < 7500) {
      return "b-";
    } else if (7500 <= rep && rep < 10000) {
      return "b";
    } else if (10000 <= rep && rep < 50000) {
      return "b+";
    } else if (50000 <= rep && rep < 75000) {
      return "a-";
    } else if (75000 <= rep && rep < 100000) {
      return "a";
    } else if (100000 <= rep && rep < 500000) {
      return "a+";
    } else if (500000 <= rep && rep < 750000) {
      return "s-";
    } else if (750000 <= rep && rep < 1000000) {
      return "s";
    } else {
      return "s+";
    }
  }

  /// <summary>
  /// The argument goes through RankMap as a reputation value. Each check uses &lt;=, so one call
  /// can send several achievements, each with 100.
  /// </summary>
  public void UpdateRankAchievement(int rank)
  {
    WizardRank wr = RankMap(rank);
    if (wr <= WizardRank.S) {
      GPGS().SendAchievement(
          "ACHIEVEMENT_ID_RANK_S",
          100
      );
    }
    if (wr <= WizardRank.A) {
      GPGS().SendAchievement(
          "ACHIEVEMENT_ID_RANK_A",
          100
      );
    }
    if (wr <= WizardRank.B) {
      GPGS().SendAchievement(
          "ACHIEVEMENT_ID_RANK_B",
          100
      );
    }
    if (wr <= WizardRank.C) {
      GPGS().SendAchievement(
          "ACHIEVEMENT_ID_RANK_C",
          100
      );
    }
    if (wr <= WizardRank.D) {
      GPGS().SendAchievement(
          "ACHIEVEMENT_ID_RANK_D",
          100
      );
    }
    if (wr <= WizardRank.E) {
      GPGS().SendAchievement(
          "ACHIEVEMENT_ID_RANK_E",
          100
      );
    }
  }

  /// <summary>
  /// Passed to Admob.Setup in GAds; when it is invoked, it ends the battle only if the battle scene
  /// is loaded.
  /// </summary>
  public void InterstitialFinish()
  {
    if (SceneManager.GetActiveScene().name.Equals("battle")) {
      OnBattleEnd();
    }
  }

  // Network Utility
  public void OnBattleEnd()
  {
    if (IsOnline()) {
      Remote r = TCP.GetRemote();
      if (r != null) {
        // Asks the server to leave the battle with an empty payload; nothing is sent when there is
        // no remote.
        r.GetPacket().SendData("cs_leave_battle", string.Empty);
      }
    } else {
      instance.GoToWand();
    }
  }

  /// <summary>
  /// Seconds left on the ad cooldown; Update lowers it toward zero.
  /// </summary>
  public float cooldown_ads
  {
    get {
      return _CoolAds;
    }

    set {
      _CoolAds = value;
    }
  }

  public float cooldown_wand_ads
  {
    get {
      return _CoolWandAds;
    }

    set {
      _CoolWandAds = value;
    }
  }
  
  private List<UIChat.ChatData> _ChatData = new List<UIChat.ChatData>();
  public List<UIChat.ChatData> GetChatData()
  {
    return _ChatData;
  }

  public void AddChat(int user_id, string name, int reputation, int channel, string msg)
  {
    _ChatData.Add(new UIChat.ChatData {
      user_id = user_id,
      name = name,
      reputation = reputation,
      channel = channel,
      message = msg,
    });
    // Keeps at most 100 messages: adding the 101st removes the oldest first.
    if (_ChatData.Count > 100) {
      _ChatData.RemoveAt(0);
    }
    GameObject go;
    go = GameObject.Find("ChatFull");
    if (go != null) {
      UIChat uiChat = go.transform.Find("Root").GetComponent<UIChat>();
      // The full chat view draws the message only while it is open, while the compact ChatView
      // updates whenever it exists.
      if (uiChat.IsOpen()) {
        uiChat.Draw(user_id, name, reputation, channel, msg);
      }
    }
    go = GameObject.Find("ChatView");
    if (go != null) {
      UIChatView uiChatView = go.transform.Find("Root").GetComponent<UIChatView>();
      uiChatView.UpdateChat(user_id, name, reputation, channel, msg);
    }
  }

  private List<NameInfo> _NameInfo = new List<NameInfo> {};
  public List<NameInfo> name_info
  {
    get {
      return _NameInfo;
    }
    set {
      _NameInfo = value;
    }
  }

  /// <summary>
  /// Linear search returning the first entry with a matching user_id, or null if there is none.
  /// </summary>
  public NameInfo GetNameInfo(int user_id)
  {
    for (int i=0; i<_NameInfo.Count; ++i) {
      if (_NameInfo[i].user_id == user_id) {
        return _NameInfo[i];
      }
    }
    return null;
  }

  public UIChatUsers GetUIChatUsers()
  {
    GameObject go = GameObject.Find("ChatFull");
    if (go == null) {
      return null;
    }
    return go.transform.Find("Root/View/Users").GetComponent<UIChatUsers>();
  }

  public List<UserInfo> friend;
  public UserInfo GetFriendByUserID(int user_id)
  {
    // friend is null until it is assigned and again after Clear, so the lookup returns null in
    // that case.
    if (friend != null) {
      for (int i=0; i<friend.Count; ++i) {
        if (friend[i].user_id == user_id) {
          return friend[i];
        }
      }
    }
    return null;
  }

  public UIFriend GetUIFriend()
  {
    GameObject go = GameObject.Find("Battle");
    if (go == null) {
      return null;
    }
    return go.transform.Find("UIFriend")
        .GetComponent<UIFriend>();
  }

  protected void Update()
  {
    // Each cooldown stops at 0 instead of going negative, so a check for > 0 means time is still
    // left.
    if (_CoolAds > 0) {
      _CoolAds -= Time.deltaTime;
      if (_CoolAds < 0) {
        _CoolAds = 0;
      }
    }
    if (_CoolWandAds > 0) {
      _CoolWandAds -= Time.deltaTime;
      if (_CoolWandAds < 0) {
        _CoolWandAds = 0;
      }
    }
    // Runs every frame from this persistent object, so network events keep being processed across
    // scene changes.
    TCP.ProcessNetworkEvents();
  }

  public void Clear()
  {
    // Drops the per-session data; _BattleType and name_info are left as they are.
    _User = null;
    friend = null;
    _RemoteBattle = null;
    _ChatData.Clear();
  }

  protected void OnApplicationQuit()
  {
    if (TCP.GetRemote() != null) {
      TCP.ClearRemote();
    }
  }
}
