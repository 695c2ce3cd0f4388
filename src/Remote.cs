/*
 * Turns server messages into client state and UI changes, and tracks the connection lifecycle
 * around a Packet that it creates and hands a reference to itself. Connect and Disconnect move the
 * state to an in-between value and pass the call to the Packet; OnConnected and OnDisconnected set
 * the final value. The public Do* handlers read and write state shared on Main.instance, such as
 * the current user, friend list, room name list and remote battle, and refresh only the UI panels
 * that are open. The battle event handlers need DoBattleData to have stored a BattleData and need
 * a "BattleControl" object in the scene; without either they return without doing anything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using LitJson;


public class Remote {
    /// <summary>
    /// Normal cycle: DISCONNECTED goes to CONNECTING through Connect, then to CONNECTED through
    /// OnConnected, then to DISCONNECTING through Disconnect, then back to DISCONNECTED through
    /// OnDisconnected.
    /// </summary>
    enum State {
        DISCONNECTED,
        DISCONNECTING,
        CONNECTED,
        CONNECTING
    }

    State _State;
    Packet _Packet;

    public Remote() {
        _Packet = new Packet( this );
        _State = State.DISCONNECTED;
    }

    public Packet GetPacket() {
        return _Packet;
    }

    /// <summary>
    /// Does nothing unless fully disconnected, so a second call while CONNECTING or CONNECTED does
    /// not open another connection.
    /// </summary>
    public void Connect( string host, int port ) {
        if( _State != State.DISCONNECTED ) return;
        _State = State.CONNECTING;
        _Packet.Connect( host, port );
    }

    /// <summary>
    /// Does nothing unless CONNECTED, so a call during CONNECTING does not cancel the attempt.
    /// </summary>
    public void Disconnect() {
        if( _State != State.CONNECTED ) return;
        _State = State.DISCONNECTING;
        _Packet.Disconnect();
    }

    /// <summary>
    /// Sets the state without checking the current one, so it also applies after a Disconnect
    /// request.
    /// </summary>
    public void OnConnected() {
        _State = State.CONNECTED;
    }

    public void OnDisconnected() {
        _State = State.DISCONNECTED;
    }



    public bool Disconnected() {
        return( _State == State.DISCONNECTED );
    }

    /// <summary>
    /// True only when both the Packet's own flag and this object's state agree, so it stays false
    /// until OnConnected has run, even if the socket is up.
    /// </summary>
    public bool Connected() {
        return( _Packet.Connected && _State == State.CONNECTED );
    }

    /// <summary>
    /// Reads only the Packet's flag and ignores _State, so it can be true while the state still
    /// says CONNECTING.
    /// </summary>
    public bool ConnectFailed() {
        return( _Packet.Failed );
    }

    public void ProcessEvents() {
        _Packet.ProcessEvents();
    }

    /// <summary>
    /// The friend list is stored before Login.LoginSuccess runs, so anything that handler reads
    /// from Main.instance.friend already sees the new list.
    /// </summary>
    public void DoUserData( User.Data data, int reputation, List<UserInfo> friend ) {
        MonoBehaviour.print( data.id + "/" + reputation );

        Main.instance.friend = friend;

        Login.LoginSuccess(data.login_type, data, reputation);
    }

    public void DoChatData( List<UIChat.ChatData> chat_data ) {
        for( int i = 0; i < chat_data.Count; i++ ) {
            Main.instance.AddChat( chat_data[ i ].user_id, chat_data[ i ].name, chat_data[ i ].reputation, chat_data[ i ].channel, chat_data[ i ].message );
        }
    }

    public void DoChat( int user_id, string name, int reputation, int channel, string msg ) {
        Main.instance.AddChat( user_id, name, reputation, channel, msg );
    }

    public void DoMSGBox( string message ) {

        MSGBox.Open(MSGBox.Type.OK, message, null, null);
    }

    /// <summary>
    /// Ignored before a user exists. Otherwise it stores the value and asks every UserProfile in
    /// the loaded scenes to redraw its reputation.
    /// </summary>
    public void DoUpdateReputation(int reputation ) {
        var user = Main.instance._User;
        if( user == null ) return;

        user.rep = reputation;

        var objs = GameObject.FindObjectsOfType<UserProfile>();
        foreach (var obj in objs) obj.UpdateRep();
    }

    public void DoUpdateLearnData( int level, int exp, int wand, int spell ) {
        var user = Main.instance._User;
        if( user == null ) return;

        user.UpdateLearn( level, exp, wand, spell );
    }

    public void DoUpdateWand( int wand ) {
        var user = Main.instance._User;
        if( user == null ) return;

        user.UpdateWand( wand );
    }

    /// <summary>
    /// Stores the given list itself, not a copy. DoRoomAdd and DoRoomRemove later change this same
    /// list in place.
    /// </summary>
    public void DoRoomData( List<NameInfo> name_info ) {
        Main.instance.name_info = name_info;
    }

    /// <summary>
    /// Skips any user_id that is already listed, so a repeated add leaves the list and the chat
    /// user panel unchanged.
    /// </summary>
    public void DoRoomAdd( NameInfo info ) {
        var name_info = Main.instance.GetNameInfo( info.user_id );
        if( name_info != null ) return;

        Main.instance.name_info.Add( info );

        var chat_users = Main.instance.GetUIChatUsers();
        if( chat_users != null && chat_users.IsOpen() ) chat_users.DoAdd( info );
    }

    /// <summary>
    /// Removes only the first entry with the id. The open panel is still told to remove it even if
    /// the id was not in the list.
    /// </summary>
    public void DoRoomRemove( int user_id ) {
        var name_info = Main.instance.name_info;
        for( int i = 0; i < name_info.Count; i++ ) {
            if( name_info[ i ].user_id != user_id ) continue;
            name_info.RemoveAt( i );
            break;
        }

        var chat_users = Main.instance.GetUIChatUsers();
        if( chat_users != null && chat_users.IsOpen() ) chat_users.DoRemove( user_id );
    }

    /// <summary>
    /// Unknown ids are ignored. Only name and reputation are copied into the stored entry; the
    /// incoming object is not kept.
    /// </summary>
    public void DoRoomUpdate( NameInfo info ) {
        var name_info = Main.instance.GetNameInfo( info.user_id );
        if( name_info == null ) return;

        name_info.name = info.name;
        name_info.reputation = info.reputation;

        var chat_users = Main.instance.GetUIChatUsers();
        if( chat_users != null && chat_users.IsOpen() ) chat_users.DoUpdate( info );
    }

    /// <summary>
    /// enemy_win 0 means a win and 1 means a loss; any other value leaves the result text empty.
    /// With reward 1500, N0 formatting gives "You Win !! gain 1,500 rep" in a culture that groups
    /// digits with commas.
    /// </summary>
    public void DoBattleSuccess( int enemy_win, int reward ) {
        var battle = Main.instance._RemoteBattle;
        if( battle == null ) return;

        var battle_control = GameObject.Find( "BattleControl" );
        if( battle_control == null ) return;

        var manager = battle_control.GetComponent<BattleManager>();
        manager.DoEndBattle();

        string result = string.Empty;
        if( enemy_win == 0 ) result = string.Format( "You Win !! gain {0:N0} rep", reward );
        else if( enemy_win == 1 ) result = string.Format( "You Lose.. and losing {0:N0} rep", reward );

        var ui_top = GameObject.Find("UITop").GetComponent<UITop>();
        ui_top.transform.Find( "Result/Text" ).GetComponent<Text>().text = result;
        ui_top.ResultOpen();

        Main.instance.GAnalytics().LogEvent( "Battle", "End", Helper.GetCurrentBattleMode(), 0 );
    }

    /// <summary>
    /// The mode check is exact and case-sensitive; any mode other than "offline" or "online" is
    /// ignored.
    /// </summary>
    public void DoEnterBattle( string mode, int user_id ) {
        if( string.IsNullOrEmpty( mode ) ) return;

        if( mode.Equals( "offline" ) ) {
            Main.instance.GoToOfflineBattle();
        } else if ( mode.Equals( "online" ) ) {
            Main.instance.GoToOnlineBattle();
        }
    }


    public void DoLeaveBattle() {
        Main.instance.GoToWand();
    }


    /// <summary>
    /// Builds a bare JSON member with no braces, for example accept 1 gives "accept":1. Nothing is
    /// sent when TCP.GetRemote returns null.
    /// </summary>
    void SendBattleAccept( int accept ) {
        var remote = TCP.GetRemote();
        if( remote != null ) {
            string param = String.Format( "\"accept\":{0}", accept );
            remote.GetPacket().SendData( "cs_battle_accept", param );
        }
    }

    /// <summary>
    /// OK sends accept 1 and Cancel sends accept 0 back to the server.
    /// </summary>
    public void DoBattleRequest( int user_id, string name ) {
        MSGBox.Open(MSGBox.Type.OK_CANCEL, string.Format( "{0} want to duel with you", name ), delegate { SendBattleAccept( 1 ); }, delegate { SendBattleAccept( 0 ); });
    }

    /// <summary>
    /// Each entry whose user_id is not the local user's becomes the enemy, so with more than two
    /// entries the last one wins. For the local entry the user built from server data is thrown
    /// away: the existing Main.instance._User is kept and only the status is taken from the server.
    /// </summary>
    public void DoBattleData(List<BattleUserData> battle_data ) {
        var battle = new BattleData();
        for ( int i = 0; i < battle_data.Count; i++ ) {
            var data = battle_data[ i ];
            var user = User.NewRemoteUser( data.info.login_type, data.info.username, data.info.name, data.info.reputation, data.stats );
            if ( data.user_id != Main.instance._User._Data.user_id ) {
                battle.enemy = user;
                battle.enemy_status = data.status;
            } else {
                battle.user = Main.instance._User;
                battle.user_status = data.status;
            }
        }
        Main.instance._RemoteBattle = battle;

        Main.instance._BattleType = "Player";
    }

    /// <summary>
    /// Returns without effect when no "BattleControl" object is in the current scene.
    /// </summary>
    public void DoBattleStart() {
        var battle_control = GameObject.Find( "BattleControl" );
        if( battle_control == null ) return;

        var manager = battle_control.GetComponent<BattleManager>();
        manager.DoBattleStart();
    }


    // Battle 관련
    public void DoBattleSpell( int user_id, int spell_id ) {
        // When IsYou matches, the event goes to BattleControl; otherwise it goes to
        // AIBattleControl on the same object. The HP, status, hit and expel handlers below route
        // events the same way.
        var battle = Main.instance._RemoteBattle;
        if( battle == null ) return;

        var battle_control = GameObject.Find( "BattleControl" );
        if( battle_control == null ) return;

        if( battle.IsYou( user_id ) ) {
            var control = battle_control.GetComponent<BattleControl>();
            control.DoRemoteSpell( spell_id );
        } else {
            var control = battle_control.GetComponent<AIBattleControl>();
            control.DoRemoteSpell( spell_id );
        }
    }


    /// <summary>
    /// Passes the server's HP value on unchanged to the matching side's control.
    /// </summary>
    public void DoBattleUpdateHP( int user_id, int hp ) {
        var battle = Main.instance._RemoteBattle;
        if( battle == null ) return;

        var battle_control = GameObject.Find( "BattleControl" );
        if( battle_control == null ) return;

        if( battle.IsYou( user_id ) ) {
            var control = battle_control.GetComponent<BattleControl>();
            control.DoRemoteUpdateHP( hp );
        } else {
            var control = battle_control.GetComponent<AIBattleControl>();
            control.DoRemoteUpdateHP( hp );
        }
    }


    public void DoBattleUpdateStatus( int user_id, BattleStatus status ) {
        var battle = Main.instance._RemoteBattle;
        if( battle == null ) return;

        var battle_control = GameObject.Find( "BattleControl" );
        if( battle_control == null ) return;

        if( battle.IsYou( user_id ) ) {
            var control = battle_control.GetComponent<BattleControl>();
            control.DoRemoteUpdateStatus( status );
        } else {
            var control = battle_control.GetComponent<AIBattleControl>();
            control.DoRemoteUpdateStatus( status );
        }
    }


    public void DoBattleHit( int user_id, int damage ) {
        var battle = Main.instance._RemoteBattle;
        if( battle == null ) return;

        var battle_control = GameObject.Find( "BattleControl" );
        if( battle_control == null ) return;

        if( battle.IsYou( user_id ) ) {
            var control = battle_control.GetComponent<BattleControl>();
            control.DoRemoteBattleHit( damage );
        } else {
            var control = battle_control.GetComponent<AIBattleControl>();
            control.DoRemoteBattleHit( damage );
        }
    }


    public void DoBattleExpel( int user_id ) {
        var battle = Main.instance._RemoteBattle;
        if( battle == null ) return;

        var battle_control = GameObject.Find( "BattleControl" );
        if( battle_control == null ) return;

        if( battle.IsYou( user_id ) ) {
            var control = battle_control.GetComponent<BattleControl>();
            control.DoRemoteBattleExpel();
        } else {
            var control = battle_control.GetComponent<AIBattleControl>();
            control.DoRemoteBattleExpel();
        }
    }

    /// <summary>
    /// Same reply format as SendBattleAccept, sent under "cs_friend_accept" instead.
    /// </summary>
    void SendFriendAccept(int accept ) {
        var remote = TCP.GetRemote();
        if( remote != null ) {
            string param = String.Format( "\"accept\":{0}", accept );
            remote.GetPacket().SendData( "cs_friend_accept", param );
        }
    }

    public void DoFriendRequest( int user_id, string name ) {
        MSGBox.Open(MSGBox.Type.OK_CANCEL, string.Format( "{0} want to be your friend", name ), delegate { SendFriendAccept( 1 ); }, delegate { SendFriendAccept( 0 ); });
    }

    /// <summary>
    /// Ignored until a friend list has been set by DoUserData, and ignored for a user_id that is
    /// already a friend. The open friend panel is then redrawn.
    /// </summary>
    public void DoFriendAdd( UserInfo info ) {
        var friend = Main.instance.friend;
        if( friend == null ) return;

        var friend_info = Main.instance.GetFriendByUserID( info.user_id );
        if( friend_info != null ) return;

        friend.Add( info );

        var ui_friend = Main.instance.GetUIFriend();
        if( ui_friend != null && ui_friend.IsOpen() ) ui_friend.UpdateFriends();
    }

    /// <summary>
    /// Only the reputation of an existing friend changes; unknown ids are ignored.
    /// </summary>
    public void DoFriendUpdate( int user_id, int reputation ) {
        var friend = Main.instance.friend;
        if( friend == null ) return;

        var friend_info = Main.instance.GetFriendByUserID( user_id );
        if( friend_info == null ) return;

        friend_info.reputation = reputation;

        var ui_friend = Main.instance.GetUIFriend();
        if( ui_friend != null && ui_friend.IsOpen() ) ui_friend.UpdateFriends();
    }

    /// <summary>
    /// Removes the exact object found by id, so only that one entry is taken out of the list.
    /// </summary>
    public void DoFriendDelete( int user_id ) {
        var friend = Main.instance.friend;
        if( friend == null ) return;

        var friend_info = Main.instance.GetFriendByUserID( user_id );
        if( friend_info == null ) return;

        friend.Remove( friend_info );

        var ui_friend = Main.instance.GetUIFriend();
        if( ui_friend != null && ui_friend.IsOpen() ) ui_friend.UpdateFriends();
    }

    public void DoUserInfo( UserInfo info ) {

        UIUserInfo.Open( info );
    }
}
