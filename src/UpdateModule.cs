/*
 * Drives the app's startup data load: it fetches an update-info XML from the server (or a bundled
 * copy), picks the newest conf data, then tutorial and mission XML, then fonts, and finally
 * notifies registered listeners. Each stage is started from the previous stage's completion
 * callback, download callback or event handler, so stages must run in order: XML, conf,
 * localization, tutorial, mission, fonts, listeners. State is shared through the static loading
 * flags and the static `updateInfoXml`, which later stages query for version attributes. A
 * separate path checks the installed app version against a store page or JSON file and may show an
 * update popup.
 */
using GARRONIX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Json;
 
using System.Text;
using System.Xml;
using UnityEngine;


public class UpdateModule : MonoBehaviour {
    //Engineer UpdateModull 인스턴스
    public static UpdateModule Instance = null;

    //UpdateModull 쓰레드 진행중여부
    private static bool isUpdateInfoLoading = false;
    /// <summary>
    /// Static, so it blocks a second load even if `Instance` is replaced. It is set in
    /// `LoadVersionData` and cleared when the remote XML callback or the local resource load
    /// finishes.
    /// </summary>
    public static bool IsUpdateInfoLoading {
        get { return isUpdateInfoLoading; }
    }
    //UpdateModull 최초 초기화가 되었는지 여부
    public static bool IsUpdateInfoLoaded {
        get { return isUpdateInfoLoaded; }
    }
    /// <summary>
    /// Set to true only in `CompleteLoadingData` after a successful remote XML download.
    /// `ReloadDevUpdateInfo` requires it to be true and clears it again.
    /// </summary>
    private static bool isUpdateInfoLoaded = false;

    //마지막 Download된 Xml 형태의 Data
    public static XmlDocument updateInfoXml = null; 

    //--------------------------------------------------------------------------
    private bool isCheckingConfData = false;	//체크중 여부
    //--------------------------------------------------------------------------
    
    [HideInInspector] public string tutorialInfoPath = null;
    /// <summary>
    /// Set in `SetInit`. The same base name is used for the bundled resource, the persisted cache
    /// file and the remote conf file, which adds "_" and a version.
    /// </summary>
    private string confCacheFileName = null;
    [HideInInspector] public string missionInfoPath = null;

    public bool HasConfData{
        // True only after `OnCompleteCompareRemoteConfigData` gets non-null conf data.
        // `LoadVersionData` and a null result reset it to false.
        get { return hasConfData; }//Download 되어 Xml Data 가 정상적으로 받아진 상태
    }
    private bool hasConfData = false;

    public bool IsRemoteCheck{
        // Chosen per `LoadVersionData` call. `LoadConfigData` reads it to decide between comparing
        // against the server conf and using the local conf as is.
        get { return isRemoteCheck; }//Download or Local Data
    }
    private bool isRemoteCheck = false;

    // File Encrypt or Decrypt Key
    public byte[] CryptKey {
        // Filled in `SetInit` from fixed ASCII text. These properties only expose the bytes to
        // other code.
        get { return cryptKey; }
    }
    public byte[] CryptIv {
        get { return cryptIv; }
    }
    private byte[] cryptKey = null;
    private byte[] cryptIv = null;
    
    /// <summary>
    /// Built in `SetInit` as persistentDataPath plus separator plus `confCacheFileName`.
    /// `SaveConfDataAtPersistDisk` rebuilds the same path by itself.
    /// </summary>
    private string confCachePath = null;//Local 에 저장할 Conf Data 파일 Full Path
    /// <summary>
    /// Read only in the generate-panel branch of `SaveConfDataAtPersistDisk`, where it is the
    /// prefix for both written server files.
    /// </summary>
    private string serverDataFolderPath = null;//Local 에 저장된 XML 파일 폴더 Path
    /// <summary>
    /// JSON source for the non-Play-Store version check, and the guide file fetched in
    /// `LoadUpdateGuideFile` on the Play Store path.
    /// </summary>
    private string versionCheckUrl = string.Empty;//버젼 Check가 필요한 KDS  
    /// <summary>
    /// Chosen in `ChkUpdateAPKVersion` just before the download starts.
    /// </summary>
    private string apkVersionUrl = null;
    
    /// <summary>
    /// Callbacks run once with true by `CompleteAllLoadingData` and then cleared, so each
    /// registration fires at most once.
    /// </summary>
    private List<Action<bool>> completeListeners = null; //UpdateModule 후처리

    //DownloadXml Data Thread 정보
    private DownloadThreadInfo downloadThreadInfo = null;

    //checkConfDataProcess 갱신을 위한 정보 
    private string updateInfoUrl = null; //Xml Data 가 저장된 KDS
    /// <summary>
    /// The "_XXX.xml" suffix is replaced by "_" + version + ".xml" in `LoadTutorialData`.
    /// </summary>
    private string tutorialUrlTemplate = null;

    /// <summary>
    /// Filled from a download, the persisted file or the bundled resource, in `LoadMissionData` or
    /// `CompleteMissionLoadingData`.
    /// </summary>
    private string missionInfoXml = null;//최신 미션 Data
    public string MissionInfoXml {
        get { return missionInfoXml; }
    }

    /// <summary>
    /// Selects which source gives the server version and whether the guide file needs a separate
    /// download.
    /// </summary>
    private bool isPlayStore = true;
    /// <summary>
    /// Empty means the local conf has not been read in this load. `LoadConfigData` reads the cache
    /// only in that case, and `LoadVersionData` empties it on every call.
    /// </summary>
    private string localConfVersion = string.Empty; //로컬 저장소에 저장된 버전
    private string progressMessage = null;

    /// <summary>
    /// Replaced by the Android file name in `SetInit`, so this initial value is only seen before
    /// `Awake`.
    /// </summary>
    private string updateInfoFileName = "UpdateInfo_renewal2.xml";	//NDS 에 저장 된 Xml Data file 명

    // The downloaded conf is read as the conf's own type only.
    private sealed class ConfBinder : System.Runtime.Serialization.SerializationBinder {
        /// <summary>
        /// Used only when reading the downloaded remote conf. Any serialized type name other than
        /// `QuaviZoConfData`'s full name throws `SerializationException`, which the download
        /// callback catches.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
            if (typeName != typeof(QuaviZoConfData).FullName) {
                throw new System.Runtime.Serialization.SerializationException("Unexpected conf type: " + typeName);
            }
            return typeof(QuaviZoConfData);
        }
    }
    //--------------------------------------------------------------------------
    #region --------------------------------
    /// <summary>
    /// Singleton 으로 구성 됨
    /// </summary>
    public static UpdateModule GetInstance() {
        // Lazily builds a persistent GameObject. `AddComponent` runs `Awake`, and so `SetInit`,
        // before `Instance` is assigned here.
        if (Instance == null) {
            GameObject mgrObj = new GameObject();
            mgrObj.name = "UpdateModuleObj";
            Instance = mgrObj.AddComponent<UpdateModule>();
            DontDestroyOnLoad(mgrObj);
        }
        return Instance;
    }

    /// <summary>
    /// Both `Awake` and `GetInstance` call `DontDestroyOnLoad`, so an instance placed in a scene
    /// also survives scene loads.
    /// </summary>
    private void Awake() {
        DontDestroyOnLoad(gameObject);
        this.SetInit();
    }

    /// <summary>
    /// Must run before any load method, because it sets the URLs, cache paths and the listener list
    /// that those methods dereference.
    /// </summary>
    private void SetInit() {
        updateInfoFileName = "UpdateInfo_renewal2_android.xml";
    	confCacheFileName       = "cacheBuiltInConfCrypt2_android";
        versionCheckUrl = GlobalConfig.ServerBaseUrl + "/QuaviZo/quavizo_verchk_android.txt";
        this.updateInfoUrl   = GlobalConfig.ServerBaseUrl + "/QuaviZo/data/" + updateInfoFileName;
        // Example: with base "B", this gives "B/QuaviZo/data/tutorial/TutorialInfo_XXX.xml".
        this.tutorialUrlTemplate = string.Format("{0}/{1}", GlobalConfig.ServerBaseUrl, "QuaviZo/data/tutorial/TutorialInfo_XXX.xml");
        this.completeListeners = new List<Action<bool>>();
        this.confCachePath     = Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + this.confCacheFileName;
        this.tutorialInfoPath  =  string.Format("{0}{1}{2}", Application.persistentDataPath, System.IO.Path.DirectorySeparatorChar, "TutorialInfo.xml");
        this.missionInfoPath     =  string.Format("{0}{1}{2}", Application.persistentDataPath, System.IO.Path.DirectorySeparatorChar, "MissionInfo.xml");

        cryptKey = Encoding.ASCII.GetBytes("CRYPTKEY");
        cryptIv = Encoding.ASCII.GetBytes("CRYPT_IV");
    }

    /// <summary>
    /// If the object dies mid-load, the static loading flag is released so a new instance can start
    /// again. A finished load keeps its state.
    /// </summary>
    private void OnDestroy() {
        if (isUpdateInfoLoaded == false) isUpdateInfoLoading = false;
        UpdateModule.Instance = null;
    }
    #endregion
    //--------------------------------------------------------------------------
    #region - XmlData 로드 및 Conf Data 체크
    /// <summary>
    /// 초기 데이터 로딩 Local 혹은 NDS 에서 Xml Data 로딩
    /// </summary>
    public void LoadVersionData(bool isRemote) {
        // Entry point of the main chain. It resets the per-load state, then either starts the
        // remote XML download or loads the bundled XML through a coroutine.
        Debug.Log( string.Format("UpdateModule>LoadVersionData  b_chkUpdateInfo :{0}   !!!", isUpdateInfoLoading));
        // Repeated calls during a load return here without effect. The static flag is cleared by
        // the XML callbacks.
        if (isUpdateInfoLoading == true) return; //Thread 진행중인지 확인

        isUpdateInfoLoading = true; 
        this.hasConfData = false;
        this.isRemoteCheck   = isRemote;
        // Clearing the version forces `LoadConfigData` to re-read the cached or bundled conf on
        // this load.
        this.localConfVersion = string.Empty;
        progressMessage = "Check Update Info !";
        
		// The progress text is replaced only for system languages whose enum name starts with
		// "Chinese".
		string systemLanguage = Application.systemLanguage.ToString();
        if( systemLanguage.StartsWith( "Chinese") ){
            if( systemLanguage.Equals( "ChineseTraditional") == true ){
                progressMessage = "配置更新中";
            } else {
                progressMessage = "配置更新中";
            }
        }

        if (isRemote == true) {	//원격의 Data를 로딩 해야 하는 경우
            // The download reports to `CompleteLoadingData`. Only the remote branch stores the
            // thread info in `downloadThreadInfo`.
            this.downloadThreadInfo = DownloadThreadInfo.MakeDownloadThreadInfo(progressMessage, this.updateInfoUrl, CompleteLoadingData, true);
        } else {	//초기에 Local 에서 읽어들이게 하는 경우
            // The local branch shows the progress itself and hides it in `CompleteAllLoadingData`.
            ProgressLoading.GetInstance().ShowProgress(progressMessage);
            this.ContinueLoadLocalVersionData();
        }
    }

    /// <summary>
    /// Apk 버전 체크
    /// </summary>
    public void ChkUpdateAPKVersion() {
        // Independent of the conf chain: it fetches the store page or the JSON version file and
        // passes it to `OnCompleteAPKRemoteData`.
        if( isPlayStore == true ) {
            this.apkVersionUrl = GlobalConfig.ServerBaseUrl + "/store/apps/details?id=" + GlobalConfig.GetInstance().AppPackage;
        } else {
            this.apkVersionUrl = this.versionCheckUrl;
        }

        DownloadThreadInfo.MakeDownloadThreadInfo(string.Empty, this.apkVersionUrl, this.OnCompleteAPKRemoteData);
    }


    /// <summary>
    /// 업데이트 가이드 정보 파일 로드
    /// </summary>
    private void LoadUpdateGuideFile( string guideVersion, string localData ) {
        // On the Play Store path the guide JSON comes from `versionCheckUrl`. Otherwise the data
        // already fetched from that same URL is passed in as `localData`.
        Action<DownloadThreadInfo> onGuideDownloaded;

        if( isPlayStore == true ) {

            onGuideDownloaded = delegate(DownloadThreadInfo info) {
                // A failed guide download is only logged, and no popup is shown.
                if (info.isSuccess == true) {
                    this.OnCompleteUpdateGuideRemoteData(guideVersion, Encoding.UTF8.GetString(info.data));
                } else {
                    Debug.Log(string.Format("UpdateModule>LoadUpdateGuideFile exception :{0}", info.errorMessage));
                }
            };
            DownloadThreadInfo.MakeDownloadThreadInfo(string.Empty, this.versionCheckUrl, onGuideDownloaded);
        } else {
            this.OnCompleteUpdateGuideRemoteData(guideVersion, localData);
        }

    }


    /// <summary>
    /// Remote or Local Xml Data 읽을 Byte[] Data 로딩
    /// </summary>
    private void ConvertVersionXmlData(byte[] bytes) {
    	// Parses the bytes as UTF-8 XML into the static `updateInfoXml`. Only on success does it
    	// start `LoadConfigData`.
    	string xmlText = string.Empty;

        try {
            xmlText = Encoding.UTF8.GetString(bytes);
			updateInfoXml = new XmlDocument();
            updateInfoXml.LoadXml(xmlText);
        } catch (Exception ex) {
            MessageBox.GetInstance().ShowMessage("UpdateModule>ConvertVersionXmlData Exception :" + ex.Message);
            return;
        }

        this.downloadThreadInfo = null;

		// `LoadConfigData` and the later stages query `updateInfoXml` for version attributes, so
		// it must be parsed first.
		this.StartCoroutine(this.LoadConfigData());
    }

    /// <summary>
    /// 비동기 로딩
    /// </summary>
    private IEnumerator LoadConfigData() {
        // Guards against overlapping runs. The flag is cleared in
        // `OnCompleteCompareRemoteConfigData` and in the remote failure paths.
        if (this.isCheckingConfData == true) {
            Debug.Log(string.Format("UpdateModule>ChkConfData yield break :: b_checkingConfData:{0} !!!", this.isCheckingConfData));
            yield break;
        }

        this.isCheckingConfData = true;
        QuaviZoConfData jelCubeConfData = null;

        if (this.localConfVersion == string.Empty) { //로컬에 저장된 버젼데이터가 없을 경우 -- 최초 로딩이거나 로컬파일이 삭제됬을 경우에만 해당			
            // With no persisted cache, the bundled resource is deserialized and copied to the
            // persistent path, so the next launch reads the cache file.
            if (File.Exists(this.confCachePath) == false) {    //Build시 저장한 builtInConfCrypt 파일이 없을 경우  
                ResourceRequest request = Resources.LoadAsync("Data/" + this.confCacheFileName);
                // Waits for the asynchronous resource load before reading the asset.
                yield return request;

                TextAsset ta = request.asset as TextAsset;

                // A missing resource leaves the conf null, which makes
                // `OnCompleteCompareRemoteConfigData` show an error.
                if (ta != null) {
                    byte[] serverString = ta.bytes;
                    using (MemoryStream MS = new MemoryStream(serverString)) {
    				    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter instanceCrypt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        jelCubeConfData = (QuaviZoConfData)instanceCrypt.Deserialize(MS);
                    }

                    //jelCubeConfData를 버젼과 함께 persist data에 저장           
                    this.SaveConfDataAtPersistDisk(jelCubeConfData, jelCubeConfData.s_version);
                }
            } else {
                // A corrupt or unreadable cache is logged and treated as null conf rather than
                // ending the coroutine.
                try {
                    using (var filestream = new FileStream(this.confCachePath, System.IO.FileMode.Open)) {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter instanceCrypt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                        jelCubeConfData = (QuaviZoConfData)instanceCrypt.Deserialize(filestream);
                    }
                } catch (Exception ex) {
                    jelCubeConfData = null;
                    Debug.Log("UpdateModule>LoadConfigData Exception :" + ex.Message);
                }
            }

        }

        // When the version was already known, no file is read and the conf passed on here is null.
        if (jelCubeConfData != null) {
            this.localConfVersion = jelCubeConfData.s_version;
        }

        // The remote check may replace the conf. The local-only path passes it straight to
        // completion with an empty URL.
        if (this.isRemoteCheck == true) this.CompareRemoteConfigData(jelCubeConfData);
        else this.OnCompleteCompareRemoteConfigData(jelCubeConfData, string.Empty);

    }


    /// <summary>
    /// Compares the local conf version with the ver attribute of /Data/Conf and downloads the
    /// remote conf when they differ.
    /// </summary>
    private void CompareRemoteConfigData(QuaviZoConfData confData) {

        string baseFolderPath = string.Format("{0}/QuaviZo/data/", GlobalConfig.ServerBaseUrl);
        string remoteVersion = UpdateModule.updateInfoXml.SelectSingleNode("/Data/Conf").Attributes["ver"].Value;
        // Example: ver "12" gives base + "cacheBuiltInConfCrypt2_android_12".
        string remoteConfUrl = baseFolderPath + this.confCacheFileName + "_" + remoteVersion;

        if (remoteVersion != string.Empty) {
            Debug.Log(string.Format("============ UpdateModule s_localSaveBuiltInConfVer :{0} s_remoteBuiltInConfVer :{1}", this.localConfVersion, remoteVersion));

            // Any difference triggers a download, including a remote version ordered lower than
            // the local one.
            if (this.localConfVersion.CompareTo(remoteVersion) != 0) {
                // The lambda captures `confData`. If deserialization throws before assignment, the
                // local conf is what the finally block passes on.
                Action<DownloadThreadInfo> onRemoteConfDownloaded = delegate(DownloadThreadInfo info) {
                    if (info.isSuccess == true) {
                        try {
                            byte[] bytes = info.data;
                            using (MemoryStream stream = new MemoryStream(bytes)) {
                                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter instanceCrypt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                instanceCrypt.Binder = new ConfBinder();
                                confData = (QuaviZoConfData)instanceCrypt.Deserialize(stream);
                            }

                            if (confData != null) {
                                // Saved to disk only when the version inside the file matches the
                                // XML attribute. A mismatched conf is still passed on, but is not
                                // cached.
                                if (confData.s_version.Equals(remoteVersion) == true) {
                                    //jelCubeConfData를 버젼과 함께 persist data에 저장   
                                    this.SaveConfDataAtPersistDisk(confData, confData.s_version);
                                }
                            }
                        } catch (Exception ex) {
                            this.isCheckingConfData = false;
                            MessageBox.GetInstance().ShowMessage("UpdateModule>ChkConfData Exception :" + ex.Message);
                        } finally {
                            // Runs after success or a caught exception, so the chain continues in
                            // both cases.
                            this.OnCompleteCompareRemoteConfigData(confData, remoteConfUrl);
                        }
                    } else {
                        // On a failed download the local conf is kept and the chain continues with
                        // it.
                        this.isCheckingConfData = false;
                        this.OnCompleteCompareRemoteConfigData(confData, remoteConfUrl);
                    }
                };

                this.downloadThreadInfo = DownloadThreadInfo.MakeDownloadThreadInfo(string.Empty, remoteConfUrl, onRemoteConfDownloaded);


            } else {//로컬에 저장된 data와 remote에 저장된 data의 버젼이 같을 때
                DebugLogUI.GetInstnace().AddLogMsg("UpdateModule>ChkConfData localMapVer is same  remoteMapVer ! ");
                // Same version: the conf read locally is used and nothing is downloaded.
                this.OnCompleteCompareRemoteConfigData(confData, remoteConfUrl);
            }
        }
    }


    /// <summary>
    /// Gate between conf loading and the rest of the chain. Non-null conf is published to
    /// `PlayerSettings` and localization loading starts. Null conf stops the chain with a message
    /// box.
    /// </summary>
    private void OnCompleteCompareRemoteConfigData(QuaviZoConfData confData, string remoteConfUrl) {
        this.isCheckingConfData = false;

        if (confData != null) {
            this.hasConfData = true;
            this.localConfVersion = confData.s_version;
            PlayerSettings.GetInstance().ConfData = confData;
            this.OnCompleteConfDataHandler();
        } else {
            this.hasConfData = false;
            string message = "UpdateModule>OnCompleteCompareRemoteConfigData confData is null !!! ";
            MessageBox.GetInstance().ShowMessage(message, null, null, null, 0, false, null, true);
        }
    }

    //Level Data, Apk Download Url , Banner정보, Popup 문구 정보
    private void LoadLocalizeData() {
        // Continues the chain through a named event handler. The string must match
        // `OnCompleteLocalizeDataHandler`, or the chain stops here.
        LocalizeModule langService = LocalizeModule.GetInstance();

        // Registers only once, so repeated loads do not call the handler more than once per event.
        if (!langService.HasEventListener(LocalizeModule.CompleteLocalizeEvent, this.gameObject, "OnCompleteLocalizeDataHandler")) {
            langService.AddEventListener(LocalizeModule.CompleteLocalizeEvent, this.gameObject, "OnCompleteLocalizeDataHandler", 0);
        }
        
        langService.LoadLocalizeData();
    }

    /// <summary>
    /// Reads /Data/Tutorial ver, defaulting to "0.0.0", and downloads only when `FileHelper`
    /// reports the local copy as older (a negative result).
    /// </summary>
    private void LoadTutorialData() {
        string s_tutorialVerAtConfData = "0.0.0";
        XmlNode xmlNode = UpdateModule.updateInfoXml.SelectSingleNode("/Data/Tutorial");
        if (xmlNode != null) {
            s_tutorialVerAtConfData = xmlNode.Attributes["ver"].Value;
        }

        //TutorialInfo
        if (FileHelper.VersionCompareReturnNum("Data/TutorialInfo", this.tutorialInfoPath, s_tutorialVerAtConfData) < 0) {
            // Example: ver "1.0.4" turns the template into ".../TutorialInfo_1.0.4.xml". The
            // result goes to `CompleteTutorialLoadingData`, which then starts the mission stage.
            this.downloadThreadInfo = DownloadThreadInfo.MakeDownloadThreadInfo("Download Tutorial info !",this.tutorialUrlTemplate.Replace("_XXX.xml", "_" + s_tutorialVerAtConfData + ".xml"), CompleteTutorialLoadingData, true);
        } else {
            this.StartCoroutine(LoadMissionData());
        }

    }

    /// <summary>
    /// Chooses between downloading the mission XML, which continues in
    /// `CompleteMissionLoadingData`, and reading it locally, which continues to fonts here.
    /// </summary>
    private IEnumerator LoadMissionData() {

        string missionVersion = "0.0.0";
        XmlNode xmlNode = UpdateModule.updateInfoXml.SelectSingleNode("/Data/Mission");
        bool skipDownload = false;
        if (xmlNode != null) {
            missionVersion = xmlNode.Attributes["ver"].Value;
            string missionUrlTemplate = string.Format("{0}/{1}", GlobalConfig.ServerBaseUrl, "QuaviZo/data/mission/MissionInfo_XXX.xml");
            // A download starts only when `VersionCompare` returns false for the ver attribute. A
            // missing /Data/Mission node always skips the download.
            if (!FileHelper.VersionCompare("Data/MissionInfo", this.missionInfoPath, missionVersion)) {
                this.downloadThreadInfo = DownloadThreadInfo.MakeDownloadThreadInfo("Download Mission info !", missionUrlTemplate.Replace("_XXX.xml", "_" + missionVersion + ".xml"), CompleteMissionLoadingData, true);
            } else {
                skipDownload = true;
            }
        } else {
            skipDownload = true;
        }

        if (skipDownload == true) {
            // The persisted file wins over the bundled resource, so a previously downloaded
            // mission version is kept.
            if (File.Exists(this.missionInfoPath) == false) {   //로컬 저장소에 파일이 없을 경우 -- 최초 로드시 or 데이터 로딩 실패시 Resources에 들어있는 XML 형태의 String으로 부터 Convert 해서 데이터 읽음
                ResourceRequest request = Resources.LoadAsync("Data/MissionInfo");
                yield return request;

                this.missionInfoXml = (request.asset as TextAsset).ToString();
            } else {
                this.missionInfoXml = FileHelper.ReadFileContent(this.missionInfoPath);
            }

            this.LoadFontResource();
        }

    }



    /// <summary>
    /// 폰트 리소스 로드
    /// </summary>
    private void LoadFontResource() {
        // The handler is named by string and must match `OnCompleteFontResourceHandler`. Its event
        // ends the chain in `CompleteAllLoadingData`.
        ResourceManager resMgr = ResourceManager.GetInstance();
        resMgr.AddEventListener(ResourceManager.CompleteResourceEvent , this.gameObject, "OnCompleteFontResourceHandler", 0, true);
        resMgr.LoadFontResource();
    }
    #endregion

    /// <summary>
    /// 로딩 완료 후 처리하는 Action Handler Func를 (_func) Func 리스트에 추가
    /// </summary>
    public void AddCompleteUpdateInfoListener(Action<bool> listener) {
        // Comparison uses delegate equality, so adding the same method on the same target twice
        // still yields one callback.
        if (this.completeListeners.Contains(listener) == false) {
            this.completeListeners.Add(listener);
        }
    }


    /// <summary>
    /// 게임 중간에 Conf Data 를 갱신하기 위하여 Engineer 여역에서 호출되는 함수
    /// </summary>
    /// <param name="version"></param>
    public void GenerateConfData(string version) {
    }


    /// <summary>
    /// 개발용 UpdateInfo 경로로 Conf Data 를 다시 로딩
    /// </summary>
    public void ReloadDevUpdateInfo() {
        // Allowed only after a successful remote load. It clears both static flags and restarts
        // the conf stage with the existing `updateInfoXml`.
        if (isUpdateInfoLoaded == false) {
            MessageBox.GetInstance().ShowMessage("Already Loading UpdateInfo !");
            return;
        }

        isUpdateInfoLoading = false;
        isUpdateInfoLoaded = false;
        // Only `updateInfoUrl` changes here, so a later `LoadVersionData(true)` fetches the dev
        // file.
        this.updateInfoUrl = GlobalConfig.ServerBaseUrl + "/QuaviZo/data/UpdateInfo_dev.xml";
        this.StartCoroutine(LoadConfigData());
    }


    /// <summary>
    /// 업데이트 가이드 Popup Display
    /// </summary>
    /// <param name="isForceUpdate"></param>
    /// <param name="guideVersion"></param>
    public void DispUpdatePopup( bool isForceUpdate, string guideVersion ) {
        // A forced update offers only the Update button. A normal update adds Cancel.
        try {
            string message = LocalizeModule.GetValue(isForceUpdate == false ? "NormalUpdate" : "ForceUpdate", "젤리 큐브 최신 버전이 업데이트되었습니다.\n최신 버전으로 업데이트 하시면 더욱 재미있게 플레이 하실 수 있어요.\n최신 버전으로 업데이트 하시겠습니까?" );
            string[] btnMsgTxtArr; 
            if( isForceUpdate == true ) {
                btnMsgTxtArr = new string[]{ LocalizeModule.GetValue("Update", "Update") };
            } else {
                btnMsgTxtArr = new string[]{ LocalizeModule.GetValue("Update", "Update"), LocalizeModule.GetValue("Cancel", "Cancel")  };
            }

            // The `guideVersion` in the parameter array reaches the button callback as `param`.
            // The APK URL is the ClientApk url attribute, then that version, then ".apk".
            MessageBox.GetInstance().ShowMessage(message, btnMsgTxtArr, new Action<object>[]{ delegate(object param ) {
                //android only
                string apkUrl = ( UpdateModule.updateInfoXml.SelectSingleNode("/Data/ClientApk").Attributes["url"].Value + (string)param + ".apk" );

                AndroidManagerScript.GetInstance().DownloadRecentAPK( apkUrl, isPlayStore);
              } },
              new object[]{ guideVersion }, 0, false, null, false, null, false );
        } catch(Exception ex ) {
            MessageBox.GetInstance().ShowMessage(  "AndroidManagerScript Exception :" + ex.Message );
        }
    }

    /// <summary>
    /// 로컬에 저장된 Conf Data 파일 삭제
    /// </summary>
    public void RemoveConfData() {
        // The next load that re-reads local data falls back to the bundled conf resource and
        // re-creates this file from it.
        System.IO.File.Delete(this.confCachePath); 
    }


    /// <summary>
    /// Data Generate TestPanel 에서 Data를 저장한 경우 Local 에 실시간으로 Save
    /// </summary>
    /// <param name="version"></param>
    /// <param name="confContent"></param>
    public void SaveConfDataFromGeneratePanel(string version, string confContent) {
        // Requires a parsed update-info XML. Without one it only shows a message.
        if (UpdateModule.updateInfoXml == null) {
            MessageBox.GetInstance().ShowMessage("UpdateModule>SaveConfDataFromGeneratePanel Exception updateInfoXml is null ! ");
            return;
        }
        
        QuaviZoConfData confData = PlayerSettings.GetInstance().ConfData;
        
        // The new conf replaces the current one in `PlayerSettings` before it is written to disk
        // with the generate-panel flag.
        confData = new QuaviZoConfData(version, confContent);
        PlayerSettings.GetInstance().ConfData = confData;

        this.SaveConfDataAtPersistDisk(confData, version, true);
    }




    /// <summary>
    /// Serialize 된 Conf Data를 Device 의 PersistenceData 에 저장한다.
    /// </summary>
    /// <param name="confData"></param>
    private void SaveConfDataAtPersistDisk(QuaviZoConfData confData, string version, bool isFromGeneratePanel = false) {
        // `FileMode.Create` overwrites any existing cache. Every exception in the block, including
        // from the panel branch, ends in one message box.
        try {
            string appPersistDataFullPath = Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + this.confCacheFileName;

            using (FileStream filestream = new FileStream(appPersistDataFullPath, FileMode.Create)) {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter instanceCrypt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                instanceCrypt.Serialize(filestream, confData);

                if (isFromGeneratePanel == true) {
                    // The copy file name follows the remote naming, `confCacheFileName` + "_" +
                    // version, so `CompareRemoteConfigData` would find it under that version.
                    string confFilePath = string.Format("{0}{1}_{2}", this.serverDataFolderPath, this.confCacheFileName, version);
                    BlockDebugManager.GetInstance().LaunchPanel(false);
                    using (FileStream confStream = new FileStream(confFilePath, FileMode.Create)) {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        formatter.Serialize(confStream, confData);

                        string xmlFilePath = this.serverDataFolderPath + this.updateInfoFileName;   //KDS에 업로드된 xml file                    
                        XmlDocument tempDoc = new XmlDocument();
                        tempDoc.LoadXml(FileHelper.ReadFileContent(xmlFilePath));
                        // Rewrites /Data/Conf ver in the update-info file so it points at the conf
                        // copy just written.
                        tempDoc.SelectSingleNode("/Data/Conf").Attributes["ver"].Value = version;
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Indent = true;
                        // UTF-8 without a byte-order mark, indented, with each attribute on its
                        // own line.
                        settings.Encoding = new UTF8Encoding(false);
                        settings.NewLineOnAttributes = true;
                        using (XmlWriter writer = XmlWriter.Create(xmlFilePath, settings)) {
                            tempDoc.Save(writer);
                        }
                    }
                }
            }
        } catch (Exception ex) {
            MessageBox.GetInstance().ShowMessage("UpdateModule>SaveConfDataAtPersistDisk Exception :" + ex.Message, null, null, null, 0, true, null, true);
        }
    }


    /// <summary>
    /// Xml Data 에서 버전 정보 추출
    /// </summary>
    /// <param name="pageText"></param>
    /// <returns></returns>
    private string GetServerVersion(string pageText) {
        //2014-07-21 압축되지 않은 데이터 일시 json 파이싱..
        if( this.isPlayStore == false ) {
            // On the non-store path the response is JSON, and its "compatible" string value
            // becomes the text that is searched.
            JsonTextParser jsonTextParser = new JsonTextParser();
            JsonObjectCollection testData = (JsonObjectCollection)jsonTextParser.Parse(pageText);
            pageText = (string)testData["compatible"].GetValue();
        } 

        string marker;
        int markerIndex;
        string version;
        
        try {
            // The marker is 17 characters long. Example: `...softwareVersion">1.2.3</span>` yields
            // "1.2.3", the text up to the next '<'.
            marker = "softwareVersion\">";
            markerIndex = pageText.IndexOf(marker);
            version = pageText.Substring(markerIndex + marker.Length);
            version = version.Substring( 0, version.IndexOf("<") );

            return version;
        } catch (Exception) {
            return GlobalConfig.GetInstance().AppVersion;
        }
    }


    /// <summary>
    /// 갱신할 버전이 존재하는지 확인하여 Popup 을 할것인지 체크
    /// </summary>
    /// <param name="info"></param>
    private void OnCompleteChkAPKVersionInfo( DownloadThreadInfo info ) {
        // Reads "versionname" and the "forceUpdate" array from the JSON. It decides whether an
        // update is needed, then whether it is forced, and shows the popup only when an update is
        // needed.
        if( info.isSuccess == true ) {
            JsonTextParser dataParser = new JsonTextParser();

            JsonObjectCollection testData = (JsonObjectCollection) dataParser.Parse(Encoding.UTF8.GetString(info.data));
            string serverVersion = testData["versionname"].GetValue() as string;

            JsonArrayCollection forceUpdateArray = testData["forceUpdate"] as JsonArrayCollection;
            List<string> forceUpdateVersions = new List<string>();

            int i = 0, count = forceUpdateArray.Count;
            while (i < count) {
                forceUpdateVersions.Add( forceUpdateArray[i].GetValue() as string);
                ++i;
            }

            int localVersion = StringUtil.ConvertVerToInt(GlobalConfig.GetInstance().AppVersion, ".");
            bool needUpdate = StringUtil.IsNeedUpdate(GlobalConfig.GetInstance().AppVersion, serverVersion); //업데이트 필요
            bool forceUpdate = false;

            if (needUpdate == true) {

                int j = 0, forceCount = forceUpdateVersions.Count;

                while (j < forceCount) {
                    // The update is forced as soon as one listed version gives false from
                    // `IsNeedUpdate(listed, installed)`. Later entries are not checked.
                    if (!StringUtil.IsNeedUpdate(forceUpdateVersions[j], GlobalConfig.GetInstance().AppVersion)) {
                        forceUpdate = true; //강제 업데이트 필요
                        break;
                    }
                    ++j;
                }

                this.DispUpdatePopup(forceUpdate, serverVersion);
            }

            // `localVersion` is computed only for this log line.
            Debug.Log(string.Format("serverVer:{0} localVer:{1} b_needUpdate:{2} b_forceUpdate:{3}", serverVersion, localVersion, needUpdate, forceUpdate));


        } else {
            Debug.Log(string.Format("-----------------UpdateModule>OnCompleteChkAPKVersionInfo load failed loadURL:{0}", info.url));
        }
    }



    /// <summary>
    /// Shows the guide flow only when the server version string differs from the installed version
    /// by exact string comparison.
    /// </summary>
    private void OnCompleteAPKRemoteData( DownloadThreadInfo info) {
        if( info.isSuccess == true ) {
            string responseText = Encoding.UTF8.GetString( info.data );

            string serverVersion = this.GetServerVersion(responseText);
            if (serverVersion.Equals(GlobalConfig.GetInstance().AppVersion) == false) {

                this.LoadUpdateGuideFile( serverVersion, responseText );
            }
        } else {
            Debug.Log("--------------------UpdateModule>OnCompleteAPKRemoteData loadFail :" + info.errorMessage);
    	}
    }

    private void OnCompleteUpdateGuideRemoteData( string guideVersion, string guideData ) {
        try {

            // An empty guide skips JSON parsing and shows a non-forced popup for the server
            // version.
            if (guideData != string.Empty) {
                JsonTextParser dataParser = new JsonTextParser();

                JsonObjectCollection testData = (JsonObjectCollection)dataParser.Parse(guideData);

                JsonArrayCollection forceUpdateArray = testData["forceUpdate"] as JsonArrayCollection;
                List<string> forceUpdateVersions = new List<string>();

                int i = 0, count = forceUpdateArray.Count;
                while (i < count) {
                    forceUpdateVersions.Add(forceUpdateArray[i].GetValue() as string);

                    ++i;
                }

                int localVersion = StringUtil.ConvertVerToInt(GlobalConfig.GetInstance().AppVersion, ".");
                bool needUpdate = StringUtil.IsNeedUpdate(GlobalConfig.GetInstance().AppVersion, guideVersion); //업데이트 필요
                bool forceUpdate = false;

                if (needUpdate == true) {

                    int j = 0, forceCount = forceUpdateVersions.Count;

                    while (j < forceCount) {
                        // Same force rule as in `OnCompleteChkAPKVersionInfo`: the first listed
                        // version for which `IsNeedUpdate(listed, installed)` is false forces the
                        // update.
                        if (!StringUtil.IsNeedUpdate(forceUpdateVersions[j], GlobalConfig.GetInstance().AppVersion)) {
                            forceUpdate = true; //강제 업데이트 필요
                            break;
                        }
                        ++j;
                    }

                    this.DispUpdatePopup(forceUpdate, guideVersion);
                }

                Debug.Log(string.Format("serverVer:{0} localVer:{1} b_needUpdate:{2} b_forceUpdate:{3}", guideVersion, localVersion, needUpdate, forceUpdate));
            } else {
                this.DispUpdatePopup(false, guideVersion);
            }


        } catch (Exception ex) {
            string message = ex.Message;
            MessageBox.GetInstance().ShowMessage("UpdateModule>LoadAPKVersionInfo Exception :" + message );

        }
    }


    /// <summary>
    /// Remote Xml 파일의 loading 완료 시 처리
    /// </summary>
    /// <param name="info"></param>
    private void CompleteLoadingData(DownloadThreadInfo info) {

        // The static loading flag is released before branching, so the local fallback below can
        // pass the guard in `LoadVersionData`.
        UpdateModule.isUpdateInfoLoading = false;
        if (info.isSuccess == false) {
            Debug.Log(string.Format("UpdateModue>CompleteLoadingData b_successFlag:{0} errInfo:{1}", info.isSuccess, info.errorMessage));
            
        }

        if (info.isSuccess == true) {
            UpdateModule.isUpdateInfoLoaded = true;
            this.ConvertVersionXmlData(info.data);
        } else {
            string message = string.Format("UpdateModule>CompleteLoadingData Exception :{0}", info.errorMessage);
            Debug.Log(message);
            // A failed remote fetch falls back to the bundled XML through the local path.
            this.LoadVersionData(false);
        }
    }

    #region -----------------event callback handler---------------------
    /// <summary>
    /// Wrapper so the local path can start the coroutine from non-coroutine code.
    /// </summary>
    private void ContinueLoadLocalVersionData() {
        this.StartCoroutine(this.ContinueLoadLocalVersionDataAsync());
    }

    private IEnumerator ContinueLoadLocalVersionDataAsync() {
        // `Resources` paths take no extension. Example: "UpdateInfo_renewal2_android.xml" becomes
        // "Data/UpdateInfo_renewal2_android".
        string fileName = System.IO.Path.GetFileNameWithoutExtension(updateInfoFileName);	 //확장자 뺀 파일명만 남김
        ResourceRequest request = Resources.LoadAsync("Data/" + fileName);
        yield return request;

        // Cleared once the resource request finishes, so the retry button can call
        // `LoadVersionData` again.
        UpdateModule.isUpdateInfoLoading = false;
        TextAsset ta = request.asset as TextAsset;
        if (ta != null) {
            this.ConvertVersionXmlData(ta.bytes);
        } else {									//Data 를 읽지 못하였을 때
            string message = "문제가 해결되지 않았습니다.\n다시 로딩해 주세요 !";

            // The first button retries the local load. The second button has no action.
            MessageBox.GetInstance().ShowMessage(message,
                                new string[] { "Retry Update Info !", "No" },
                                new Action<object>[] {
                                    delegate(object param) {
                                        //data load가 실패했을 때 local에 저장되어있는 data로 진행
                                        this.LoadVersionData(false);
                                    }
                                },
                                null,
                                0,
                                true,
                                null,
                                false
                                );
        }
    }

    /// <summary>
    /// UpdateModule>OnCompleteCompareRemoteConfigData() 에서 콜됨
    /// </summary>
    private void OnCompleteConfDataHandler() {
        // Conf is ready, so the chain moves to localization.
        this.LoadLocalizeData();    //Level Data, Apk Download Url , Banner정보, Popup 문구 정보
    }

    /// <summary>
    /// LocalizeModule 로딩 완료 이벤트에서 콜됨
    /// </summary>
    private void OnCompleteLocalizeDataHandler() {
        // Reached only through the named localize event listener registered in `LoadLocalizeData`.
        LoadTutorialData();
    }

    /// <summary>
    /// Both branches leave a tutorial file on disk: the downloaded text or the bundled one. The
    /// mission stage starts after either.
    /// </summary>
    private void CompleteTutorialLoadingData(DownloadThreadInfo info) {
        if (info.isSuccess == true) {
            FileHelper.WriteFileContent(this.tutorialInfoPath, Encoding.UTF8.GetString(info.data));
        } else {
            TextAsset textAsset = (TextAsset)Resources.Load("Data/TutorialInfo", typeof(TextAsset));
            FileHelper.WriteFileContent(this.tutorialInfoPath, textAsset.text);
            Debug.Log(string.Format("Exception loading UpdateInfo :{0}", info.errorMessage));
        }

    	this.StartCoroutine(this.LoadMissionData());
    }

    /// <summary>
    /// On failure the previous persisted mission file is preferred, then the bundled resource.
    /// Fonts load after any branch.
    /// </summary>
    private void CompleteMissionLoadingData(DownloadThreadInfo info) {
        if (info.isSuccess == true) {
            this.missionInfoXml = Encoding.UTF8.GetString(info.data);
            FileHelper.WriteFileContent(this.missionInfoPath, this.missionInfoXml);
        } else {
			Debug.Log("UpdataModule>CompleteMissionLoadingData Exception  :" + info.errorMessage);
			if (File.Exists(this.missionInfoPath) == true) {
				this.missionInfoXml = FileHelper.ReadFileContent(this.missionInfoPath);
			} else {
				this.missionInfoXml = ((TextAsset)Resources.Load("Data/MissionInfo", typeof(TextAsset))).text;
			}
		}

        this.LoadFontResource();
    }

    /// <summary>
    /// ResourceManager 폰트 로딩 완료 이벤트에서 콜됨
    /// </summary>
    /// <param name="evt"></param>
    private void OnCompleteFontResourceHandler( GameEvent evt ) {
        // The event argument is not used. Reaching here means fonts are done and the chain can
        // finish.
        this.CompleteAllLoadingData();
    }

    /// <summary>
    /// 게임에서 사용할 데이터를 완료했을 경우 발생
	/// 폰트 리소스 로딩 완료 시 호출됨
    /// </summary>
    private void CompleteAllLoadingData() {
        // Hides the progress shown by `LoadVersionData`, then calls each listener with true in
        // registration order.
        DebugLogUI.GetInstnace().AddLogMsg("UpdateModule>CompleteAllLoadingData !!! ");
        ProgressLoading.GetInstance().HideProgress();
        
        for (int i = 0; i < this.completeListeners.Count; ++i) { 
            this.completeListeners[i](true);
        }
        // Cleared after the calls, so listeners added later wait for the next full load.
        this.completeListeners.Clear();
    }

    /// <summary>
    /// 언어 변환 완료 시
    /// </summary>
    /// <param name="evt"></param>
    private void OnGetLocaleLangHandler(GameEvent evt = null) {
        // Restarts the main chain from bundled data, subject to the same loading guard.
        this.LoadVersionData(false);   //초기에 Local 에서 읽어들이게 하는 경우 
    }
    #endregion
}
