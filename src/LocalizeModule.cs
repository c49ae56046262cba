/*
 * Loads localized message strings for one language and serves them through a static key lookup.
 * LoadLocalizeData picks the language (the argument, else the system language), reads the cached
 * XML from persistent data or copies the bundled resource into that cache, and may request a newer
 * remote copy when the server lists a different version. Both the local path and the download
 * callback end in CompleteLocalizeData, which rebuilds the shared dictionary and dispatches
 * CompleteLocalizeEvent. UpdateModule.updateInfoXml must already be loaded before LoadLocalizeData
 * runs.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using GARRONIX;

/// <summary>
/// 다국어 처리
/// </summary>
public class LocalizeModule : SimpleEventDispatcher
{
	public static LocalizeModule Instance;
	private static bool isLocalizeComplete;

	public static string CompleteLocalizeEvent = "completeLocalizeDataEvent";
	
	public bool IsChineseSystem;
	public string CurrentLanguage;
	private string dataVersion;
	private string localizeFilePath;
	private string preSystemLanguage;
	public XmlDocument LocalizeDocument;
	
	/// <summary>
	/// Static and shared by all instances. Both the constructor and CompleteLocalizeData replace it
	/// with a new dictionary, so GetValue returns only defaults until loading completes.
	/// </summary>
	private static Dictionary<string, string> localizeDic;
	
	public Font DefaultFont;
	
	private string localizeFilePrefix = "LocalizeData_";
	/// <summary>
	/// 싱글톤으로 생성자 호출 제어
	/// </summary>
    public LocalizeModule() {
		localizeDic = new Dictionary<string, string>();
	}

	public static bool IsLocalizeComplete {
		get {
			return isLocalizeComplete;
		}
	}

	public string DataVersion {
		get {
			return this.dataVersion;
		}
	}
	
	public static LocalizeModule GetInstance()
	{
		if (Instance == null) {
			Instance = new LocalizeModule();
		}
		return Instance;
	}

	// xml node select from server list
	public void LoadLocalizeData(string updateInfo = null)
	{
		// Chinese Simplified is folded into plain Chinese so both share one file. Any language
		// that fails IsSupportCurrentLanguage falls back to English.
		this.CurrentLanguage = updateInfo ?? Application.systemLanguage.ToString();
		
		if (this.CurrentLanguage.Equals(SystemLanguage.ChineseSimplified.ToString())) {
			this.CurrentLanguage = SystemLanguage.Chinese.ToString();
		}
		Debug.Log ("s_systemLanguage:" + this.CurrentLanguage);
		
		XmlNodeList supportList = UpdateModule.updateInfoXml.SelectNodes("/Data/SupportLocalizeLan/List");
		
		if (!IsSupportCurrentLanguage(this.CurrentLanguage, supportList)) {
			this.CurrentLanguage = SystemLanguage.English.ToString();
		}
		
		this.IsChineseSystem = IsChinese();
		
		string prefKey = "preSystemLanguage";
	
		
		// Reading before writing means preSystemLanguage holds the language stored by the previous
		// run. On a first run the default equals the current language, so IsSamePreLanguageSystem
		// returns true.
		this.preSystemLanguage = GlobalConfig.GetInstance().GetPlayerPrefs(prefKey, this.CurrentLanguage);
		GlobalConfig.GetInstance().SetPlayerPrefs(prefKey, this.CurrentLanguage);
		
		string localizeDir = string.Concat(Application.persistentDataPath,Path.DirectorySeparatorChar,"Localize");
		this.localizeFilePath = string.Concat(localizeDir, Path.DirectorySeparatorChar, this.localizeFilePrefix, this.CurrentLanguage);
		string content = string.Empty;
		// An existing cache file wins over the bundled resource, so a remote update written
		// earlier persists across launches.
		if (File.Exists(this.localizeFilePath)) {
			content = FileHelper.ReadFileContent(this.localizeFilePath);
	    } else {
			string resourcePath = string.Format("Data/{0}{1}", this.localizeFilePrefix, this.CurrentLanguage);
			TextAsset textAsset = Resources.Load(resourcePath) as TextAsset;
			
			if (textAsset == null) {
				resourcePath = string.Format("Data/{0}{1}", this.localizeFilePrefix, "English");
				textAsset = Resources.Load(resourcePath) as TextAsset;
			}
			
			content = textAsset.text;
			
			// write object to CACHE
			if (!Directory.Exists(localizeDir)) {
				Directory.CreateDirectory(localizeDir); 
			}
			FileHelper.WriteFileContent(this.localizeFilePath, content);
		}
		
		if (content.Equals(string.Empty)) {
			MessageBox.GetInstance().ShowMessage(string.Format("Localize local data loading exception : not found resource system language :{0}", this.CurrentLanguage), null, null, null, 0, false, null, true, null, false);
			return;
		}
		
		
		this.LocalizeDocument = new XmlDocument();
		this.LocalizeDocument.XmlResolver = null;
		this.LocalizeDocument.LoadXml (content);
		// The root's ver attribute is compared later with the version in the server's support
		// list.
		this.dataVersion = this.LocalizeDocument.SelectSingleNode ("/Data").Attributes ["ver"].Value;
		
		if (UpdateModule.GetInstance().IsRemoteCheck) {
			bool isSupported = false;
			string remoteVersion = string.Empty;
			
			for (int i = 0; i <supportList.Count; i++) {
				if (supportList[i].InnerText.Equals(this.CurrentLanguage)) {
					isSupported = true;
					remoteVersion = supportList[i].Attributes ["ver"].Value;
					break;
				}
			}
			
			// Any string difference triggers a download, not only a newer version. For local "3",
			// remote "4" and English, the URL is ServerBaseUrl +
			// "/game/data/localize/LocalizeData_English_4.xml".
			if (isSupported && !remoteVersion.Equals(this.dataVersion)) {
				string url = string.Format("{0}{1}{2}{3}_{4}.xml", GlobalConfig.ServerBaseUrl, "/game/data/localize/",this.localizeFilePrefix, this.CurrentLanguage, remoteVersion);
				
				string loadingMsg = GetValue("LoadingLocalizeMsg", "Check localize info");
				if (this.IsChineseSystem) {
					// Picks one of two built-in messages depending on IsChineseOriginal. It
					// replaces the dictionary lookup, which is still empty at this point.
					loadingMsg = !this.IsChineseOriginal() ? "本地數據更新中" : "本地数据更新中";
				}

				DownloadThreadInfo downloadInfo = DownloadThreadInfo.MakeDownloadThreadInfo(loadingMsg, url, this.CompleteRemoteLocalizeInfo, true, null);
			} else {
				this.CompleteLocalizeData ();
			}
		} else {
			this.CompleteLocalizeData ();
		}
	}
	
	public static string GetValue(string key, string defaultValue) {
		string content = string.Empty;
		if (localizeDic.TryGetValue(key, out content))
		{
			return content;
		}
		
		return defaultValue;
	}
	
	/// <summary>
	/// A bundled resource counts as support even when the server list does not name the language.
	/// </summary>
	private bool IsSupportCurrentLanguage(string language, XmlNodeList supportList) {
		
		string resourcePath = string.Format ("Data/LocalizeData_{0}", language);
		TextAsset textAsset = Resources.Load (resourcePath) as TextAsset;
		
		if (textAsset != null) {
			return true;
		}
		
		for (int i = 0; i < supportList.Count; i++) {
			if (supportList [i].InnerText.Equals (language)) {
				return true;
			}
		}
		
		return false;
	}
	
	public void ReloadDevUpdateInfo(string updateInfo)
	{
		// Clears the completion flag so callers see loading in progress while the given language
		// is reloaded.
		isLocalizeComplete = false;
		LoadLocalizeData(updateInfo);
	}
	
	private bool IsChinese()
	{
		// Also matches ChineseTraditional, which is not folded into Chinese.
		return this.CurrentLanguage.StartsWith("Chinese");
	}

	public bool IsSamePreLanguageSystem() {
		return this.preSystemLanguage.Equals(this.CurrentLanguage);
	}

	public bool IsChineseOriginal() {
		return GetInstance().CurrentLanguage.Equals("Chinese");
	}

	public string GetSystemLangPrefs() {
		return GlobalConfig.GetInstance().GetPlayerPrefs ("SaveLanguage", Application.systemLanguage.ToString());
	}

	#region request
	private void CompleteRemoteLocalizeInfo(DownloadThreadInfo info)
	{
		// On download or parse failure the local document stays in use, and completion still runs
		// so listeners always get the event.
		if (info.isSuccess) {
			string content = System.Text.Encoding.UTF8.GetString(info.data);
			try {
				XmlDocument remoteDocument = new XmlDocument();
				remoteDocument.XmlResolver = null;
				remoteDocument.LoadXml(content);
				this.LocalizeDocument = remoteDocument;
				FileHelper.WriteFileContent(this.localizeFilePath, content);
			} catch (XmlException e) {
				Debug.Log("LocalizeModule>CompleteRemoteLocalizeInfo parse fail ! :" + e.Message);
			}
		} else {
			Debug.Log("LocalizeModule>CompleteRemoteLocalizeInfo loading fail ! :" + info.errorMessage);	
		}
		
		this.CompleteLocalizeData();
	}
	#endregion
	
	private void CompleteLocalizeData()
	{	
		// Set before parsing, so the flag is true even if building the dictionary throws.
		isLocalizeComplete = true;
		
		try {
			localizeDic = new Dictionary<string, string>();

			XmlNode msgNode = this.LocalizeDocument.SelectSingleNode("/Data/Msg");
			XmlNodeList msgNodes = msgNode.ChildNodes;
			
			string newLine = System.Environment.NewLine;
			string key = string.Empty;
			for (int i = 0; i < msgNodes.Count; i++) {
				key = msgNodes[i].Name;
				// When element names repeat, the first one wins. Literal backslash-n pairs in the
				// text become the platform newline.
				if (!localizeDic.ContainsKey(key)) {
					localizeDic[key] = msgNodes[i].InnerText.Replace("\\n", newLine);
				}
			}
		} catch (System.Exception e) {
			MessageBox.GetInstance().ShowMessage("LocalizeModule>CompleteLocalizeData Exceptoin :" + e.Message + "  " + e.StackTrace);
		}
		
		this.DispatchEvent(new GameEvent(CompleteLocalizeEvent));
	}
}
