/*
 * An event NPC that a wave puts on the field. Tapping it (UserAim's ray) grants its reward once
 * and takes it off the field.
 */
using UnityEngine;

public class EventNpc : MonoBehaviour
{
	public int	m_nItemType;
	public int	m_nItemCount;

	public void Click()
	{
		if(m_nItemCount <= 0)
			return;

		SingleTon<SystemMgr>.Instance.AddRewordResource(m_nItemType, m_nItemCount);
		m_nItemCount = 0;
		gameObject.SetActive(false);
	}
}
