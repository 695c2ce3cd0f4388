/*
 * Each test plays one flow through the game as a player would. It clicks, types and swipes by
 * object path, then checks scene names, UI text, PlayerPrefs, device and service lines in Out and,
 * for multiplayer flows, the messages a Peer socket client gets from the server. Peers are made
 * before Login so the server already knows them. OpenInfo reaches a peer's info panel through the
 * chat user list. Battle flows either set battle_enabled first or dismiss the BattleLock warning.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of the game, run through the host's scenes and commands.
public class JobTests : GameTest
{
    [Fact]
    public void Start_KeepsMainAndShowsNewPlayerButtons()
    {
        // Before any click the host is on the login scene; a new player sees only Cons0, while
        // Cons1 appears for a saved login, as the Facebook test shows.
        Assert.Equal("login", Scene);
        Assert.Same(Main.instance, GameObject.Find("Main").GetComponent<Main>());
        Assert.NotNull(GameObject.Find("Login/Cons0/PlayNow"));
        Assert.Null(GameObject.Find("Login/Cons1"));
        string log = Out.ToString();
        Assert.Contains("Admob: banner shown", log);
        Assert.Contains("Analytics: session started", log);
        Assert.Contains("PlayGames: signed in", log);
        Assert.True(Main.instance.is_sound && Main.instance.is_vibrate && Main.instance.is_flashlight);
    }

    [Fact]
    public void GuestLogin_OpensWandScreenWithProfile()
    {
        User user = Login();
        // "gt" is the same login type Peer sends for its guest login.
        Assert.Equal("gt", user._Data.login_type);
        Assert.Equal("Guest1", Text("Profile/Name"));
        Assert.Equal("Rep 0", Text("Profile/Rep"));
        Assert.Equal("Rank/f", Sprite("Profile/Rank"));
        Assert.NotNull(user.GetLearn(3, 21));
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("DEVICE_ID")));
    }

    [Fact]
    public void FacebookLogin_SavesIdAndLogoutForgetsIt()
    {
        // Without FB_USER_ID the click leaves the login scene and stores no LOGIN_ID.
        Run("click Login/Cons0/LoginFacebook", "wait 0.5");
        Assert.Equal("login", Scene);
        Assert.False(PlayerPrefs.HasKey("LOGIN_ID"));
        // Environment variables are process-wide, so the finally block clears them for the tests
        // that follow.
        Environment.SetEnvironmentVariable("FB_USER_ID", "4242");
        Environment.SetEnvironmentVariable("FB_USER_NAME", "Ann Lee");
        try {
            Run("click Login/Cons0/LoginFacebook");
            // The profile shows only the first word of FB_USER_NAME.
            Assert.True(Until(() => Scene == "wand" && Text("Profile/Name") == "Ann"));
            Assert.Equal("fb", Main.instance._User._Data.login_type);
            Assert.Equal("Ann", Text("Profile/Name"));
            Assert.Equal("4242", PlayerPrefs.GetString("LOGIN_ID"));
            // With LOGIN_ID saved, going back to login shows Cons1 with an avatar instead of
            // Cons0.
            Run("key escape", "click UITop/Exit/Ok");
            Assert.True(Until(() => Scene == "login" && GameObject.Find("Login/Cons0") == null));
            Assert.NotNull(GameObject.Find("Login/Cons1/Avatar").GetComponent<Image>().sprite);
            // Logout brings Cons0 back and deletes LOGIN_ID.
            Run("click Login/Cons1/Logout");
            Assert.NotNull(GameObject.Find("Login/Cons0"));
            Assert.False(PlayerPrefs.HasKey("LOGIN_ID"));
        } finally {
            Environment.SetEnvironmentVariable("FB_USER_ID", null);
            Environment.SetEnvironmentVariable("FB_USER_NAME", null);
        }
    }

    [Fact]
    public void PractiseSpell_EarnsExperienceUpToNextLevel()
    {
        User user = Login();
        GameData.Learn learn = user.GetLearn(1, 1);
        learn.lv = 5;
        learn.exp = 3.5f;
        // Experience with a fraction reaches the server on a device that writes a decimal comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            // A round is press, hold 1.2 s, release and wait 1.2 s; at most 30 rounds, stopping as
            // soon as the level changes, so a spell that never levels fails the assertion instead
            // of looping.
            for (int i = 0; i < 30 && learn.lv == 5; ++i) {
                Run("press", "wait 1.2", "release", "wait 1.2");
            }
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(6, learn.lv);
        // Level 5 with 3.5 exp becomes level 6 with exp reset to 0.
        Assert.Equal(0, learn.exp);
        Assert.Equal("Avada Kedavra, get next level", Text("UITop/Popup/Text"));
        Assert.Equal("Lv 6", Text("Control/Info/Level"));
        Run("click UITop/Popup/Ok");
        Assert.Null(GameObject.Find("UITop/Popup"));
    }

    [Fact]
    public void ChooseWand_ChangesModelAndIsKept()
    {
        User user = Login();
        Run("click Control/WandButton", "click Control/WandList/2");
        Assert.True(Until(() => user.cur_wand == 2));
        // One more short wait lets the new wand model take the Root's first child.
        GameHost.Wait(0.1f);
        Assert.Equal("Wand2", GameObject.Find("Control/Wand/Root").transform.GetChild(0).name);
        Assert.Equal(2, PlayerPrefs.GetInt("select_wand"));
        Assert.Null(GameObject.Find("Control/WandList"));
        // battle_enabled skips the BattleLock warning that the bot test has to dismiss.
        PlayerPrefs.SetInt("battle_enabled", 1);
        Run("click Battle/BattleButton", "click Battle/Fight");
        Assert.True(Until(() => Scene == "battle"));
        // Ending the battle directly returns to wand, where Wand2 is expected still chosen.
        Main.instance.OnBattleEnd();
        Assert.True(Until(() => Scene == "wand" && GameObject.Find("Control/Wand/Root/Wand2") != null));
    }

    [Fact]
    public void ChooseSpell_ShowsItsInformation()
    {
        User user = Login();
        Run("click Control/MagicButton", "click Control/MagicList/8");
        Assert.Equal(8, user.cur_spell);
        Assert.Equal(8, PlayerPrefs.GetInt("select_spell"));
        // MagicList/8 selects spell 8, whose name and description fill Control/Info.
        Assert.Equal("Incendio", Text("Control/Info/Name"));
        Assert.Equal("Produces fire.", Text("Control/Info/Desc"));
    }

    // Swipes every slot until the battle's result shows.
    static void FightToResult()
    {
        // Waits up to 10 s for the battle to start, then cycles through four swipe directions, 0.5
        // s apart, for at most 200 swipes (100 s simulated).
        Assert.True(Until(() => !GameObject.Find("BattleControl").GetComponent<BattleManager>().IsEnd(), 10));
        string[] dirs = { "down", "right", "left", "up" };
        for (int i = 0; i < 200 && GameObject.Find("UITop/Result") == null; ++i) {
            Run("swipe " + dirs[i % 4], "wait 0.5");
        }
        Assert.True(Until(() => GameObject.Find("UITop/Result") != null));
    }

    [Fact]
    public void BattleBot_FightsToResultAndBackToWand()
    {
        User user = Login();
        MasterBattleSpells(user);
        Run("click Battle/BattleButton");
        Assert.NotNull(GameObject.Find("UITop/BattleLock"));
        Run("click UITop/BattleLock/Ok", "click Battle/BattleButton", "click Battle/Fight");
        Assert.True(Until(() => Scene == "battle"));
        GameHost.Wait(0.1f);
        // Without a chosen opponent the Fight button starts a Bot battle, and the shown name comes
        // from the enemy in _RemoteBattle.
        Assert.Equal("Bot", Main.instance._BattleType);
        Assert.Equal(Main.instance._RemoteBattle.enemy._Data.first_name, Text("BotProfile/Name"));
        Assert.NotNull(GameObject.Find("BattleControl/RootTutor"));
        // The bot's spells face the player: turned half a turn.
        Magic enemy = GameObject.Find("BattleControl/EnemyWand/Root").GetComponent<Magic>();
        Assert.True(Until(() => enemy.GetObjectMagic() != null));
        // 180 degrees about z is half a turn.
        Assert.Equal(180, enemy.GetObjectMagic().transform.localRotation.eulerAngles.z);
        FightToResult();
        Assert.NotNull(GameObject.Find("BattleControl/RootTutor/Tutor"));
        string result = Text("UITop/Result/Text");
        Assert.Matches(@"^(You Win !! gain \d+ rep|You Lose.. and losing \d+ rep)$", result);
        // Takes the first word that starts with a digit: "You Win !! gain 25 rep" gives 25.
        int reward = int.Parse(result.Split(' ').First(w => char.IsDigit(w[0])));
        // The guest starts at rep 0 ("Rep 0" at login), so a win should leave rep at the reward
        // and a loss at 0.
        Assert.True(Until(() => user.rep == (result.StartsWith("You Win") ? reward : 0)));
        Run("click UITop/Result/Ok");
        Assert.True(Until(() => Scene == "wand"));
    }

    [Fact]
    public void BattleListedPlayersBot_UsesThatPlayer()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            Login();
            PlayerPrefs.SetInt("battle_enabled", 1);
            OpenInfo(peer);
            // Fight in a peer's info starts a PlayerBot battle shown under that peer's name.
            Run("click UITop/Info/Fight");
            Assert.True(Until(() => Scene == "battle"));
            GameHost.Wait(0.1f);
            Assert.Equal("PlayerBot", Main.instance._BattleType);
            Assert.Equal("Bob", Text("BotProfile/Name"));
        }
    }

    [Fact]
    public void DuelPlayer_ServerResolvesSpellsToResult()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            User user = Login();
            PlayerPrefs.SetInt("battle_enabled", 1);
            OpenInfo(peer);
            // Fight2 sends a duel request that reaches the peer as sc_battle_request carrying this
            // user's first name.
            Run("click UITop/Info/Fight2");
            Assert.Equal(user._Data.first_name, peer.Wait("sc_battle_request").GetProperty("name").GetString());
            // Order of the duel: the peer accepts, the game enters battle, the peer reports ready
            // and waits for sc_battle_start.
            peer.Send("cs_battle_accept", "\"accept\":1");
            Assert.True(Until(() => Scene == "battle"));
            Assert.Equal("Player", Main.instance._BattleType);
            peer.Send("cs_battle_ready", "");
            peer.Wait("sc_battle_start");
            Assert.True(Until(() => !GameObject.Find("BattleControl").GetComponent<BattleManager>().IsEnd()));
            // The peer casts spell 19 every 0.3 s, up to 40 times (12 s), until a result shows;
            // the user's hp must then be 0 or below and the result a loss.
            for (int i = 0; i < 40 && GameObject.Find("UITop/Result") == null; ++i) {
                peer.Send("cs_battle_spell", "\"spell_id\":19");
                GameHost.Wait(0.3f);
            }
            Assert.True(user._Stats.hp <= 0);
            Assert.True(Until(() => GameObject.Find("UITop/Result") != null));
            Assert.StartsWith("You Lose.. and losing", Text("UITop/Result/Text"));
        }
    }

    [Fact]
    public void LobbyChat_ShowsHistoryUsersAndSendsToEveryone()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            // Sent before the game logs in, so the line must come back as chat history.
            peer.Send("cs_chat", "\"channel\":0,\"msg\":\"hi all\"");
            peer.Wait("sc_chat");
            Login();
            // Chat rows are named by the sender's user id.
            Assert.Equal("hi all", Text("ChatView/Root/" + peer.UserId + "/Text"));
            Assert.Equal("Rank/f", Sprite("ChatView/Root/" + peer.UserId + "/Rank"));
            Run("click Battle/Duel", "wait 1");
            Assert.Equal("Bob", Text("ChatFull/Root/View/Lines/" + peer.UserId + "/Name"));
            Assert.Equal("Bob", Text("ChatFull/Root/View/Users/" + peer.UserId + "/Name"));
            int id;
            // A second peer joins and leaves; its user row is expected to appear, then vanish once
            // it disconnects.
            using (Peer other = new Peer(Server.Port, "Cy")) {
                id = other.UserId;
                Assert.True(Until(() => Text("ChatFull/Root/View/Users/" + id + "/Name") == "Cy"));
            }
            Assert.True(Until(() => GameObject.Find("ChatFull/Root/View/Users/" + id) == null));
            // The typed text has a quote and a backslash, yet the peer receives "hello", without
            // them.
            Run("type ChatFull/Root/View/Input he\"llo\\", "click ChatFull/Root/View/Send");
            peer.Wait("sc_chat", d => d.GetProperty("msg").GetString() == "hello");
            Run("click ChatFull/Root/View/Close", "wait 1");
            Assert.Null(GameObject.Find("ChatFull/Root/View"));
            // Counts the history line and the sent line; ChatView/Root holds one more child
            // besides them.
            Assert.Equal(2, GameObject.Find("ChatView/Root").transform.childCount - 1);
        }
    }

    // Opens the chat and the info of the peer from its row in the user list.
    static void OpenInfo(Peer peer)
    {
        // The one-second wait lets the chat view open before the user row is clicked.
        Run("click Battle/Duel", "wait 1", "click ChatFull/Root/View/Users/" + peer.UserId);
        Assert.True(Until(() => Text("UITop/Info/Profile/User/Name") == "Bob"));
    }

    [Fact]
    public void UserInfo_ShowsTheServersInfo()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            Login();
            OpenInfo(peer);
            Assert.Equal("Bob", Text("UITop/Info/Profile/User/Name"));
            Assert.Equal("Rep 0", Text("UITop/Info/Profile/Rep"));
            Assert.Equal("Rank/f", Sprite("UITop/Info/Profile/User/Rank"));
            Assert.NotNull(GameObject.Find("UITop/Info/Add"));
            // Fight2 is enabled for a connected peer.
            Assert.True(GameObject.Find("UITop/Info/Fight2").GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void Friends_AddListAndDelete()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            Login();
            PlayerPrefs.SetInt("battle_enabled", 1);
            OpenInfo(peer);
            Run("click UITop/Info/Add");
            // The peer accepts the friend request, and the friend is then expected in Main's
            // friend list.
            peer.Wait("sc_friend_request");
            peer.Send("cs_friend_accept", "\"accept\":1");
            Assert.True(Until(() => Main.instance.GetFriendByUserID(peer.UserId) != null));
            Run("click ChatFull/Root/View/Close", "wait 1", "click Battle/BattleButton", "click Battle/Friend");
            string row = "Battle/UIFriend/List/" + peer.UserId;
            Assert.Equal("Bob", Text(row + "/Name"));
            Assert.Equal("Rep 0", Text(row + "/Rep"));
            // A battle result sent by the peer is expected to change its Rep on the friend row.
            peer.Send("cs_battle_success", "\"enemy_rep\":0,\"enemy_win\":0");
            Assert.True(Until(() => Text(row + "/Rep") != "Rep 0"));
            Run("click " + row);
            Assert.Equal("Bob", Text("UITop/Info/Profile/User/Name"));
            Run("click UITop/Info/Close", "click " + row + "/Delete");
            // Delete asks for confirmation first; only Ok removes the row and the friend entry.
            Assert.Equal("delete Bob?", Text("UITop/Warn/Text"));
            Run("click UITop/Warn/Ok");
            Assert.True(Until(() => GameObject.Find(row) == null));
            Assert.Null(Main.instance.GetFriendByUserID(peer.UserId));
        }
    }

    [Fact]
    public void Settings_SoundOffIsKeptShownAndMutes()
    {
        Login();
        Run("click Setting/SettingButton", "click Setting/Sound");
        Assert.Equal("Sound: OFF", Text("UITop/DisplayMode"));
        Assert.False(Main.instance.is_sound);
        Assert.True(PlayerPrefs.HasKey("no_sound"));
        // While muted, AddSound returns null; the last test shows it returning an object with
        // sound on.
        Assert.Null(Main.instance.Sound().AddSound("tick"));
        Run("click Setting/Leaderboard");
        Assert.Contains("PlayGames: leaderboard YOUR_LEADERBOARD_ID 0", Out.ToString());
    }

    [Fact]
    public void ExitAndBack_WandGoesToLoginAndLoginQuits()
    {
        Login();
        Run("key escape");
        Assert.Equal("Back to Home?", Text("UITop/Exit/Text"));
        Run("click UITop/Exit/Ok");
        Assert.True(Until(() => Scene == "login"));
        // Going back to login drops the remote connection.
        Assert.Null(TCP.GetRemote());
        Run("key escape");
        Assert.Equal("Do you want to Exit?", Text("UITop/Exit/Text"));
        Run("click UITop/Exit/Cancel");
        Assert.Null(GameObject.Find("UITop/Exit"));
        // On the login scene the same key asks to exit the game, and Ok sets QuitRequested.
        Run("key escape", "click UITop/Exit/Ok");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ServerMessage_ShowsInMessageBox()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            Login();
            OpenInfo(peer);
            Run("click UITop/Info/Add");
            peer.Wait("sc_friend_request");
            // A refused friend request shows a warning naming the peer.
            peer.Send("cs_friend_accept", "\"accept\":0");
            Assert.True(Until(() => GameObject.Find("UITop/Warn") != null));
            Assert.Contains("Bob", Text("UITop/Warn/Text"));
        }
    }

    [Fact]
    public void Ranks_ReputationMapsToRankAndAchievementsOnce()
    {
        User user = Login();
        // Rep 600 maps to rank D; achievements for D and E are stored, not C, and matching is
        // expected to give a bot of rank D or C.
        TCP.GetRemote().DoUpdateReputation(600);
        Assert.Equal("Rep 600", Text("Profile/Rep"));
        Assert.Equal("Rank/d", Sprite("Profile/Rank"));
        Assert.Equal(WizardRank.D, Main.instance.RankMap(user.rep));
        Assert.True(PlayerPrefs.HasKey("ACHIEVEMENT_ID_RANK_D_complete"));
        Assert.True(PlayerPrefs.HasKey("ACHIEVEMENT_ID_RANK_E_complete"));
        Assert.False(PlayerPrefs.HasKey("ACHIEVEMENT_ID_RANK_C_complete"));
        BotDB.BotEntry bot = Main.instance.Matching();
        Assert.Contains(bot.rank, new[] { WizardRank.D, WizardRank.C });
        Run("click Setting/SettingButton", "click Setting/Achievement");
        Assert.Contains("PlayGames: achievement ACHIEVEMENT_ID_RANK_D 100", Out.ToString());
    }

    [Fact]
    public void SoundVibrationFlashlight_GoToTheDevice()
    {
        User user = Login();
        Run("click Control/MagicButton", "click Control/MagicList/3");
        user.GetLearn(1, 3).lv = 10;
        // Spell 3 at level 10, held 3.5 s, is expected to vibrate and switch the flashlight on and
        // then off.
        Run("press", "wait 3.5", "release", "wait 3.5");
        string log = Out.ToString();
        Assert.Contains("[device] vibrate 0,30,500 repeat -1", log);
        Assert.Contains("[device] flashlight on", log);
        Assert.Contains("[device] flashlight off", log);
        Main.instance.is_vibrate = false;
        // Counts lines first, so only output after the click is searched for vibrate lines.
        int lines = Out.ToString().Split('\n').Length;
        Run("click Control/MagicButton");
        Assert.DoesNotContain("[device] vibrate", string.Join("\n", Out.ToString().Split('\n').Skip(lines)));
        Assert.NotNull(Main.instance.Sound().AddSound("tick"));
    }
}
