/*
 * Holds one player's profile data, learn progress for each wand and spell pair, the selected wand
 * and spell, reputation, move controls and combat stats. Static factories build the local user
 * (NewConsoleUser, then LoadDataOnline or LoadDataOffline), bots and remote opponents; each path
 * ends by filling its own fields. Learn entries are keyed by strings built from the wand and spell
 * ids. The cur_wand, cur_spell, rep and SetMoveControl writes save to GameData or report to Main
 * each time they run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class User {
    /// <summary>
    /// Profile fields plus learn_data, which only the load methods fill; remote users leave it
    /// unset.
    /// </summary>
    public class Data {
        public string login_type;
        public int user_id;
        public string id;
        public string first_name;
        public string middle_name;
        public string last_name;
        public string gender;
        public Texture avatar;
        public Dictionary<string, GameData.Learn> learn_data;
        public List<string> permission;
        public int use_wand;
    }

    public class Stats {
        public float hp;
        public float hp_max;
        public float st;
        public float st_max;
    }

    public User(Data d) {
        _Data = d;
        _Stats = new Stats();
    }

    public GameData.Learn GetCurLearn()
    {
        return GetLearn(_CurWand, _CurSpell);
    }

    public GameData.Learn GetLearn(int wand, int spell)
    {
        // Wand 2 and spell 5 give the key "wand2_spell5", and an absent key returns null.
        string key = "wand" + wand + "_spell" + spell;
        GameData.Learn info;
        if (_Data.learn_data.TryGetValue(key, out info))
        {
            return info;
        }
        return null;
    }

    public void UpdateAndSaveLearn(GameData.Learn d)
    {
        if (Main.instance.IsOnline())
        {
            // InvariantCulture keeps exp written with a dot, such as 1.5, so the JSON stays
            // parseable under any locale. Online, the local copy is not changed here.
            string data = string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"level\":{0},\"exp\":{1},\"wand\":{2},\"spell\":{3}", d.lv, d.exp, _CurWand, _CurSpell);
            TCP.GetRemote().GetPacket().SendData("cs_update_learn_data", data);
        }
        else {
            UpdateLearn(d.lv, d.exp, _CurWand, _CurSpell);
            // save offline
            GameData.SaveLearn(_CurWand, _CurSpell, d.lv, d.exp);
        }
    }

    /// <summary>
    /// The pair must exist in learn_data, because the result of GetLearn is used without a null
    /// check.
    /// </summary>
    public void UpdateLearn(int level, float exp, int wand, int spell)
    {
        GameData.Learn d = GetLearn(wand, spell);
        d.exp = exp;
        d.lv = level;

        // Find only returns an active object, so the display refresh is skipped when no Control is
        // present.
        GameObject obj = GameObject.Find("Control");
        if (obj != null) {
            Control c = obj.GetComponent<Control>();
            c.UpdateDisplayInfo();
        }
    }

    public void UpdateWand(int wand) {
        cur_wand = wand;

        GameObject obj = GameObject.Find("Control");
        if (obj != null)
        {
            Control c = obj.GetComponent<Control>();
            c.UpdateSelectWand(wand);
        }
    }

    public int cur_wand
    {
        set
        {
            // Each assignment saves the choice. The load methods assign _CurWand and _CurSpell
            // directly, so loading writes nothing back.
            _CurWand = value;
            GameData.SaveSelectWand(_CurWand);
        }
        get
        {
            return _CurWand;
        }
    }

    public int cur_spell
    {
        set
        {
            _CurSpell = value;
            GameData.SaveSelectSpell(_CurSpell);
        }
        get
        {
            return _CurSpell;
        }
    }

    public int rep
    {
        get
        {
            return _Rep;
        }
        set
        {
            _Rep = value;
            // Negative values clamp to zero, so -5 becomes 0. Every assignment then rebuilds stats
            // and reports the value to the leaderboard and the rank achievement.
            if (_Rep < 0)
            {
                _Rep = 0;
            }

            StatsManager.BuildStats(_Stats, _Rep);
            Main.instance.GPGS().SendLeaderboard(_Rep, "YOUR_LEADERBOARD_ID");
            Main.instance.UpdateRankAchievement(_Rep);
        } 
    }

    public int[] move_control {
        get {
            return _MoveControl;
        }
    }

    public int GetMoveControl(int spell_id) {
        // A linear search that returns the slot holding spell_id, or -1.
        for (int i = 0; i < _MoveControl.Length; ++i) {
            if (_MoveControl[i] == spell_id) {
                return i;
            }
        }
        return -1;
    }

    public void SetMoveControl(int control, int spell_id) {
        int id = GetMoveControl(spell_id);
        // The spell's old slot is cleared to 0 first, so one spell never sits in two slots. With
        // {2,19,10,11}, SetMoveControl(0,10) gives {10,19,0,11}; a control of -1 only clears.
        if (id != -1) {
            _MoveControl[id] = 0;
        }

        if (control != -1) {
            _MoveControl[control] = spell_id;
        }

        GameData.SaveMoveControl(_MoveControl);
    }

    public static User NewConsoleUser(User.Data d) {
        User user = new User(d);
        Main.instance._User = user;
        return user;
    }

    /// <summary>
    /// Pairs missing from the server data get an empty Learn, so GetLearn is non-null for every
    /// pair with positive ids. Ids of zero or below are skipped.
    /// </summary>
    public void LoadDataOnline() {
        // local data
        for (int i = 0; i < WandDB.db.Count; ++i) {
            WandDB.WandEntry wandEntry = WandDB.db[i];
            if (wandEntry.id <= 0)
                continue;

            for (int j = 0; j < MagicDB.db.Count; ++j) {
                MagicDB.MagicEntry spellEntry = MagicDB.db[j];
                if (spellEntry.id <= 0)
                    continue;

                string key = "wand" + wandEntry.id + "_spell" + spellEntry.id;

                GameData.Learn info;
                if (!_Data.learn_data.TryGetValue(key, out info))
                {
                    // add empty
                    _Data.learn_data.Add(key, new GameData.Learn());
                }
            }
        }

        // The server's wand becomes current without being saved locally.
        _CurWand = _Data.use_wand;

        LoadData();
    }

    public void LoadDataOffline() {
        // Offline, the dictionary is rebuilt entirely from saved GameData for each pair.
        _Data.learn_data = new Dictionary<string, GameData.Learn>();
        for (int i = 0; i < WandDB.db.Count; ++i)
        {
            WandDB.WandEntry wandEntry = WandDB.db[i];
            if (wandEntry.id <= 0)
                continue;

            for (int j = 0; j < MagicDB.db.Count; ++j)
            {
                MagicDB.MagicEntry spellEntry = MagicDB.db[j];

                // Ignore 0 id entry
                if (spellEntry.id <= 0)
                    continue;

                GameData.Learn info = GameData.LoadLearn(wandEntry.id, spellEntry.id);
                string key = "wand" + wandEntry.id + "_spell" + spellEntry.id;
                _Data.learn_data.Add(key, info);
            }
        }
        _CurWand = GameData.LoadSelectWand();

        LoadData();
    }

    /// <summary>
    /// Shared final step of both local loads: it restores the spell and move controls and builds
    /// stats from the current _Rep.
    /// </summary>
    void LoadData()
    {
        _CurSpell = GameData.LoadSelectSpell();
        _MoveControl = GameData.LoadMoveControl();
        StatsManager.BuildStats(_Stats, _Rep);
    }

    public static User NewBotUser(string login_type, string id, string name, int rep) {
        User botUser = new User(new Data() { id = id, login_type=login_type, first_name= name });
        botUser.LoadDataBot(rep);
        return botUser;
    }

    void LoadDataBot(int rep)
    {
        _Data.learn_data = new Dictionary<string, GameData.Learn>();

        for (int i = 0; i < WandDB.db.Count; ++i)
        {
            WandDB.WandEntry wandEntry = WandDB.db[i];

            if (wandEntry.id <= 0)
                continue;

            for (int j = 0; j < MagicDB.db.Count; ++j)
            {
                MagicDB.MagicEntry spellEntry = MagicDB.db[j];

                // Ignore 0 id entry
                if (spellEntry.id <= 0)
                    continue;
                
                GameData.Learn info = new GameData.Learn();
                // Every pair gets the same level, derived from the bot's rep, with zero exp.
                info.lv = StatsManager.GetLearnLevel(rep);
                info.exp = 0;
                string key = "wand" + wandEntry.id + "_spell" + spellEntry.id;
                _Data.learn_data.Add(key, info);
            }
        }

        _CurWand = 1;
        _CurSpell = 1;
        _Rep = rep;

        // Range(0,2) returns 0 or 1, so the last slot is 13 or 11 with equal chance.
        int rn = UnityEngine.Random.Range(0,2);
        int robo = (rn == 1) ? 13 : 11;
        _MoveControl = new int[] { 2, 19, 10, robo };

        StatsManager.BuildStats(_Stats, _Rep);
    }

    public static User NewRemoteUser(string login_type, string id, string name, int rep, Stats stats)
    {
        User curUser = new User(new Data() { id = id, login_type = login_type, first_name = name });
        curUser.LoadDataRemote(rep, stats);
        return curUser;
    }

    void LoadDataRemote(int rep, Stats stats)
    {
        // Remote users keep only rep and the given Stats object, which is used as is rather than
        // rebuilt; learn data and move controls stay unset.
        _Rep = rep;
        _Stats = stats;
    }

    /// <summary>
    /// One texture shared by every User; UserProfile.UpdateAvatar stores each loaded avatar here.
    /// </summary>
    public static Texture _CacheAvatar = null;

    public Data _Data;
    public Stats _Stats;
    int _Rep;
    int[] _MoveControl;
    int _CurWand = 1;
    int _CurSpell = 1;
}
