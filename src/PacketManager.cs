/*
 * The client side of the game's TCP link. Each packet on the wire, both ways, is a 4-byte
 * little-endian content length, a 4-byte little-endian packet id, then the content. Connect runs
 * in the background and a reader thread queues whole packets; ProcessEvents, on the game's thread,
 * raises OnConnected once, hands each queued packet to _Mapper[id], and raises OnDisconnected once
 * when the connection ends or Disconnect closes it.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Reads a received packet's content front to back; _Pos advances with each read.
/// </summary>
public class PacketReader
{
    byte[] _Data;
    int _Pos;

    public PacketReader(byte[] data) {
        _Data = data;
    }

    public int GetContentSize() {
        return _Data.Length;
    }

    public byte[] ReadData(int n) {
        // Example: with 10 bytes and _Pos at 8, ReadData(2) succeeds but ReadData(3) throws, as
        // does any negative count.
        if (n < 0 || _Pos + n > _Data.Length) throw new InvalidDataException("read past the packet's end");
        var r = new byte[n];
        Array.Copy(_Data, _Pos, r, 0, n);
        _Pos += n;
        return r;
    }

    public void VerifyReadEnd() {
        // A handler calls this to make sure the whole content was used.
        if (_Pos != _Data.Length) throw new InvalidDataException("packet not read to its end");
    }
}

public class PacketWriter
{
    /// <summary>
    /// Holds the payload only; EndSend puts the 8-byte header in front.
    /// </summary>
    public readonly MemoryStream Content = new MemoryStream();

    public void WriteString(string s) {
        // Writes UTF-8 bytes with no length or terminator, so the reader must already know where
        // each string ends.
        var b = Encoding.UTF8.GetBytes(s);
        Content.Write(b, 0, b.Length);
    }
}

public abstract class PacketManager
{
    /// <summary>
    /// Maps packet ids to handlers; ProcessEvents drops packets whose id has no entry.
    /// </summary>
    protected Dictionary<int, Action<int, PacketReader>> _Mapper = new Dictionary<int, Action<int, PacketReader>>();

    /// <summary>
    /// Set by the connect thread and read on the game thread, hence volatile.
    /// </summary>
    public volatile bool Connected;
    public volatile bool Failed;

    TcpClient _Client;
    NetworkStream _Stream;
    volatile bool _Closed;
    bool _RaisedConnected;
    bool _RaisedDisconnected;
    /// <summary>
    /// Shared with the reader thread and guarded by locking the queue itself.
    /// </summary>
    readonly Queue<KeyValuePair<int, byte[]>> _Received = new Queue<KeyValuePair<int, byte[]>>();
    PacketWriter _Writer;
    int _SendId;

    protected virtual void OnConnected() { }
    protected virtual void OnDisconnected() { }

    public void Connect(string host, int port) {
        new Thread(() => {
            try {
                _Client = new TcpClient();
                _Client.Connect(host, port);
                _Stream = _Client.GetStream();
                Connected = true;
            } catch (Exception) {
                // Since _Stream stays null, a failed connect never raises OnConnected or
                // OnDisconnected.
                Failed = true;
                return;
            }
            try {
                var head = new byte[8];
                while (!_Closed) {
                    // End of stream, a closed socket, or a negative length at the array allocation
                    // all throw, which ends the loop and closes the connection.
                    _Stream.ReadExactly(head, 0, 8);
                    // Example: a header of 05 00 00 00 07 00 00 00 means 5 content bytes for
                    // packet id 7.
                    var content = new byte[BinaryPrimitives.ReadInt32LittleEndian(head)];
                    _Stream.ReadExactly(content, 0, content.Length);
                    lock (_Received) _Received.Enqueue(new KeyValuePair<int, byte[]>(BinaryPrimitives.ReadInt32LittleEndian(head.AsSpan(4)), content));
                }
            } catch (Exception) {
            }
            Close();
        }) { IsBackground = true }.Start();
    }

    void Close() {
        _Closed = true;
        Connected = false;
        if (_Client != null) _Client.Close();
    }

    public void Disconnect() {
        Close();
    }

    public PacketWriter BeginSend(int id) {
        _SendId = id;
        // One packet at a time: calling BeginSend again before EndSend discards the unfinished
        // writer.
        _Writer = new PacketWriter();
        return _Writer;
    }

    public void EndSend() {
        var content = _Writer.Content.ToArray();
        var buf = new byte[8 + content.Length];
        BinaryPrimitives.WriteInt32LittleEndian(buf, content.Length);
        BinaryPrimitives.WriteInt32LittleEndian(buf.AsSpan(4), _SendId);
        content.CopyTo(buf, 8);
        _Writer = null;
        // When there is no stream or it is closed, the built packet is dropped without a sound.
        if (_Stream == null || _Closed) return;
        try {
            _Stream.Write(buf, 0, buf.Length);
        } catch (Exception) {
            // A failed write closes the connection, which also makes the reader thread's read fail
            // and stop.
            Close();
        }
    }

    public void ProcessEvents() {
        // _Closed is sampled before draining, so a close during this call delays OnDisconnected
        // until the next call, after the remaining packets are delivered.
        bool closed = _Closed;
        // OnConnected still fires if the link closed before this call, so OnDisconnected never
        // comes without it.
        if (!_RaisedConnected && (Connected || _Closed) && _Stream != null) {
            _RaisedConnected = true;
            OnConnected();
        }
        while (true) {
            KeyValuePair<int, byte[]> p;
            lock (_Received) {
                if (_Received.Count == 0) break;
                p = _Received.Dequeue();
            }
            Action<int, PacketReader> handler;
            if (_Mapper.TryGetValue(p.Key, out handler)) handler(p.Key, new PacketReader(p.Value));
        }
        // OnDisconnected fires at most once, and only after OnConnected.
        if (closed && _RaisedConnected && !_RaisedDisconnected) {
            _RaisedDisconnected = true;
            OnDisconnected();
        }
    }
}
