/*
 * Queues encrypted HTTP requests to the game server and applies the replies to the game's
 * managers. Each request method builds a Hashtable payload, encodes it with MiniJSON, AES-encrypts
 * it with _Key and adds it to _DataList as a Data entry with one form field, "Data". The Post
 * coroutine, started by StartPost, sends only the head entry, appending its URL to the ConfigMgr
 * host. It decrypts the reply, screens it with Check and passes the reply's "Data" node to the
 * entry's callback. LoginReceive restores the whole player state, can start table downloads
 * through CheckFile, and then opens the socket connection.
 */
using CyraLio;
using Platform;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// StartCoroutine and StopCoroutine below are MonoBehaviour calls, so this singleton runs as a
/// scene component, and the queue, the key and the mission snapshots all live on that one instance.
/// </summary>
public class NetworkMgr : SingleTon<NetworkMgr>
{
    /// <summary>
    /// One queued request: a URL relative to GetIP(), the encrypted form to post, a key used to
    /// drop older duplicates, and the callback that receives the reply.
    /// </summary>
    private class Data
    {
        public string _Url;

        public WWWForm _Form;

        /// <summary>
        /// Deduplication key checked by AddDatatList: a new entry with the same non-null key
        /// removes earlier queued ones, so only the latest payload is sent. Per-object methods
        /// append the object index (for example "UpdateChar3") so that different objects do not
        /// replace each other. A null key is never matched.
        /// </summary>
        public string _Function;

        /// <summary>
        /// Receives the reply's "Data" node after Check passes; when null, Post still removes the
        /// entry but hands the reply to no one.
        /// </summary>
        public Action<JSONNode> _OnFinished;

        public Data(string _Url, WWWForm _Form, string _Function, Action<JSONNode> _OnFinished)
        {
            this._Url = _Url;
            this._Form = _Form;
            this._Function = _Function;
            this._OnFinished = _OnFinished;
        }
    }

    /// <summary>
    /// Snapshot of one mission's index, value, level and progress. It is held until the next
    /// UpdatePlayerStage, which sends it and clears it; m_Type is always set to 0 by the code
    /// below.
    /// </summary>
    private class MISSIONTEMP
    {
        public int m_Type;

        public int MD_IDX;

        public int MD;

        public int MD_Lv;

        public double MD_Value;
    }

    /// <summary>
    /// When true, login goes through SocketMgr instead of HTTP. AddDatatList then silently drops
    /// every request, and CheckFile skips table downloads.
    /// </summary>
    public bool m_bLoginSock;

    /// <summary>
    /// AES key used both to encrypt every outgoing payload and to decrypt every reply in Post; it
    /// must be set before the first request is queued or answered.
    /// </summary>
    public string _Key;

    /// <summary>
    /// Twenty protected resource slots. LoginReceive copies slots 0-12 from PlayerMgr after loading
    /// them, and SetSafeResource can overwrite any slot; an index outside 0-19 throws.
    /// </summary>
    private readonly Encription.Int[] _Resource = new Encription.Int[20];

    /// <summary>
    /// Per-slot ceilings set in Start: 10000 by default, with slot 0 raised to 100000000 and slot 1
    /// to 40000.
    /// </summary>
    private readonly Encription.Int[] MaxResource = new Encription.Int[20];

    /// <summary>
    /// FIFO request queue. Index 0 is the entry Post is currently sending, and it stays in the list
    /// until a reply arrives without a transport error.
    /// </summary>
    private List<Data> _DataList = new List<Data>();

    public GameObject m_GameInfo;

    /// <summary>
    /// Seconds of real time the TimeOut coroutine waits before showing the network error dialog for
    /// a still-pending request.
    /// </summary>
    private float _TimeOut = 10f;

    public string m_Url;

    private int tcnt;

    /// <summary>
    /// m_kTemp1 to m_kTemp3 hold deferred daily, weekly and achievement snapshots from the
    /// UpdateMission methods. Each is sent and reset to null by UpdatePlayerStage, and a newer
    /// deferral overwrites an unsent one.
    /// </summary>
    private MISSIONTEMP m_kTemp1;

    private MISSIONTEMP m_kTemp2;

    private MISSIONTEMP m_kTemp3;

    /// <summary>
    /// Fills all twenty ceilings with the default first, then overrides slots 0 and 1, so the later
    /// assignments win.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < 20; i++)
        {
            MaxResource[i].Self = 10000.0;
        }
        MaxResource[0].Self = 100000000.0;
        MaxResource[1].Self = 40000.0;
    }

    /// <summary>
    /// Writes one protected slot directly; num must be 0-19.
    /// </summary>
    public void SetSafeResource(int num, double nValue)
    {
        _Resource[num].Self = nValue;
    }

    /// <summary>
    /// Parses an integer reply field for the ranking callbacks. A missing value (null, empty or the
    /// literal text "null") gives -1, while text that is not a number or is out of range gives 0.
    /// Examples: "42" gives 42, "" gives -1, "abc" gives 0, "99999999999" gives 0.
    /// </summary>
    private int ConvertInt(string szValues)
    {
        if (szValues == null)
        {
            return -1;
        }
        if (szValues.Length == 0)
        {
            return -1;
        }
        if (szValues == "null")
        {
            return -1;
        }
        // Stays 0 when either parse exception is swallowed, which keeps a malformed value apart
        // from the -1 used for a missing one.
        int result = 0;
        try
        {
            result = Convert.ToInt32(szValues);
        }
        catch (OverflowException)
        {
        }
        catch (FormatException)
        {
        }
        return result;
    }

    private string GetIP()
    {
        return SingleTon<ConfigMgr>.Instance.GetHttp();
    }

    /// <summary>
    /// Queues a request unless socket login is active, in which case it is discarded with no
    /// callback. Earlier entries whose key equals the new one are removed first, so a burst of
    /// identical updates leaves only the newest payload at the tail. If the in-flight head is
    /// removed this way, Post's own later removal finds nothing, and the new copy is still sent
    /// when it reaches the head.
    /// </summary>
    private void AddDatatList(Data _Data)
    {
        if (m_bLoginSock)
        {
            return;
        }
        for (int i = 0; i < _DataList.Count; i++)
        {
            if (_Data._Function != null && _DataList[i]._Function == _Data._Function)
            {
                RemoveDataList(_DataList[i]);
            }
        }
        // Added at the tail, so requests go out in the order they were queued, except where a
        // replacement moves an update to the back.
        _DataList.Add(_Data);
    }

    private void RemoveDataList(Data _Data)
    {
        _DataList.Remove(_Data);
    }

    /// <summary>
    /// Sends at most one request per pass and then restarts itself through StartCoroutine("Post"),
    /// giving a loop that waits one frame between passes. Because it is started by name,
    /// StopCoroutine("Post") in StopPost, StartPost and Login can end it.
    /// </summary>
    private IEnumerator Post()
    {
        if (_DataList.Count > 0)
        {
            // The head is read but not removed, so it still counts as queued for deduplication
            // while it is in flight.
            Data _Data = _DataList[0];
            WWW www = new WWW(GetIP() + _Data._Url, _Data._Form);
            // Started by name so that the StopCoroutine("TimeOut") below can cancel it; a
            // coroutine started from an IEnumerator could not be stopped by name. If 10 seconds
            // pass first, the error dialog appears, but this request keeps running and its reply
            // is still handled.
            StartCoroutine("TimeOut", _Data);
            // A do-while loop, so at least one frame passes even if the request were already done.
            do
            {
                yield return null;
            }
            while (!www.isDone);
            StopCoroutine("TimeOut");
            // A null error means the transfer itself succeeded. Server-side refusals are then
            // detected by Check from the decrypted reply, not here.
            if (www.error == null)
            {
                // The response body is AES ciphertext under the same _Key. The parsed object
                // carries a "Check" node for status and a "Data" node for the payload.
                JSONNode _Json = JSON.Parse(CryptUtil.AESDecryptString(www.text, _Key));
                // The callback runs only when Check accepts the status. A refused reply (block,
                // maintenance, version, duplicate login, hack flag) never reaches the callback.
                if (Check(_Json["Check"]))
                {
                    if (_Data._OnFinished != null)
                    {
                        _Data._OnFinished(_Json["Data"]);
                    }
                }
                // Removed whether or not Check passed, so a refused request is not retried.
                RemoveDataList(_Data);
                // Hides any error dialog left from an earlier failure or timeout once a reply gets
                // through.
                BaseWindow<NetWorkErrorMgr>.Instance.Hide();
            }
            else
            {
                // Transport failure: loading is hidden, time is frozen, and the error dialog
                // offers Restart. The entry stays at the head, so the next pass posts it again
                // until StopPost or StartPost intervenes.
                BaseWindow<LoadingMgr>.Instance.Hide();
                SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
                BaseWindow<NetWorkErrorMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 2);
                Debug.LogError(www.error);
            }
            // Releases the WWW object on both branches before the next pass begins.
            www.Dispose();
        }
        // Waits one frame before rescheduling, so an empty queue costs one check per frame.
        yield return null;
        StartCoroutine("Post");
    }

    /// <summary>
    /// Watchdog for one request. It logs the URL, waits _TimeOut seconds, then hides loading,
    /// freezes time and shows the error dialog with a Restart button. Post cancels it when the
    /// transfer finishes first.
    /// </summary>
    private IEnumerator TimeOut(Data _Data)
    {
        Debug.Log(string.Empty + _Data._Url);
        // Real-time wait, so it still fires after SetTimeScale(0f) has frozen scaled time.
        yield return new WaitForSecondsRealtime(_TimeOut);
        BaseWindow<LoadingMgr>.Instance.Hide();
        SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
        BaseWindow<NetWorkErrorMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 3);
    }

    /// <summary>
    /// Discards every queued request and starts a single fresh Post loop. Stopping before starting
    /// avoids two loops that would both send the same head.
    /// </summary>
    public void StartPost()
    {
        _DataList.Clear();
        StopCoroutine("Post");
        StartCoroutine("Post");
    }

    /// <summary>
    /// Ends the Post loop but keeps the queue; later AddDatatList calls still store entries until
    /// StartPost clears them.
    /// </summary>
    public void StopPost()
    {
        StopCoroutine("Post");
    }

    /// <summary>
    /// Screens the reply status in a fixed order: hack flag, then client version, then maintenance,
    /// then the user state. It returns true only when all four pass. Each refusal shows a
    /// one-button dialog; every refusal after the hack flag also stops Post, hides loading and sets
    /// the time scale to 0.
    /// </summary>
    private bool Check(JSONNode _Check)
    {
        // The hack flag shows a one-button dialog whose button calls Quit.
        if (_Check["Hack"].Value == "Hack")
        {
            BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
            return false;
        }
        // Refuses when the server's "Version" is greater than the client's _Version. For example,
        // client 5 and server 6 refuses; client 6 and server 5 passes. The dialog's button calls
        // Version, which opens the update URL.
        if (SingleTon<SystemMgr>.Instance._Version < CWLib.ConvertInt(_Check["Version"]))
        {
            StopPost();
            BaseWindow<LoadingMgr>.Instance.Hide();
            SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
            BaseWindow<OneButtonMgr>.Instance.Show(Version, 0, 5);
            return false;
        }
        // Maintenance mode is signalled by the integer 1; any other value passes.
        if (CWLib.ConvertInt(_Check["Maintenance"]) == 1)
        {
            StopPost();
            BaseWindow<LoadingMgr>.Instance.Hide();
            SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
            BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 56);
            return false;
        }
        // Only "Block" and "Overlap" refuse; every other user state, including an absent one,
        // falls through to true.
        switch (_Check["User"].Value)
        {
            case "Block":
                StopPost();
                BaseWindow<LoadingMgr>.Instance.Hide();
                SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
                BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 57);
                return false;
            // The account is in use elsewhere. The stored login type and ID are reset to "None"
            // before the Restart dialog, so the next start does not log in automatically with
            // them.
            case "Overlap":
                StopPost();
                BaseWindow<LoadingMgr>.Instance.Hide();
                SingleTon<PrefsMgr>.Instance.SetLoginType("None");
                SingleTon<PrefsMgr>.Instance.SetLoginID("None");
                SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
                BaseWindow<NetWorkErrorMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 6);
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Callback for the version dialog: opens the address from ConfigMgr.GetUrl, then quits.
    /// </summary>
    private void Version()
    {
        Application.OpenURL(SingleTon<ConfigMgr>.Instance.GetUrl());
        SingleTon<SystemMgr>.Instance.Quit();
    }

    public void TimeFuc()
    {
    }

    /// <summary>
    /// With socket login, the HTTP loop is stopped and the player index is reset to 0 before
    /// SocketMgr connects. Otherwise a Login.php request is queued, and LoginReceive handles its
    /// reply.
    /// </summary>
    public void Login()
    {
        if (m_bLoginSock)
        {
            StopCoroutine("Post");
            SingleTon<PlayerMgr>.Instance.SetIDX(0);
            SingleTon<SocketMgr>.Instance.Connect();
        }
        else
        {
            Hashtable hashtable = new Hashtable();
            // The login payload identifies the client by version, device identifier and the saved
            // login type and ID; it is the only request in this class without an IDX field.
            hashtable["Version"] = SingleTon<SystemMgr>.Instance._Version;
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["Type"] = SingleTon<PrefsMgr>.Instance.GetLoginType();
            hashtable["ID"] = SingleTon<PrefsMgr>.Instance.GetLoginID();
            // The payload encoding shared by every request: the Hashtable becomes a JSON string,
            // then AES ciphertext under _Key, then the single "Data" form field.
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("Login.php", form, "Login", LoginReceive);
            AddDatatList(data);
            // Notices are cleared when the login request is queued; LoginReceive later refills
            // them from the reply's "Notice" array.
            SingleTon<NoticeMgr>.Instance.Clear();
        }
    }

    /// <summary>
    /// Sends the tutorial state even during the tutorial, unlike the player updates below, which
    /// all return early while IsTuto() is true.
    /// </summary>
    public void UpdateTutorial()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Tuto"] = SingleTon<PlayerMgr>.Instance.Tuto;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("UpdateTuto.php", form, "UpdateTuto", null);
        AddDatatList(data);
    }

    /// <summary>
    /// Sends the name and the name-change value to UpdatePlayer.php. It is skipped during the
    /// tutorial.
    /// </summary>
    public void UpdatePlayerName()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["P_Name"] = SingleTon<PlayerMgr>.Instance.GetName();
            hashtable["p_NameChange"] = SingleTon<PlayerMgr>.Instance.m_NameChanged;
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdatePlayer.php", form, "UpdatePlayerName", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends the flag value with no tutorial check, and with no callback for the reply.
    /// </summary>
    public void AddFlag()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Flag"] = SingleTon<PlayerMgr>.Instance.GetFlag();
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Flag.php", form, "Flag", null);
        AddDatatList(data);
    }

    /// <summary>
    /// Saves the two system values that LoginReceive later reads back as OneFlag and ChoboSet. It
    /// is skipped during the tutorial.
    /// </summary>
    public void UpdateSystemData()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["OneFlag"] = SingleTon<PlayerMgr>.Instance.m_bOnceFlag;
            hashtable["ChoboSet"] = SingleTon<PlayerMgr>.Instance.m_ChoboSet;
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdateSystem.php", form, "UpdateSystem", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Reports spending of a resource and passes the reply to the caller's callback. Nothing is
    /// sent during the tutorial or when nType is 0. Because the key is fixed, a queued unsent spend
    /// is replaced by the next one.
    /// </summary>
    public void UseResource(int nType, double nCount, Action<JSONNode> _OnReceve)
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            if (nType != 0)
            {
                Hashtable hashtable = new Hashtable();
                hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
                hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
                hashtable["Type"] = nType;
                hashtable["Count"] = nCount;
                string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
                WWWForm form = new WWWForm();
                form.AddField("Data", szEncData);
                Data data = new Data("UseResource.php", form, "UseResource", _OnReceve);
                AddDatatList(data);
            }
        }
    }

    /// <summary>
    /// Reports a resource gain. It is skipped during the tutorial.
    /// </summary>
    public void AddResource(int nType, double nCount)
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["Type"] = nType;
            hashtable["Count"] = nCount;
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            // The null key turns off deduplication, so every gain is queued and sent separately
            // instead of the latest one replacing the others.
            Data data = new Data("AddResource.php", form, null, OnReceiveResource);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Reports the level reached in one dungeon group. The key has no group index, so a queued
    /// update for one group is replaced by an update for any group.
    /// </summary>
    public void UpdateDungeon(int nGroup, int nLevel)
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["D_Group"] = nGroup;
            hashtable["D_Level"] = nLevel;
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdateDungeon.php", form, "UpdateDungeon", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends stage, gold (resource 0) and total stage, plus two kinds of deferred data. Pending
    /// character levels from _TempCharLv are added and then zeroed, and any stored mission
    /// snapshots are added and then cleared. Skipped during the tutorial, in which case the pending
    /// values are kept for a later call.
    /// </summary>
    public void UpdatePlayerStage()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["STAGE"] = SingleTon<PlayerMgr>.Instance.GetStage();
            hashtable["GOLD"] = SingleTon<PlayerMgr>.Instance.GetResource(0);
            hashtable["P_TotalStage"] = SingleTon<PlayerMgr>.Instance.GetTotalStage();
            // Only non-zero entries are sent, under keys numbered from 1 while the value stays the
            // 0-based index. Example: _TempCharLv = [0, 7, 0, 3] produces C_IDX2 = 1, C_Lv2 = 7,
            // C_IDX4 = 3, C_Lv4 = 3.
            for (int i = 0; i < SingleTon<PlayerMgr>.Instance._TempCharLv.Count; i++)
            {
                if (SingleTon<PlayerMgr>.Instance._TempCharLv[i] != 0)
                {
                    string szIdxKey = string.Format("C_IDX{0}", i + 1);
                    string szLvKey = string.Format("C_Lv{0}", i + 1);
                    hashtable[szIdxKey] = i;
                    hashtable[szLvKey] = SingleTon<PlayerMgr>.Instance._TempCharLv[i];
                    // Zeroed as soon as it is copied, so the level is sent once even if this
                    // request is later replaced in the queue by a newer stage update.
                    SingleTon<PlayerMgr>.Instance._TempCharLv[i] = 0;
                }
            }
            // Daily snapshots use unsuffixed keys, while weekly and achievement snapshots add the
            // suffixes 2 and 3. All three sets travel in the stage payload.
            if (m_kTemp1 != null)
            {
                hashtable["MD"] = m_kTemp1.MD;
                hashtable["MD_IDX"] = m_kTemp1.MD_IDX;
                hashtable["MD_Lv"] = m_kTemp1.MD_Lv;
                hashtable["MD_Value"] = m_kTemp1.MD_Value;
                m_kTemp1 = null;
            }
            if (m_kTemp2 != null)
            {
                hashtable["MD2"] = m_kTemp2.MD;
                hashtable["MD_IDX2"] = m_kTemp2.MD_IDX;
                hashtable["MD_Lv2"] = m_kTemp2.MD_Lv;
                hashtable["MD_Value2"] = m_kTemp2.MD_Value;
                m_kTemp2 = null;
            }
            if (m_kTemp3 != null)
            {
                hashtable["MD3"] = m_kTemp3.MD;
                hashtable["MD_IDX3"] = m_kTemp3.MD_IDX;
                hashtable["MD_Lv3"] = m_kTemp3.MD_Lv;
                hashtable["MD_Value3"] = m_kTemp3.MD_Value;
                m_kTemp3 = null;
            }
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            // Fixed key: a queued unsent stage update is dropped in favour of the newer one, which
            // also carries any character levels or missions it collected.
            Data data = new Data("UpdateStage.php", form, "UpdatePlayerStage", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends the stored 10-stage time to UpdatePlayer.php; skipped during the tutorial.
    /// </summary>
    public void UpdatePlayer10Stage()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["p_10Stage"] = SingleTon<PlayerMgr>.Instance.Get10StageTime();
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            // Shares UpdatePlayer.php with the name, gold, auto-skill, auto-level, commander and
            // character updates. Each has its own key, so they never replace each other in the
            // queue.
            Data data = new Data("UpdatePlayer.php", form, "UpdatePlayer10Stage", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends the stored GOLD10 time to UpdatePlayer.php; skipped during the tutorial.
    /// </summary>
    public void UpdatePlayerGOLD10()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["p_GOLD10time"] = SingleTon<PlayerMgr>.Instance.GetGOLD10Time();
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdatePlayer.php", form, "UpdatePlayerGOLD10", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends the stored auto-skill time; skipped during the tutorial. LoginReceive reads it back
    /// from p_AutoSkilltime.
    /// </summary>
    public void UpdatePlayerAutoSkill()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["p_AutoSkilltime"] = SingleTon<PlayerMgr>.Instance.GetAutoSkillTime();
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdatePlayer.php", form, "UpdatePlayerAutoSkill", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends the stored auto-level time; skipped during the tutorial. LoginReceive reads it back
    /// from p_AutoLeveltime.
    /// </summary>
    public void UpdatePlayerAutoLevel()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["p_AutoLeveltime"] = SingleTon<PlayerMgr>.Instance.GetAutoLevelTime();
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdatePlayer.php", form, "UpdatePlayerAutoLevel", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Queues a mail carrying an item. Title and body are looked up from the language table by id
    /// at send time, so the text is stored in the client's current language. There is no tutorial
    /// check.
    /// </summary>
    public void InsertMailResource(int nItemtype, int nTitle, int ninfo, int nCount)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["M_Title"] = SingleTon<TableMgr>.Instance.GetLanguage(nTitle);
        hashtable["M_Info"] = SingleTon<TableMgr>.Instance.GetLanguage(ninfo);
        hashtable["M_ItemIDX"] = nItemtype;
        hashtable["M_ItemValue"] = nCount;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("InsertMail.php", form, "InsertMail", null);
        AddDatatList(data);
        // The local mail counter is raised at once, without waiting for the server to confirm the
        // insert.
        SingleTon<PlayerMgr>.Instance.SetMailNotice(SingleTon<PlayerMgr>.Instance.GetMailCount() + 1);
    }

    /// <summary>
    /// Saves the timed reward state together with the mail that grants it. Skipped during the
    /// tutorial.
    /// </summary>
    public void UpdatePlayerDiatime(double tTime, int nCount, int nItemtype, int nTitle, int ninfo)
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            // The time and count fields are added only when positive, so a call with tTime 0 or
            // nCount 0 leaves those fields out of the payload.
            if (tTime > 0.0)
            {
                hashtable["p_Diatime"] = tTime;
            }
            if (nCount > 0)
            {
                hashtable["p_DiaCount"] = nCount;
            }
            // Records the current local time in ticks; CheckDia compares this value with today's
            // date at the next login.
            hashtable["p_DiaRewordDate"] = DateTime.Now.Ticks;
            hashtable["M_Title"] = SingleTon<TableMgr>.Instance.GetLanguage(nTitle);
            hashtable["M_Info"] = SingleTon<TableMgr>.Instance.GetLanguage(ninfo);
            hashtable["M_ItemIDX"] = nItemtype;
            // The item amount is the same nCount as p_DiaCount, and it is sent even when the count
            // field was left out above.
            hashtable["M_ItemValue"] = nCount;
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdateDiatime.php", form, "UpdatePlayerDiatime", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends the selected commander to UpdatePlayer.php; skipped during the tutorial. LoginReceive
    /// reads it back from P_Commander.
    /// </summary>
    public void UpdatePlayerCommander()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["P_Commander"] = SingleTon<PlayerMgr>.Instance.GetCommander();
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdatePlayer.php", form, "UpdatePlayerCommander", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Reports the player's result for the given season; skipped during the tutorial.
    /// </summary>
    public void UpdateRank(int season)
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["C_SEASON"] = season;
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("RankingUpdate.php", form, "RankingUpdate", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Sends the four party slots read by GetChar(0) to GetChar(3); skipped during the tutorial.
    /// </summary>
    public void UpdatePlayerChar()
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["P_Char0"] = SingleTon<PlayerMgr>.Instance.GetChar(0);
            hashtable["P_Char1"] = SingleTon<PlayerMgr>.Instance.GetChar(1);
            hashtable["P_Char2"] = SingleTon<PlayerMgr>.Instance.GetChar(2);
            hashtable["P_Char3"] = SingleTon<PlayerMgr>.Instance.GetChar(3);
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdatePlayer.php", form, "UpdatePlayerChar", null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Saves one character in full: level, weapon, grade, forty skill values and selection state.
    /// Skipped during the tutorial.
    /// </summary>
    public void UpdateChar(int _Num)
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["C_IDX"] = _Num;
            hashtable["C_Lv"] = SingleTon<PlayerMgr>.Instance.GetCharLv(_Num);
            hashtable["C_Weapon"] = SingleTon<PlayerMgr>.Instance.GetCharWeapon(_Num);
            hashtable["C_Grade"] = SingleTon<PlayerMgr>.Instance.GetCharGrade(_Num);
            // Forty skill slots, C_Skill0 to C_Skill39. LoginReceive and SelectPVP read back the
            // same forty keys.
            for (int i = 0; i < 5 * 8; i++)
            {
                hashtable["C_Skill" + i] = SingleTon<PlayerMgr>.Instance.GetCharSkill(_Num, i);
            }
            hashtable["C_Selected"] = SingleTon<PlayerMgr>.Instance.GetCharSelected(_Num);
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            // The index is part of the key, so UpdateChar(2) and UpdateChar(3) both stay queued,
            // while two calls for character 2 collapse into one.
            Data data = new Data("UpdateChar.php", form, "UpdateChar" + _Num, null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Saves one commander's level, grade and four skill values; skipped during the tutorial. The
    /// key includes the index.
    /// </summary>
    public void UpdateCommander(int _Num)
    {
        if (!SingleTon<PlayerMgr>.Instance.IsTuto())
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["C_IDX"] = _Num;
            hashtable["C_Lv"] = SingleTon<PlayerMgr>.Instance.GetCommanderLv(_Num);
            hashtable["C_Grade"] = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(_Num);
            hashtable["C_Skill0"] = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(_Num, 0);
            hashtable["C_Skill1"] = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(_Num, 1);
            hashtable["C_Skill2"] = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(_Num, 2);
            hashtable["C_Skill3"] = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(_Num, 3);
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdateCommander.php", form, "UpdateCommander" + _Num, null);
            AddDatatList(data);
        }
    }

    /// <summary>
    /// Mission index 0 or 1 is not sent now unless bSaved is set. Instead it is stored in m_kTemp1
    /// and sent with the next UpdatePlayerStage. Any higher index, or bSaved, sends
    /// UpdateMissionDaily.php immediately with a per-index key. Example: _Num 1 is deferred, _Num 2
    /// is sent, and _Num 1 with bSaved true is sent.
    /// </summary>
    public void UpdateMissionDaily(int _Num, bool bSaved = false)
    {
        if (_Num > 1 || bSaved)
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["MD_IDX"] = _Num;
            hashtable["MD"] = SingleTon<PlayerMgr>.Instance.GetMissionDaily(_Num);
            hashtable["MD_Lv"] = SingleTon<PlayerMgr>.Instance.GetMissionLv(MISSION.DAILY, _Num);
            hashtable["MD_Value"] = SingleTon<PlayerMgr>.Instance.GetMissionValue(MISSION.DAILY, _Num);
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdateMissionDaily.php", form, "UpdateMissionDaily" + _Num, null);
            AddDatatList(data);
        }
        else
        {
            // A new snapshot replaces any earlier unsent one, so only the last deferred daily
            // mission reaches the server.
            m_kTemp1 = new MISSIONTEMP();
            m_kTemp1.m_Type = 0;
            m_kTemp1.MD_IDX = _Num;
            m_kTemp1.MD = SingleTon<PlayerMgr>.Instance.GetMissionDaily(_Num);
            m_kTemp1.MD_Lv = SingleTon<PlayerMgr>.Instance.GetMissionLv(MISSION.DAILY, _Num);
            m_kTemp1.MD_Value = SingleTon<PlayerMgr>.Instance.GetMissionValue(MISSION.DAILY, _Num);
        }
    }

    /// <summary>
    /// Same split as the daily method, using weekly values and MW_ keys. The deferred case goes to
    /// m_kTemp2 and is sent with the suffix 2.
    /// </summary>
    public void UpdateMissionWeekly(int _Num, bool bSaved = false)
    {
        if (_Num > 1 || bSaved)
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["MW_IDX"] = _Num;
            hashtable["MW"] = SingleTon<PlayerMgr>.Instance.GetMissionWeekly(_Num);
            hashtable["MW_Lv"] = SingleTon<PlayerMgr>.Instance.GetMissionLv(MISSION.WEEKLY, _Num);
            hashtable["MW_Value"] = SingleTon<PlayerMgr>.Instance.GetMissionValue(MISSION.WEEKLY, _Num);
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdateMissionWeekly.php", form, "UpdateMissionWeekly" + _Num, null);
            AddDatatList(data);
        }
        else
        {
            m_kTemp2 = new MISSIONTEMP();
            m_kTemp2.m_Type = 0;
            m_kTemp2.MD_IDX = _Num;
            m_kTemp2.MD = SingleTon<PlayerMgr>.Instance.GetMissionWeekly(_Num);
            m_kTemp2.MD_Lv = SingleTon<PlayerMgr>.Instance.GetMissionLv(MISSION.WEEKLY, _Num);
            m_kTemp2.MD_Value = SingleTon<PlayerMgr>.Instance.GetMissionValue(MISSION.WEEKLY, _Num);
        }
    }

    /// <summary>
    /// Same split for achievements, with MA_ keys and no mission-type field. The deferred case goes
    /// to m_kTemp3 and is sent with the suffix 3.
    /// </summary>
    public void UpdateMissionAchieve(int _Num, bool bSaved = false)
    {
        if (_Num > 1 || bSaved)
        {
            Hashtable hashtable = new Hashtable();
            hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
            hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
            hashtable["MA_IDX"] = _Num;
            hashtable["MA_Lv"] = SingleTon<PlayerMgr>.Instance.GetMissionLv(MISSION.ACHIEVE, _Num);
            hashtable["MA_Value"] = SingleTon<PlayerMgr>.Instance.GetMissionValue(MISSION.ACHIEVE, _Num);
            string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
            WWWForm form = new WWWForm();
            form.AddField("Data", szEncData);
            Data data = new Data("UpdateMissionAchieve.php", form, "UpdateMissionAchieve" + _Num, null);
            AddDatatList(data);
        }
        else
        {
            m_kTemp3 = new MISSIONTEMP();
            m_kTemp3.m_Type = 0;
            m_kTemp3.MD_IDX = _Num;
            m_kTemp3.MD = SingleTon<PlayerMgr>.Instance.GetMissionDaily(_Num);
            m_kTemp3.MD_Lv = SingleTon<PlayerMgr>.Instance.GetMissionLv(MISSION.ACHIEVE, _Num);
            m_kTemp3.MD_Value = SingleTon<PlayerMgr>.Instance.GetMissionValue(MISSION.ACHIEVE, _Num);
        }
    }

    /// <summary>
    /// Saves one weapon's level, count and owner. The index is part of the key, and there is no
    /// tutorial check.
    /// </summary>
    public void UpdateWeapon(int _Num)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["W_IDX"] = _Num;
        hashtable["W_Lv"] = SingleTon<PlayerMgr>.Instance.GetWeaponLv(_Num);
        hashtable["W_Cnt"] = SingleTon<PlayerMgr>.Instance.GetWeaponCnt(_Num);
        hashtable["W_Char"] = SingleTon<PlayerMgr>.Instance.GetWeaponChar(_Num);
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("UpdateWeapon.php", form, "UpdateWeapon" + _Num, null);
        AddDatatList(data);
    }

    /// <summary>
    /// Sends all six daily counters from PlayerMgr.m_DayCount; LoginReceive reads them back as
    /// Daycount1 to Daycount6.
    /// </summary>
    public void UpdateADCount()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Daycount1"] = SingleTon<PlayerMgr>.Instance.m_DayCount[0];
        hashtable["Daycount2"] = SingleTon<PlayerMgr>.Instance.m_DayCount[1];
        hashtable["Daycount3"] = SingleTon<PlayerMgr>.Instance.m_DayCount[2];
        hashtable["Daycount4"] = SingleTon<PlayerMgr>.Instance.m_DayCount[3];
        hashtable["Daycount5"] = SingleTon<PlayerMgr>.Instance.m_DayCount[4];
        hashtable["Daycount6"] = SingleTon<PlayerMgr>.Instance.m_DayCount[5];
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("UpdateADCount.php", form, "UpdateADCount", null);
        AddDatatList(data);
    }

    /// <summary>
    /// Saves one equipment item's level, count, both character links and value. The key includes
    /// the index.
    /// </summary>
    public void UpdateEquip(int _Num)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["E_IDX"] = _Num;
        hashtable["E_Lv"] = SingleTon<PlayerMgr>.Instance.GetEquipLv(_Num);
        hashtable["E_Cnt"] = SingleTon<PlayerMgr>.Instance.GetEquipCnt(_Num);
        hashtable["E_Char1"] = SingleTon<PlayerMgr>.Instance.GetEquipChar1(_Num);
        hashtable["E_Char2"] = SingleTon<PlayerMgr>.Instance.GetEquipChar2(_Num);
        hashtable["E_Value"] = SingleTon<PlayerMgr>.Instance.GetEquipValue(_Num);
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("UpdateEquip.php", form, "UpdateEquip" + _Num, null);
        AddDatatList(data);
    }

    /// <summary>
    /// Sends the caller's string under the SQL field to Listdlg.php and passes the reply to
    /// _OnFinished. With a fixed key, a second call before the first is sent replaces it.
    /// </summary>
    public void SendSql(string szsql, Action<JSONNode> _OnFinished)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["SQL"] = szsql;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Listdlg.php", form, "Listdlg", _OnFinished);
        AddDatatList(data);
    }

    /// <summary>
    /// Requests another player's data for a match. The target index is stored in PvpMgr before the
    /// request is queued, and SelectPVP applies the reply.
    /// </summary>
    public void SendAskPVP(int _Num)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["T_IDX"] = _Num;
        SingleTon<PvpMgr>.Instance.IDX = _Num;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("PVPAsk.php", form, "PVPAsk" + _Num, SelectPVP);
        AddDatatList(data);
    }

    /// <summary>
    /// Queues a mail with fixed title and body text and item values 1 and 100, all sent as strings.
    /// It shares the key "InsertMail" with InsertMailResource, so a queued unsent mail from either
    /// method is replaced.
    /// </summary>
    public void InsertMail()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["M_Title"] = "테스트";
        hashtable["M_Info"] = "테스트";
        hashtable["M_ItemIDX"] = "1";
        hashtable["M_ItemValue"] = "100";
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("InsertMail.php", form, "InsertMail", null);
        AddDatatList(data);
    }

    /// <summary>
    /// Deletes one mail by its server index; the key includes the index.
    /// </summary>
    public void DeleteMail(int _M_IDX)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["M_IDX"] = _M_IDX;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("DeleteMail.php", form, "DeleteMail" + _M_IDX, null);
        AddDatatList(data);
    }

    /// <summary>
    /// Requests one page of the ranking, which SelectRankingReceive shows in RankingMgr.
    /// </summary>
    public void SelectRanking(int nPage = 0)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Number"] = nPage;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Ranking.php", form, "Ranking", SelectRankingReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Uses the same key "Ranking" as the ranking requests, so queuing this drops an unsent ranking
    /// request, and the reverse.
    /// </summary>
    public void MyAttackList()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("MyAttack.php", form, "Ranking", MyAttackReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Same Ranking.php request and key as SelectRanking, but the reply goes to TotalRankingMgr
    /// through SelectRankingReceive_Total.
    /// </summary>
    public void SelectRanking_Total(int nPage = 0)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Number"] = nPage;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Ranking.php", form, "Ranking", SelectRankingReceive_Total);
        AddDatatList(data);
    }

    /// <summary>
    /// Requests one page of the dungeon ranking for TotalRankingMgr.
    /// </summary>
    public void SelectDungeonRanking_Total(int nPage = 0)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Number"] = nPage;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("RankingDungeon.php", form, "RankingDungeon", SelectDungeonRankingReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Requests one page of the summed-stage ranking for TotalRankingMgr.
    /// </summary>
    public void SelectSumStageRanking_Total(int nPage = 0)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Number"] = nPage;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("RankingSumstage.php", form, "RankingSumstage", SelectSumStageRankingReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Requests one page of the stage ranking for TotalRankingMgr.
    /// </summary>
    public void SelectStageRanking_Total(int nPage = 0)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Number"] = nPage;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Rankingstage.php", form, "Rankingstage", SelectStageRankingReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Submits a coupon code, which CouponReceive answers.
    /// </summary>
    public void SendCoupon(string szValue)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["C_VALUE"] = szValue;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Coupon.php", form, "Coupon", CouponReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Requests the mailbox, which SelectMailReceive loads into MailMgr.
    /// </summary>
    public void SelectMail()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("SelectMail.php", form, "SelectMail", SelectMailReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Reports the current stage, rebirth count and resource 2, then updates mission 5 locally with
    /// the rebirth count.
    /// </summary>
    public void Rebirth()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["P_Stage"] = SingleTon<PlayerMgr>.Instance.GetStage();
        hashtable["P_Rebirth"] = SingleTon<PlayerMgr>.Instance.GetRebirth();
        hashtable["P_Resource2"] = SingleTon<PlayerMgr>.Instance.GetResource(2);
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Rebirth.php", form, "Rebirth", null);
        AddDatatList(data);
        // The mission update runs right after the request is queued, before any reply, and it does
        // not depend on the tutorial state.
        SingleTon<PlayerMgr>.Instance.UpdateMissionValue(5, SingleTon<PlayerMgr>.Instance.GetRebirth());
    }

    /// <summary>
    /// Requests account withdrawal; OutReceive then clears the stored login and forces a restart.
    /// </summary>
    public void Out()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Out.php", form, "Out", OutReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Sends the notice identified by type, group and number to UpdateNotice.php with DELETE set to
    /// 1.
    /// </summary>
    public void DeleteNotice(int nType, int Group, int Num)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["N_Type"] = nType;
        hashtable["N_Group"] = Group;
        hashtable["N_Num"] = Num;
        hashtable["DELETE"] = 1;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        // The key contains all three identifiers, for example "DeleteNotice2_1_5". DeleteNotice
        // and UpdateNotice share the URL but use different key prefixes, so a delete never
        // replaces an update.
        Data data = new Data("UpdateNotice.php", form, "DeleteNotice" + nType + "_" + Group + "_" + Num, null);
        AddDatatList(data);
    }

    /// <summary>
    /// Records six character values and a stage under t_char1 to t_char6 and t_stage.
    /// </summary>
    public void UpdateRebirthlog(int t_char1, int t_char2, int t_char3, int t_char4, int t_char5, int t_char6, int t_stage)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["t_char1"] = t_char1;
        hashtable["t_char2"] = t_char2;
        hashtable["t_char3"] = t_char3;
        hashtable["t_char4"] = t_char4;
        hashtable["t_char5"] = t_char5;
        hashtable["t_char6"] = t_char6;
        hashtable["t_stage"] = t_stage;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Rebirthlog.php", form, "Rebirthlog", null);
        AddDatatList(data);
    }

    /// <summary>
    /// Records a shop entry, its resource type, count and a free-text log.
    /// </summary>
    public void UpdateShoplog(int nshopnum, int nResourceType, int nCount, string szlog)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["t_resource"] = nResourceType;
        hashtable["t_count"] = nCount;
        hashtable["t_IDX"] = nshopnum;
        hashtable["t_log"] = szlog;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Shoplog.php", form, "Sholog", null);
        AddDatatList(data);
    }

    /// <summary>
    /// Same request as DeleteNotice but with DELETE set to 0, under the prefix "UpdateNotice".
    /// </summary>
    public void UpdateNotice(int nType, int Group, int Num)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["N_Type"] = nType;
        hashtable["N_Group"] = Group;
        hashtable["N_Num"] = Num;
        hashtable["DELETE"] = 0;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("UpdateNotice.php", form, "UpdateNotice" + nType + "_" + Group + "_" + Num, null);
        AddDatatList(data);
    }

    /// <summary>
    /// Sends a purchase receipt to Receipt.php; CheckReceiptReceive finishes the purchase when the
    /// reply says "OK".
    /// </summary>
    public void CheckReceipt(string _Receipt)
    {
        Hashtable hashtable = new Hashtable();
        hashtable["UUID"] = SingleTon<SystemMgr>.Instance.GetdeviceUniqueIdentifier();
        hashtable["IDX"] = SingleTon<PlayerMgr>.Instance.GetIDX();
        hashtable["Receipt"] = _Receipt;
        string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hashtable), _Key);
        WWWForm form = new WWWForm();
        form.AddField("Data", szEncData);
        Data data = new Data("Receipt.php", form, "CheckReceipt", CheckReceiptReceive);
        AddDatatList(data);
    }

    /// <summary>
    /// Compares the server's "Time" with the local timestamp and, if they differ by more than 30,
    /// stops Post and shows a quit dialog. Example: server 1000 and local 1040 gives 40, which
    /// triggers it; a gap of 25 passes.
    /// </summary>
    private void TimeReceive(JSONNode _Data)
    {
        // The difference is cast to int before Mathf.Abs, so a fractional part is dropped; a gap
        // of 30.9 becomes 30 and passes.
        if (_Data != null && Mathf.Abs((int)(CWLib.ConvertDouble(_Data["Time"]) - SingleTon<SystemMgr>.Instance.GetTimestamp())) > 30f)
        {
            StopPost();
            BaseWindow<LoadingMgr>.Instance.Hide();
            SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
            BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 4);
        }
    }

    /// <summary>
    /// Decides at login whether the timed reward is due today. ltime and rdate are DateTime ticks.
    /// A count of 0 means nothing is active. If the last reward date falls on today's local
    /// calendar day, only that date is stored. Otherwise, while ltime has not yet passed, the date
    /// is stored and UpdatePlayerDiatime sends the reward mail.
    /// </summary>
    public void CheckDia(long ltime, int nCount, long rdate)
    {
        if (nCount == 0)
        {
            return;
        }
        // Checked as year, month and day, so a reward at 23:59 and a check at 00:01 the next day
        // count as different days.
        if (rdate > 0)
        {
            DateTime dateTime = new DateTime(rdate);
            if (dateTime.Year == DateTime.Now.Year && dateTime.Month == DateTime.Now.Month && dateTime.Day == DateTime.Now.Day)
            {
                SingleTon<PlayerMgr>.Instance.SetMailDia(rdate);
                return;
            }
        }
        else
        {
            // No date on record: today becomes the date stored below. A past date from another day
            // is kept unchanged instead.
            rdate = DateTime.Now.Ticks;
        }
        // TotalDays is 0 or more when the end time is now or later. Example: an end time three
        // days ahead gives 3.0 and the reward is sent; yesterday gives about -1 and nothing is
        // sent.
        DateTime kDiaTime = new DateTime(ltime);
        if ((kDiaTime - DateTime.Now).TotalDays >= 0.0)
        {
            SingleTon<PlayerMgr>.Instance.SetMailDia(rdate);
            // Item type 1 and language ids 437 and 438 fill the mail; the same count is passed as
            // the reward amount.
            UpdatePlayerDiatime(ltime, nCount, 1, 437, 438);
        }
    }

    /// <summary>
    /// Returns true only when szPath resolves to a location below szBase once both are made
    /// absolute and ".." segments are collapsed.
    /// </summary>
    private static bool IsInsideFolder(string szBase, string szPath)
    {
        // Trailing separators are trimmed and exactly one is added, so the prefix test matches
        // whole folder names. A base of "/data" becomes "/data/", which "/data/t.csv" matches and
        // "/database/t.csv" does not.
        string szFullBase = System.IO.Path.GetFullPath(szBase).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string szFullPath = System.IO.Path.GetFullPath(szPath);
        // Ordinal comparison is exact character by character, so differences in letter case make
        // the test fail.
        return szFullPath.StartsWith(szFullBase, StringComparison.Ordinal);
    }

    /// <summary>
    /// Downloads one table file into the persistent data folder, records its version and loads it
    /// into TableMgr. A name that would resolve outside that folder, such as "../x", is logged and
    /// skipped.
    /// </summary>
    public IEnumerator DownLoadFuc_Cor(String szDownload, int ver)
    {
        var szSavePath = Application.persistentDataPath + "/" + szDownload;
        if (!IsInsideFolder(Application.persistentDataPath, szSavePath))
        {
            Debug.Log("Invalid download file name: " + szDownload);
            yield break;
        }
        var szPathURL = GetIP() + "download/" + szDownload;
        WWW www = new WWW(szPathURL);
        // Yielding the WWW object resumes this coroutine when the download ends, with no timeout
        // of its own.
        yield return www;

        if (www.error == null)
        {
            var bytes = www.bytes;
            // The file is written before the version is stored, so the recorded version refers to
            // a file already on disk.
            System.IO.File.WriteAllBytes(szSavePath, bytes);
            // The file name is the PlayerPrefs key, and CheckFile reads it back to skip versions
            // already downloaded.
            PlayerPrefs.SetInt(szDownload, ver);
            // The bytes are decoded as UTF-8 text and passed to TableMgr under the file name.
            var szCSV = System.Text.Encoding.UTF8.GetString(bytes);
            SingleTon<TableMgr>.Instance.LoadString(szDownload, szCSV);
        }
        else
        {
            // A failed download is only logged; no version is stored, so a later CheckFile for the
            // same version tries again.
            Debug.Log("WWWW error!! " + www.error);
        }
        www.Dispose();
    }

    /// <summary>
    /// Starts a download when the loaded table's version is 0 or differs from ver, unless
    /// PlayerPrefs already holds a version of at least ver. Example: table at 3, server at 5 and a
    /// saved 5 skips the download; a saved 4 downloads. Nothing happens during socket login.
    /// </summary>
    private void CheckFile(string szfile, int ver)
    {
        if (m_bLoginSock)
        {
            return;
        }
        int nTableVer = SingleTon<TableMgr>.Instance.GetVersionfile(szfile);
        // A mismatch in either direction counts, so a table newer than ver still reaches the
        // saved-version check.
        if (nTableVer == 0 || nTableVer != ver)
        {
            if (PlayerPrefs.HasKey(szfile))
            {
                int nSavedVer = PlayerPrefs.GetInt(szfile);
                if (nSavedVer >= ver)
                {
                    return;
                }
            }
            StartCoroutine(DownLoadFuc_Cor(szfile, ver));
        }
    }

    /// <summary>
    /// Applies the login reply in a fixed order: identity and tutorial state, player row fields,
    /// the reward check, 13 resources, party, then the per-item arrays, missions, notices,
    /// dungeons, system values, rank, table updates, attendance and mail. It ends by branching on
    /// the tutorial state and, when socket login is off, connecting SocketMgr. Null data returns
    /// before anything is changed.
    /// </summary>
    public void LoginReceive(JSONNode _Data)
    {
        if (_Data == null)
        {
            return;
        }

        // Every player field comes from the first row of the "Player" array.
        SingleTon<PlayerMgr>.Instance.SetIDX(CWLib.ConvertInt(_Data["IDX"]));
        SingleTon<PlayerMgr>.Instance.Tuto = CWLib.ConvertInt(_Data["Tuto"]);
        SingleTon<PlayerMgr>.Instance.SetFlag(CWLib.ConvertInt(_Data["Flag"]));
        SingleTon<PlayerMgr>.Instance.SetName(_Data["Player"][0]["P_Name"]);
        SingleTon<PlayerMgr>.Instance.SetTotalStage(CWLib.ConvertInt(_Data["Player"][0]["P_TotalStage"]));
        SingleTon<PlayerMgr>.Instance.SetStage(CWLib.ConvertInt(_Data["Player"][0]["P_Stage"]));
        SingleTon<PlayerMgr>.Instance.m_bOnceFlag = CWLib.ConvertInt(_Data["Player"][0]["OneFlag"]);
        SingleTon<PlayerMgr>.Instance.m_ChoboSet = CWLib.ConvertInt(_Data["Player"][0]["ChoboSet"]);
        SingleTon<PlayerMgr>.Instance.m_DayCount[0] = CWLib.ConvertInt(_Data["Player"][0]["Daycount1"]);
        SingleTon<PlayerMgr>.Instance.m_DayCount[1] = CWLib.ConvertInt(_Data["Player"][0]["Daycount2"]);
        SingleTon<PlayerMgr>.Instance.m_DayCount[2] = CWLib.ConvertInt(_Data["Player"][0]["Daycount3"]);
        SingleTon<PlayerMgr>.Instance.m_DayCount[3] = CWLib.ConvertInt(_Data["Player"][0]["Daycount4"]);
        SingleTon<PlayerMgr>.Instance.m_DayCount[4] = CWLib.ConvertInt(_Data["Player"][0]["Daycount5"]);
        SingleTon<PlayerMgr>.Instance.m_DayCount[5] = CWLib.ConvertInt(_Data["Player"][0]["Daycount6"]);
        // Tutorial state 0 sets the stage to -1, overriding the P_Stage value set just above.
        if (SingleTon<PlayerMgr>.Instance.Tuto == 0)
        {
            SingleTon<PlayerMgr>.Instance.SetStage(-1);
        }
        SingleTon<PlayerMgr>.Instance.SetRebirth(CWLib.ConvertInt(_Data["Player"][0]["P_Rebirth"]), false);
        SingleTon<PlayerMgr>.Instance.SetAutoSkill(CWLib.ConvertLong(_Data["Player"][0]["p_AutoSkilltime"]));
        SingleTon<PlayerMgr>.Instance.SetAutoLevel(CWLib.ConvertLong(_Data["Player"][0]["p_AutoLeveltime"]));
        SingleTon<PlayerMgr>.Instance.Set10Stage(CWLib.ConvertLong(_Data["Player"][0]["p_10Stage"]));
        SingleTon<PlayerMgr>.Instance.SetGOLD10(CWLib.ConvertLong(_Data["Player"][0]["p_GOLD10time"]));
        SingleTon<PlayerMgr>.Instance.m_NameChanged = CWLib.ConvertInt(_Data["Player"][0]["p_NameChange"]);
        // Run before the resources below are loaded. It may queue UpdatePlayerDiatime right away.
        CheckDia(CWLib.ConvertLong(_Data["Player"][0]["p_Diatime"]), CWLib.ConvertInt(_Data["Player"][0]["p_DiaCount"]), CWLib.ConvertLong(_Data["Player"][0]["p_DiaRewordDate"]));
        // Slots 0-12 are loaded from P_Resource0 to P_Resource12. Each value is set in PlayerMgr
        // first and then read back into _Resource, so the protected copy matches whatever
        // PlayerMgr stored.
        for (int i = 0; i < 13; i++)
        {
            string key = "P_Resource" + i;
            SingleTon<PlayerMgr>.Instance.SetResource(i, CWLib.ConvertDouble(_Data["Player"][0][key]));
            _Resource[i].Self = SingleTon<PlayerMgr>.Instance.GetResource(i);
        }
        SingleTon<PlayerMgr>.Instance.SetCommander(CWLib.ConvertInt(_Data["Player"][0]["P_Commander"]));
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char0"]));
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char1"]));
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char2"]));
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char3"]));
        // Each row is applied to the character named by its own C_IDX, so the row order in the
        // array does not matter. Characters with no row keep their current values.
        for (int j = 0; j < _Data["Char"].Count; j++)
        {
            SingleTon<PlayerMgr>.Instance.SetCharLv(CWLib.ConvertInt(_Data["Char"][j]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][j]["C_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetCharWeapon(CWLib.ConvertInt(_Data["Char"][j]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][j]["C_Weapon"]));
            SingleTon<PlayerMgr>.Instance.SetCharGrade(CWLib.ConvertInt(_Data["Char"][j]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][j]["C_Grade"]));
            for (int k = 0; k < 5 * 8; k++)
            {
                SingleTon<PlayerMgr>.Instance.SetCharSkill(CWLib.ConvertInt(_Data["Char"][j]["C_IDX"]), k, CWLib.ConvertInt(_Data["Char"][j]["C_Skill" + k]));
            }
            SingleTon<PlayerMgr>.Instance.SetCharSelected(CWLib.ConvertInt(_Data["Char"][j]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][j]["C_Selected"]));
        }
        // Weapons and equipment follow the same pattern, each row keyed by its W_IDX or E_IDX.
        for (int l = 0; l < _Data["Weapon"].Count; l++)
        {
            SingleTon<PlayerMgr>.Instance.SetWeaponLv(CWLib.ConvertInt(_Data["Weapon"][l]["W_IDX"]), CWLib.ConvertInt(_Data["Weapon"][l]["W_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetWeaponChar(CWLib.ConvertInt(_Data["Weapon"][l]["W_IDX"]), CWLib.ConvertInt(_Data["Weapon"][l]["W_Char"]));
            SingleTon<PlayerMgr>.Instance.SetWeaponCnt(CWLib.ConvertInt(_Data["Weapon"][l]["W_IDX"]), CWLib.ConvertInt(_Data["Weapon"][l]["W_Cnt"]));
        }
        for (int m = 0; m < _Data["Equip"].Count; m++)
        {
            SingleTon<PlayerMgr>.Instance.SetEquipLv(CWLib.ConvertInt(_Data["Equip"][m]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][m]["E_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetEquipCnt(CWLib.ConvertInt(_Data["Equip"][m]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][m]["E_Cnt"]));
            SingleTon<PlayerMgr>.Instance.SetEquipChar1(CWLib.ConvertInt(_Data["Equip"][m]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][m]["E_Char1"]));
            SingleTon<PlayerMgr>.Instance.SetEquipChar2(CWLib.ConvertInt(_Data["Equip"][m]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][m]["E_Char2"]));
            SingleTon<PlayerMgr>.Instance.SetEquipValue(CWLib.ConvertInt(_Data["Equip"][m]["E_IDX"]), CWLib.ConvertFloat(_Data["Equip"][m]["E_Value"]));
        }
        // Commanders are keyed by C_IDX with exactly four skill values, matching UpdateCommander.
        for (int n = 0; n < _Data["Commander"].Count; n++)
        {
            SingleTon<PlayerMgr>.Instance.SetCommanderLv(CWLib.ConvertInt(_Data["Commander"][n]["C_IDX"]), CWLib.ConvertInt(_Data["Commander"][n]["C_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderGrade(CWLib.ConvertInt(_Data["Commander"][n]["C_IDX"]), CWLib.ConvertInt(_Data["Commander"][n]["C_Grade"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(_Data["Commander"][n]["C_IDX"]), 0, CWLib.ConvertInt(_Data["Commander"][n]["C_Skill0"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(_Data["Commander"][n]["C_IDX"]), 1, CWLib.ConvertInt(_Data["Commander"][n]["C_Skill1"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(_Data["Commander"][n]["C_IDX"]), 2, CWLib.ConvertInt(_Data["Commander"][n]["C_Skill2"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(_Data["Commander"][n]["C_IDX"]), 3, CWLib.ConvertInt(_Data["Commander"][n]["C_Skill3"]));
        }
        // Mission rows are keyed by index and mission type; achievements carry no mission value,
        // only level and progress.
        if (_Data["MissionDaily"].Count > 0)
        {
            for (int i = 0; i < _Data["MissionDaily"].Count; i++)
            {
                SingleTon<PlayerMgr>.Instance.SetMissionDaily(CWLib.ConvertInt(_Data["MissionDaily"][i]["MD_IDX"]), CWLib.ConvertInt(_Data["MissionDaily"][i]["MD"]));
                SingleTon<PlayerMgr>.Instance.SetMissionLv(MISSION.DAILY, CWLib.ConvertInt(_Data["MissionDaily"][i]["MD_IDX"]), CWLib.ConvertInt(_Data["MissionDaily"][i]["MD_Lv"]));
                SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.DAILY, CWLib.ConvertInt(_Data["MissionDaily"][i]["MD_IDX"]), CWLib.ConvertInt(_Data["MissionDaily"][i]["MD_Value"]));
            }
        }
        if (_Data["MissionWeekly"].Count > 0)
        {
            for (int i = 0; i < _Data["MissionWeekly"].Count; i++)
            {
                SingleTon<PlayerMgr>.Instance.SetMissionWeekly(CWLib.ConvertInt(_Data["MissionWeekly"][i]["MW_IDX"]), CWLib.ConvertInt(_Data["MissionWeekly"][i]["MW"]));
                SingleTon<PlayerMgr>.Instance.SetMissionLv(MISSION.WEEKLY, CWLib.ConvertInt(_Data["MissionWeekly"][i]["MW_IDX"]), CWLib.ConvertInt(_Data["MissionWeekly"][i]["MW_Lv"]));
                SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.WEEKLY, CWLib.ConvertInt(_Data["MissionWeekly"][i]["MW_IDX"]), CWLib.ConvertInt(_Data["MissionWeekly"][i]["MW_Value"]));
            }
        }
        for (int i = 0; i < _Data["MissionAchieve"].Count; i++)
        {
            SingleTon<PlayerMgr>.Instance.SetMissionLv(MISSION.ACHIEVE, CWLib.ConvertInt(_Data["MissionAchieve"][i]["MA_IDX"]), CWLib.ConvertInt(_Data["MissionAchieve"][i]["MA_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.ACHIEVE, CWLib.ConvertInt(_Data["MissionAchieve"][i]["MA_IDX"]), CWLib.ConvertInt(_Data["MissionAchieve"][i]["MA_Value"]));
        }
        if (_Data["Notice"].Count > 0)
        {
            for (int i = 0; i < _Data["Notice"].Count; i++)
            {
                // The server's N_TYPE integer is cast straight to SystemMgr.TYPE; the upper-case
                // field names here differ from the N_Type and N_Num used when sending.
                SingleTon<NoticeMgr>.Instance.SetNotice((SystemMgr.TYPE)CWLib.ConvertInt(_Data["Notice"][i]["N_TYPE"]), CWLib.ConvertInt(_Data["Notice"][i]["N_Group"]), CWLib.ConvertInt(_Data["Notice"][i]["N_NUM"]));
            }
        }
        if (_Data["Dungeon"].Count > 0)
        {
            for (int i = 0; i < _Data["Dungeon"].Count; i++)
            {
                BaseWindow<DungeonMgr>.Instance.SetDungeon(CWLib.ConvertInt(_Data["Dungeon"][i]["D_Group"]), CWLib.ConvertInt(_Data["Dungeon"][i]["D_Level"]));
            }
        }
        // When several System rows arrive, each overwrites the last, so the final row's settings
        // and attack limit remain.
        if (_Data["System"].Count > 0)
        {
            for (int i = 0; i < _Data["System"].Count; i++)
            {
                SingleTon<SystemMgr>.Instance.SetSystem(_Data["System"][i]["rankingday"], CWLib.ConvertInt(_Data["System"][i]["season"]), CWLib.ConvertInt(_Data["System"][i]["max_auto_energy"]));
                BaseWindow<RankingMgr>.Instance.m_nLimitAttack = CWLib.ConvertInt(_Data["System"][i]["attacklimit"]);
            }
        }
        if (_Data["Pvp"].Count > 0)
        {
            for (int i = 0; i < _Data["Pvp"].Count; i++)
            {
                SingleTon<PlayerMgr>.Instance.SetRank(CWLib.ConvertInt(_Data["Pvp"][i]["C_SEASON"]));
            }
        }
        // Each listed table is checked by name and version, and any download runs as its own
        // coroutine while login continues.
        if (_Data["UPDATE"].Count > 0)
        {
            for (int i = 0; i < _Data["UPDATE"].Count; i++)
            {
                CheckFile(_Data["UPDATE"][i]["name"], CWLib.ConvertInt(_Data["UPDATE"][i]["ver"]));
            }
        }
        BaseWindow<AttendanceMgr>.Instance.CountDay = CWLib.ConvertInt(_Data["Attend"]["Count"]);
        try
        {
            // A begin date that cannot be parsed falls back to the current local time instead of
            // ending the login.
            BaseWindow<AttendanceMgr>.Instance.m_BeginDay = DateTime.Parse(_Data["Attend"]["Beginday"].Value);
        }
        catch (FormatException)
        {
            BaseWindow<AttendanceMgr>.Instance.m_BeginDay = DateTime.Now;
        }
        // Sets the mail counter from the reply's MAIL value.
        SingleTon<PlayerMgr>.Instance.SetMailNotice(CWLib.ConvertInt(_Data["MAIL"]));
        SingleTon<NoticeMgr>.Instance.SetStageGold(SingleTon<PlayerMgr>.Instance.GetStage(), SingleTon<PlayerMgr>.Instance.GetResource(0));
        // Set after every field above has been applied.
        SingleTon<PlayerMgr>.Instance._CheckTime = true;
        // A player still at tutorial state 0 gets the whole reply passed to SaveData and the
        // attendance reward window shown, with no offline reward and no scene change.
        if (SingleTon<PlayerMgr>.Instance.Tuto == 0)
        {
            SingleTon<PlayerMgr>.Instance.SaveData(_Data);
            BaseWindow<AttendanceRewardMgr>.Instance.Show();
        }
        else
        {
            // Offline progress from the reply: stages cleared, time away, and the time per reward
            // unit.
            float fOffStage = CWLib.ConvertFloat(_Data["offstage"]);
            float fOffTime = CWLib.ConvertFloat(_Data["Offtime"]);
            float fOffTimePer = CWLib.ConvertFloat(_Data["Offtimeper"]);
            // The window appears only when at least one whole unit has passed, and a per-unit
            // value of 0 or less skips it rather than dividing by zero. The stage gain below is
            // applied either way.
            if (fOffTimePer > 0f && fOffTime / fOffTimePer >= 1f)
            {
                fOffTime /= fOffTimePer;
                float fGold = SingleTon<PlayerMgr>.Instance.GetSkillGold(false);
                // Offline gold is skill gold × units × 4 × 0.7, that is × 2.8. Example: Offtime
                // 600 and Offtimeper 60 give 10 units; a skill gold of 100 gives 2800, which is
                // truncated to int when shown.
                fGold *= fOffTime * 4f * 0.7f;
                m_GameInfo.SetActive(true);
                GameinfoMgr component = m_GameInfo.GetComponent<GameinfoMgr>();
                if (component != null)
                {
                    component.Show((int)fOffStage, (int)fGold);
                }
            }
            SingleTon<PlayerMgr>.Instance.m_nNationRank = CWLib.ConvertInt(_Data["NationRank"]);
            // Offline stages are added after the window has shown them.
            SingleTon<PlayerMgr>.Instance.AddStage((int)fOffStage, false);
            SingleTon<SystemMgr>.Instance.SetSeasonRank(CWLib.ConvertInt(_Data["RANK"]), CWLib.ConvertInt(_Data["SUMRANK"]), CWLib.ConvertInt(_Data["TOTALRANK"]));
            // A non-zero lastdays opens the attendance reward first; otherwise the game moves
            // straight to the "Stage" scene.
            if (CWLib.ConvertInt(_Data["Attend"]["lastdays"]) != 0)
            {
                BaseWindow<AttendanceRewardMgr>.Instance.Show();
            }
            else
            {
                SingleTon<SystemMgr>.Instance.CheckMoveScene("Stage");
            }
        }
        // On this HTTP path the socket is opened only after all player state is in place.
        if (!m_bLoginSock)
        {
            SingleTon<SocketMgr>.Instance.Connect();
        }
    }

    /// <summary>
    /// Adds each mail row to MailMgr with its title, text, item, amount and time. The scroll view
    /// is refreshed even when the reply is null.
    /// </summary>
    private void SelectMailReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            for (int i = 0; i < _Data["Mail"].Count; i++)
            {
                BaseWindow<MailMgr>.Instance.SetMail(CWLib.ConvertInt(_Data["Mail"][i]["M_IDX"]), _Data["Mail"][i]["M_Title"], _Data["Mail"][i]["M_Info"], CWLib.ConvertInt(_Data["Mail"][i]["M_ItemIDX"]), CWLib.ConvertInt(_Data["Mail"][i]["M_ItemValue"]), CWLib.ConvertDouble(_Data["Mail"][i]["M_Time"]));
            }
        }
        BaseWindow<MailMgr>.Instance.SetScroll();
    }

    /// <summary>
    /// Given as AddResource's callback; the reply is not read.
    /// </summary>
    private void OnReceiveResource(JSONNode _Data)
    {
    }

    /// <summary>
    /// Loads the opponent's name, auto-skill time, party, characters, weapons and equipment into
    /// PvpMgr, using the same row layout as LoginReceive. Only after all of it is applied does the
    /// game switch to PVP mode and reverse the blind tween.
    /// </summary>
    private void SelectPVP(JSONNode _Data)
    {
        if (_Data != null)
        {
            SingleTon<PvpMgr>.Instance.SetName(_Data["Player"][0]["P_Name"].Value);
            SingleTon<PvpMgr>.Instance.SetAutoSkill(CWLib.ConvertLong(_Data["Player"][0]["p_AutoSkilltime"]));
            SingleTon<PvpMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char0"]));
            SingleTon<PvpMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char1"]));
            SingleTon<PvpMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char2"]));
            SingleTon<PvpMgr>.Instance.SetChar(CWLib.ConvertInt(_Data["Player"][0]["P_Char3"]));
            for (int i = 0; i < _Data["Char"].Count; i++)
            {
                SingleTon<PvpMgr>.Instance.SetCharLv(CWLib.ConvertInt(_Data["Char"][i]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][i]["C_Lv"]));
                SingleTon<PvpMgr>.Instance.SetCharWeapon(CWLib.ConvertInt(_Data["Char"][i]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][i]["C_Weapon"]));
                SingleTon<PvpMgr>.Instance.SetCharGrade(CWLib.ConvertInt(_Data["Char"][i]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][i]["C_Grade"]));
                for (int j = 0; j < 5 * 8; j++)
                {
                    SingleTon<PvpMgr>.Instance.SetCharSkill(CWLib.ConvertInt(_Data["Char"][i]["C_IDX"]), j, CWLib.ConvertInt(_Data["Char"][i]["C_Skill" + j]));
                }
                SingleTon<PvpMgr>.Instance.SetCharSelected(CWLib.ConvertInt(_Data["Char"][i]["C_IDX"]), CWLib.ConvertInt(_Data["Char"][i]["C_Selected"]));
            }
            for (int k = 0; k < _Data["Weapon"].Count; k++)
            {
                SingleTon<PvpMgr>.Instance.SetWeaponLv(CWLib.ConvertInt(_Data["Weapon"][k]["W_IDX"]), CWLib.ConvertInt(_Data["Weapon"][k]["W_Lv"]));
                SingleTon<PvpMgr>.Instance.SetWeaponChar(CWLib.ConvertInt(_Data["Weapon"][k]["W_IDX"]), CWLib.ConvertInt(_Data["Weapon"][k]["W_Char"]));
                SingleTon<PvpMgr>.Instance.SetWeaponCnt(CWLib.ConvertInt(_Data["Weapon"][k]["W_IDX"]), CWLib.ConvertInt(_Data["Weapon"][k]["W_Cnt"]));
            }
            for (int l = 0; l < _Data["Equip"].Count; l++)
            {
                SingleTon<PvpMgr>.Instance.SetEquipLv(CWLib.ConvertInt(_Data["Equip"][l]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][l]["E_Lv"]));
                SingleTon<PvpMgr>.Instance.SetEquipCnt(CWLib.ConvertInt(_Data["Equip"][l]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][l]["E_Cnt"]));
                SingleTon<PvpMgr>.Instance.SetEquipChar1(CWLib.ConvertInt(_Data["Equip"][l]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][l]["E_Char1"]));
                SingleTon<PvpMgr>.Instance.SetEquipChar2(CWLib.ConvertInt(_Data["Equip"][l]["E_IDX"]), CWLib.ConvertInt(_Data["Equip"][l]["E_Char2"]));
                SingleTon<PvpMgr>.Instance.SetEquipValue(CWLib.ConvertInt(_Data["Equip"][l]["E_IDX"]), CWLib.ConvertFloat(_Data["Equip"][l]["E_Value"]));
            }
        }
        else
        {
            // With no data the method returns before changing the mode, so the game stays in its
            // current mode.
            Debug.LogError("seleve pvp error!!");
            return;
        }
        SingleTon<SystemMgr>.Instance.m_Mode = SystemMgr.GAMEMODE.PVP;
        BaseWindow<GameUIMgr>.Instance._TweenBlind.PlayReverse();
    }

    /// <summary>
    /// Adds each attack record to RankingMgr, then refreshes its scroll view. Missing numbers
    /// become -1 through the local ConvertInt. The refresh happens only when data arrived.
    /// </summary>
    private void MyAttackReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            for (int i = 0; i < _Data["MYAttack"].Count; i++)
            {
                BaseWindow<RankingMgr>.Instance.SetMyAttack(ConvertInt(_Data["MYAttack"][i]["IDX"]), ConvertInt(_Data["MYAttack"][i]["RANK"]), ConvertInt(_Data["MYAttack"][i]["POINT"]), _Data["MYAttack"][i]["P_Name"], ConvertInt(_Data["MYAttack"][i]["res2"]), ConvertInt(_Data["MYAttack"][i]["res3"]), ConvertInt(_Data["MYAttack"][i]["P_Char0"]), ConvertInt(_Data["MYAttack"][i]["P_Char1"]), ConvertInt(_Data["MYAttack"][i]["P_Char2"]), ConvertInt(_Data["MYAttack"][i]["P_Char3"]), ConvertInt(_Data["MYAttack"][i]["w1"]), ConvertInt(_Data["MYAttack"][i]["w2"]), ConvertInt(_Data["MYAttack"][i]["w3"]), ConvertInt(_Data["MYAttack"][i]["w4"]), _Data["MYAttack"][i]["Detecttime"], ConvertInt(_Data["MYAttack"][i]["Result"]), ConvertInt(_Data["MYAttack"][i]["Flag"]));
            }
            BaseWindow<RankingMgr>.Instance.SetScroll();
        }
    }

    /// <summary>
    /// Fills RankingMgr with one row per ranking entry, using the position in the page as the slot
    /// index. It then sets the last-page flag and the player's own record.
    /// </summary>
    private void SelectRankingReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            for (int i = 0; i < _Data["Ranking"].Count; i++)
            {
                BaseWindow<RankingMgr>.Instance.SetRanking(i, ConvertInt(_Data["Ranking"][i]["id"]), ConvertInt(_Data["Ranking"][i]["IDX"]), ConvertInt(_Data["Ranking"][i]["RANK"]), ConvertInt(_Data["Ranking"][i]["POINT"]), _Data["Ranking"][i]["P_Name"], ConvertInt(_Data["Ranking"][i]["P_Resource2"]), ConvertInt(_Data["Ranking"][i]["P_Resource3"]), ConvertInt(_Data["Ranking"][i]["P_Char0"]), ConvertInt(_Data["Ranking"][i]["P_Char1"]), ConvertInt(_Data["Ranking"][i]["P_Char2"]), ConvertInt(_Data["Ranking"][i]["P_Char3"]), ConvertInt(_Data["Ranking"][i]["w1"]), ConvertInt(_Data["Ranking"][i]["w2"]), ConvertInt(_Data["Ranking"][i]["w3"]), ConvertInt(_Data["Ranking"][i]["w4"]), _Data["Ranking"][i]["Detecttime"], ConvertInt(_Data["Ranking"][i]["Flag"]));
            }
            // An empty page marks the last page; any non-empty page clears it.
            if (_Data["Ranking"].Count == 0)
            {
                BaseWindow<RankingMgr>.Instance.LastPage = true;
            }
            else
            {
                BaseWindow<RankingMgr>.Instance.LastPage = false;
            }
            // The player's own fields use CWLib.ConvertInt, not the local ConvertInt used for the
            // rows.
            BaseWindow<RankingMgr>.Instance.m_nMyID = CWLib.ConvertInt(_Data["id"]);
            BaseWindow<RankingMgr>.Instance.Tier = CWLib.ConvertInt(_Data["MYPVP"]["C_Tier"]);
            BaseWindow<RankingMgr>.Instance.Resource2 = CWLib.ConvertInt(_Data["MYPVP"]["C_Resource2"]);
            BaseWindow<RankingMgr>.Instance.Resource3 = CWLib.ConvertInt(_Data["MYPVP"]["C_Resource3"]);
            BaseWindow<RankingMgr>.Instance.SetMyData(CWLib.ConvertInt(_Data["OldRank"]["C_RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["POINT"]), _Data["MYPVP"]["C_Detecttime"], CWLib.ConvertInt(_Data["MYPVP"]["C_WIN"]), CWLib.ConvertInt(_Data["MYPVP"]["C_LOSS"]));
        }
        // Refreshed even on a null reply.
        BaseWindow<RankingMgr>.Instance.SetScroll();
    }

    /// <summary>
    /// Same processing as SelectRankingReceive but into TotalRankingMgr, with commander and grade
    /// per row and without the tier and resource fields.
    /// </summary>
    private void SelectDungeonRankingReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            for (int i = 0; i < _Data["Ranking"].Count; i++)
            {
                BaseWindow<TotalRankingMgr>.Instance.SetRanking(i, ConvertInt(_Data["Ranking"][i]["id"]), ConvertInt(_Data["Ranking"][i]["IDX"]), ConvertInt(_Data["Ranking"][i]["RANK"]), ConvertInt(_Data["Ranking"][i]["POINT"]), _Data["Ranking"][i]["P_Name"], ConvertInt(_Data["Ranking"][i]["P_Resource2"]), ConvertInt(_Data["Ranking"][i]["P_Resource3"]), ConvertInt(_Data["Ranking"][i]["P_Char0"]), ConvertInt(_Data["Ranking"][i]["P_Char1"]), ConvertInt(_Data["Ranking"][i]["P_Char2"]), ConvertInt(_Data["Ranking"][i]["P_Char3"]), ConvertInt(_Data["Ranking"][i]["w1"]), ConvertInt(_Data["Ranking"][i]["w2"]), ConvertInt(_Data["Ranking"][i]["w3"]), ConvertInt(_Data["Ranking"][i]["w4"]), _Data["Ranking"][i]["Detecttime"], ConvertInt(_Data["Ranking"][i]["Flag"]), ConvertInt(_Data["Ranking"][i]["P_Commander"]), ConvertInt(_Data["Ranking"][i]["C_Grade"]));
            }
            if (_Data["Ranking"].Count == 0)
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = true;
            }
            else
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = false;
            }
            BaseWindow<TotalRankingMgr>.Instance.m_nMyID = CWLib.ConvertInt(_Data["id"]);
            BaseWindow<TotalRankingMgr>.Instance.SetMyData(CWLib.ConvertInt(_Data["OldRank"]["C_RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["POINT"]), _Data["MYPVP"]["C_Detecttime"], CWLib.ConvertInt(_Data["MYPVP"]["C_WIN"]), CWLib.ConvertInt(_Data["MYPVP"]["C_LOSS"]));
        }
        BaseWindow<TotalRankingMgr>.Instance.SetScroll();
    }

    /// <summary>
    /// Same layout as SelectDungeonRankingReceive for the summed-stage ranking, also shown in
    /// TotalRankingMgr.
    /// </summary>
    private void SelectSumStageRankingReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            for (int i = 0; i < _Data["Ranking"].Count; i++)
            {
                BaseWindow<TotalRankingMgr>.Instance.SetRanking(i, ConvertInt(_Data["Ranking"][i]["id"]), ConvertInt(_Data["Ranking"][i]["IDX"]), ConvertInt(_Data["Ranking"][i]["RANK"]), ConvertInt(_Data["Ranking"][i]["POINT"]), _Data["Ranking"][i]["P_Name"], ConvertInt(_Data["Ranking"][i]["P_Resource2"]), ConvertInt(_Data["Ranking"][i]["P_Resource3"]), ConvertInt(_Data["Ranking"][i]["P_Char0"]), ConvertInt(_Data["Ranking"][i]["P_Char1"]), ConvertInt(_Data["Ranking"][i]["P_Char2"]), ConvertInt(_Data["Ranking"][i]["P_Char3"]), ConvertInt(_Data["Ranking"][i]["w1"]), ConvertInt(_Data["Ranking"][i]["w2"]), ConvertInt(_Data["Ranking"][i]["w3"]), ConvertInt(_Data["Ranking"][i]["w4"]), _Data["Ranking"][i]["Detecttime"], ConvertInt(_Data["Ranking"][i]["Flag"]), ConvertInt(_Data["Ranking"][i]["P_Commander"]), ConvertInt(_Data["Ranking"][i]["C_Grade"]));
            }
            if (_Data["Ranking"].Count == 0)
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = true;
            }
            else
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = false;
            }
            BaseWindow<TotalRankingMgr>.Instance.m_nMyID = CWLib.ConvertInt(_Data["id"]);
            BaseWindow<TotalRankingMgr>.Instance.SetMyData(CWLib.ConvertInt(_Data["OldRank"]["C_RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["POINT"]), _Data["MYPVP"]["C_Detecttime"], CWLib.ConvertInt(_Data["MYPVP"]["C_WIN"]), CWLib.ConvertInt(_Data["MYPVP"]["C_LOSS"]));
        }
        BaseWindow<TotalRankingMgr>.Instance.SetScroll();
    }

    /// <summary>
    /// Same layout again for the stage ranking, also shown in TotalRankingMgr.
    /// </summary>
    private void SelectStageRankingReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            for (int i = 0; i < _Data["Ranking"].Count; i++)
            {
                BaseWindow<TotalRankingMgr>.Instance.SetRanking(i, ConvertInt(_Data["Ranking"][i]["id"]), ConvertInt(_Data["Ranking"][i]["IDX"]), ConvertInt(_Data["Ranking"][i]["RANK"]), ConvertInt(_Data["Ranking"][i]["POINT"]), _Data["Ranking"][i]["P_Name"], ConvertInt(_Data["Ranking"][i]["P_Resource2"]), ConvertInt(_Data["Ranking"][i]["P_Resource3"]), ConvertInt(_Data["Ranking"][i]["P_Char0"]), ConvertInt(_Data["Ranking"][i]["P_Char1"]), ConvertInt(_Data["Ranking"][i]["P_Char2"]), ConvertInt(_Data["Ranking"][i]["P_Char3"]), ConvertInt(_Data["Ranking"][i]["w1"]), ConvertInt(_Data["Ranking"][i]["w2"]), ConvertInt(_Data["Ranking"][i]["w3"]), ConvertInt(_Data["Ranking"][i]["w4"]), _Data["Ranking"][i]["Detecttime"], ConvertInt(_Data["Ranking"][i]["Flag"]), ConvertInt(_Data["Ranking"][i]["P_Commander"]), ConvertInt(_Data["Ranking"][i]["C_Grade"]));
            }
            if (_Data["Ranking"].Count == 0)
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = true;
            }
            else
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = false;
            }
            BaseWindow<TotalRankingMgr>.Instance.m_nMyID = CWLib.ConvertInt(_Data["id"]);
            BaseWindow<TotalRankingMgr>.Instance.SetMyData(CWLib.ConvertInt(_Data["OldRank"]["C_RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["POINT"]), _Data["MYPVP"]["C_Detecttime"], CWLib.ConvertInt(_Data["MYPVP"]["C_WIN"]), CWLib.ConvertInt(_Data["MYPVP"]["C_LOSS"]));
        }
        BaseWindow<TotalRankingMgr>.Instance.SetScroll();
    }

    /// <summary>
    /// Reply to SelectRanking_Total: the Ranking.php data shown in TotalRankingMgr instead of
    /// RankingMgr.
    /// </summary>
    private void SelectRankingReceive_Total(JSONNode _Data)
    {
        if (_Data != null)
        {
            for (int i = 0; i < _Data["Ranking"].Count; i++)
            {
                BaseWindow<TotalRankingMgr>.Instance.SetRanking(i, ConvertInt(_Data["Ranking"][i]["id"]), ConvertInt(_Data["Ranking"][i]["IDX"]), ConvertInt(_Data["Ranking"][i]["RANK"]), ConvertInt(_Data["Ranking"][i]["POINT"]), _Data["Ranking"][i]["P_Name"], ConvertInt(_Data["Ranking"][i]["P_Resource2"]), ConvertInt(_Data["Ranking"][i]["P_Resource3"]), ConvertInt(_Data["Ranking"][i]["P_Char0"]), ConvertInt(_Data["Ranking"][i]["P_Char1"]), ConvertInt(_Data["Ranking"][i]["P_Char2"]), ConvertInt(_Data["Ranking"][i]["P_Char3"]), ConvertInt(_Data["Ranking"][i]["w1"]), ConvertInt(_Data["Ranking"][i]["w2"]), ConvertInt(_Data["Ranking"][i]["w3"]), ConvertInt(_Data["Ranking"][i]["w4"]), _Data["Ranking"][i]["Detecttime"], ConvertInt(_Data["Ranking"][i]["Flag"]), ConvertInt(_Data["Ranking"][i]["P_Commander"]), ConvertInt(_Data["Ranking"][i]["C_Grade"]));
            }
            if (_Data["Ranking"].Count == 0)
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = true;
            }
            else
            {
                BaseWindow<TotalRankingMgr>.Instance.LastPage = false;
            }
            BaseWindow<TotalRankingMgr>.Instance.m_nMyID = CWLib.ConvertInt(_Data["id"]);
            BaseWindow<TotalRankingMgr>.Instance.SetMyData(CWLib.ConvertInt(_Data["OldRank"]["C_RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["RANK"]), CWLib.ConvertInt(_Data["MYPVP"]["POINT"]), _Data["MYPVP"]["C_Detecttime"], CWLib.ConvertInt(_Data["MYPVP"]["C_WIN"]), CWLib.ConvertInt(_Data["MYPVP"]["C_LOSS"]));
        }
        BaseWindow<TotalRankingMgr>.Instance.SetScroll();
    }

    /// <summary>
    /// RESULT 0 shows message 497, and any other result grants the coupon item C_IDX through
    /// PackageConfirm. Null data shows message 496.
    /// </summary>
    private void CouponReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            if (CWLib.ConvertInt(_Data["RESULT"]) == 0)
            {
                BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 497);
            }
            else
            {
                BaseWindow<PackageConfirm>.Instance.CouponBuy(CWLib.ConvertInt(_Data["C_IDX"]));
            }
        }
        else
        {
            BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 496);
        }
    }

    /// <summary>
    /// "OK" tells InAppMgr to finish the purchase and "Failed" is only logged. Any other value, or
    /// null data, does nothing.
    /// </summary>
    private void CheckReceiptReceive(JSONNode _Data)
    {
        if (_Data != null)
        {
            switch (_Data["Receipt"].Value)
            {
                case "OK":
                    Debug.Log("NetworkMgr - Receipt Validation Success");
                    PersistSingleton<InAppMgr>.Instance.OnFinish();
                    break;
                case "Failed":
                    Debug.Log("NetworkMgr - Receipt Validation Failed");
                    break;
            }
        }
    }

    /// <summary>
    /// Runs whatever the reply contains: the saved login is reset to "None", time is frozen, and
    /// the error dialog offers only Restart.
    /// </summary>
    public void OutReceive(JSONNode _Data)
    {
        SingleTon<PrefsMgr>.Instance.SetLoginType("None");
        SingleTon<PrefsMgr>.Instance.SetLoginID("None");
        SingleTon<SystemMgr>.Instance.SetTimeScale(0f);
        BaseWindow<NetWorkErrorMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 7);
    }
}
