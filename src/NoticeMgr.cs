/*
 * Keeps a set of pending notices keyed by system type, group and number, plus a set of registered
 * CheckNotice objects that are refreshed whenever pending notices change. SetNotice adds a key
 * locally. UpdateNotice also reports it to the server, and ClearNotice removes it both locally and
 * on the server. The query methods return 0 when a matching notice exists and 1 when none does.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoticeMgr : SingleTon<NoticeMgr>
{
	public class NOTICE
	{
		public int Type;
		public int Group;
		public int Num;

		public NOTICE(int type, int group, int num)
		{
			Type = type;
			Group = group;
			Num = num;
		}
	}

	/// <summary>
	/// Pending notices keyed by GetIndex. A key is stored once, so later adds for the same key keep
	/// the first entry.
	/// </summary>
	private Dictionary<int, NOTICE> m_kList = new Dictionary<int, NOTICE>();

	/// <summary>
	/// Registered checks, keyed by themselves, so each one is refreshed once however often AddCheck
	/// is called with it.
	/// </summary>
	private Dictionary<CheckNotice, CheckNotice> m_Notice = new Dictionary<CheckNotice, CheckNotice>();

	public NoticeMgr()
	{
	}

	/// <summary>
	/// Only the pending notices are dropped; registered checks stay.
	/// </summary>
	public void Clear()
	{
		m_kList.Clear();
	}

	public void AddCheck(CheckNotice ndata)
	{
		if (m_Notice.ContainsKey(ndata))
		{
			return;
		}
		m_Notice.Add(ndata, ndata);
	}

	public void Refresh()
	{
		foreach (KeyValuePair<CheckNotice, CheckNotice> pair in m_Notice)
		{
			if (pair.Value == null)
			{
				continue;
			}
			pair.Value.Refresh();
		}
	}

	private int GetIndex(SystemMgr.TYPE Type, int Group, int Num)
	{
		// Packs the three values into one key. For example, type 2, number 3 and group 5 give (200
		// + 3) * 10000 + 5 = 2030005.
		return (((int)Type * 100) + Num) * 10000 + Group;
	}

	public void SetStageGold(int nStage, double nGold)
	{
		// Writes the player's current stage into mission slot 0 of the daily, weekly and
		// achievement lists; the method's own arguments are not read.
		SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.DAILY, 0, SingleTon<PlayerMgr>.Instance.GetStage());
		SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.WEEKLY, 0, SingleTon<PlayerMgr>.Instance.GetStage());
		SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.ACHIEVE, 0, SingleTon<PlayerMgr>.Instance.GetStage());
	}

	public void SetNotice(SystemMgr.TYPE Type, int Group, int Num)
	{
        int index = this.GetIndex(Type, Group, Num);
        NOTICE _n = new NOTICE((int)Type, Group, Num);
        if (!m_kList.ContainsKey(index))
        {
            m_kList.Add(index, _n);
        }
        SingleTon<NoticeMgr>.Instance.Refresh();
	}

	public void ClearNotice(SystemMgr.TYPE Type, int Group, int Num)
	{
		int index = GetIndex(Type, Group, Num);
		if (m_kList.ContainsKey(index))
		{
			// The server deletion uses the stored group and number, and the refresh only runs when
			// the key was present.
			SingleTon<NetworkMgr>.Instance.DeleteNotice((int)Type, m_kList[index].Group, m_kList[index].Num);
			m_kList.Remove(index);
			Refresh();
		}
	}

	public void UpdateNotice(SystemMgr.TYPE Type, int Group, int Num)
	{
		int index = GetIndex(Type, Group, Num);
		if (!m_kList.ContainsKey(index))
		{
			NOTICE _n = new NOTICE((int)Type, Group, Num);
			m_kList.Add(index, _n);
		}
		SingleTon<NoticeMgr>.Instance.Refresh();
		SingleTon<NetworkMgr>.Instance.UpdateNotice((int)Type, Group, Num);
	}

	public int GetNoticeGroup(int Type, int Group)
	{
		// Group -1 asks whether any notice of the type exists, and a positive group narrows the
		// search to that group. Zero and other negatives return 0 without looking.
		if (Group == -1)
		{
			foreach (KeyValuePair<int, NOTICE> items in m_kList)
			{
				if (items.Value.Type == Type)
				{
					return 0;
				}
			}
			return 1;
		}
		else
        if (Group > 0)
		{
			foreach (KeyValuePair<int, NOTICE> items in m_kList)
			{
				if (items.Value.Type == Type && items.Value.Group == Group)
				{
					return 0;
				}
			}
			return 1;
		}
		return 0;
	}

	public int GetNotice(int Type, int Group, int Num)
	{
		int index = GetIndex((SystemMgr.TYPE)Type, Group, Num);
		if (m_kList.ContainsKey(index))
		{
			return 0;
		}
		return 1;
	}
}
