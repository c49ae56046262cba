using UnityEngine;

public class AndroidUtil : MonoBehaviour {

    private AndroidJavaObject mActivityContext = null;

    private static AndroidUtil _instance;

    /// <summary>
    /// The component made with AddComponent takes the singleton slot; its constructor, which
    /// AddComponent runs, sets the Android activity reference.
    /// </summary>
    private AndroidUtil() {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        mActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    public static AndroidUtil GetInstance() {
        if (_instance == null) {
            GameObject obj = new GameObject();
            obj.name = "AndroidutilObj";
            _instance = obj.AddComponent<AndroidUtil>() as AndroidUtil;
        }
        return _instance;
    }

    /// <summary>
    /// 진동 연출 함수
    /// </summary>
    public void StartVibrate() {
        // This calls a method named StartVibrate on the current Android activity, so it only works
        // where that method exists.
        mActivityContext.Call("StartVibrate");
    }

    public void DispSystemAlert(string msg) {
    }
}
