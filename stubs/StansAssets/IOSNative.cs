// Stand-in for Stan's Assets (iOS Native): settings, results, Game Center and StoreKit types as
// src uses them. Not rebuilt: no Game Center account is signed in (no players), the store loads
// with nothing bought, and turn-based match updates are dropped.
using System;
using UnityEngine;

public class IOSNativeSettings
{
    public static readonly IOSNativeSettings Instance = new IOSNativeSettings();
    public bool DisablePluginLogs;
}

public class ResultBase
{
    public ResultBase(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public ResultBase(string errorData)
    {
        Error = errorData;
    }

    public bool IsSucceeded { get; private set; }
    public string Error { get; private set; }
}

public static class DataParser
{
    /// <summary>Splits an array field written as comma-separated values; an empty field is an empty array.</summary>
    public static string[] ParseArray(string data)
    {
        return string.IsNullOrEmpty(data) ? new string[0] : data.Split(',');
    }
}

public class Player
{
    public string Id;
}

public static class GameCenterManager
{
    /// <summary>No Game Center account: there is no local player.</summary>
    public static Player LocalPlayer { get { return null; } }

    public static Player GetPlayerById(string playerId)
    {
        return null;
    }
}

public class GameCenter_TBM : ISN_Singleton<GameCenter_TBM>
{
    public void UpdateParticipantOutcome(string matchId, int outcome, string playerId)
    {
    }
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    public static event Action<ResultBase> OnStoreKitInitComplete;

    public bool IsStoreLoaded { get; private set; }
    public bool IsWaitingLoadResult { get { return false; } }

    public void LoadStore()
    {
        IsStoreLoaded = true;
        OnStoreKitInitComplete?.Invoke(new ResultBase(true));
    }
}
