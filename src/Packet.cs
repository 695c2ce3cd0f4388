/*
 * Bridges a PacketManager connection to a Remote: connect and disconnect events are passed
 * straight on, and all game traffic travels as JSON text under packet id 0. SendData wraps a type
 * and a data body into a {"type","data"} envelope. RecvData, bound to id 0 by the constructor
 * through PacketMapper, decodes each incoming envelope and switches on its type to a parser. Each
 * parser copies fields from the "data" value into game types such as UserInfo, NameInfo or
 * BattleStatus and hands them to the matching Remote Do method; no parser keeps state beyond the
 * Remote reference.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using MiniJSON;
using System.Collections.Generic;

public class Packet : PacketManager
{
  public class Config
  {
    public string host;
    public int port;

    public Config(string h, int p) {
      host = h;
      port = p;
    }
  }

  /// <summary>
  /// Receiver for every decoded message and connection event; set once in the constructor.
  /// </summary>
  Remote _Remote;

  public Packet(Remote remote) {
    _Remote = remote;

    // Must run before any packet arrives, since RecvData is reached only through the entry this
    // registers at index 0.
    PacketMapper();
  }

  protected override void OnConnected() {
    _Remote.OnConnected();
  }

  protected override void OnDisconnected() {
    _Remote.OnDisconnected();
  }

  private void PacketMapper() {
    _Mapper[0] = RecvData;
  }

  /// <summary>
  /// The body is spliced in as is between braces, so callers pass the inner members of the data
  /// object already written as JSON: SendData("t", "\"a\":1") sends {"type":"t","data":{"a":1}}.
  /// BeginSend(0) uses the same id 0 that PacketMapper binds on the receive side.
  /// </summary>
  public void SendData(string type, string str) {
    var w = BeginSend(0);
    w.WriteString("{\"type\":\"" + type + "\",\"data\":{" + str + "}}");
    EndSend();
  }

  private void RecvData(int packet_id, PacketReader pr) {
    // Takes the whole packet body as bytes, then decodes it as UTF-8 JSON text.
    var data = pr.ReadData(pr.GetContentSize());
    pr.VerifyReadEnd();

    var str = Encoding.UTF8.GetString(data);
    var json = Json.Deserialize(str) as IDictionary;

    // Every message is an object whose string "type" picks the parser and whose "data" value
    // depends on that type: an object for most, a list for sc_battle_data, any value turned to
    // text for sc_msg_box, and ignored for sc_leave_battle and sc_battle_start.
    var type = json[ "type" ].ToString();
    var obj = json[ "data" ];

    switch (type)
    {
      case "sc_user_data":          RecvUserData(obj); break;
      case "sc_chat_data":          RecvChatData(obj); break;
      case "sc_chat":               RecvChat(obj); break;
      case "sc_update_reputation":  RecvUpdateReputation(obj); break;
      case "sc_update_learn_data":  RecvUpdateLearnData(obj); break;
      case "sc_update_wand":        RecvUpdateWand(obj); break;
      case "sc_room_data":          RecvRoomData(obj); break;
      case "sc_room_add":           RecvRoomAdd(obj); break;
      case "sc_room_remove":        RecvRoomRemove(obj); break;
      case "sc_room_update":        RecvRoomUpdate(obj); break;

      case "sc_battle_success":     RecvBattleSuccess(obj); break;
      case "sc_enter_battle":       RecvEnterBattle(obj); break;
      case "sc_leave_battle":       RecvLeaveBattle(obj); break;
      case "sc_battle_request":     RecvBattleRequest(obj); break;
      case "sc_battle_data":        RecvBattleData(obj); break;
      case "sc_battle_start":       RecvBattleStart(obj); break;
      case "sc_battle_spell":       RecvBattleSpell(obj); break;
      case "sc_battle_update_hp":   RecvBattleUpdateHP(obj); break;
      case "sc_battle_update_status": RecvBattleUpdateStatus(obj); break;
      case "sc_battle_hit":         RecvBattleHit(obj); break;
      case "sc_battle_expel":       RecvBattleExpel(obj); break;

      case "sc_friend_request":     RecvFriendRequest(obj); break;
      case "sc_friend_add":         RecvFriendAdd(obj); break;
      case "sc_friend_update":      RecvFriendUpdate(obj); break;
      case "sc_friend_delete":      RecvFriendDelete(obj); break;

      case "sc_user_info":          RecvUserInfo(obj); break;
      case "sc_msg_box":            RecvMSGBox(obj); break;

      // Types not listed reach RecvUnknow, which only prints the payload.
      default:                      RecvUnknow(obj); break;
    };
  }

  /// <summary>
  /// Builds the logged-in user's data from one object; reputation and the friend list travel beside
  /// it to DoUserData rather than inside User.Data. Numeric fields go through Convert.ToInt32,
  /// which turns a null value into 0 and rounds a fractional number, so 2.6 becomes 3, while a null
  /// string field throws when ToString is called on it.
  /// </summary>
  private void RecvUserData(object data) {
    var json = data as IDictionary;
    
    var d = new User.Data();
    d.login_type = json["login_type"].ToString();
    d.user_id = Convert.ToInt32(json["user_id"]);
    d.id = json["username"].ToString();
    d.first_name = json["name"].ToString();
    d.use_wand = Convert.ToInt32(json["use_wand"]);
    var reputation = Convert.ToInt32(json["reputation"]);
    d.learn_data = new Dictionary<string, GameData.Learn>();

    var learns = json["learn_data"] as IDictionary;
    // learn_data, permission and friend are each optional; a missing or non-object value leaves
    // the matching collection empty.
    if (learns != null)
    {
      foreach (DictionaryEntry entry in learns)
      {
        var node = entry.Value as IDictionary;
        var lv = Convert.ToInt32(node["level"]);
        var exp = Convert.ToInt32(node["exp"]);
        var wand = Convert.ToInt32(node["wand"]);
        var spell = Convert.ToInt32(node["spell"]);

        var learn = new GameData.Learn();
        learn.lv = lv;
        learn.exp = exp;

        // Learn entries are keyed by wand and spell, e.g. wand 2 and spell 5 give "wand2_spell5";
        // two entries with the same pair make Dictionary.Add throw, and the entry's own key in the
        // JSON is not used.
        var id = "wand" + wand + "_spell" + spell;
        d.learn_data.Add(id, learn);
      }
    }

    d.permission = new List<string>();
    var permission = json["permission"] as IDictionary;
    if (permission != null)
    {
      foreach (DictionaryEntry entry in permission)
      {
        // Only the keys of the permission object are kept; their values are ignored.
        var key = entry.Key.ToString();
        d.permission.Add(key);
      }
    }

    var friends = new List<UserInfo>();
    var friend_list = json["friend"] as IDictionary;
    if (friend_list != null)
    {
      // friend is an object whose values are friend records; its keys are ignored and the list
      // follows the dictionary's enumeration order.
      foreach (DictionaryEntry entry in friend_list)
      {
        var node = entry.Value as IDictionary;

        var friend = new UserInfo();
        friend.user_id = Convert.ToInt32(node["user_id"]);
        friend.login_type = node["login_type"].ToString();
        friend.username = node["username"].ToString();
        friend.name = node["name"].ToString();
        friend.reputation = Convert.ToInt32(node["reputation"]);

        friends.Add(friend);
      }
    }

    _Remote.DoUserData(d, reputation, friends);
  }

  private void RecvChatData(object data) {
    var json = data as IDictionary;

    var chat_list = new List<UIChat.ChatData>();
    // history is a list, unlike the object-shaped collections in RecvUserData; a missing list
    // sends an empty chat list.
    var history = json["history"] as List<object>;
    if (history != null)
    {
      for (var i = 0; i < history.Count; i++)
      {
        var node = history[i] as IDictionary;
        var chat = new UIChat.ChatData();
        chat.user_id = Convert.ToInt32(node["user_id"]);
        chat.name = node["name"].ToString();
        chat.reputation = Convert.ToInt32(node["reputation"]);
        chat.channel = Convert.ToInt32(node["channel"]);
        chat.message = node["msg"].ToString();

        chat_list.Add(chat);
      }
    }

    _Remote.DoChatData(chat_list);
  }

  private void RecvChat(object data) {
    var json = data as IDictionary;

    var user_id = Convert.ToInt32(json["user_id"]);
    var name = json["name"].ToString();
    var reputation = Convert.ToInt32(json["reputation"]);
    var channel = Convert.ToInt32(json["channel"]);
    var message = json["msg"].ToString();

    _Remote.DoChat(user_id, name, reputation, channel, message);
  }

  private void RecvUpdateReputation(object data) {
    var json = data as IDictionary;
    var reputation = Convert.ToInt32(json["reputation"]);
    _Remote.DoUpdateReputation(reputation);
  }

  private void RecvUpdateLearnData(object data) {
    var json = data as IDictionary;
    var lv = Convert.ToInt32(json["level"]);
    var exp = Convert.ToInt32(json["exp"]);
    var wand = Convert.ToInt32(json["wand"]);
    var spell = Convert.ToInt32(json["spell"]);
    _Remote.DoUpdateLearnData(lv, exp, wand, spell);
  }

  private void RecvUpdateWand(object data) {
    var json = data as IDictionary;
    var wand = Convert.ToInt32(json["wand"]);
    _Remote.DoUpdateWand(wand);
  }

  private void RecvRoomData(object data) {
    var json = data as IDictionary;

    var list = new List<NameInfo>();
    // room is a list of name records; an absent list yields an empty room.
    var room_list = json["room"] as List<object>;
    if (room_list != null)
    {
      for (var i = 0; i < room_list.Count; i++)
      {
        var info = new NameInfo();

        var node = room_list[i] as IDictionary;
        info.user_id = Convert.ToInt32(node["user_id"]);
        info.name = node["name"].ToString();
        info.reputation = Convert.ToInt32(node["reputation"]);

        list.Add(info);
      }
    }

    _Remote.DoRoomData(list);
  }

  /// <summary>
  /// Add and update read the same three fields; only the Remote call differs.
  /// </summary>
  private void RecvRoomAdd(object data) {
    var json = data as IDictionary;

    var info = new NameInfo();
    info.user_id = Convert.ToInt32(json["user_id"]);
    info.name = json["name"].ToString();
    info.reputation = Convert.ToInt32(json["reputation"]);

    _Remote.DoRoomAdd(info);
  }

  private void RecvRoomRemove(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    _Remote.DoRoomRemove(user_id);
  }

  private void RecvRoomUpdate(object data) {
    var json = data as IDictionary;

    var info = new NameInfo();
    info.user_id = Convert.ToInt32(json["user_id"]);
    info.name = json["name"].ToString();
    info.reputation = Convert.ToInt32(json["reputation"]);

    _Remote.DoRoomUpdate(info);
  }

  private void RecvBattleSuccess(object data) {
    var json = data as IDictionary;
    var enemy_win = Convert.ToInt32(json["enemy_win"]);
    var reward = Convert.ToInt32(json["reward"]);

    _Remote.DoBattleSuccess(enemy_win, reward);
  }

  private void RecvEnterBattle(object data) {
    var json = data as IDictionary;
    var mode = json["mode"].ToString();
    var user_id = Convert.ToInt32(json["user_id"]);

    _Remote.DoEnterBattle(mode, user_id);
  }

  /// <summary>
  /// The payload is ignored; receiving the message alone triggers the leave.
  /// </summary>
  private void RecvLeaveBattle(object data) {
    _Remote.DoLeaveBattle();
  }

  private void RecvBattleRequest(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    var name = json["name"].ToString();

    _Remote.DoBattleRequest(user_id, name);
  }

  private void RecvBattleData(object data) {
    var list = new List<BattleUserData>();
    // Here data itself is the list of fighters rather than an object wrapping it; each entry
    // combines an info record, hp and st stats, and a status read by ReadBattleStatus.
    var users = data as List<object>;

    if (users != null)
    {
      for (int i = 0; i < users.Count; i++)
      {
        var user = new BattleUserData();

        var node = users[i] as IDictionary;

        user.user_id = Convert.ToInt32(node["user_id"]);

        var info = node["info"] as IDictionary;
        user.info = new UserInfo();
        user.info.user_id = Convert.ToInt32(info["user_id"]);
        user.info.login_type = info["login_type"].ToString();
        user.info.username = info["username"].ToString();
        user.info.name = info["name"].ToString();
        user.info.reputation = Convert.ToInt32(info["reputation"]);

        var stats = node["stats"] as IDictionary;
        user.stats = new User.Stats();
        user.stats.hp = Convert.ToInt32(stats["hp"]);
        user.stats.hp_max = Convert.ToInt32(stats["hp_max"]);
        user.stats.st = Convert.ToInt32(stats["st"]);
        user.stats.st_max = Convert.ToInt32(stats["st_max"]);

        user.status = ReadBattleStatus(node["status"]);

        list.Add(user);
      }
    }

    _Remote.DoBattleData(list);
  }

  private void RecvBattleStart(object data) {
    _Remote.DoBattleStart();
  }

  private void RecvBattleSpell(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    var spell_id = Convert.ToInt32(json["spell_id"]);

    _Remote.DoBattleSpell(user_id, spell_id);
  }

  private void RecvBattleUpdateHP(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    var hp = Convert.ToInt32(json["hp"]);

    _Remote.DoBattleUpdateHP(user_id, hp);
  }

  /// <summary>
  /// Shared by sc_battle_data and sc_battle_update_status; rates and times are read as floats
  /// through Convert.ToSingle, so both whole and fractional JSON numbers fit.
  /// </summary>
  private BattleStatus ReadBattleStatus(object obj) {
    var s = obj as IDictionary;

    var status = new BattleStatus();
    status.stun_time = Convert.ToSingle(s["stun_time"]);
    status.def_rate = Convert.ToSingle(s["def_rate"]);
    status.def_time = Convert.ToSingle(s["def_time"]);
    status.reflect_rate = Convert.ToSingle(s["reflect_rate"]);
    status.reflect_time = Convert.ToSingle(s["reflect_time"]);

    return status;
  }

  private void RecvBattleUpdateStatus(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    var status = ReadBattleStatus(json["status"]);

    _Remote.DoBattleUpdateStatus(user_id, status);
  }

  private void RecvBattleHit(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    var damage = Convert.ToInt32(json["damage"]);

    _Remote.DoBattleHit(user_id, damage);
  }

  private void RecvBattleExpel(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);

    _Remote.DoBattleExpel(user_id);
  }

  private void RecvFriendRequest(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    var name = json["name"].ToString();

    _Remote.DoFriendRequest(user_id, name);
  }

  /// <summary>
  /// Reads the same five fields as a friend entry in sc_user_data and as RecvUserInfo.
  /// </summary>
  private void RecvFriendAdd(object data) {
    var json = data as IDictionary;

    var info = new UserInfo();
    info.user_id = Convert.ToInt32(json["user_id"]);
    info.login_type = json["login_type"].ToString();
    info.username = json["username"].ToString();
    info.name = json["name"].ToString();
    info.reputation = Convert.ToInt32(json["reputation"]);

    _Remote.DoFriendAdd(info);
  }

  private void RecvFriendUpdate(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);
    var reputation = Convert.ToInt32(json["reputation"]);
    _Remote.DoFriendUpdate(user_id, reputation);
  }

  private void RecvFriendDelete(object data) {
    var json = data as IDictionary;
    var user_id = Convert.ToInt32(json["user_id"]);

    _Remote.DoFriendDelete(user_id);
  }

  private void RecvUserInfo(object data) {
    var json = data as IDictionary;
    var info = new UserInfo();
    info.user_id = Convert.ToInt32(json["user_id"]);
    info.login_type = json["login_type"].ToString();
    info.username = json["username"].ToString();
    info.name = json["name"].ToString();
    info.reputation = Convert.ToInt32(json["reputation"]);

    _Remote.DoUserInfo(info);
  }

  /// <summary>
  /// Passes the whole data value as text, so the message itself is expected as the data value.
  /// </summary>
  private void RecvMSGBox(object data) {
    _Remote.DoMSGBox(data.ToString());
  }

  private void RecvUnknow(object data) {
    MonoBehaviour.print("Unknow Packet " + data.ToString());
  }
}
