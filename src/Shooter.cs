/*
 * Moves a projectile every frame along a fixed direction at a set speed, and can hold its height
 * to a curve. Once its lifetime has run out, it calls a close callback. Begin sets the fields that
 * Update relies on, so Begin must be called right after the component is added.
 */
using UnityEngine;
using CyraLio;

public class Shooter : MonoBehaviour {

	public int m_nMovetype;
	public float m_fSpeed;
	public float m_fAcceleration;
	public float m_fGravity = 1.0f;

	private Vector3 m_kEnd;
	private Vector3 m_vDir;
	private bool m_bCurve;
	private AnimationCurve m_Curve;
	private float m_fPrevdist;
	private float m_fStarttime;
	private float m_fLifetime;
	private float m_fCurveRate;
	private float m_fStartHeight;
	CallBackCloseEvent	cbClosefuc = null;
	int m_nEffect;
	public void Begin(Vector3 vstart,Vector3 vend,int mtype,float fspeed,AnimationCurve curve,float flifetime,float fcurve, int nEffect,CallBackCloseEvent fuc = null)
	{
		if(mtype == 1)
		{
			m_bCurve = true;
		}
		// Only the normalized direction is stored, so the flight ends by elapsed time rather than
		// by reaching vend.
		m_vDir = vend- vstart;
		m_vDir.Normalize();
		m_fLifetime = flifetime;
		m_Curve = curve;
		m_fSpeed = fspeed;
		m_fStarttime = Time.time;
		m_fCurveRate = fcurve;
		m_nEffect = nEffect;
		m_fStartHeight = transform.position.y;
		cbClosefuc = fuc;
	}	
	private Vector3 Move(Vector3 vOut )
	{
		float dt = Time.time - m_fStarttime;

		Vector3 inc  = m_fSpeed * m_vDir * Time.deltaTime;

		// After the lifetime the position comes back unchanged. The callback then runs on every
		// later frame until the object is destroyed.
		if (dt >= m_fLifetime) {
			if(cbClosefuc != null)
			{
				cbClosefuc();
				
			}
			return vOut;
		}

		vOut += inc;
		if(m_bCurve)
		{
			// The curve is sampled on the fraction of the lifetime that has passed, from 0 to 1.
			vOut.y=m_fStartHeight +  m_Curve.Evaluate(dt/m_fLifetime)*m_fCurveRate * Time.deltaTime;
		}
		return vOut;

	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		transform.position = Move(transform.position);

	}
}
