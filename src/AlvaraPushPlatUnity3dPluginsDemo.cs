/*
 * Draws a test screen of five buttons, and each button calls one static PushPlatBridge method.
 * Unity may call OnGUI several times per frame, once per GUI event, so the button style is rebuilt
 * and the font is loaded again on every call.
 */
using UnityEngine;

public class AlvaraPushPlatUnity3dPluginsDemo : MonoBehaviour {

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	}


	public Texture PrimaryTexture;
	public Texture SecondaryTexture;
	private void OnGUI() 
	{
		
		GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
		buttonStyle.fontSize = 30;
		Font font = (Font)Resources.Load("Fonts/comic",typeof(Font));
		buttonStyle.font = font;
		buttonStyle.normal.textColor = Color.white;
		buttonStyle.hover.textColor = Color.white;


		// Rect values are fixed pixel positions: two columns at x 40 and 300, rows at y 144, 364
		// and 624, and each button is 220 by 150.
		if (GUI.Button(new Rect(40, 144, 220, 150), "device init",buttonStyle))
		{
			PushPlatBridge.initWithAppkey("YOUR_APP_KEY", "YOUR_APP_SECRET", "YOUR_CHANNEL_ID", true);

		}
		if (GUI.Button(new Rect(40, 364, 220, 150), "show pushplat",buttonStyle))
		{
			PushPlatBridge.showPushPlatWithShowType(PushPlatBridge.PushPlatShowType.Standard);

		}
		if (GUI.Button(new Rect(300, 364, 220, 150), "get award",buttonStyle))
		{
			PushPlatBridge.getAward();

		}

		if (GUI.Button(new Rect(40, 624, 220, 150), "get TaskList",buttonStyle))
		{
			PushPlatBridge.getTaskList();

		}

		if (GUI.Button(new Rect(300, 624, 220, 150), "TaskList report",buttonStyle))
		{
			PushPlatBridge.commitTaskWithEventID("eventID");

		}

	}

}
