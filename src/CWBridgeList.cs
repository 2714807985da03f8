/*
 * The data behind a list of CWSlotItem rows: a table of records, _Field naming the columns and each
 * _Record line holding one row's values separated by ','. GetRecord gives a row's value of a
 * column, or "" when there is none.
 */
using UnityEngine;

public class CWBridgeList : MonoBehaviour
{
    public string[] _Field;
    public string[] _Record;

    public string GetRecord(int nRow, string szField)
    {
        int nColumn = System.Array.IndexOf(_Field, szField);
        if (nRow < 0 || nRow >= _Record.Length || nColumn < 0)
            return string.Empty;

        string[] szValue = _Record[nRow].Split(',');

        return nColumn < szValue.Length ? szValue[nColumn] : string.Empty;
    }
}
