// Example of the host: builds the "login", "wand" and "battle" scenes and the prefabs the scripts
// load, as the Unity editor would have saved them. Only what the scripts find or use is built.
using System;
using System.Collections.Generic;
using System.Reflection;
using DRAVIRIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates scene contents and prefabs for EngineHost. Each scene build goes through Scene, which
/// adds the common top UI before the scene's own objects.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Maps each path to its object, for one scene build only. It is cleared before and after each
    /// build, so a path never resolves to an object from another scene.
    /// </summary>
    static Dictionary<string, GameObject> _Nodes = new Dictionary<string, GameObject>();

    public static void Register()
    {
        // Each builder is stored as a callback and runs whenever EngineHost loads that scene, so
        // every load builds fresh objects.
        EngineHost.RegisterScene("login", () => Scene(BuildLogin));
        EngineHost.RegisterScene("wand", () => Scene(BuildWand));
        EngineHost.RegisterScene("battle", () => Scene(BuildBattle));
        // Prefabs are registered once here, unlike scene contents, which are rebuilt on each load.
        RegisterPrefabs();
    }

    // ---- building helpers: a node is named by its path from the scene root
    static GameObject N(string path)
    {
        // Missing ancestors are created first: N("A/B/C") with nothing cached creates A, then B
        // under A, then C under B, and caches all three. A repeated path returns the same object.
        GameObject go;
        if (_Nodes.TryGetValue(path, out go)) {
            return go;
        }
        // A name without a slash gives a cut of −1, so the whole path becomes the name and the
        // node gets no parent.
        int cut = path.LastIndexOf('/');
        go = new GameObject(path.Substring(cut + 1));
        if (cut >= 0) {
            go.transform.SetParent(N(path.Substring(0, cut)).transform);
        }
        _Nodes[path] = go;
        return go;
    }

    static T C<T>(string path) where T : Component
    {
        GameObject go = N(path);
        // Reuses a component of the same type that is already there, so several C calls on one
        // path with different types stack components on one object, as BattleControl does with
        // three.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Text T(string path, string text = "")
    {
        Text t = C<Text>(path);
        t.text = text;
        return t;
    }

    static Button B(string path, UnityEngine.Object target, string method, object arg = null)
    {
        Button b = C<Button>(path);
        // Adds a persistent listener rather than replacing one, so B called twice on one path
        // leaves both listeners, as on "UITop/BattleLock/Ok".
        b.onClick.AddPersistentCall(target, method, arg);
        return b;
    }

    static void F(object obj, string field, object value)
    {
        // Reaches non-public instance fields too. A misspelled field name makes GetField return
        // null, and SetValue then throws, which stops the build.
        obj.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(obj, value);
    }

    static GameObject Off(string path)
    {
        GameObject go = N(path);
        // Every child created later under this node is inactive in the hierarchy, so
        // GameObject.Find cannot reach it until the panel is turned on.
        go.SetActive(false);
        return go;
    }

    static void Scene(Action build)
    {
        _Nodes.Clear();
        BuildCommon();
        // The scene-specific builder runs after BuildCommon, so it can fetch the common nodes
        // through N, as BuildWand does for "UITop".
        build();
        _Nodes.Clear();
    }

    // ---- what every scene holds: Main, the camera and the top UI
    static void BuildCommon()
    {
        // Main and GPGS share one "Main" object.
        C<Main>("Main");
        C<GPGS>("Main");
        C<Camera>("Main Camera");

        UITop top = C<UITop>("UITop");
        // Each popup panel is created active and stored in a UITop field. Most buttons here call
        // UITop methods by name.
        top._Exit = N("UITop/Exit");
        T("UITop/Exit/Text");
        B("UITop/Exit/Ok", top, "ExitOk");
        B("UITop/Exit/Cancel", top, "ExitCancel");
        top._Popup = N("UITop/Popup");
        T("UITop/Popup/Text");
        B("UITop/Popup/Ok", top, "ClosePopup");
        top._Warn = N("UITop/Warn");
        T("UITop/Warn/Text");
        T("UITop/Warn/Ok/Text");
        // The Warn buttons get Button components but no listeners in this builder.
        C<Button>("UITop/Warn/Ok");
        T("UITop/Warn/Cancel/Text", "Cancel");
        C<Button>("UITop/Warn/Cancel");
        top._Result = N("UITop/Result");
        T("UITop/Result/Text");
        B("UITop/Result/Ok", top, "ResultOk");
        top._BattleLock = N("UITop/BattleLock");
        T("UITop/BattleLock/Text", "Battle is locked. Unlock it?");
        B("UITop/BattleLock/Cancel", top, "BattleLockOk");
        top._DisplayMode = T("UITop/DisplayMode");

        // The Info panel is built hidden; its buttons get no listeners here.
        Off("UITop/Info");
        T("UITop/Info/Profile/User/Name");
        C<Image>("UITop/Info/Profile/User/Rank");
        T("UITop/Info/Profile/Rep");
        C<Image>("UITop/Info/Profile/Avatar");
        foreach (string b in new[] { "Fight", "Fight2", "Add", "Close" }) {
            C<Button>("UITop/Info/" + b);
        }
        // Creates the "Locked" children under the two Fight buttons, after their Button components
        // were added.
        N("UITop/Info/Fight/Locked");
        N("UITop/Info/Fight2/Locked");
    }

    static void BuildLogin()
    {
        Login login = C<Login>("Login");
        login._Cons0 = N("Login/Cons0");
        login._Cons1 = N("Login/Cons1");
        login._Avatar = C<Image>("Login/Cons1/Avatar");
        // All four login buttons call Login methods by name, with no argument.
        B("Login/Cons0/PlayNow", login, "PlayNow");
        B("Login/Cons0/LoginFacebook", login, "LoginFacebook");
        B("Login/Cons1/PlayWand", login, "PlayWand");
        B("Login/Cons1/Logout", login, "Logout");
    }

    static void BuildWand()
    {
        Control control = C<Control>("Control");
        control._Wand = N("Control/Wand");
        C<Magic>("Control/Wand/Root");
        control._WandList = Off("Control/WandList");
        // One list entry per WandDB record, named by the record's id. Its Button calls OnClick on
        // the WandSelect component of the same object.
        for (int i = 0; i < WandDB.db.Count; ++i) {
            string path = "Control/WandList/" + WandDB.db[i].id;
            B(path, C<WandSelect>(path), "OnClick");
        }
        control._MagicList = Off("Control/MagicList");
        // Starts at index 1, so MagicDB entry 0 gets no list entry.
        for (int i = 1; i < MagicDB.db.Count; ++i) {
            string path = "Control/MagicList/" + MagicDB.db[i].id;
            B(path, C<MagicSelect>(path), "OnClick");
        }
        control._Info = N("Control/Info");
        foreach (string t in new[] { "Name", "Desc", "Level", "Exp" }) {
            T("Control/Info/" + t);
        }
        B("Control/WandButton", control, "DoWandList");
        B("Control/MagicButton", control, "DoMagicList");
        B("Control/InfoButton", control, "DoInfo");

        Profile<UserProfile>("Profile");

        Battle battle = C<Battle>("Battle");
        B("Battle/BattleButton", battle, "DoBattleButton");
        battle._FightButton = B("Battle/Fight", battle, "DoFightButton");
        battle._FriendButton = B("Battle/Friend", battle, "DoFriendOpen");
        B("Battle/Duel", battle, "DoDuel");
        // Stores the Lock image's GameObject rather than the Image itself.
        battle._BattleLock = C<Image>("Battle/Lock").gameObject;
        // The BattleLock Ok button exists only in this scene. It gets two listeners, one on Battle
        // and one on the UITop built by BuildCommon.
        B("UITop/BattleLock/Ok", battle, "DoEnabledBattle");
        B("UITop/BattleLock/Ok", N("UITop").GetComponent<UITop>(), "BattleLockOk");

        UIFriend friend = C<UIFriend>("Battle/UIFriend");
        battle._UIFriend = friend.gameObject;
        friend._Root = N("Battle/UIFriend/List");
        friend._Friend = N("Battle/UIFriend/Friend");
        // The template row's own object is passed as the listener argument, both for the row and
        // for its Delete button.
        B("Battle/UIFriend/Friend", friend, "DoUserInfo", friend._Friend);
        B("Battle/UIFriend/Friend/Delete", friend, "DoDelete", friend._Friend);
        T("Battle/UIFriend/Friend/Name");
        T("Battle/UIFriend/Friend/Rep");
        C<Image>("Battle/UIFriend/Friend/Rank");
        C<Image>("Battle/UIFriend/Friend/Avatar");
        B("Battle/UIFriend/Invite", friend, "DoInvite");
        B("Battle/UIFriend/Close", friend, "DoFriendClose");

        Setting setting = C<Setting>("Setting");
        B("Setting/SettingButton", setting, "DoSetting");
        setting._Sound = C<Toggle>("Setting/Sound");
        // The toggle passes itself as the argument to its handler, and so does Vibrate below.
        setting._Sound.onValueChanged.AddPersistentCall(setting, "DoSound", setting._Sound);
        setting._Vibrate = C<Toggle>("Setting/Vibrate");
        setting._Vibrate.onValueChanged.AddPersistentCall(setting, "DoVibrate", setting._Vibrate);
        // B returns the Button, so creating the button and storing it in a non-public field happen
        // in one step.
        F(setting, "_Achievement", B("Setting/Achievement", setting, "DoAchievement"));
        F(setting, "_Leaderboard", B("Setting/Leaderboard", setting, "DoLeaderboard"));

        UIChat chat = C<UIChat>("ChatFull/Root");
        InputField input = C<InputField>("ChatFull/Root/View/Input");
        input.onValueChanged.AddPersistentCall(chat, "OnValueChange");
        input.onEndEdit.AddPersistentCall(chat, "OnChatEnter");
        F(chat, "_Input", input);
        // ChatLine gives the template the Name, Text and Rank children that Helper.DrawTemplate
        // looks up on each copy.
        F(chat, "_Template", ChatLine("ChatFull/Root/View/Lines/Line"));
        B("ChatFull/Root/View/Send", chat, "DoSend");
        B("ChatFull/Root/View/Close", chat, "Close");
        UIChatUsers users = C<UIChatUsers>("ChatFull/Root/View/Users");
        GameObject row = N("ChatFull/Root/View/Users/User");
        N("ChatFull/Root/View/Users/User/BG");
        T("ChatFull/Root/View/Users/User/Name");
        C<Image>("ChatFull/Root/View/Users/User/Rank");
        C<Button>("ChatFull/Root/View/Users/User");
        // The user-row template holds a BG node, a Name text, a Rank image and a Button on the row
        // itself.
        F(users, "_Template", row);

        F(C<UIChatView>("ChatView/Root"), "_Template", ChatLine("ChatView/Root/Line"));
    }

    static GameObject ChatLine(string path)
    {
        T(path + "/Name");
        T(path + "/Text");
        C<Image>(path + "/Rank");
        // The T and C calls already created the line node as their parent; N returns that cached
        // object.
        return N(path);
    }

    /// <summary>
    /// Sets the same four field names by reflection on any component type, so both UserProfile and
    /// BotProfile must declare _Avatar, _TextName, _TextRep and _RankSign.
    /// </summary>
    static void Profile<P>(string path) where P : Component
    {
        P p = C<P>(path);
        F(p, "_Avatar", C<Image>(path + "/Avatar"));
        F(p, "_TextName", T(path + "/Name"));
        F(p, "_TextRep", T(path + "/Rep"));
        F(p, "_RankSign", C<Image>(path + "/Rank"));
    }

    static void BuildBattle()
    {
        BattleManager manager = C<BattleManager>("BattleControl");
        BattleControl control = C<BattleControl>("BattleControl");
        AIBattleControl ai = C<AIBattleControl>("BattleControl");
        manager._CountDown = C<Image>("BattleControl/CountDown/Number");
        N("BattleControl/RootTutor");

        control._Wand = N("BattleControl/Wand");
        // Both wands' Magic run in battle mode; only the enemy's is marked _IsBack.
        C<Magic>("BattleControl/Wand/Root")._BattleMode = true;
        ai._Wand = N("BattleControl/EnemyWand");
        Magic enemy_magic = C<Magic>("BattleControl/EnemyWand/Root");
        enemy_magic._BattleMode = true;
        enemy_magic._IsBack = true;
        // Loads one of the wand prefabs registered under "Wand/" plus a WandDB name, so it is
        // there only if a WandDB entry is named Wand1.
        GameObject model = UnityEngine.Object.Instantiate(Resources.Load("Wand/Wand1")) as GameObject;
        model.transform.SetParent(enemy_magic.transform);

        Player user = BattlePlayer("User", "BattleControl/Wand/Root");
        Player enemy = BattlePlayer("Enemy", "BattleControl/EnemyWand/Root");
        // Each player targets the other.
        user._Target = enemy;
        enemy._Target = user;
        control._Player = user;
        ai._Player = enemy;

        Profile<UserProfile>("UserProfile");
        Profile<BotProfile>("BotProfile");
    }

    static Player BattlePlayer(string path, string wand)
    {
        Player p = C<Player>(path);
        p._SpellName = T(path + "/SpellName");
        // The spell name, like the casting text below, starts hidden.
        p._SpellName.gameObject.SetActive(false);
        p._StartSpell = N(path + "/StartSpell");
        p._GHp = C<Slider>(path + "/Hp");
        p._GSt = C<Slider>(path + "/St");
        p._GCd = C<Slider>(path + "/Cd");
        p._CSt = C<Image>(path + "/St/Fill");
        p._CCd = C<Image>(path + "/Cd/Fill");
        p._Avatar = N(path + "/Avatar");
        p._Wand = N(wand);
        Text casting = T(path + "/Casting");
        casting.gameObject.SetActive(false);
        F(p, "_CastingName", casting);
        return p;
    }

    // ---- prefabs the scripts load through Resources
    static GameObject Child(GameObject parent, string path)
    {
        // Unlike N, nothing is cached, so each segment is created new and nested under the
        // previous one: "rot/node" gives rot under the parent and node under rot. The deepest node
        // is returned.
        foreach (string name in path.Split('/')) {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            parent = go;
        }
        return parent;
    }

    static void RegisterPrefabs()
    {
        EngineHost.CreatePrefab("GAv3").AddComponent<GoogleAnalyticsV3>();
        EngineHost.CreatePrefab("GAds").AddComponent<Admob>();
        for (int i = 0; i < WandDB.db.Count; ++i) {
            // Every wand prefab gets a "point0" child.
            Child(EngineHost.CreatePrefab("Wand/" + WandDB.db[i].name), "point0");
        }
        EngineHost.CreatePrefab("Magic/Cast");
        for (int i = 0; i < MagicDB.db.Count; ++i) {
            MagicDB.MagicEntry en = MagicDB.db[i];
            GameObject go = EngineHost.CreatePrefab("Magic/" + en.prefab);
            go.AddComponent<MagicBehaviour>();
            // The clip is named after the prefab with spaces turned into underscores, for example
            // "Fire Ball" becomes "Fire_Ball", and lasts one second.
            go.AddComponent<AudioSource>().clip = Clip(en.prefab.Replace(' ', '_'), 1f);
            // Only BATTLE-type spells get a VibrateBehaviour.
            if (en.type == MagicDB.MagicType.BATTLE) {
                go.AddComponent<VibrateBehaviour>();
            }
        }
        Child(EngineHost.CreatePrefab("expel"), "rot/node");
        EngineHost.CreatePrefab("Gesture").AddComponent<Animator>();
        foreach (string s in new[] { "tick", "tick2", "start" }) {
            // The three sounds are half-second clips, loaded by path under "Sound/".
            EngineHost.RegisterResource("Sound/" + s, Clip(s, 0.5f));
        }
    }

    static AudioClip Clip(string name, float length)
    {
        // Only the name and length are set; the clip is given no sample data.
        return new AudioClip { name = name, length = length };
    }
}
