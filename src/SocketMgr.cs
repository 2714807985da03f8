/*
 * A TCP client that exchanges JSON messages, each framed by a 4-byte length prefix, and routes
 * incoming messages to handler methods by name. Connect resolves the configured host and opens the
 * socket asynchronously. ConnectCallback then starts a receive loop on socket callback threads,
 * which append raw bytes to _ReceiveArray under a lock. Update, on the main thread, takes complete
 * frames out of that buffer and calls the method named by the "Func" field through SendMessage.
 * The server's "connectok" message starts the Send coroutine, which drains _DataList, along with
 * the login request and the 30-second ping loop. The TimeOut coroutine reconnects unless a
 * received message stops it first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using CyraLio;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

public class SocketMgr : SingleTon<SocketMgr>
{
    /// <summary>
    /// One queued outgoing frame, with the handler name it is keyed on for replacement in
    /// AddDatatList.
    /// </summary>
    private class Data
    {
        public string _Function;
        public List<byte> _SendArray = new List<byte>();
        public Data(string _Send, string _Function)
        {
            byte[] _Buffer = System.Text.Encoding.UTF8.GetBytes(_Send);
            // The prefix counts its own 4 bytes, in platform byte order. For example, a 2-byte
            // body "{}" gets a prefix of 6, so the frame is 6 bytes in all.
            byte[] _Size = System.BitConverter.GetBytes(_Buffer.Length + 4);
            this._SendArray.Clear();
            this._SendArray.AddRange(_Size);
            this._SendArray.AddRange(_Buffer);
            this._Function = _Function;
        }
    }

    bool m_bDisconnect;

    public string _IP;
    public int _Port;
    private Socket _Socket;
    List<Data> _DataList = new List<Data>();
    private float _TimeOut = 60.0f;
    private ManualResetEvent _ConnectDone = new ManualResetEvent(false);
    private List<byte> _ReceiveArray = new List<byte>();
    private ManualResetEvent _ReceiveDone = new ManualResetEvent(false);
    private ManualResetEvent _SendDone = new ManualResetEvent(false);

    void Start()
    {

    }

    /// <summary>
    /// Before appending, pending entries with the same non-null _Function are removed, so a newer
    /// login or ping request replaces an unsent one. Entries with a null _Function never replace
    /// anything.
    /// </summary>
    void AddDatatList(Data _Data)
    {
        for (int i = 0; i < _DataList.Count; i++)
            if (_Data._Function != null)
                if (_DataList[i]._Function == _Data._Function)
                {
                    Debug.Log("send" + _Data._Function);
                    RemoveDataList(_DataList[i]);
                }

        _DataList.Add(_Data);
    }

    void RemoveDataList(Data _Data)
    {
        _DataList.Remove(_Data);
    }


    /// <summary>
    /// Waits in real time, so Time.timeScale does not stretch it. Update stops it on any dispatched
    /// message, and Send re-arms it after each send.
    /// </summary>
    IEnumerator TimeOut()
    {
        yield return new WaitForSecondsRealtime(_TimeOut);
        Debug.Log("Timeout!!-- socket!!");
        Restart();
    }

    public void Restart()
    {
        // Reconnecting is skipped after an explicit DisConnect, and while the player index is 0.
        if (m_bDisconnect) return;

        if (SingleTon<PlayerMgr>.Instance.GetIDX() == 0)
            return;

        Debug.Log("ReConnect!!");
        Connect();
    }
    string GetIP()
    {
        return SingleTon<ConfigMgr>.Instance.GetIP();
    }
    /// <summary>
    /// Returns false as soon as an IPv4 address is found. It returns true when only IPv6 addresses
    /// exist, when the list is empty, or when the lookup throws.
    /// </summary>
    public bool CheckIPV6()
    {
        try
        {
            IPHostEntry _IPHostEntry = Dns.GetHostEntry(GetIP());
            foreach (IPAddress _IPAddress in _IPHostEntry.AddressList)
            {
                switch (_IPAddress.AddressFamily)
                {
                    case AddressFamily.InterNetworkV6:
                        {
                            Debug.Log("!!!!IPV6 - settting!!!!! " + GetIP());
                            break;
                        }
                    case AddressFamily.InterNetwork:
                        {
                            Debug.Log("!!!!IPV4 - settting!!!!! " + GetIP());
                            return false;
                        }
                }
            }
        }
        catch (Exception e)
        {
            print(e.ToString());
        }
        return true;
    }



    /// <summary>
    /// Returns the first IPv4 address of the local host. It returns an empty string when there is
    /// none or when the lookup throws.
    /// </summary>
    public string Get_MyIP()
    {
        try
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress _IPAddress in host.AddressList)
            {
                switch (_IPAddress.AddressFamily)
                {
                    case AddressFamily.InterNetworkV6:
                        {
                            break;
                        }
                    case AddressFamily.InterNetwork:
                        {
                            return _IPAddress.ToString();
                        }
                }
            }
        }
        catch (Exception e)
        {
            print(e.ToString());
        }

        return string.Empty;
    }

    public void Connect()
    {
        m_bDisconnect = false;
        Debug.Log("Connecting!!");
        StartCoroutine("TimeOut");

        // The previous socket is closed before a new one is created. Its pending callbacks then
        // fail or are recognised as stale.
        if (_Socket != null)
            _Socket.Close();

        try
        {
            IPHostEntry _IPHostEntry = Dns.GetHostEntry(GetIP());
            // Only the first resolved address is used, and its family decides the socket type.
            switch (_IPHostEntry.AddressList[0].AddressFamily)
            {
                case AddressFamily.InterNetworkV6:
                    {
                        _Socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                        break;
                    }
                case AddressFamily.InterNetwork:
                    {
                        _Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        break;
                    }
            }

            // The socket itself is passed as the callback state, so ConnectCallback can tell
            // whether it is still the current one.
            _Socket.BeginConnect(_IPHostEntry.AddressList[0], _Port, new System.AsyncCallback(ConnectCallback), _Socket);
        }
        catch (Exception e)
        {
            print(e.ToString());
        }
    }

    private void ConnectCallback(System.IAsyncResult _AR)
    {
        Socket client = (Socket)_AR.AsyncState;
        try { client.EndConnect(_AR); } catch (Exception e) { print(e.ToString()); return; }
        // A later Connect has replaced this socket, so the late connection is closed instead of
        // being used.
        if (client != _Socket) { client.Close(); return; }
        _ConnectDone.Set();

        StateObject _State = new StateObject();
        _State._WorkSocket = _Socket;
        try { client.BeginReceive(_State._ReceiveBuffer, 0, StateObject._BufferSize, 0, new AsyncCallback(ReceiveCallback), _State); } catch (Exception e) { print(e.ToString()); }
    }


    public void DisConnect()
    {

        // Setting this flag stops Restart and makes ReceiveCallback ignore any further data.
        m_bDisconnect = true;
        if (_Socket != null)
            if (_Socket.Connected)
            {
                _Socket.Shutdown(SocketShutdown.Both);
                _Socket.Close();

            }
            else
                _Socket.Close();
        _Socket = null;

    }



    /// <summary>
    /// Runs on a socket callback thread, not the Unity main thread. It re-arms itself after each
    /// chunk until the peer closes, an error occurs or DisConnect is called.
    /// </summary>
    void ReceiveCallback(IAsyncResult _AR)
    {

        StateObject _State = (StateObject)_AR.AsyncState;
        Socket _Client = _State._WorkSocket;

        if (_Client == null || m_bDisconnect)
            return;

        int _Count = 0;
        try { _Count = _Client.EndReceive(_AR); } catch (Exception e) { print(e.ToString()); return; }
        // A zero-byte read means the remote side closed the connection.
        if (_Count == 0)
        {
            _Client.Close();
            return;
        }

        // The lock is shared with Update, which reads and trims the same buffer on the main
        // thread.
        lock (this._ReceiveArray)
        {
            this._ReceiveArray.AddRange(_State._ReceiveBuffer.Take(_Count));
            this._ReceiveDone.Set();
        }

        _Client.BeginReceive(_State._ReceiveBuffer, 0, StateObject._BufferSize, 0, new AsyncCallback(ReceiveCallback), _State);
    }

    /// <summary>
    /// Handles at most one frame per call, so a backlog of frames is drained over several frames.
    /// Handlers run inside the lock, so the receive callback waits until they return.
    /// </summary>
    void Update()
    {

        lock (this._ReceiveArray)
        {
            if (this._ReceiveArray.Count >= 4)
            {
                byte[] _SizeArray = this._ReceiveArray.GetRange(0, 4).ToArray();
                int _Size = BitConverter.ToInt32(_SizeArray, 0);
                // A prefix below 4 cannot include itself, so the whole buffer is discarded rather
                // than trying to resynchronise.
                if (_Size < 4)
                {
                    Debug.Log("invalid packet size: " + _Size);
                    this._ReceiveArray.Clear();
                }
                else if (this._ReceiveArray.Count >= _Size)
                {
                    this._ReceiveArray.RemoveRange(0, 4);

                    byte[] _DataArray = this._ReceiveArray.GetRange(0, _Size - 4).ToArray();

                    JSONNode _Data = SimpleJSON.JSON.Parse(Encoding.UTF8.GetString(_DataArray));
                    this._ReceiveArray.RemoveRange(0, _Size - 4);

                    if (_Data["Func"] != null)
                    {
                        this.StopCoroutine("TimeOut");
                        // Calls the method on this GameObject whose name matches "Func", such as
                        // "connectok", "ping" or "LoginResult", passing the parsed node.
                        this.gameObject.SendMessage(_Data["Func"], _Data);
                    }
                }
            }
        }

    }
    void pingReceve(JSONNode _Data)
    {
        Debug.Log("pingReceve(JSONNode _Data)");
    }

    /// <summary>
    /// A ping from the server is answered by queueing a ping request.
    /// </summary>
    void ping(JSONNode _Data)
    {
        PingSend();
    }

    /// <summary>
    /// Resources 2 and 3 are set from float fields truncated to int, and the result is shown in the
    /// PvP result window.
    /// </summary>
    void pvpalram(JSONNode _Data)
    {

        (SingleTon<PlayerMgr>.Instance).SetResource(2, (int)CWLib.ConvertFloat(_Data["Res2"]));
        (SingleTon<PlayerMgr>.Instance).SetResource(3, (int)CWLib.ConvertFloat(_Data["Res3"]));

        int nResult = CWLib.ConvertInt(_Data["Result"]);

        BaseWindow<PvpResultMgr>.Instance.AddData(CWLib.ConvertInt(_Data["tIDX"]), _Data["Name"], (int)CWLib.ConvertFloat(_Data["ResSub2"]), (int)CWLib.ConvertFloat(_Data["ResSub3"]), nResult);
        BaseWindow<PvpResultMgr>.Instance.Show();
    }

    void pvpresult(JSONNode _Data)
    {
        (SingleTon<PlayerMgr>.Instance).SetResource(2, (int)CWLib.ConvertFloat(_Data["Res2"]));
        (SingleTon<PlayerMgr>.Instance).SetResource(3, (int)CWLib.ConvertFloat(_Data["Res3"]));

        Debug.Log("pvpresult!");

    }

    void connectok(JSONNode _Data)
    {
        // Requests queued before this connection was confirmed are dropped.
        _DataList.Clear();

        Debug.Log("connectok!!");
        StartCoroutine("Send");

        // In login-socket mode, login is sent only while no player index is set. Otherwise every
        // new connection logs in again.
        if (SingleTon<NetworkMgr>.Instance.m_bLoginSock == true )
        {
            if (SingleTon<PlayerMgr>.Instance.GetIDX() == 0)
            {
                Login();
                Debug.Log("Connected! --> Login()");
            }
        }
        else
        {
            Login();
        }
    
        // Stopping before starting keeps a single ping loop across reconnects.
        StopCoroutine("PingFuction");
        StartCoroutine("PingFuction");
    }
    void LoginResult(JSONNode _Data)
    {
        if (SingleTon<NetworkMgr>.Instance.m_bLoginSock == true)
        {
            Debug.Log(" LoginResult(JSONNode _Data)!!!");
            SingleTon<NetworkMgr>.Instance.LoginReceive(_Data);
        }
        else
        {
            // Outside login-socket mode, any result other than "ok" shows the network error
            // window, which is given SystemMgr's Quit as its callback.
            if (_Data["Result"].Value != "ok")
            {
                BaseWindow<NetWorkErrorMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 6);
            }
        }
    }

    private void SendCallback(IAsyncResult _AR)
    {
        Socket client = (Socket)_AR.AsyncState;
        try { client.EndSend(_AR); } catch (Exception e) { print(e.ToString()); }
        // Signalled even when EndSend throws.
        _SendDone.Set();
    }
    /// <summary>
    /// Queues a ping every 30 seconds of scaled time, restarting itself each time.
    /// </summary>
    IEnumerator PingFuction()
    {
        yield return new WaitForSeconds(30.0f);
        PingSend();
        StartCoroutine("PingFuction");

    }
    /// <summary>
    /// Sends at most one queued frame per frame and reschedules itself. When the socket is gone or
    /// not connected, the loop ends and Restart is tried instead.
    /// </summary>
    IEnumerator Send()
    {
        yield return null;
        if (_Socket != null && _Socket.Connected)
        {
            if (_DataList.Count > 0)
            {
                Data _Data = _DataList[0];
                _Socket.BeginSend(_Data._SendArray.ToArray(), 0, _Data._SendArray.ToArray().Length, 0, new AsyncCallback(SendCallback), _Socket);

                // The entry leaves the queue as soon as BeginSend is called, whether or not the
                // send completes.
                RemoveDataList(_Data);
                Debug.Log("IEnumerator Send()");

                // Re-arming the timeout means a reply must arrive within _TimeOut seconds of each
                // send.
                StopCoroutine("TimeOut");
                StartCoroutine("TimeOut");
            }

            StartCoroutine("Send");
        }
        else
        {
            Debug.Log("disconnect Send!!!!");
            Restart();

        }


    }


    public void Login()
    {
        Hashtable _Data = new Hashtable();
        // Login-socket mode uses the "loginex" request without an index. Otherwise the "login"
        // request carries the current player index.
        if (SingleTon<NetworkMgr>.Instance.m_bLoginSock == true)
        {
            _Data["File"] = "./file/loginex";

        }
        else
        {
            _Data["File"] = "./file/login";
            _Data["IDX"] = (SingleTon<PlayerMgr>.Instance).GetIDX();
        }
        _Data["Version"] = (SingleTon<SystemMgr>.Instance)._Version;
        _Data["UUID"] = (SingleTon<SystemMgr>.Instance).GetdeviceUniqueIdentifier();
        _Data["Type"] = (SingleTon<PrefsMgr>.Instance).GetLoginType();
        _Data["ID"] = (SingleTon<PrefsMgr>.Instance).GetLoginID();
        string _Send = MiniJSON.jsonEncode(_Data);
        Data _Return = new Data(_Send, "LoginResult");

		AddDatatList(_Return);

    }

    public void PingSend()
    {
        Hashtable _Data = new Hashtable();

        _Data["File"] = "./file/ping";

        string _Send = MiniJSON.jsonEncode(_Data);
        // "Pingok" is the key AddDatatList uses, so at most one ping stays pending behind a newer
        // one.
        Data _Return = new Data(_Send, "Pingok");
        Debug.Log("Pingok()");

        AddDatatList(_Return);
    }

    public void PVPResult(int nPoint, int nResult, int t_IDX, int resourcetype, int count, int challenge)
    {
        Hashtable _Data = new Hashtable();

        _Data["File"] = "./file/pvpresult";
        _Data["IDX"] = (SingleTon<PlayerMgr>.Instance).GetIDX();
        _Data["C_POINT"] = nPoint;
        _Data["Result"] = nResult;
        _Data["resourcetype"] = resourcetype;
        _Data["count"] = count;
        _Data["t_IDX"] = t_IDX;
        _Data["challenge"] = challenge;
        string _Send = MiniJSON.jsonEncode(_Data);
        Data _Return = new Data(_Send, "PVPResult");
        AddDatatList(_Return);

        // Mission value 4 is incremented for every reported match, and mission value 3 only when
        // nResult is 0.
        if (nResult == 0)
        {
            (SingleTon<PlayerMgr>.Instance).AddMissionValue(3, 1d);
        }
        (SingleTon<PlayerMgr>.Instance).AddMissionValue(4, 1d);
    }


}
