/*
 * The player's local settings, kept in PlayerPrefs: music and effect volume (0..1, full by
 * default), the language (an index into SystemMgr._LanguageList; Korean on a Korean system, else
 * English) and the login type and id of the account ("None" while logged out).
 */
using UnityEngine;

public class PrefsMgr : SingleTon<PrefsMgr>
{
    public float GetBGM()
    {
        return PlayerPrefs.GetFloat("OptionBGM", 1.0f);
    }

    public void SetBGM(float fValue)
    {
        PlayerPrefs.SetFloat("OptionBGM", fValue);
    }

    public float GetFX()
    {
        return PlayerPrefs.GetFloat("OptionFX", 1.0f);
    }

    public void SetFX(float fValue)
    {
        PlayerPrefs.SetFloat("OptionFX", fValue);
    }

    public int GetLanguage()
    {
        return PlayerPrefs.GetInt("OptionLanguage", Application.systemLanguage == SystemLanguage.Korean ? 0 : 1);
    }

    public void SetLanguage(int nLanguage)
    {
        PlayerPrefs.SetInt("OptionLanguage", nLanguage);
    }

    public string GetLoginType()
    {
        return PlayerPrefs.GetString("LoginType", "None");
    }

    public void SetLoginType(string szType)
    {
        PlayerPrefs.SetString("LoginType", szType);
    }

    public string GetLoginID()
    {
        return PlayerPrefs.GetString("LoginID", "None");
    }

    public void SetLoginID(string szID)
    {
        PlayerPrefs.SetString("LoginID", szID);
    }
}
