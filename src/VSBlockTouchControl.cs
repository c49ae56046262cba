/*
 * Drives the block camera rig. When a game starts, it scales the rig and lifts it above its
 * starting local position, and it can tween the rig back down. On each drag it swings a pivot
 * toward the drag direction and then springs it back to identity. Drags arrive through
 * CameraResetRotation, which restarts a coroutine that counts the drag, tilts the pivot on one
 * axis within ±55 degrees and then returns it. Game start events from VSManager trigger the
 * one-time setup and the position reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GARRONIX;

public class VSBlockTouchControl : MonoBehaviour {
	[SerializeField] public Transform CameraPivot;
	//{ INITIALIZE
	private bool isInitialized;// = false;
	private bool
		isMotionPending = true    ;
	//}
	//{ BLOCK DRAG

	private int dragCount;// = 0;

	public int DragCount {get{ return dragCount;}}
	private Vector3 originalLocalPosition;// = 0;
	//}

	//{ CAMERA
	private float minRotateAngle = 10.0f;
	private float maxRotateAngle = 55.0f;
	//}

	void Awake(){
		// Captured once, so every lift and tween is measured from the same base position.
		originalLocalPosition = transform.localPosition;
	}

	//{ CAMERA UTIL
	/// <summary>
	/// Sets the cameras init pos,rotation
	/// </summary>
	private void SetInit(){
		if(isInitialized) return;
		isInitialized = true;
		float	f_scaleRate = VSBlockManager.Instance.BoardWidth;
		transform.localScale = new Vector3(f_scaleRate,f_scaleRate,f_scaleRate);

		// The lift is 1.3 times the board-width scale; a width of 2 raises the rig 2.6 units.
		transform.localPosition = originalLocalPosition + Vector3.up*(transform.localScale.y*1.3f);
	}
	//}


	/// <summary>
	/// Reset Camers's pos
	/// </summary>
	private void GameStart(){
		transform.localPosition = originalLocalPosition + Vector3.up*(transform.localScale.y*1.3f);
	}

	/// <summary>
	/// Start camera's one of motion - first reciprocating motion
	/// </summary>
	public void StartMotion(){
		transform.localPosition = originalLocalPosition + Vector3.up*(transform.localScale.y*1.3f);
		LeanTween.cancel (gameObject);
		// Starts from the lifted position and eases down to the base over 1 s after a 0.35 s
		// delay; the cancel above keeps earlier tweens on this object from fighting it.
		LeanTween.moveLocal (gameObject, originalLocalPosition, 1.0f).setDelay(0.35f).setEase(LeanTweenType.easeInOutBack);

		isMotionPending = false;
	}


	/// <summary>
	/// Initialize block camera's rotation that sholud be DRAG direction
	/// </summary>
	/// <param name="direction">DRAG's Direction</param>
	public void CameraResetRotation (BlockTouchControl.TouchDirection direction) {
		if (VSBlockManager.Instance.IsGameOver || !gameObject.activeInHierarchy)
			return;


		StopCoroutine("ResetRotateCamera");
		// Started by name, so the StopCoroutine call above can end a run still in progress before
		// a new drag restarts it.
		StartCoroutine("ResetRotateCamera",direction);
	}

	IEnumerator ResetRotateCamera(BlockTouchControl.TouchDirection direction){

		IncreaseDragCount();
		
		float	timeScaleInverse;
		
		timeScaleInverse = 1/Time.timeScale;
		
		Vector3	startEuler = CameraPivot.localRotation.eulerAngles;
		// Clears the axis this drag does not use, keeping only yaw for left or right and only
		// pitch for up or down.
		CameraPivot.localRotation = direction == BlockTouchControl.TouchDirection.Right || direction == BlockTouchControl.TouchDirection.Left
			? Quaternion.Euler(0,startEuler.y,0):Quaternion.Euler(startEuler.x,0,0);

		float	totalDuration = 0;
		float	progress = 0;
		float	elapsed = 0;

		Quaternion	startRotation = Quaternion.identity;
		Quaternion	targetRotation = Quaternion.identity;
		float	angleDelta;
		angleDelta = 55.0f - minRotateAngle;
		switch (direction) {
			case BlockTouchControl.TouchDirection.Right : targetRotation = Quaternion.Euler(0,angleDelta,0); break;
			case BlockTouchControl.TouchDirection.Left : targetRotation = Quaternion.Euler(0,-angleDelta,0); break;
			case BlockTouchControl.TouchDirection.Up : targetRotation = Quaternion.Euler(angleDelta,0,0); break;
			case BlockTouchControl.TouchDirection.Down : targetRotation = Quaternion.Euler(-angleDelta,0,0); break;
		}

		Vector3	clampedEuler;
		// Current and target angles are converted to signed form and added, then each axis is
		// clamped to ±maxRotateAngle. Example: a yaw of 30 plus a 45-degree right drag gives 75,
		// clamped to 55; a stored yaw of 330 reads as -30 and gives 15.
		clampedEuler = ClampCameraEulerAngle(CameraPivot.localRotation.eulerAngles) + ClampCameraEulerAngle(targetRotation.eulerAngles);

		clampedEuler = new Vector3(Mathf.Max(-maxRotateAngle, Mathf.Min(maxRotateAngle,clampedEuler.x)),Mathf.Max(-maxRotateAngle,Mathf.Min(maxRotateAngle,clampedEuler.y)), 0);
		targetRotation = Quaternion.Euler(clampedEuler);

		startRotation = CameraPivot.localRotation;

		Vector3	currentEuler = ClampCameraEulerAngle(CameraPivot.localRotation.eulerAngles);
		Vector3	targetEuler = ClampCameraEulerAngle(targetRotation.eulerAngles);
		float	angleDistance = Mathf.Abs(direction == BlockTouchControl.TouchDirection.Up || direction == BlockTouchControl.TouchDirection.Down ? currentEuler.x-targetEuler.x : currentEuler.y-targetEuler.y);
		
		float	maxDuration = 0.2f;
		// Duration comes from the angle to travel on the drag axis and is capped at 0.2 s.
		totalDuration = Mathf.Min(maxDuration, Easing.ReturenEquation(0,0,30,maxDuration,angleDistance));
		
		progress = 0;
		elapsed = 0;
		
		while(true){
			// Dividing by timeScale makes this phase advance in unscaled time, while the return
			// phase below uses scaled deltaTime.
			elapsed += Time.deltaTime * 1/Time.timeScale;
			progress = Mathf.Min(1, elapsed/totalDuration);
			
			CameraPivot.localRotation = Quaternion.SlerpUnclamped(startRotation, targetRotation, Easing.easeOutSine(0,1,progress));
			
			if(progress >= 1)
				break;
			yield return new WaitForSeconds(Time.deltaTime * timeScaleInverse);
		}




		totalDuration = 0.3f;
		elapsed = 0;
		progress = 0;
		startRotation = CameraPivot.localRotation;
		
		while(true){
			elapsed += Time.deltaTime*1;
			progress = Mathf.Min(1, elapsed/totalDuration);
			
			CameraPivot.localRotation = Quaternion.SlerpUnclamped(startRotation, Quaternion.identity, Easing.easeOutBack(0,1,progress));
			
			yield return new WaitForSeconds(Time.deltaTime * timeScaleInverse);
			
			if(progress >= 1)
				break;
		}


	}
		
		/// <summary>
		/// Increases the drag count.
		/// </summary>
		public void IncreaseDragCount(){
			dragCount++;
		}

	Vector3 ClampCameraEulerAngle(Vector3 eulerAngles){
		// Maps angles above 180 to negative values, so 350 becomes -10; z is left unchanged.
		if(eulerAngles.x > 180)
			eulerAngles.x -= 360.0f;
		if(eulerAngles.y > 180)
			eulerAngles.y -= 360.0f;
		return eulerAngles;
	}


	/// <summary>
	/// On the change game state listener method from VSManager
	/// </summary>
	/// <param name="gameStateEvent">Game state event.</param>
	public void OnChangeGameStateAtVSManager(GameStateEvent gameStateEvent){
		GameStateEvent.GameState state = gameStateEvent.State;
			switch(state){

		case GameStateEvent.GameState.Start:
			if(!isInitialized)
				SetInit();
			GameStart();
			
			break;
		}
	}
}
