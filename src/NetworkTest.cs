/*
 * Runs a repeating cycle of encrypted requests against a server. Run calls the builders in m_kList
 * every 0.1 seconds, and each builder JSON-encodes and AES-encrypts a payload and queues it. Post
 * then sends the head of the queue, one request at a time. The builders and Post share the queue
 * _DataList, the name m_szName and the index m_IDX, which the login reply fills in for later
 * updates. StartPost clears the queue, so it runs before anything is queued. A request that takes
 * longer than _TimeOut seconds quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class NetworkTest : MonoBehaviour {

	public string URL;

	string m_szName;
	int m_IDX;

	int tcnt = 0;

	string _Key = "YOUR_ENCRYPTION_KEY";

	private delegate void Fuction();

	List<Fuction> m_kList = new List<Fuction>();

	class Data
	{
		public string _Url;
		public WWWForm _Form;
		public string _Function;
		public System.Action<JSONNode> _OnFinished;

		public Data(string _Url, WWWForm _Form, string _Function, System.Action<JSONNode> _OnFinished)
		{
			this._Url = _Url;
			this._Form = _Form;
			this._Function = _Function;
			this._OnFinished = _OnFinished;
		}
	}

	/// <summary>
	/// Pending requests in send order; Post only ever sends index 0 and removes it after a
	/// successful reply.
	/// </summary>
	List<Data> _DataList = new List<Data>();

	public void Login()
	{
		double value = Random.Range(1, 100000);
		m_szName = value.ToString();

		Hashtable hash = new Hashtable();
		hash.Add("Version", 100);
		hash.Add("UUID", m_szName);
		hash.Add("Type", "Guest");
		hash.Add("ID", m_szName);

		string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hash), _Key);

		WWWForm form = new WWWForm();
		form.AddField("Data", szEncData);

		Data data = new Data("Login.php", form, "Login", LoginReceive);
		AddDatatList(data);
	}

	public void UpdatePlayerName()
	{
		Hashtable hash = new Hashtable();
		hash.Add("UUID", m_szName);
		hash.Add("IDX", m_IDX);
		hash.Add("P_Name", "Test");

		string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hash), _Key);

		WWWForm form = new WWWForm();
		form.AddField("Data", szEncData);

		Data data = new Data("UpdatePlayer.php", form, "UpdatePlayerName", null);
		AddDatatList(data);

	}
	public void UpdatePlayerStage()
	{
		Hashtable hash = new Hashtable();
		hash.Add("UUID", m_szName);
		hash.Add("IDX", m_IDX);
		hash.Add("STAGE", 1);
		hash.Add("GOLD", 110);

		string szEncData = CryptUtil.AESEncryptString(MiniJSON.jsonEncode(hash), _Key);

		WWWForm form = new WWWForm();
		form.AddField("Data", szEncData);

		Data data = new Data("UpdateStage.php", form, "UpdatePlayerStage", null);
		AddDatatList(data);

	}

	/// <summary>
	/// Before appending, drops any queued entry with the same _Function tag, so a waiting request
	/// type is replaced by its newer copy rather than piling up.
	/// </summary>
	private void AddDatatList(Data _Data)
	{
		for(int i = 0; i < _DataList.Count; i++)
		{
			if(_Data._Function != null && _DataList[i]._Function == _Data._Function)
			{
				// 삭제 
				RemoveDataList(_DataList[i]);
			}
		}

		Debug.Log(string.Format("send= {0} count ={1}", _Data._Url , tcnt++));
		_DataList.Add(_Data);
	}
	private void RemoveDataList(Data _Data)
	{
		_DataList.Remove(_Data);
	}

	IEnumerator Post()
	{
		if (_DataList.Count > 0)
		{
			Data _Data = _DataList[0];

			WWW www = new WWW(URL + _Data._Url, _Data._Form);
			StartCoroutine("TimeOut", _Data);
			do
			{
				yield return null;
			} while (!www.isDone);
			StopCoroutine("TimeOut");

			// A failed request is only logged and stays at the head of the queue, so the next pass
			// of Post sends the same entry again.
			if (www.error == null)
			{
				string szDec = CryptUtil.AESDecryptString(www.text, _Key);
				JSONNode jsonN = JSON.Parse(szDec);

				if (Check(jsonN["Check"]))
				{
					if (_Data._OnFinished != null)
					{
						_Data._OnFinished(jsonN["Data"]);
					}
				}

				RemoveDataList(_Data);
			}
			else
			{
				Debug.LogError(www.error);
			}

			www.Dispose();
		}

		yield return null;

		// Post restarts itself by name one frame later, which turns it into a loop that StopPost
		// or StartPost can end by name.
		StartCoroutine("Post");
	}

	IEnumerator TimeOut(Data _Data)
	{
		Debug.Log(string.Empty + _Data._Url);
		// Uses real time, so the limit still runs out when Time.timeScale is zero; Post stops this
		// coroutine by name once the reply arrives.
		yield return new WaitForSecondsRealtime(_TimeOut);
		Application.Quit();
	}

	public void StartPost()
	{
		_DataList.Clear();
		StopCoroutine("Post");
		StartCoroutine("Post");
	}

	public void StopPost()
	{
		StopCoroutine("Post");
		StopCoroutine("TimeOut");
	}
	bool Check(JSONNode _Check)
	{
		return true;
	}

	void LoginReceive(JSONNode _Data)
	{
		if(_Data != null)
		{
			// Later name and stage updates send this index together with m_szName.
			m_IDX = int.Parse(_Data["IDX"]);
		}
	}

	private void Start()
	{
		URL = SingleTon<ConfigMgr>.Instance.GetHttp();
		double value = Random.Range(1, 100000);
		m_szName = value.ToString();

		StartPost();

		m_kList.Add(Login);
		m_kList.Add(UpdatePlayerName);
		m_kList.Add(UpdatePlayerStage);
		m_kList.Add(UpdatePlayerName);
		m_kList.Add(UpdatePlayerStage);
		m_kList.Add(UpdatePlayerName);
		m_kList.Add(UpdatePlayerStage);
		m_kList.Add(UpdatePlayerName);
		m_kList.Add(UpdatePlayerStage);
		m_kList.Add(UpdatePlayerName);
		m_kList.Add(UpdatePlayerStage);
		m_kList.Add(UpdatePlayerName);
		m_kList.Add(UpdatePlayerStage);
		m_kList.Add(UpdatePlayerName);
		m_kList.Add(UpdatePlayerStage);

		StartCoroutine("Run");
	}

	float _TimeOut = 10.0f;
	IEnumerator Run()
	{
		int cnt = 0;
		while (true)
		{
			m_kList[cnt].Invoke();
			Debug.Log(string.Format("{0} -{1}" , cnt, m_kList[cnt].ToString()) );
			cnt++;
			// Wraps the index: with 15 builders, after index 14 cnt becomes 15 % 15 = 0, so Login
			// runs again with a fresh random name.
			cnt %= m_kList.Count;
			yield return new WaitForSeconds(0.1f);

		}
	}

	private void Update()
	{
		
	}
}
