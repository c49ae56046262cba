/*
 * Tracks a streak of block crashes and switches a material to the fever look once the streak
 * reaches FeverControl.Instance.FeverThreshold. Fever ends after
 * FeverControl.Instance.FeverTimeLimit through a ten-step timer. Ending fever runs Reset, which
 * restores the normal shader, texture and color and clears the streak. GameStart resets state and
 * subscribes to VSBlockManager events only while JellyGoMode.IsStageActive; otherwise it
 * unsubscribes.
 */
using UnityEngine;
using System.Collections;

public class VSFeverControl : MonoBehaviour {
	public static VSFeverControl Instance;

	public Material targetMaterial;
	public Material	colorMaterial;

	public Texture	normalTexture;
	public Texture	feverTexture;
	
	public Shader	normalShader;
	public Shader	altShader;
	public Shader	feverShader;
	
	//{ STATE
	private bool isInitialized;// = false;
	private bool isFeverActive;// = false;
	
	public bool IsFeverMode {get{ return isFeverActive;}}

	private bool hasCrashedBlock;// = false;
	private int N_crashCountForFeverMode;// = 0;


	public Color normalColor;
	void Awake(){
		// Each later Awake overwrites this, so Instance refers to the last one woken.
		Instance = this;
	}

	//}

	public void GameStart(){
		if(!isInitialized)
			SetInit();
		SetStage();
		if(JellyGoMode.IsStageActive){
			AddEvent();
		}else{
			RemoveEvent();
		}
	}

	/// <summary>
	/// Initializes fever status
	/// </summary>
	void SetInit(){
		isInitialized = true;
	}
	/// <summary>
	/// Initializes stage fever status
	/// </summary>
	void SetStage(){
		Reset();
	}

	//{ FEVER FUNCTIONS
	private void Reset(bool isTimeout = false){
		// Also stops a running fever timer, so a reset during fever cannot be ended again by a
		// stale coroutine.
		StopAllCoroutines();
		isFeverActive = false;
		hasCrashedBlock = false;
		N_crashCountForFeverMode = 0;

		targetMaterial.shader = normalShader;
		targetMaterial.SetTexture("_MainTex", normalTexture);
		colorMaterial.SetColor("_Color",normalColor);
	}

	/// <summary>
	/// Increases the fever count.
	/// </summary>
	public void IncreaseFeverCount(){
		N_crashCountForFeverMode++;
		
		if(N_crashCountForFeverMode >= FeverControl.Instance.FeverThreshold)
			ApplyFeverMode(true);
	}

	/// <summary>
	/// Applies the fever mode.
	/// </summary>
	/// <param name="isOn">If set to <c>true</c> fever mode starts, otherwise it ends.</param>
	public void ApplyFeverMode (bool isOn, bool isTimeout = false) {
		// A call with the current state does nothing, so the timer starts only once per fever.
		if(isFeverActive == isOn)
			return;
		
		isFeverActive = isOn;
		
		
		if(isFeverActive){
			targetMaterial.shader = feverShader;
			targetMaterial.SetTexture("_MainTex", feverTexture);
			StartCoroutine(StartDecreaseFeverCount());
		} else {
			// Ending fever goes through Reset, which also zeroes the crash streak.
			Reset();
		}
	}

	IEnumerator StartDecreaseFeverCount(){
		float	stepInterval;
		// Example: a 5 s limit gives ten waits of 0.5 s, after which fever ends.
		stepInterval = FeverControl.Instance.FeverTimeLimit/10;
		int remainingSteps = 10;
		yield return null;
		while(true){
			yield return new WaitForSeconds(stepInterval);
			remainingSteps--;
			if(0 >= remainingSteps) {
				ApplyFeverMode(false,true);
				break;
			}
		}
	}

	//}

	/// <summary>
	/// Add game event.
	/// </summary>
	void AddEvent(){
		// Only the crash listener is checked, because all three listeners are added and removed
		// together.
		if(!VSBlockManager.Instance.HasEventListener(BlockCrashEvent.Crash,gameObject,"OnCrashBlockHandlerAtVSFeverControl")){
			VSBlockManager.Instance.AddEventListener(BlockCrashEvent.Crash, gameObject, "OnCrashBlockHandlerAtVSFeverControl");	
			VSBlockManager.Instance.AddEventListener(VSBlockManager.MakeNewBlockEvent, gameObject, "OnMakeNewBlockAtVSFeverControl");
			VSBlockManager.Instance.AddEventListener(VSBlockManager.CrashBlockEvent, gameObject, "OnNothingCrashEventAtVSFeverControl");
		}		
	}

	/// <summary>
	/// Remove game even.
	/// </summary>
	void RemoveEvent(){
		if(VSBlockManager.Instance.HasEventListener(BlockCrashEvent.Crash,gameObject,"OnCrashBlockHandlerAtVSFeverControl")){
			VSBlockManager.Instance.RemoveEventListener(BlockCrashEvent.Crash, gameObject, "OnCrashBlockHandlerAtVSFeverControl");	
			VSBlockManager.Instance.RemoveEventListener(VSBlockManager.MakeNewBlockEvent, gameObject, "OnMakeNewBlockAtVSFeverControl");
			VSBlockManager.Instance.RemoveEventListener(VSBlockManager.CrashBlockEvent, gameObject, "OnNothingCrashEventAtVSFeverControl");
		}
		
	}

	//{ VSBlockManager EVENT, METHOD
	void OnCrashBlockHandlerAtVSFeverControl(BlockCrashEvent _rBlockManagerEvent){
		// Records that a crash happened, so the next new block keeps the streak alive.
		hasCrashedBlock = true;
		
		if(!isFeverActive)
			IncreaseFeverCount();
	}

	/// <summary>
	/// Raises the make new block VSBlockManager event.
	/// </summary>
	/// <param name="_rBlockManagerEvent">_r block manager event.</param>
	void OnMakeNewBlockAtVSFeverControl(GameEvent _rBlockManagerEvent){
		// A new block with no crash since the flag was last cleared breaks a running streak and
		// resets it.
		if(!isFeverActive && N_crashCountForFeverMode > 0 && !hasCrashedBlock){
			Reset();
		}
	}

	void OnNothingCrashEventAtVSFeverControl(GameEvent _rBlockManagerEvent){
		hasCrashedBlock = false;
	}
	//}
	
	//}
}
