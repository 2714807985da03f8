/*
 * Shows number formatting on two NGUI labels: each press of an on-screen button picks a random
 * multiple of delta and shows it plainly and as en-US currency. With the defaults, a roll of 25
 * gives 250000 and $250,000.00.
 */
using System;
using System.Globalization;
using UnityEngine;

public class test : MonoBehaviour {

    public UILabel m_kText;
    public UILabel m_kText2;
    public long delta = 10000;
    public long min = 10;
    public long max = 1000;

    // Use this for initialization
    void Start () {
        m_kText.text = string.Format("{0}", 1000000);
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(0,0,100,100),""))
        {
            // min and max convert to float, so the float Range is used and the cast drops any
            // fraction, e.g. 25.7 becomes 25.
            long i = ((long)UnityEngine.Random.Range(min,max) )* delta;
            m_kText.text = string.Format("{0}", i);
            NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
            m_kText2.text = i.ToString("c", nfi);

        }
    }
    // Update is called once per frame
    void Update () {
		
	}
}
