/*
 * Loads a font asynchronously for the current localization language and stores it as
 * LocalizeModule's DefaultFont. When the load finishes, it dispatches CompleteResourceEvent. The
 * singleton lives on a lazily created GameObject that survives scene loads, so its coroutine keeps
 * running across them.
 */
using UnityEngine;
using System.Collections;
public class ResourceManager : EventDispatcher {
#region Singleton
	private static ResourceManager instance = null;
#endregion
	public static string CompleteResourceEvent = "completeResourceEvent";
	public ResourceManager(){}
	public static ResourceManager GetInstance(){
		if(instance == null){
			GameObject objInstance = new GameObject();
			objInstance.name = "ResourceManagerObj";
			instance = objInstance.AddComponent<ResourceManager>();
			DontDestroyOnLoad(objInstance);
		}
		return instance;
	}
	public void LoadFontResource(){
		// Stopping first means a repeated call cannot leave two loads racing to set DefaultFont.
		StopAllCoroutines();
		StartCoroutine(StartLoadFont());
	}
	private IEnumerator StartLoadFont(){
		string languageTypeString = LocalizeModule.GetInstance().CurrentLanguage;
		// On a Chinese system, simplified Chinese is looked up under the plain Chinese font name.
		if(LocalizeModule.GetInstance().IsChineseSystem && languageTypeString.Equals(SystemLanguage.ChineseSimplified.ToString())){
			languageTypeString = SystemLanguage.Chinese.ToString();
		}
		ResourceRequest cResourceRequest = Resources.LoadAsync("Fonts/" + string.Format("{0}",languageTypeString));
		yield return cResourceRequest;
		// If the asset is missing or is not a Font, the cast yields null. That null is still
		// assigned, and the event still reports true.
		UnityEngine.Font font = cResourceRequest.asset as UnityEngine.Font;
		LocalizeModule.GetInstance().DefaultFont = font;
		DispatchEvent(new ResourceEventArgs(CompleteResourceEvent, true));
	}
}
