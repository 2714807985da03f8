/*
 * A popup type that adds nothing to NormalPopup<LoadingMgr> and inherits all its behavior.
 */
using UnityEngine;

public class LoadingMgr : NormalPopup<LoadingMgr>
{
}
