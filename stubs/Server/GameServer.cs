// Stand-in for the game's server: TCP on 127.0.0.1 in the game's wire format (4-byte little-endian
// content length, 4-byte little-endian packet id, then JSON {"type", "data"}), many clients at once,
// everything in memory: users, lobby chat, friends, bot battle rewards and player duels. Spells,
// stats, damage and rewards come from the game's own rules (MagicDB, StatsManager).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Each accepted connection gets its own background thread that reads an 8-byte header, takes its
/// first four bytes as the JSON length, and passes the type and data to Handle under the one lock,
/// so account, chat, friend and duel state is changed by one thread at a time. Accounts are keyed
/// by login type and username, numbered in order of creation from 1, and Find turns an id back into
/// a list position. A logged-in Client and its Account point at each other; logging in to an
/// account that is already connected closes the older connection, and every closed connection runs
/// Leave, which ends that user's duel and tells the others the user left. Requests other than
/// cs_login are dropped until the connection has logged in. A duel starts when the challenged
/// player accepts, spells count once both sides have sent cs_battle_ready, and a spell that brings
/// one side's hp to 0 ends it: the winner gains the StatsManager reward and the loser loses the
/// same amount, but never more than they have.
/// </summary>
public class GameServer
{
    class Client
    {
        public TcpClient tcp;
        public Account user;
    }

    class Account
    {
        public int id, rep, wand = 1, hp;
        public string login_type, username, name;
        public Dictionary<string, object> learn = new Dictionary<string, object>();
        public HashSet<int> friends = new HashSet<int>();
        public Client client;
        public Account duel_from, friend_from, enemy;
        public bool ready;
        public double stun_end, def_rate, def_end, reflect_rate, reflect_end;
    }

    readonly TcpListener _Listener;
    readonly object _Lock = new object();
    readonly Dictionary<string, Account> _Accounts = new Dictionary<string, Account>();
    readonly List<Account> _ById = new List<Account>();
    readonly List<object> _History = new List<object>();
    readonly List<Client> _Clients = new List<Client>();
    readonly Stopwatch _Clock = Stopwatch.StartNew();

    public int Port { get; }

    public GameServer(int port)
    {
        _Listener = new TcpListener(IPAddress.Loopback, port);
        _Listener.Start();
        Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
    }

    public void Start()
    {
        new Thread(() => {
            while (true)
            {
                Client c;
                try { c = new Client { tcp = _Listener.AcceptTcpClient() }; }
                catch (Exception) { return; }
                lock (_Lock) _Clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        _Listener.Stop();
        lock (_Lock) foreach (var c in _Clients.ToList()) c.tcp.Close();
    }

    void Serve(Client c)
    {
        try
        {
            var stream = c.tcp.GetStream();
            var head = new byte[8];
            while (true)
            {
                stream.ReadExactly(head, 0, 8);
                var content = new byte[BinaryPrimitives.ReadInt32LittleEndian(head)];
                stream.ReadExactly(content, 0, content.Length);
                using (var doc = JsonDocument.Parse(content))
                    lock (_Lock) Handle(c, doc.RootElement.GetProperty("type").GetString(), doc.RootElement.GetProperty("data"));
            }
        }
        catch (Exception) { }
        c.tcp.Close();
        lock (_Lock) { _Clients.Remove(c); Leave(c); }
    }

    void Send(Client c, string type, object data)
    {
        if (c == null) return;
        var content = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object> { { "type", type }, { "data", data } });
        var buf = new byte[8 + content.Length];
        BinaryPrimitives.WriteInt32LittleEndian(buf, content.Length);
        content.CopyTo(buf, 8);
        try { c.tcp.GetStream().Write(buf, 0, buf.Length); }
        catch (Exception) { c.tcp.Close(); }
    }

    IEnumerable<Account> Online { get { return _ById.Where(a => a.client != null); } }
    double Now { get { return _Clock.Elapsed.TotalSeconds; } }

    static int Int(JsonElement d, string key) { return (int)d.GetProperty(key).GetDouble(); }
    static string Str(JsonElement d, string key) { return d.GetProperty(key).GetString(); }
    // MagicStatus keeps its values private.
    static float Field(object o, string key) { return (float)o.GetType().GetField(key, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
    static bool Chance(double rate) { return Random.Shared.Next(10000) < rate * 100; }

    Account Find(int user_id) { return user_id >= 1 && user_id <= _ById.Count ? _ById[user_id - 1] : null; }
    static object Info(Account a) { return new { user_id = a.id, login_type = a.login_type, username = a.username, name = a.name, reputation = a.rep }; }
    static object Name(Account a) { return new { user_id = a.id, name = a.name, reputation = a.rep }; }
    double Rate(double rate, double end) { return Now < end ? rate : 0; }
    double Remain(double end) { return Math.Max(0, end - Now); }

    object Status(Account a)
    {
        return new { stun_time = Remain(a.stun_end), def_rate = Rate(a.def_rate, a.def_end), def_time = Remain(a.def_end),
            reflect_rate = Rate(a.reflect_rate, a.reflect_end), reflect_time = Remain(a.reflect_end) };
    }

    // The online target of a request, or null after telling the sender it is not online.
    Account Target(Client c, JsonElement d)
    {
        var a = Find(Int(d, "user_id"));
        if (a != null && a.client == null) Send(c, "sc_msg_box", a.name + " is not online.");
        return a != null && a.client != null ? a : null;
    }

    void Leave(Client c)
    {
        var u = c.user;
        c.user = null;
        if (u == null || u.client != c) return;
        u.client = null;
        EndDuel(u);
        foreach (var a in Online) Send(a.client, "sc_room_remove", new { user_id = u.id });
    }

    void Login(Client c, JsonElement d)
    {
        string login_type = Str(d, "login_type"), username = Str(d, "username"), name = Str(d, "name");
        Account u;
        if (!_Accounts.TryGetValue(login_type + "/" + username, out u))
        {
            u = new Account { id = _ById.Count + 1, login_type = login_type, username = username };
            _Accounts[login_type + "/" + username] = u;
            _ById.Add(u);
        }
        if (!string.IsNullOrEmpty(name)) u.name = name;
        else if (u.name == null) u.name = "Guest" + u.id;
        if (c.user != null) Leave(c);
        if (u.client != null) { var old = u.client; Leave(old); old.tcp.Close(); }
        foreach (var a in Online) Send(a.client, "sc_room_add", Name(u));
        u.client = c;
        c.user = u;
        Send(c, "sc_user_data", new { login_type = u.login_type, user_id = u.id, username = u.username, name = u.name, use_wand = u.wand,
            reputation = u.rep, learn_data = u.learn, permission = new { }, friend = u.friends.ToDictionary(f => f.ToString(), f => Info(Find(f))) });
        Send(c, "sc_chat_data", new { history = _History });
        Send(c, "sc_room_data", new { room = Online.Select(Name).ToList() });
    }

    void Handle(Client c, string type, JsonElement d)
    {
        if (type == "cs_login") { Login(c, d); return; }
        var u = c.user;
        if (u == null) return;
        Account a;
        switch (type)
        {
            case "cs_chat":
                var chat = new { user_id = u.id, name = u.name, reputation = u.rep, channel = Int(d, "channel"), msg = Str(d, "msg") };
                _History.Add(chat);
                if (_History.Count > 100) _History.RemoveAt(0);
                foreach (var o in Online) Send(o.client, "sc_chat", chat);
                break;
            case "cs_user_info":
                a = Find(Int(d, "user_id"));
                if (a != null) Send(c, "sc_user_info", Info(a));
                break;
            case "cs_update_learn_data":
                var learn = new { level = Int(d, "level"), exp = d.GetProperty("exp").GetDouble(), wand = Int(d, "wand"), spell = Int(d, "spell") };
                u.learn["wand" + learn.wand + "_spell" + learn.spell] = learn;
                Send(c, "sc_update_learn_data", learn);
                break;
            case "cs_update_wand":
                u.wand = Int(d, "wand");
                Send(c, "sc_update_wand", new { wand = u.wand });
                break;
            case "cs_enter_battle":
                Send(c, "sc_enter_battle", new { mode = Str(d, "mode"), user_id = Int(d, "user_id") });
                break;
            case "cs_leave_battle":
                EndDuel(u);
                Send(c, "sc_leave_battle", new { });
                break;
            case "cs_battle_success":
                int enemy_rep = Int(d, "enemy_rep"), enemy_win = Int(d, "enemy_win");
                Reward(u, enemy_win, enemy_win == 0 ? StatsManager.GetRepReward(u.rep, enemy_rep) : StatsManager.GetRepReward(enemy_rep, u.rep));
                break;
            case "cs_battle_request":
                a = Target(c, d);
                if (a == null) break;
                a.duel_from = u;
                Send(a.client, "sc_battle_request", new { user_id = u.id, name = u.name });
                break;
            case "cs_battle_accept":
                a = u.duel_from;
                u.duel_from = null;
                if (a == null) break;
                if (Int(d, "accept") != 1) Send(a.client, "sc_msg_box", u.name + " declined the duel.");
                else if (a.client == null) Send(c, "sc_msg_box", a.name + " is not online.");
                else StartDuel(a, u);
                break;
            case "cs_battle_ready":
                u.ready = true;
                if (u.enemy == null || !u.enemy.ready) break;
                Send(c, "sc_battle_start", new { });
                Send(u.enemy.client, "sc_battle_start", new { });
                break;
            case "cs_battle_spell":
                Spell(u, Int(d, "spell_id"));
                break;
            case "cs_friend_request":
                a = Target(c, d);
                if (a == null) break;
                a.friend_from = u;
                Send(a.client, "sc_friend_request", new { user_id = u.id, name = u.name });
                break;
            case "cs_friend_accept":
                a = u.friend_from;
                u.friend_from = null;
                if (a == null) break;
                if (Int(d, "accept") != 1) { Send(a.client, "sc_msg_box", u.name + " declined to be friends."); break; }
                u.friends.Add(a.id);
                a.friends.Add(u.id);
                Send(c, "sc_friend_add", Info(a));
                Send(a.client, "sc_friend_add", Info(u));
                break;
            case "cs_friend_delete":
                a = Find(Int(d, "user_id"));
                if (a == null) break;
                u.friends.Remove(a.id);
                a.friends.Remove(u.id);
                Send(c, "sc_friend_delete", new { user_id = a.id });
                Send(a.client, "sc_friend_delete", new { user_id = u.id });
                break;
        }
    }

    // enemy_win 0: u won and gains the reward; otherwise u lost it (never below 0).
    void Reward(Account u, int enemy_win, int reward)
    {
        if (enemy_win == 0) u.rep += reward;
        else { reward = Math.Min(reward, u.rep); u.rep -= reward; }
        Send(u.client, "sc_battle_success", new { enemy_win = enemy_win, reward = reward });
        Send(u.client, "sc_update_reputation", new { reputation = u.rep });
        foreach (var a in Online)
        {
            if (a.friends.Contains(u.id)) Send(a.client, "sc_friend_update", new { user_id = u.id, reputation = u.rep });
            Send(a.client, "sc_room_update", Name(u));
        }
    }

    void StartDuel(Account a, Account b)
    {
        EndDuel(a);
        EndDuel(b);
        a.enemy = b;
        b.enemy = a;
        var list = new List<object>();
        foreach (var x in new[] { a, b })
        {
            x.ready = false;
            x.stun_end = x.def_end = x.reflect_end = 0;
            var stats = new User.Stats();
            StatsManager.BuildStats(stats, x.rep);
            x.hp = (int)stats.hp_max;
            list.Add(new { user_id = x.id, info = Info(x), stats = new { hp = x.hp, hp_max = stats.hp_max, st = stats.st_max, st_max = stats.st_max }, status = Status(x) });
        }
        foreach (var x in new[] { a, b })
        {
            Send(x.client, "sc_battle_data", list);
            Send(x.client, "sc_enter_battle", new { mode = "online", user_id = x.enemy.id });
        }
    }

    void EndDuel(Account u)
    {
        if (u.enemy != null) { u.enemy.enemy = null; u.enemy.ready = false; }
        u.enemy = null;
        u.ready = false;
    }

    void SendBoth(Account u, string type, object data)
    {
        Send(u.client, type, data);
        Send(u.enemy.client, type, data);
    }

    // As Player.Attack: a reflecting side may turn the spell back onto its caster; the attack is
    // StatsManager's, lessened by the hit side's defence; each action falls on its side.
    void Spell(Account u, int spell_id)
    {
        var e = u.enemy;
        if (e == null || !u.ready || !e.ready) return;
        SendBoth(u, "sc_battle_spell", new { user_id = u.id, spell_id = spell_id });
        var en = MagicDB.Get(spell_id);
        if (en == null) return;
        var t = Chance(Rate(e.reflect_rate, e.reflect_end)) ? u : e;
        var caster = t == e ? u : e;
        if (en.power > 0)
        {
            var dmg = Math.Max(0, (int)Math.Round(StatsManager.GetDamage(StatsManager.GetAttack(en.power, u.rep), (float)Rate(t.def_rate, t.def_end))));
            t.hp = Math.Max(0, t.hp - dmg);
            SendBoth(u, "sc_battle_hit", new { user_id = t.id, damage = dmg });
            SendBoth(u, "sc_battle_update_hp", new { user_id = t.id, hp = t.hp });
        }
        if (en.action != null)
            foreach (var s in en.action)
            {
                var x = s is DefendStatus || s is ReflectStatus ? caster : t;
                if (s is StunStatus && Chance(Field(s, "_Rate")) && !Chance(Rate(t.def_rate, t.def_end))) t.stun_end = Now + Field(s, "_Time");
                else if (s is DefendStatus) { caster.def_rate = Field(s, "_Def"); caster.def_end = Now + Field(s, "_Time"); }
                else if (s is ReflectStatus) { caster.reflect_rate = Field(s, "_Rate"); caster.reflect_end = Now + Field(s, "_Time"); }
                else if (s is ExpelStatus && !Chance(Rate(t.def_rate, t.def_end)))
                {
                    SendBoth(u, "sc_battle_expel", new { user_id = t.id });
                    t.stun_end = Now + 2;
                }
                else continue;
                SendBoth(u, "sc_battle_update_status", new { user_id = x.id, status = Status(x) });
            }
        if (t.hp > 0) return;
        var w = t == u ? e : u;
        var reward = StatsManager.GetRepReward(w.rep, t.rep);
        EndDuel(u);
        Reward(w, 0, reward);
        Reward(t, 1, reward);
    }
}
