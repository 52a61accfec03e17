/*
 * Starts the Steam API once and exposes the connection state and app id statically through the
 * singleton Instance. It pumps Steam callbacks every frame while connected and initialized, and
 * shuts the API down when the application quits.
 */
using System;
using System.Text;
using UnityEngine;
using Steamworks;

public class SteamNetworkSystem : PlayerSystem<SteamNetworkSystem>
{
    public bool connected;

    private CGameID gameId;

    public static bool Connected
    {
        get { return Instance.connected; }
    }

    public static ulong GameId
    {
        get { return Instance.gameId.m_GameID; }
    }

    public override void Init()
    {
        if (!connected)
        {
            try
            {
                // An exception is logged and treated as not connected, so the game keeps running
                // without Steam.
                connected = SteamAPI.Init();
            }
            catch(Exception e)
            {
                Debug.LogError("Couldnt initialize Steam network API!");
                Debug.LogError("Problem: " + e.Message + "\nStack trace " + e.StackTrace);
                connected = false;
            }
            if (connected)
            {
                Debug.Log("Steam network api connection initialized");
                // GameId reads this field, so before a successful connection it returns the
                // default value.
                gameId = new CGameID(SteamUtils.GetAppID());
                SteamClient.SetWarningMessageHook(OnWarningMessage);
            }
        }
    }

    private void OnWarningMessage(int severity, StringBuilder messageStringBuilder)
    {
        // Severities other than 0 and 1 are not logged.
        if (severity == 1)
        {
            Debug.LogWarning("STEAM API WARNING >> " + messageStringBuilder);
        }
        else if (severity == 0)
        {
            Debug.Log("STEAM API MESSAGE >> " + messageStringBuilder);
        }
    }

    public void OnApplicationQuit()
    {
        if (connected)
        {
            SteamAPI.Shutdown();
            Debug.Log("Steam network api shutdown");
        }
    }

    void Update()
    {
        if (connected && isInitialized)
        {
            SteamAPI.RunCallbacks();
        }
    }
}
