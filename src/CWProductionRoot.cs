/*
 * Root of a production: a directed scene (a skill cut-in, the tutorial's guide) loaded from
 * Prefabs/Production. The live one is m_gProductionRoot from Awake until it is destroyed; while it
 * exists Escape is ignored and skills start no other production. A tutorial production (m_Tutorial)
 * keeps a cleared stage from counting.
 */
using UnityEngine;

public class CWProductionRoot : MonoBehaviour
{
	public static CWProductionRoot	m_gProductionRoot;
	public bool						m_Tutorial;

	void Awake()
	{
		m_gProductionRoot = this;
	}

	void OnDestroy()
	{
		if(m_gProductionRoot == this)
			m_gProductionRoot = null;
	}
}
