/*
 * Checks single rules the flows depend on: packet framing, connection failures, ignored server
 * calls, rank boundaries, matching, swipe directions, chat limits, duel refusal, slot changes,
 * practice at the top level, and battle damage, stamina and tutorial rules. Most tests log in
 * through the host first. The battle tests share EnterBotBattle, which returns the scene's
 * BattleControl. The packet test uses its own TcpListener instead of the game server so it can
 * read the exact bytes sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// The rules, branches and error paths the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void Packet_FramesLittleEndianAndVerifiesTheEnd()
    {
        // A raw listener takes the place of the server so the test reads the client's exact bytes.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Remote remote = new Remote();
        remote.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient server = listener.AcceptTcpClient()) {
            // Connection state is checked only after ProcessEvents on each frame.
            Assert.True(Until(() => { remote.ProcessEvents(); return remote.Connected(); }));
            remote.GetPacket().SendData("cs_chat", "\"msg\":\"é\"");
            byte[] head = new byte[8];
            server.GetStream().ReadExactly(head, 0, 8);
            string json = "{\"type\":\"cs_chat\",\"data\":{\"msg\":\"é\"}}";
            // The length counts UTF-8 bytes: the JSON is 37 characters, but é takes two bytes, so
            // 38.
            Assert.Equal(Encoding.UTF8.GetByteCount(json), BitConverter.ToInt32(head, 0));
            Assert.Equal(0, BitConverter.ToInt32(head, 4));
            server.Close();
            Assert.True(Until(() => { remote.ProcessEvents(); return remote.Disconnected(); }));
        }
        listener.Stop();

        // After 2 of 4 bytes are read, VerifyReadEnd throws because 2 remain, and reading 3 throws
        // because only 2 are left.
        PacketReader reader = new PacketReader(new byte[4]);
        reader.ReadData(2);
        Assert.Throws<InvalidDataException>(() => reader.VerifyReadEnd());
        Assert.Throws<InvalidDataException>(() => reader.ReadData(3));
    }

    [Fact]
    public void NoServer_SaysCouldNotConnect()
    {
        // With the server stopped before the click, login must show the connection error and stay
        // on login.
        Server.Stop();
        Run("click Login/Cons0/PlayNow");
        Assert.True(Until(() => GameObject.Find("UITop/Warn") != null, 30));
        Assert.Equal("Could not connect to server.", Text("UITop/Warn/Text"));
        Assert.Equal("login", Scene);
    }

    [Fact]
    public void LostServer_SaysDisconnectedAndOkGoesToLogin()
    {
        Login();
        Server.Stop();
        Assert.True(Until(() => GameObject.Find("UITop/Warn") != null));
        Assert.Equal("Disconnected from server.", Text("UITop/Warn/Text"));
        Run("click UITop/Warn/Ok");
        Assert.True(Until(() => Scene == "login"));
    }

    [Fact]
    public void Remote_IgnoresUnknownIdsAndMissingBattleControl()
    {
        Login();
        Remote remote = TCP.GetRemote();
        // User id 99 is unknown, so room and friend updates for it add nothing.
        remote.DoRoomUpdate(new NameInfo { user_id = 99, name = "X" });
        remote.DoFriendUpdate(99, 5);
        remote.DoFriendDelete(99);
        Assert.Null(Main.instance.GetNameInfo(99));
        // Battle calls are made first without battle data and then with it while still on the wand
        // scene; neither may change the scene or show a result.
        remote.DoBattleSpell(1, 2);
        remote.DoBattleSuccess(0, 10);
        Main.instance._RemoteBattle = new BattleData { user = Main.instance._User };
        remote.DoBattleSpell(1, 2);
        remote.DoBattleHit(1, 5);
        remote.DoBattleSuccess(0, 10);
        remote.DoEnterBattle("OFFLINE", 0);
        GameHost.Wait(0.1f);
        Assert.Equal("wand", Scene);
        Assert.Null(GameObject.Find("UITop/Result"));
    }

    [Fact]
    public void RankMap_Boundaries()
    {
        Main main = Main.instance;
        // Boundaries: 249 is F and 250 E, 4999 is C and 5000 B, 999999 is SS and 1000000 SSS; the
        // strings for 249, 5000 and 1000000 are "f", "b-" and "s+".
        Assert.Equal(WizardRank.F, main.RankMap(249));
        Assert.Equal(WizardRank.E, main.RankMap(250));
        Assert.Equal(WizardRank.C, main.RankMap(4999));
        Assert.Equal(WizardRank.B, main.RankMap(5000));
        Assert.Equal(WizardRank.SS, main.RankMap(999999));
        Assert.Equal(WizardRank.SSS, main.RankMap(1000000));
        Assert.Equal("f", main.RankMapString(249));
        Assert.Equal("b-", main.RankMapString(5000));
        Assert.Equal("s+", main.RankMapString(1000000));
    }

    [Fact]
    public void Matching_TakesTheRankOrTheNextHigher()
    {
        User user = Login();
        // At SSS there is no higher rank, so every draw is SSS; at rep 0 the 200 draws must give
        // exactly F and E.
        TCP.GetRemote().DoUpdateReputation(2000000);
        for (int i = 0; i < 20; ++i) {
            Assert.Equal(WizardRank.SSS, Main.instance.Matching().rank);
        }
        TCP.GetRemote().DoUpdateReputation(0);
        Assert.Equal(0, user.rep);
        var ranks = Enumerable.Range(0, 200).Select(i => Main.instance.Matching().rank).Distinct().ToList();
        Assert.Contains(WizardRank.F, ranks);
        Assert.Contains(WizardRank.E, ranks);
        Assert.Equal(2, ranks.Count);
    }

    [Fact]
    public void WandControl_DirectionRule()
    {
        WandControl wand = new GameObject("W").AddComponent<Control>();
        // (0.9, 0.9) gives 3 but (0.71, 0.71), the same direction, gives -1, so the result depends
        // on the size of the components and not only on the angle.
        Assert.Equal(3, wand.GetDirSpellIndex(new Vector3(0.9f, 0.9f, 0)));
        Assert.Equal(2, wand.GetDirSpellIndex(new Vector3(-0.85f, 0, 0)));
        Assert.Equal(0, wand.GetDirSpellIndex(new Vector3(0, 1, 0)));
        Assert.Equal(1, wand.GetDirSpellIndex(new Vector3(0.5f, -0.9f, 0)));
        Assert.Equal(-1, wand.GetDirSpellIndex(new Vector3(0.71f, 0.71f, 0)));
    }

    [Fact]
    public void Chat_EmptyIsNotSentAndTooLongIsRefused()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            Login();
            // Sending with an empty input and then 257 characters; the first sc_chat the peer gets
            // is the 256-character one, so neither earlier send went out.
            Run("click Battle/Duel", "wait 1", "click ChatFull/Root/View/Send");
            Run("type ChatFull/Root/View/Input " + new string('a', 257), "click ChatFull/Root/View/Send");
            Assert.Equal("The message is too long.", Text("UITop/Warn/Text"));
            Run("click UITop/Warn/Ok", "type ChatFull/Root/View/Input " + new string('b', 256), "click ChatFull/Root/View/Send");
            string msg = peer.Wait("sc_chat").GetProperty("msg").GetString();
            Assert.Equal(new string('b', 256), msg);
            Assert.True(Until(() => Main.instance.GetChatData().Count == 1));
        }
    }

    [Fact]
    public void DuelRequest_CancelTellsTheRequester()
    {
        using (Peer peer = new Peer(Server.Port, "Bob")) {
            User user = Login();
            peer.Send("cs_battle_request", "\"user_id\":" + user._Data.user_id);
            Assert.True(Until(() => Text("UITop/Warn/Text") == "Bob want to duel with you"));
            Run("click UITop/Warn/Cancel");
            // Cancel sends the requester a sc_msg_box whose data is a string containing this
            // user's first name.
            Assert.Contains(user._Data.first_name, peer.Wait("sc_msg_box").GetString());
            Assert.Equal("wand", Scene);
        }
    }

    [Fact]
    public void MoveControl_SlotsSwapAndComeBackAfterLogin()
    {
        User user = Login();
        Assert.Equal(new[] { 2, 19, 10, 11 }, user.move_control);
        // Putting 19 into slot 0 sets slot 1, which held 19, to 0.
        user.SetMoveControl(0, 19);
        Assert.Equal(new[] { 19, 0, 10, 11 }, user.move_control);
        user.cur_spell = 7;
        // After logging out and in again, both the slots and cur_spell are expected back.
        Run("key escape", "click UITop/Exit/Ok");
        Assert.True(Until(() => Scene == "login"));
        user = Login();
        Assert.Equal(new[] { 19, 0, 10, 11 }, user.move_control);
        Assert.Equal(7, user.cur_spell);
    }

    [Fact]
    public void Practise_StopsAtTheTopLevelAndWaitsForTheSpell()
    {
        User user = Login();
        GameData.Learn learn = user.GetLearn(1, 1);
        learn.lv = 10;
        learn.exp = 3;
        // At level 10 each sequence adds one exp (3 to 4, then 4 to 5), the level stays 10 and no
        // popup appears.
        Run("press", "wait 1.2", "release", "press", "wait 1.2", "release", "wait 1.2");
        Assert.Equal(4, learn.exp);
        Run("press", "wait 1.2", "release", "wait 1.2", "press", "wait 1.2", "release", "wait 1.2");
        Assert.Equal(5, learn.exp);
        Assert.Equal(10, learn.lv);
        Assert.Null(GameObject.Find("UITop/Popup"));
    }

    // Plays a bot battle up to its count-down, for the battle rules.
    static BattleControl EnterBotBattle()
    {
        Login();
        PlayerPrefs.SetInt("battle_enabled", 1);
        Run("click Battle/BattleButton", "click Battle/Fight");
        Assert.True(Until(() => Scene == "battle"));
        GameHost.Wait(0.1f);
        return GameObject.Find("BattleControl").GetComponent<BattleControl>();
    }

    [Fact]
    public void Player_DefenceReflectionAndStun()
    {
        BattleControl control = EnterBotBattle();
        Player user = control._Player;
        Player enemy = user._Target;
        float hp = user.GetUser()._Stats.hp;
        // A 100 defence rate blocks an attack of 20, and a stun of 1 does not take hold while it
        // is set.
        user.DoDefRate(100, 5);
        enemy.DoAttack(20, null);
        Assert.Equal(hp, user.GetUser()._Stats.hp);
        user.DoStun(1);
        Assert.False(user.IsStun());
        user.DoDefRate(0, 0);
        user.DoReflectRate(100, 5);
        // With 100 reflection, spell 4's attack leaves the user's hp unchanged; the bot loses
        // GetAttack(20, its rep), is stunned, and recovers within 1.1 s.
        enemy.DoAttack(20, MagicDB.Get(4).action);
        Assert.Equal(hp, user.GetUser()._Stats.hp);
        User bot = enemy.GetUser();
        Assert.Equal(bot._Stats.hp_max - StatsManager.GetAttack(20, bot.rep), bot._Stats.hp);
        Assert.True(enemy.IsStun());
        GameHost.Wait(1.1f);
        Assert.False(enemy.IsStun());
        user.DoReflectRate(0, 0);
        // With defence and reflection at 0, an attack of 100 kills the user.
        enemy.DoAttack(100, null);
        Assert.True(user.IsDead());
    }

    [Fact]
    public void BattleManager_StaminaAndCoolDown()
    {
        BattleControl control = EnterBotBattle();
        Player user = control._Player;
        BattleManager manager = control._Battle;
        // With stamina at 2 the cast does not start and stamina stays 2; after adding 10 the cast
        // starts and leaves 8, and a spell 11 cast while that one runs leaves 8.
        user.DoUpdateSt(-8);
        manager.DoAttack(control.magic, user, 19, 0, false);
        Assert.False(control.magic.IsSpell());
        Assert.Equal(2f, user.GetUser()._Stats.st, 1);
        user.DoUpdateSt(10);
        manager.DoAttack(control.magic, user, 19, 10, false);
        Assert.True(control.magic.IsSpell());
        Assert.Equal(8f, user.GetUser()._Stats.st, 1);
        manager.DoAttack(control.magic, user, 11, 10, false);
        Assert.Equal(8f, user.GetUser()._Stats.st, 1);
    }

    [Fact]
    public void BotBattle_MoveSpellHitsWhenItsEffectEnds()
    {
        BattleControl control = EnterBotBattle();
        MasterBattleSpells(Main.instance._User);
        User bot = Main.instance._RemoteBattle.enemy;
        // Sets every bot slot to 0; one second after the swipe the bot is still at full hp, and
        // 2.5 s after it has lost GetAttack(20, 0).
        Array.Clear(bot.move_control);
        Assert.True(Until(() => !control._Battle.IsEnd()));
        Run("swipe down", "wait 1");
        Assert.Equal(bot._Stats.hp_max, bot._Stats.hp);
        Run("wait 1.5");
        Assert.Equal(bot._Stats.hp_max - StatsManager.GetAttack(20, 0), bot._Stats.hp);
    }

    [Fact]
    public void Tutor_MoveTutorialEndsAfterEveryDirection()
    {
        MasterBattleSpells(Login());
        PlayerPrefs.SetInt("battle_enabled", 1);
        Run("click Battle/BattleButton", "click Battle/Fight");
        Assert.True(Until(() => Scene == "battle"));
        Assert.True(Until(() => GameObject.Find("BattleControl/RootTutor/Tutor") != null));
        // tutor_move must stay unset until a swipe in each of the four directions is done.
        foreach (string dir in new[] { "up", "down", "left", "right" }) {
            Assert.False(PlayerPrefs.HasKey("tutor_move"));
            Run("swipe " + dir, "wait 2.5");
        }
        Assert.True(PlayerPrefs.HasKey("tutor_move"));
    }
}
