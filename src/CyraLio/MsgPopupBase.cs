/*
 * Declares a parameterless void callback type for signalling that a popup has closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyraLio
{
	public delegate void CallBackCloseEvent();
}
