/*
 * Connects Unity game code to the Android activity. Calls go out through CallAndroidMessage to the
 * activity's Java object. The one-string methods in the native-to-Unity region are the ones the
 * native side calls back by name. A lazily created singleton GameObject hosts the component and
 * survives scene loads. Awake fetches the activity (on Android only) and subscribes to the
 * localization-complete event, whose handler starts the APK update check. Coroutines fetch a
 * Windows or iOS version file from the server, compare it with a bundled local version and show a
 * forced or optional update prompt. Internet status and the local version reach listeners as
 * dispatched events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net.Json;

// Android 관련 Manager
public class AndroidManagerScript : EventDispatcher
{
    //onCompletePushRegisterationID
    //SetCurrentRevision
    //ChkUpdateAPKToClient
    //AndroidLog
    //SetJewelWeight
    //DownloadRecentAPK

    public static string AppCurrentVersionEventType = "s_app_currentVersion";
    public static string ConnectedInternetEventType = "getConnectedInternetEvent";
    public bool InternetConnected
    {
        get { return m_bInternet; }
    }

    //Android Message 처리를 위한.. 밈버
    AndroidJavaObject _androidObject;

    static AndroidManagerScript _instance;
    public string LocalVersion;

    /// <summary>
    /// The first call creates a GameObject named "AndroidManager" and attaches this component,
    /// which runs Awake during AddComponent. DontDestroyOnLoad keeps the same instance across scene
    /// changes, so later calls return it.
    /// </summary>
    public static AndroidManagerScript GetInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject();
            obj.name = "AndroidManager";
            _instance = obj.AddComponent<AndroidManagerScript>();

            DontDestroyOnLoad(obj);
        }

        return _instance;
    }

    void Awake()
    {
        // _androidObject is set only here, so off Android it stays null and any CallAndroidMessage
        // call has no Java object to call on.
        if (Application.platform == RuntimePlatform.Android)
        {
            UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _androidObject = jc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
        }
        DebugLogUI.GetInstnace().AddLogMsg("AndroidManagerScript>Awake  _activity :" + _androidObject, false, false);

        // Checking first keeps OnCompleteLocalizeDataHandler from being registered twice for the
        // same event on this GameObject.
        if (!LocalizeModule.GetInstance().HasEventListener(LocalizeModule.CompleteLocalizeEvent, gameObject, "OnCompleteLocalizeDataHandler"))
        {
            LocalizeModule.GetInstance().AddEventListener(LocalizeModule.CompleteLocalizeEvent, gameObject, "OnCompleteLocalizeDataHandler", 0, false);
        }
    }

    /// <summary>
    /// Calls a Java method, by name, on the current activity with one string argument, which
    /// defaults to empty. The overload below passes two strings.
    /// </summary>
    public void CallAndroidMessage(string s_call, string s_args = "")
    {
        _androidObject.Call(s_call, s_args);
    }
    public void CallAndroidMessage(string s_call, string s_args, string s_args2)
    {
        _androidObject.Call(s_call, s_args, s_args2);
    }


    #region native -> unity

    void OnSignInSuccessed(string s_loginName)
    {
        Debug.Log("AndroidManagerScript>OnSignInSuccessed s_loginName :" + s_loginName);

        GlobalConfig.GetInstance().OnSignInSuccessed(s_loginName);
    }

    void OnCompletePushRegisterationID(string s_registeID)
    {
        Debug.Log("AndroidManagerScript>OnCompletePushRegisterationID s_registeID :" + s_registeID);
    }

    void SetCurrentRevision(string s_receive)
    {
        // Expects "version|package": "1.3.3|com.example" gives AppVersion "1.3.3" and AppPackage
        // "com.example". Input without '|' leaves strArr with one element, and strArr[1] throws
        // IndexOutOfRangeException.
        string[] strArr = s_receive.Split('|');
        GlobalConfig.GetInstance().AppVersion = strArr[0];
        GlobalConfig.GetInstance().AppPackage = strArr[1];
    }

    /// <summary>
    /// The received string is ignored; any call, from native or from the editor path below, runs
    /// the same UpdateModule check.
    /// </summary>
    void ChkUpdateAPKToClient(string s_receive)
    {
        UpdateModule.Instance.ChkUpdateAPKVersion();
    }

    void AndroidLog(string s_log)
    {
    }


    void SetJewelWeight(string s_weight)
    {
        // Convert.ToInt32 throws FormatException on non-numeric text and returns 0 for null.
        PlayerSettings.GetInstance().JewelWeight = System.Convert.ToInt32(s_weight);
    }

    /// <summary>
    /// With b_market true, s_path is ignored and the native side is asked to run
    /// "UpdateInstallMarketVer". Otherwise LoadingSceneModule downloads from s_path with an empty
    /// destination argument, unlike the Windows path, which supplies a folder.
    /// </summary>
    public void DownloadRecentAPK(string s_path, bool b_market)
    {
        if (b_market == true)
        {
            CallAndroidMessage("UpdateInstallMarketVer", string.Empty);
        }
        else
        {
           LoadingSceneModule.GetInstance().DownloadRecentAPK(s_path, string.Empty);
        }
    }
    
    /// <summary>
    /// Hands control straight to the main panel's singleton once the native full-screen banner is
    /// done.
    /// </summary>
    void ResumeAfterFullBanner(string s_log)
    {
        MainPanelScript.Instance.ResumeAfterFullBanner();
    }

    private void SaveDebugLog(string debugmsg)
    {

    }

    void GetConnectedInternet(string BOOLintenet)
    {
        // Lower-casing makes "True" and "TRUE" count as connected; any other text, including "1",
        // dispatches false.
        DispatchEvent(new InternetCheckArgs(ConnectedInternetEventType, BOOLintenet.ToLower() == "true"));
    }

    /// <summary>
    /// Nothing is returned here; listeners of ConnectedInternetEventType get the answer when
    /// GetConnectedInternet is invoked.
    /// </summary>
    public void CallChkConnectedInternet()
    {
        CallAndroidMessage("isConnectedInternet", string.Empty);
    }

    void GetLocalVersionNumber(string s_lastVersion)
    {
        try
        {
            // LocalVersion is assigned before dispatching, so listeners can read the new value
            // from this instance inside their handler.
            this.LocalVersion = s_lastVersion;
            DispatchEvent(new GameEvent(AppCurrentVersionEventType));
        }
        catch (Exception ex)
        {
            // An exception thrown by a listener during dispatch is shown in a message box instead
            // of escaping to the native caller or the coroutine.
            MessageBox.GetInstance().ShowMessage("AndroidManagerScript Exception :" + ex.Message, null, null, null, 0f, true, null, true, null, false);
        }
    }

    /// <summary>
    /// Downloads the Windows version descriptor, compares it with the bundled Data/WinLocalVersion
    /// text, and offers the zip download. A network error or an unfinished request ends the
    /// coroutine silently with no prompt.
    /// </summary>
    IEnumerator GetWindowVersion()
    {
        DebugLogUI.GetInstnace().AddLogMsg("AndroidManagerScript>GetWindowVersion ! ", true, false);
        string s_serverVersionURL = GlobalConfig.ServerBaseUrl + "/game/Win_exe/";
        string s_downloadAPKURL = s_serverVersionURL + "game_winVer.zip";
        string s_txtURL = s_serverVersionURL + "game_winVerChk.txt";

        WWW www = new WWW(s_txtURL);

        yield return www;

        if (www.isDone && www.error == null)
        {
            DebugLogUI.GetInstnace().AddLogMsg("AndroidManagerScript>GetWindowVersion success complete ! content:" + www.text, true, false);

            try
            {
                //로컬 버전..
                string s_localLowestVersion = (Resources.Load("Data/WinLocalVersion") as TextAsset).text;
                // Listeners receive the local version before the server JSON is parsed, so they
                // get it even if parsing then fails.
                GetLocalVersionNumber(s_localLowestVersion);

                // 최신버전..
                JsonTextParser parser = new JsonTextParser();
                // The server text must be a JSON object with a string "versionname" and an array
                // "forceUpdate". A wrong shape throws InvalidCastException and ends in the
                // exception message box.
                JsonObjectCollection lastestVersion = (JsonObjectCollection)parser.Parse(www.text);

                if (lastestVersion != null)
                {
                    string s_latestVersion = (string)lastestVersion["versionname"].GetValue();
                    JsonArrayCollection forceVersion = (JsonArrayCollection)lastestVersion["forceUpdate"];
                    bool isForceUpdate = false;
                    // A forced update is needed if the local version is behind any listed entry.
                    // For example, local "1.2" against ["1.3","1.1"] stops at "1.3" when the
                    // comparison reports it as newer.
                    for (int i = 0; i < forceVersion.Count; i++)
                    {
                        if (UpdateChkCompareVersion(s_localLowestVersion, (string)forceVersion[i].GetValue()) == true)
                        {
                            isForceUpdate = true;
                            break;
                        }
                    }

                    bool isNormalUpdate = false;
                    // A normal update is only checked when no forced update applies, so at most
                    // one prompt is shown.
                    if (isForceUpdate == false)
                    {
                        isNormalUpdate = UpdateChkCompareVersion(s_localLowestVersion, s_latestVersion);
                    }


                    // Both update prompts share this handler, which downloads the zip built from
                    // the base URL above.
                    System.Action<object> okHandler = delegate (object returnObj) {
                        DownloadNewWindowVersion(s_downloadAPKURL);
                    };

                    System.Action<object> noHandler = delegate (object returnObj) {		//do nothing
								};

                    // The forced prompt offers only the Update button, so the player cannot
                    // dismiss it without updating.
                    if (isForceUpdate == true)
                    {
                        MessageBox.GetInstance().ShowMessage(
                            LocalizeModule.GetValue("ForceUpdate", "게임의 중요 업데이트가 있습니다. \n업데이트 하시면 게임이 진행 됩니다"),
                            new string[] { LocalizeModule.GetValue("Update", "업데이트") },
                            new System.Action<object>[] { okHandler },
                            null, 0f, false, null, true, null, false
                        );
                    }
                    else if (isNormalUpdate == true)
                    {
                        MessageBox.GetInstance().ShowMessage(
                            LocalizeModule.GetValue("NormalUpdate", "게임이 업데이트 되었습니다. \n업데이트 하시겠습니까?"),
                            new string[] { LocalizeModule.GetValue("Update", "업데이트"), LocalizeModule.GetValue("NO", "아니오") },
                            new System.Action<object>[] { okHandler, noHandler },
                            null, 0f, false, null, true, null, false
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.GetInstance().ShowMessage("AndroidManagerScript>GetWindowVersion exception :" + ex.Message, null, null, null, 0f, false, null, true, null, false);
            }
        }
    }


    /// <summary>
    /// Same flow as GetWindowVersion, but it uses Data/IOSLocalVersion with fixed Korean text, and
    /// no download URL is built.
    /// </summary>
    IEnumerator GetIOSVersion()
    {
        DebugLogUI.GetInstnace().AddLogMsg("AndroidManagerScript>GetIOSVersion ! ", true, false);
        string s_serverVersionURL = GlobalConfig.ServerBaseUrl + "/game/IOS/";
        string s_txtURL = s_serverVersionURL + "game_iosVerChk.txt";

        WWW www = new WWW(s_txtURL);

        yield return www;

        if (www.isDone && www.error == null)
        {
            DebugLogUI.GetInstnace().AddLogMsg("AndroidManagerScript>GetIOSVersion success complete ! content:" + www.text, true, false);

            try
            {
                //로컬 버전..
                string s_localLowestVersion = (Resources.Load("Data/IOSLocalVersion") as TextAsset).text;
                GetLocalVersionNumber(s_localLowestVersion);

                // 최신버전..
                JsonTextParser parser = new JsonTextParser();
                JsonObjectCollection lastestVersion = (JsonObjectCollection)parser.Parse(www.text);

                if (lastestVersion != null)
                {
                    string s_latestVersion = (string)lastestVersion["versionname"].GetValue();
                    JsonArrayCollection forceVersion = (JsonArrayCollection)lastestVersion["forceUpdate"];
                    bool isForceUpdate = false;
                    for (int i = 0; i < forceVersion.Count; i++)
                    {
                        if (UpdateChkCompareVersion(s_localLowestVersion, (string)forceVersion[i].GetValue()) == true)
                        {
                            isForceUpdate = true;
                            break;
                        }
                    }

                    bool isNormalUpdate = false;
                    if (isForceUpdate == false)
                    {
                        isNormalUpdate = UpdateChkCompareVersion(s_localLowestVersion, s_latestVersion);
                    }

                    // The Update button's handler is empty here, so choosing it just closes the
                    // dialog.
                    System.Action<object> okHandler = delegate (object returnObj) {
                    };

                    System.Action<object> noHandler = delegate (object returnObj) {		//do nothing
								};
                    if (isForceUpdate == true)
                    {
                        MessageBox.GetInstance().ShowMessage("게임의 중요 업데이트가 있습니다. \n업데이트 하시면 게임이 진행 됩니다", new string[] { "업데이트" }, new System.Action<object>[] { okHandler }, null, 0f, false, null, true, null, false);
                    }
                    else if (isNormalUpdate == true)
                    {
                        MessageBox.GetInstance().ShowMessage("게임이 업데이트 되었습니다. \n업데이트 하시겠습니까?", new string[] { "업데이트", "아니오" }, new System.Action<object>[] { okHandler, noHandler }, null, 0f, false, null, true, null, false);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.GetInstance().ShowMessage("AndroidManagerScript>GetWindowVersion exception :" + ex.Message, null, null, null, 0f, false, null, true, null, false);
            }
        }
    }


    void DownloadNewWindowVersion(string s_apk)
    {
        DebugLogUI.GetInstnace().AddLogMsg("AndroidManagerScript>DownloadNewWindowVersion :" + s_apk, false, false);
        // The zip is saved to a "tempSaveAPKFolder" path under the user's Desktop directory,
        // joined with the platform separator.
        string zipDownloadPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + Path.DirectorySeparatorChar + "tempSaveAPKFolder";
        LoadingSceneModule.GetInstance().DownloadRecentAPK(s_apk, zipDownloadPath);
    }


    /// <summary>
    /// Returns true when the server version has more dot-separated parts than the local one, before
    /// any values are compared. For example, "1.3" against "1.3.0" gives 2 &lt; 3, so true.
    /// Otherwise the result is left to StringUtil.IsNeedUpdate on the full strings.
    /// </summary>
    bool UpdateChkCompareVersion(string s_localVersion, string s_serverVersion)
    {
        char[] toSplit = new char[1] { '.' };

        string[] localArr = s_localVersion.Split(toSplit);
        string[] serverArr = s_serverVersion.Split(toSplit);

        if (localArr.Length < serverArr.Length)
        {
            return true;
        }
        else if (StringUtil.IsNeedUpdate(s_localVersion, s_serverVersion))
        {
            return true;
        }
        return false;
    }

    void OnCompleteInsertPushRegisteID(bool b_success, string s_msErr)
    {
        // After a failed registration insert, the native side is told to reset its client ID.
        // Success and failure are both logged.
        if (b_success == false)
        {
            CallAndroidMessage("ResetRegisterationClientID", string.Empty);
        }

        Debug.Log(string.Format("AndroidManager>OnCompleteInsertPushRegisteID b_success :{0} s_msErr:{1}", b_success, s_msErr));
    }
    bool m_bInternet;

    /// <summary>
    /// Runs once localization data is ready, so update prompts can use localized text.
    /// </summary>
    void OnCompleteLocalizeDataHandler(GameEvent p_evt)
    {
        if (Application.isEditor == false)
        {
            UpdateModule.Instance.ChkUpdateAPKVersion();
        }
        else
        {
            // In the editor there is no native side to report the revision, so a fixed version and
            // package are set before running the same update check.
            SetCurrentRevision("1.3.3|com.ZenneLio.QuaviZo_renewalSingle2");
            ChkUpdateAPKToClient(string.Empty);
        }
    }

    #endregion
}
