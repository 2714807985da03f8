/*
 * Holds the build settings read from Resources/Config/Settings.json: the HTTP base URL (ending in
 * "/"), the socket host and port, the store flavour (0 Google Play, 1 OneStore), the OneStore app
 * id, the debug flag, the store page opened for a forced update and the key of the tables and the
 * protocol (the scene value of TableMgr._Key and NetworkMgr._Key). The environment variables
 * GAME_HTTP and GAME_SOCKET_PORT, when set, replace the HTTP base URL and the socket port, so a test
 * can point the game at a server on another port.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class ConfigMgr : SingleTon<ConfigMgr>
{
    JSONNode m_kSettings;

    JSONNode GetSettings()
    {
        if (m_kSettings == null)
        {
            m_kSettings = JSON.Parse(Resources.Load("Config/Settings").ToString());
        }
        return m_kSettings;
    }

    public string GetHttp()
    {
        string szHttp = Environment.GetEnvironmentVariable("GAME_HTTP");
        if (string.IsNullOrEmpty(szHttp))
        {
            szHttp = GetSettings()["Http"].Value;
        }
        if (false == szHttp.EndsWith("/"))
        {
            szHttp += "/";
        }
        return szHttp;
    }

    public string GetUrl()
    {
        return GetSettings()["UpdateUrl"].Value;
    }

    public string GetIP()
    {
        return GetSettings()["SocketIP"].Value;
    }

    public int GetPort()
    {
        int nPort;
        if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SOCKET_PORT"), out nPort))
        {
            return nPort;
        }
        return GetSettings()["SocketPort"].AsInt;
    }

    public string GetOneStore()
    {
        return GetSettings()["OneStoreAppId"].Value;
    }

    public int GetSystemType()
    {
        return GetSettings()["SystemType"].AsInt;
    }

    public string GetKey()
    {
        return GetSettings()["Key"].Value;
    }

    public bool GetDebug()
    {
        return GetSettings()["Debug"].AsBool;
    }
}
