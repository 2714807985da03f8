/*
 * The store-review ("leave a comment") prompt. While g_bComment is set the stage holds its battle
 * result.
 */
using UnityEngine;

public class CommentUrl : MonoBehaviour
{
	public static bool g_bComment;
}
