/*
 * The "please wait" popup shown while a purchase or a sign-in is under way; callers Show it and
 * Hide it when the answer comes.
 */
using UnityEngine;

public class WaitingMgr : NormalPopup<WaitingMgr>
{
}
