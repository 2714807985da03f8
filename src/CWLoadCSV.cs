/*
 * Reads one encrypted table in CSV form. Every line of the text is decrypted on its own with the
 * table key; the first line is the header with the column names, and every following line is a
 * row keyed by the number in its first column. Cells are found by row key and column name, the
 * name matched without regard to case. Rows keep the order of the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SimpleJSON;

public class CWLoadCSV
{
    public Dictionary<int, string[]> m_mkData = new Dictionary<int, string[]>();

    string[] m_szHeader = new string[0];
    Dictionary<string, int> m_kColumn = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    public void Load(string szText, string szKey)
    {
        m_mkData.Clear();
        m_kColumn.Clear();
        m_szHeader = new string[0];

        StringReader reader = new StringReader(szText);
        bool bHeader = true;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (line.Trim().Length == 0)
                continue;

            line = CryptUtil.AESDecryptString(line, szKey).Trim();
            var stArray = line.Split(',');

            if (bHeader)
            {
                bHeader = false;
                m_szHeader = stArray;
                for (int i = 0; i < stArray.Length; i++)
                {
                    m_szHeader[i] = stArray[i].Trim();
                    if (false == m_kColumn.ContainsKey(m_szHeader[i]))
                        m_kColumn.Add(m_szHeader[i], i);
                }
                continue;
            }

            m_mkData[ToInt(stArray[0])] = stArray;
        }
        reader.Close();
    }

    // An unknown row or column, or a row shorter than the header, gives an empty cell.
    public string GetString(int nIdx, string szColumn)
    {
        string[] row;
        int nColumn;
        if (false == m_mkData.TryGetValue(nIdx, out row))
            return string.Empty;
        if (false == m_kColumn.TryGetValue(szColumn, out nColumn))
            return string.Empty;
        if (nColumn >= row.Length)
            return string.Empty;

        return row[nColumn];
    }

    public int GetStringInt(int nIdx, string szColumn)
    {
        return ToInt(GetString(nIdx, szColumn));
    }

    public float GetStringFloat(int nIdx, string szColumn)
    {
        float fValue;
        if (float.TryParse(GetString(nIdx, szColumn), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
            return fValue;
        return 0f;
    }

    // The whole table as an array of objects, one per row, with the header names as keys.
    public JSONNode ConvertJson()
    {
        JSONArray kArray = new JSONArray();
        foreach (KeyValuePair<int, string[]> pair in m_mkData)
        {
            JSONObject kRow = new JSONObject();
            for (int i = 0; i < m_szHeader.Length && i < pair.Value.Length; i++)
            {
                kRow[m_szHeader[i]] = pair.Value[i];
            }
            kArray.Add(kRow);
        }
        return kArray;
    }

    // Whole numbers only; a decimal cell is cut to its whole part and an empty or bad cell is 0.
    static int ToInt(string szValue)
    {
        double dValue;
        if (double.TryParse(szValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
            return (int)dValue;
        return 0;
    }
}
