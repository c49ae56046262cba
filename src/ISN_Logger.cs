/*
 * Sends plugin messages to the Unity console through a singleton kept across scene loads. Log
 * touches the instance first, then returns early on a null message or when settings disable plugin
 * logs.
 */
using UnityEngine;

public class ISN_Logger : ISN_Singleton<ISN_Logger> {

	void Awake() {
		DontDestroyOnLoad(gameObject);

	}
	
	public void Create () {

	}

	public static void Log(object obj, LogType logType = LogType.Log) {
		Instance.Create();

		if(obj == null) {
			return;
		}


		if(IOSNativeSettings.Instance.DisablePluginLogs) {
			return;

		}
		
		
		// Only the editor writes the message; other platforms drop it.
		if(Application.isEditor) {
			ISNEditorLog(logType, obj);
		}
		


	}

	
	private static void ISNEditorLog(LogType logType, object obj) {
		switch(logType) {
		case LogType.Error:
			Debug.LogError(obj);
			break;
		case LogType.Exception:
			// This cast requires obj to be a System.Exception when logType is Exception.
			Debug.LogException((System.Exception) obj);
			break;
		case LogType.Warning:
			Debug.LogWarning(obj);
			break;
		default:
			Debug.Log(obj);
			break;
		}
	}


}
