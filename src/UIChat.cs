/*
 * Runs the lobby chat panel, which slides up from below the screen. Open closes the other control
 * UI, the portrait info and the chat view, then draws one row per message held by Main; Close
 * brings the chat view back, and once its tween ends the rows are destroyed. Outgoing text loses
 * backslashes and double quotes, is wrapped into a JSON fragment and goes out on the TCP remote as
 * "cs_chat". The whole panel is hidden when Main is not online.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class NameInfo
{
    public Int32 user_id;
    public String name;
    public Int32 reputation;
}

public class UIChat : MonoBehaviour
{
    [SerializeField]
    InputField _Input;

    [SerializeField]
    GameObject _Template;

    Vector3 _MenuOpenPos;
    Vector3 _MenuClosePos;

    bool _IsOpen = false;

    UIChatUsers _UIChatUser;

    List<GameObject> _Object = new List<GameObject>();

    protected void Start()
    {
        _UIChatUser = transform.Find( "View/Users" ).GetComponent<UIChatUsers>();

        _Template.SetActive( false );

        {
            RectTransform rt = GetComponent<RectTransform>();
            // Both positions are computed once in world space from the panel's rect; the closed
            // one sits below it by the rect's height offset plus 230 units.
            _MenuClosePos = rt.TransformPoint( new Vector2( rt.rect.center.x, -( rt.rect.yMax ) - 230f ) );
            _MenuOpenPos = rt.TransformPoint( new Vector2( rt.rect.center.x, rt.rect.yMin ) );
            rt.position = _MenuClosePos;
        }

        transform.Find( "View" ).gameObject.SetActive( false );
        // Hides the whole chat, parent included, when not online.
        transform.parent.gameObject.SetActive( Main.instance.IsOnline() );
    }

    public void Open()
    {
        if ( _IsOpen == true )
        {
            return;
        }

        Main.instance.CloseAllControlUI();

        {
            // Close portrait
            GameObject control = GameObject.Find( "Control" );
            if ( control != null )
            {
                Control c = control.GetComponent<Control>();
                c.InfoClose();
            }
        }

        {
            // Close chat view
            GameObject chat_view = GameObject.Find( "ChatView" );
            if ( chat_view != null )
            {
                UIChatView ui_chat_view = chat_view.transform.Find( "Root" ).GetComponent<UIChatView>();
                ui_chat_view.Show( false );
            }
        }

        transform.Find( "View" ).gameObject.SetActive( true );
        // _IsOpen is set right away rather than on completion, so a second Open during the tween
        // is ignored.
        iTween.MoveTo( gameObject, iTween.Hash( "position", _MenuOpenPos, "easetype", "easeOutBack", "time", 0.5f, "oncomplete", "OnOpenComplete" ) );
        _IsOpen = true;

        BuildChat();

        _UIChatUser.OnOpen();
    }

    protected void OnOpenComplete()
    {
        _IsOpen = true;
    }

    public void Close()
    {
        if ( _IsOpen == false )
        {
            return;
        }

        Main.instance.DoVibrateButton();

        {
            // Open chat view
            GameObject chat_view = GameObject.Find( "ChatView" );
            if ( chat_view != null )
            {
                UIChatView ui_chat_view = chat_view.transform.Find( "Root" ).GetComponent<UIChatView>();
                ui_chat_view.Show( true );
            }
        }

        // Stops any running open tween so it doesn't fight the close tween.
        iTween tween = GetComponent<iTween>();
        if ( tween )
        {
            Destroy( tween );
        }

        iTween.MoveTo( gameObject, iTween.Hash( "position", _MenuClosePos, "easetype", "easeInOutBack", "time", 0.5f, "oncomplete", "OnCloseComplete" ) );
    }

    /// <summary>
    /// Rows are destroyed only after the panel has slid away, so they stay visible during the close
    /// animation.
    /// </summary>
    protected void OnCloseComplete()
    {
        _IsOpen = false;
        transform.Find( "View" ).gameObject.SetActive( false );

        for ( int i = 0; i < _Object.Count; ++i )
        {
            DestroyObject( _Object[i] );
        }

        _Object.Clear();

        _UIChatUser.OnCloseComplete();
    }

    public bool IsOpen()
    {
        return _IsOpen;
    }

    public void DoSend()
    {
        DoSubmit();
    }

    // OnSubmit Event on InputField
    public void OnChatEnter( String message )
    {
        DoSubmit();
    }

    /// <summary>
    /// Drops the last character typed when it is a backslash or quote; only the final character is
    /// checked, so DoSubmit strips the rest.
    /// </summary>
    public void OnValueChange()
    {
        String text = _Input.text;
        if ( text.Length > 0 )
        {
            Char l = text[text.Length - 1];
            if ( l == '\\' || l == '"' )
            {
                _Input.text = text.Remove( text.Length - 1, 1 );
            }
        }
    }

    void DoSubmit()
    {
        if ( string.IsNullOrEmpty( _Input.text ) == true )
        {
            return;
        }

        String msg = _Input.text;

        // Length is checked before stripping, so the 256 limit counts the removed characters too.
        if ( msg.Length > 256 )
        {
            MSGBox.Open( MSGBox.Type.OK, "The message is too long.", null, null, "Ok" );
            return;
        }

        msg = msg.Replace( "\\", "" ).Replace( "\"", "" );

        // Builds the body without outer braces, e.g. "channel":N,"msg":"hi"; stripping quotes and
        // backslashes above keeps msg from breaking the string.
        String json = "\"channel\":" + ( Int32 )ChatInfo.Channel.LOBBY + ",\"msg\":\"" + msg + "\"";

        Remote remote = TCP.GetRemote();
        if ( remote != null )
        {
            remote.GetPacket().SendData( "cs_chat", json );
        }

        // The input is cleared even when no remote exists and nothing was sent.
        _Input.text = String.Empty;
    }

    public class ChatData
    {
        public Int32 user_id;
        public String name;
        public Int32 reputation;
        public Int32 channel;
        public String message;
    }

    void BuildChat()
    {
        List<ChatData> chats = Main.instance.GetChatData();

        for ( int i = 0; i < chats.Count; ++i )
        {
            Draw( chats[i].user_id, chats[i].name, chats[i].reputation, chats[i].channel, chats[i].message );
        }
    }

    /// <summary>
    /// Each row is kept in _Object so OnCloseComplete can destroy it.
    /// </summary>
    public void Draw( Int32 user_id, String name, Int32 reputation, Int32 channel, String msg )
    {
        _Object.Add( Helper.DrawTemplate( _Template, user_id, name, reputation, channel, msg ) );
    }
}
