/*
 * Stage settings read by the camera: g_fRate scales the distance from a character to the camera
 * dummy it follows (1 keeps the dummy's own distance).
 */
using UnityEngine;

public class StageInfo : MonoBehaviour
{
	public static float g_fRate = 1.0f;
}
