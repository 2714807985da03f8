/*
 * Keeps a stack of open popup objects so the Escape key can close the topmost one, or open the
 * quit dialog when none is open. Callers register popups with AddPopup and RemovePopup. Update
 * reads the list each frame, and ClearPopup closes and hides everything at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using CyraLio;
using System.Net.Sockets;
using Facebook.Unity;

public class PopupMgr : SingleTon<PopupMgr>
{
    /// <summary>
    /// Ordered oldest to newest; the last entry is the popup that Escape closes.
    /// </summary>
    private List<GameObject> _PopupList = new List<GameObject>();
	
	// Update is called once per frame
	void Update () {

        // A popup destroyed while still listed (Unity null) leaves the list, so Escape and
        // PopupCnt see only the popups that are there.
        _PopupList.RemoveAll(p => p == null);

        // Escape handling stays off until PlayerMgr exists, the tutorial step is past 1, and no
        // production root object is set.
        if (SingleTon<PlayerMgr>.Instance == null)
        {
            return;
        }

        if (SingleTon<PlayerMgr>.Instance.Tuto <= 1)
        {
            return;
        }

        if (CWProductionRoot.m_gProductionRoot)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(_PopupList.Count > 0)
            {
                // SendMessage calls Click_Close on the popup's components; with Unity's default
                // options it logs an error if none has that method.
                _PopupList[_PopupList.Count - 1].SendMessage("Click_Close");
            }
            else
            {
                // The quit dialog opens only once language entries are loaded, since QuitMgr fills
                // its labels from them.
                if (SingleTon<TableMgr>.Instance.GetLanguageCnt() > 0)
                {
                    BaseWindow<QuitMgr>.Instance.Show();
                }
            }
        }
	}

    public int PopupCnt()
    {
        return _PopupList.Count;
    }
    public void AddPopup(GameObject _Popup)
    {
        // A popup already in the list is not added again, so it keeps its original place in the
        // stack.
        if (!_PopupList.Contains(_Popup))
        {
            _PopupList.Add(_Popup);
        }
    }
    public void RemovePopup(GameObject _Popup)
    {
        _PopupList.Remove(_Popup);
    }
    public void ClearPopup()
    {
        // Walks from the top down so popups close newest first; null entries, such as destroyed
        // objects, are skipped.
        for (int i = _PopupList.Count - 1; i >= 0; i--)
        {
            if (_PopupList[i] != null) 
            {                
                _PopupList[i].SendMessage("Click_Close");
            }
        }
        _PopupList.Clear();

        // Also hides active objects tagged POPUP that were never registered here;
        // FindGameObjectsWithTag returns only active objects.
        GameObject[] _Popups = GameObject.FindGameObjectsWithTag("POPUP");
        foreach (GameObject _Popup in _Popups)
        {
            if (_Popup)
            {
                _Popup.SetActive(false);
            }
        }
    }
}
