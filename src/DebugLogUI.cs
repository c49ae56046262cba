/*
 * Holds one lazily created, scene-persistent debug log panel object with its text buffers, help
 * text and configuration text. GetInstnace builds the GameObject on the DebugLayer layer on first
 * call, which runs Awake to place the viewer from the screen size, allocate the string builders
 * and load the clear and close button textures; once the application is quitting it returns null
 * instead. Setting PanelVisible stores the flag and, when the BlockManager instance carries a
 * BlockDebugManager, asks it to show or hide its panel to match. LoadHelpMsg and LoadGameConfMsg
 * fill the two text fields from a text resource and from the player configuration.
 */
using System.Text;
using UnityEngine;

public class DebugLogUI : MonoBehaviour {
	
	
	private static DebugLogUI mInstance = null;
	/// <summary>
	/// Set in OnApplicationQuit so GetInstnace stops creating a fresh object while Unity tears
	/// objects down.
	/// </summary>
	private static bool isAppQuit = false;

	private int m_nMaxLogLine = 1000;  
	private string mstrLogMsg          = string.Empty;
	private int mnTotalLogLines    = 0;
	private bool m_bVisible        = false;
	private bool m_bHelpForGui     = false;
	private bool m_bNewLogArrived  = false;
	
	private float m_fLogViewer_X;
	private float m_fLogViewer_Y;
	
	private Vector2 m_vScrollPos = Vector2.zero;
	private Vector3 m_vLsPos     = Vector3.zero;
	private Vector2 m_vGridStart = Vector2.zero;
	
	private StringBuilder m_stBuff      = null;
	private StringBuilder m_strHelpMsg  = null;
	
	
	private string m_strHelpMsgText     = string.Empty;
	private string m_strConfMsgText     = string.Empty;
	
	
	private GUISkin m_DefaultSkin;
	
	private Texture2D m_TextureClearBtn;
	private Texture2D m_TextureCloseBtn;
	

	/// <summary>
	/// 表示フラグ.
	/// </summary>
	/// <value>true 又は false.</value>
	public bool PanelVisible{
				
		get
		{
			return this.m_bVisible;
		}
		set
		{
			this.m_bVisible=value;			
			BlockDebugManager debugMgr = BlockManager.Instance.gameObject.GetComponent<BlockDebugManager>();

			if(debugMgr){
				debugMgr.LaunchPanel(this.m_bVisible,false);
			}
		}
	}
	
	
	void Awake(){
		Debug.Log("DebugLogUI Awake");
		
		// Viewer anchor is 25 pixels in from the right edge and 35% down the screen, e.g. a
		// 1080x1920 screen gives x 1055 and y 672.
		this.m_fLogViewer_X=Screen.width - 25;
		this.m_fLogViewer_Y=Screen.height*0.35f;
		
		m_stBuff	 = new StringBuilder(string.Empty);
		m_strHelpMsg = new StringBuilder(string.Empty);
		
		this.m_TextureClearBtn = Resources.Load("Common/Images/DebugLogClearBtn", typeof(Texture2D)) as Texture2D;
		this.m_TextureCloseBtn = Resources.Load("Common/Images/DebugLogCloseBtn", typeof(Texture2D)) as Texture2D;
	}
	
	
	/// <summary>
	/// DebugLogUIクラスのゲームオブジェクトを生成する。
	/// Awakeメソッドが呼び出される。
	/// シーンチェンジをしても消滅しない事に注意。
	/// </summary>
	/// <returns>クラスのインスタンス.</returns>
	public static DebugLogUI GetInstnace(){		
		if(isAppQuit){
			return null;
		}
		if(mInstance == null){
			GameObject go= new GameObject();
			go.name="DebugLogUI";
			go.layer=LayerMask.NameToLayer("DebugLayer");			
			mInstance=go.AddComponent<DebugLogUI>();
			DontDestroyOnLoad(go);
		}		
		return mInstance;
	}


	public void AddLogMsg(string strLogMsg,bool bErrorLog=false,bool bWarningLog=false){

	}
	
	void OnApplicationQuit()
	{
		isAppQuit=true;
	}	
	
	void ClearUnityConsole()
	{
	}
	
	void LoadHelpMsg()
	{		
		this.m_bHelpForGui=true;
		this.m_strHelpMsgText=(Resources.Load("Data/HelpMsg") as TextAsset).text;
	}
	
	
	void LoadGameConfMsg()
	{
		QuaviZoConfData m_QuaviZoConfData = PlayerSettings.GetInstance().ConfData;
		
		if(null!=m_QuaviZoConfData){
			this.m_strConfMsgText = m_QuaviZoConfData.ToStringConfData();
		}
		else {
			// No configuration data leaves the text empty rather than keeping an older value.
			this.m_strConfMsgText=string.Empty;
		}
	}

	public void ToggleDebugVisible()
	{
	}
}
