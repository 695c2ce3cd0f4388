/*
 * Holds the single Remote connection in static state. ProcessNetworkEvents must be polled to pump
 * its events, and it shows one "Disconnected" box that exits via Main when a remote that was
 * connected when set drops.
 */
using System;

public class TCP
{
    static Remote _Remote = null;
    static bool _RemoteStatus = false;

    public TCP()
    {

    }

    public static void SetRemote( Remote r )
    {
        _Remote = r;
        // Connection state is sampled only here; a remote that was not connected when set never
        // triggers the message.
        _RemoteStatus = ( r == null ? false : r.Connected() );
    }

    public static Remote GetRemote()
    {
        return _Remote;
    }

    public static void ClearRemote()
    {
        Remote r = GetRemote();

        if ( r == null )
        {
            return;
        }

        if ( r.Connected() )
        {
            r.Disconnect();
        }

        SetRemote( null );
    }

    // ---- network

    public static void ProcessNetworkEvents()
    {
        Remote remote = GetRemote();

        if ( remote == null )
        {
            return;
        }

        if ( remote.Disconnected() == false )
        {
            remote.ProcessEvents();
        }

        // status changer
        if ( remote.Disconnected() == true && _RemoteStatus == true )
        {
            // Clearing the flag makes the message box appear only once per connection.
            _RemoteStatus = false;

            MSGBox.Open( MSGBox.Type.OK, "Disconnected from server.", Main.instance.DoExit, null, "Ok" );
        }
    }
}
