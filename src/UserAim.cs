/*
 * Lets a click or tap pick a target. A ray from the main camera hits colliders, and any event NPCs
 * it hits get clicked. The chosen attackable mob becomes every character's enemy and is drawn with
 * an outline, while every other mob gets the plain shader.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserAim : SingleTon<UserAim> {

	public Shader m_kOutline;
	public Shader m_kOrgline;
	NPC target;

	public NPC Target
	{
		get { return target; }
		set { target = value; }
	}
	void Start () {
	
	}
	/// <summary>
	/// Swaps the first child renderer's shader to an orange outline 0.004 wide, or back to
	/// m_kOrgline, and tells the NPC its aim state.
	/// </summary>
	public void SetAim(StageNPC1 kNPC,bool flag)
    {
		if (flag)
		{
			Renderer r = kNPC.GetComponentInChildren<Renderer>();

			r.material.shader = m_kOutline;
			r.material.SetFloat("_Outline", 0.004f);
			r.material.SetColor("_OutlineColor", new Color(0.95f, 0.45f, 0.05f, 1.0f));

		}
		else
		{
			Renderer r = kNPC.GetComponentInChildren<Renderer>();

            r.material.shader = m_kOrgline;

        }
		kNPC.SetAim(flag);
    }
	/// <summary>
	/// Puts farther hits first.
	/// </summary>
	static int CompareData(RaycastHit a , RaycastHit b)
	{
		return b.distance.CompareTo(a.distance);
	}
	void Update () {

		if (Input.GetMouseButtonUp(0))
		{


			int layerMask = Camera.main.cullingMask;

			RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100.0f, layerMask );
			List<RaycastHit> Rlist = new List<RaycastHit> ();
			foreach (RaycastHit hit in hits)
			{
				Rlist.Add (hit);
			}
			// Hits run from far to near and each new attackable NPC replaces Target, so the
			// nearest one ends up as the target.
			Rlist.Sort (CompareData);
			foreach (RaycastHit hit in Rlist) {
				GameObject hitObject = hit.collider.gameObject;
				if (hitObject) {
					EventNpc findNPC = hitObject.GetComponent<EventNpc> ();
					if (findNPC)
						findNPC.Click ();
					NPC findChar = hitObject.GetComponent<NPC> ();
					if (findChar == null) {
						continue;
					}
					if (findChar.IsAttackAllow () == false)
					{
						continue;
					}
					if (Target == findChar) {
						continue;
					}
					Target = findChar;
					if (Target && Target.IsMob ()) {
						for (int n = 0; n < SingleTon<NPCMgr>.Instance.GetCharNPCCnt (); n++) {
							NPC findChar1 = SingleTon<NPCMgr>.Instance.GetCharNPC (n);
							findChar1.SetEnemy (target);
						}
						for (int n = 0; n < SingleTon<NPCMgr>.Instance.GetMobNPCCnt (); n++) {

							StageNPC1 findChar1 = (StageNPC1)SingleTon<NPCMgr>.Instance.GetMobNPC (n);
							if (findChar1 == Target) {
								SetAim (findChar1, true);
							} else {
								SetAim (findChar1, false);
							}
						}
					}
				}
			}
		}
	}
}
