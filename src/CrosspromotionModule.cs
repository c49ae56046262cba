/*
 * Keeps one instance reachable through Instance and bridges to a Java promotion class on device.
 * Start initializes that class with the current Android activity, and CrosspromotionShow asks it
 * to show at most once. The on* methods receive results: onInitSuccess also requests a show, and
 * the rest only log.
 */
using UnityEngine;

public class CrosspromotionModule : MonoBehaviour {
	public static CrosspromotionModule Instance;
	/// <summary>
	/// Set before the show call and never cleared, so IsShown reports that a show was requested,
	/// not that one appeared.
	/// </summary>
	private bool bCrosspromotionResult;
    private AndroidJavaClass m_unityPlayerClass;
    private AndroidJavaClass m_promoClass;
    private AndroidJavaObject m_currentActivity;

    public bool IsShown {
		get { return bCrosspromotionResult; }
	}

	void Awake()
    {        
		Instance = this;
	}

    // Use this for initialization
    void Start () {
        // In the editor there is no Android runtime, so the Java objects are not created here.
        if (!Application.isEditor)
        {
            m_unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_currentActivity = m_unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

            m_promoClass = new AndroidJavaClass("com.example.zplayhtunitydemo.MainActivity");
            m_promoClass.CallStatic("AlvaraPormoInit", m_currentActivity, "0", "GameObject");
        }
    }

    public void CrosspromotionShow()
    {
        // Makes every call after the first a no-op.
        if (bCrosspromotionResult)
        {
            return;
        }
        bCrosspromotionResult = true;
        Debug.Log("CrosspromotionModule>CrosspromotionShow !");
        if (!Application.isEditor)
        {
            m_promoClass.CallStatic("AlvaraPormoShow", m_currentActivity, "GameObject");
        }
    }



    public void onInitSuccess(string data)
    {
        Debug.Log(string.Format("CrosspromotionModule>onInitSuccess:{0}", data));
        // Requests a show directly, without checking or setting bCrosspromotionResult.
        m_promoClass.CallStatic("AlvaraPormoShow", m_currentActivity, "GameObject");
    }

    public void onInitFail(string error)
    {
        Debug.Log(string.Format("CrosspromotionModule>onInitFail:{0}", error));
    }

    private void onPreparedFail(string error)
    {
        Debug.Log(string.Format("CrosspromotionModule>onPreparedFail:{0}", error));
    }

    private void onPrepared(string data)
    {
        Debug.Log(string.Format("CrosspromotionModule>onPrepared:{0}", data));
    }

    private void onExposure(string data)
    {
        Debug.Log(string.Format("CrosspromotionModule>onExposure:{0}", data));
    }

    private void onClosed(string data)
    {
        Debug.Log(string.Format("CrosspromotionModule>onClosed:{0}", data));
    }

    private void onClicked(string data)
    {
        Debug.Log(string.Format("CrosspromotionModule>onClicked:{0}", data));
    }

    private void onShowFail(string error)
    {
        Debug.Log(string.Format("CrosspromotionModule>onShowFail:{0}", error));
    }
}
