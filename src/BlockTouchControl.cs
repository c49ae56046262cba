/*
 * Turns a block board's pivot in response to pointer drags and device tilt, and turns a large
 * enough turn into one of four direction events. A press starts the DragTouchPanel coroutine,
 * which rotates BlockPivot toward an angle taken from the pointer's offset. When that angle
 * reaches 35 degrees, or when the pointer is released past the threshold, the direction is fixed
 * and CameraResetRotation runs ResetRotateCamera. That coroutine swings further in the chosen
 * direction, dispatches the direction once, and then springs the board back to identity. The
 * shared flags isDragging, isResetting, canApplyDrag and enableTouchDispatch keep these
 * coroutines, tilt input and game-state handlers in step.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Block touch control.
/// </summary>
public class BlockTouchControl : EventDispatcher
{		
	/// <summary>
	/// Assigned in Awake, so other code reaches whichever instance awoke last.
	/// </summary>
	public static BlockTouchControl	Instance;
	public Transform 	BlockPivot;
	public Transform 	PanelTransform;
	public Camera 		BlockCamera;
	public BoxCollider	TouchCollider;
	public GameObject		TouchPanel;
	public GameObject		BoundsTarget;
	public GameObject		SecondaryBoundsTarget;

	/// <summary>
	/// Copied from the manager by OnChangeBlockProcessStateHandler; only GetStateInfo reports it.
	/// </summary>
	private BlockManager.ProcessState	blockProcessState;
	private bool	touchPressFlag;
	/// <summary>
	/// True from a press until a direction is decided on release or a timeout; StartTilt ignores
	/// tilt while it is set.
	/// </summary>
	private bool	isDragging;
	private bool	isTouchBlocked;
	/// <summary>
	/// One-shot permission for ResetRotateCamera to dispatch at 30% of its swing; set when a drag
	/// starts or tilt fires, cleared on use.
	/// </summary>
	private bool	canApplyDrag;
	/// <summary>
	/// True while ResetRotateCamera runs; BlockCombineChk returns false and StartTilt holds still
	/// while it is set.
	/// </summary>
	private bool	isResetting;
	/// <summary>
	/// Whether the current reset may send its direction; ResetRotateCamera can only narrow it,
	/// never turn it on.
	/// </summary>
	private bool	enableTouchDispatch;
	/// <summary>
	/// Incremented by every emphasized reset and every item use; zeroed on game Start and Init.
	/// IsPossibleRollback reads it.
	/// </summary>
	private int		rollbackCount;
	/// <summary>
	/// Gets the same increments as rollbackCount, but is zeroed only when a Start or Resume event
	/// is not a continue.
	/// </summary>
	private int		itemUseCount;
	
	private float	cameraFov;
	private float	fovDistance;
	
	private Vector3 		baseAcceleration;
	private Vector3 		tiltVelocity;
	private Vector3 		tiltOffset;
	
	/// <summary>
	/// Only the first intro tween gets the 0.1 s delay.
	/// </summary>
	private bool isFirstStartMotion	= true;
	
	/// <summary>
	/// When true, drags, tilt and the reset snap each turn the board around one axis at a time.
	/// </summary>
	private bool lockSingleAxis = true;
	public static string CombineBlockEventName = "beCombineBlock";
	/// <summary>
	/// Limit in degrees for the drag angle on each axis and for the target of the emphasized swing.
	/// </summary>
	private float maxDragAngle = 55f;

	/// <summary>
	/// Window for the accelerometer's y reading, used both for the neutral pose and for each live
	/// sample.
	/// </summary>
	private float minAccelY = -0.95f;
	private float maxAccelY = -0.65f;
	
	/// <summary>
	/// The tilt-derived rotation is clamped to these angles on each axis.
	/// </summary>
	private float minAngleX = -35f;
	private float maxAngleX = 35f;

	private float minAngleY = -35f;
	private float maxAngleY = 35f;

	/// <summary>
	/// A release within 10 degrees on both axes is not a drag. The value also sets the emphasized
	/// swing, 55 - 10 = 45 degrees.
	/// </summary>
	private float dragThresholdAngle = 10f;
	/// <summary>
	/// Recorded only when null at a press, and cleared once a direction is decided.
	/// </summary>
	private Vector3? pressStartPosition;

	private Vector3		savedPanelPosition;

	public enum TouchDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	
	/// <summary>
	/// Set in SetInit to Euler(89, 146, 0). StartMotion jumps the pivot here, and the intro tween
	/// scales its angles down to zero.
	/// </summary>
	private Quaternion	gameStartRotation; // GameStart	
	private Quaternion	gameStartSubRotation; // GameStart	
	
	private float	dragTouchRotX;
	private float	dragTouchRotY;
	private float	dragAngleY;
	private float	dragAngleX;
	
	private float 	rotateProgress;
	private float	rotateDuration;
	private float	shuffleAngleX;
	private float	shuffleAngleY;

	/// <summary>
	/// Pointer position at the latest press; every drag angle is measured from it.
	/// </summary>
	private Vector3				pressPosition;
	private Quaternion			dragTargetRotation;
	
	/// <summary>
	/// Last decided direction. ResetRotateCamera uses it to choose the snap axis and the swing
	/// target, and sends it.
	/// </summary>
	private TouchDirection			touchDirection;
	private BlockManager		blockManager;

	public int RollbackCount{
		get{return rollbackCount;}
	}
	
	public int ItemUseCount{
		get{return itemUseCount;}
	}

	void Awake()
	{
		Instance	= this;
	}

	// Use this for initialization
	void Start () 
	{
		// A missing pivot or camera is only reported through the message box; Start still carries
		// on.
		if( BlockPivot == null )
		{
			MessageBox.GetInstance().ShowMessage( "BlockTouchControl>Start Exception blocksPanelTran is null ! " );
		}
		if( BlockCamera == null )
		{
			MessageBox.GetInstance().ShowMessage( "BlockTouchControl>Start Exception blockCamera is null ! " );
		}
		blockManager	= BlockManager.Instance;

		TouchPanel.SetActive( false );

		// Listeners are registered here; SetInit runs later, when the configuration update
		// completes.
		AddEvent();
	}

	/// <summary>
	/// Scales the plate to 0.79 of the layout bounds width: a width of 10 gives a scale of 7.9 and
	/// lifts the parent by 7.9 × 0.042 ≈ 0.33. Screens wider than 9:16 (ratio &gt; 0.5625) take the
	/// background-based scale instead, but the lift still uses the bounds-based value.
	/// </summary>
	void SetInit()
	{
		isResetting	= false;
		
		gameStartRotation	= Quaternion.Euler( 89f, 146f,  0f );
		gameStartSubRotation	= Quaternion.Euler( 70, 280, 0 );
		
		TouchPanel.SetActive( false );

		gameObject.layer	= LayerMask.NameToLayer("BlockBGPanelLayer");
		
		// Keeps the screen awake while drag selection is in use.
		Screen.sleepTimeout	= PlayerSettings.GetInstance().UseDragSelection ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
	
		pressStartPosition = null;
		
		// Base field of view; the crash FOV handler offsets from this cached value.
		cameraFov	= BlockCamera.fieldOfView;
		
		float boundsWidth	= LayoutManager.Instance.ObjectBounds.size.x;
		float	plateScale	= boundsWidth * 0.79f;
		transform.localScale	= new Vector3( plateScale, plateScale, plateScale );
		if( ((float)LayoutManager.UiScreenWidth/(float)LayoutManager.UiScreenHeight) > 0.5625f )
		{
			transform.localScale = GetAdjustPlateScaleFromScreen();
		}
		transform.parent.localPosition	= new Vector3( 0,plateScale*0.042f,transform.parent.localPosition.z );
		
		BoxCollider	boxCollider	= GetComponent<BoxCollider>();
		boxCollider.enabled			= false;		
		// Converts the world-space width into local units so the collider spans boundsWidth on
		// each side after scaling. It stays disabled.
		boxCollider.size			= transform.InverseTransformVector( boundsWidth, boundsWidth,
		                                                               boxCollider.size.z );
		
		Bounds targetBounds	= LayoutManager.Instance.GetBoundsFromGameObject( BoundsTarget );
		// Both targets are scaled to the primary target's bounds size.
		BoundsTarget.transform.localScale	= targetBounds.size;
		SecondaryBoundsTarget.transform.localScale	= targetBounds.size;
	}
	
	/// <summary>
	/// The touch collider follows this component's enabled state, which the game-state handler
	/// switches.
	/// </summary>
	protected override void OnEnable() 
	{
		base.OnEnable();

		TouchCollider.enabled = true;
	}

	void OnDisable()
	{
		TouchCollider.enabled = false;
	}
	
	public void	ResetBlock( float duration )
	{
	}
	/// <summary>
	/// Cancels tweens and disables touch, jumps to the start rotation, then runs a 2 s
	/// easeInOutBack tween from 0 to 1. The completion handler restores the collider and notifies
	/// the manager.
	/// </summary>
	private void	StartMotion()
	{
		TouchCollider.enabled	= false;
		LeanTween.cancel( gameObject );
		
		BlockPivot.localRotation	= gameStartRotation;

		LeanTween.value( gameObject, 0, 1, 2f ).setDelay( isFirstStartMotion ? 0.1f : 0 ).setEase( LeanTweenType.easeInOutBack ).setOnUpdate( OnUpdateGameStartMotionHandler ).setOnComplete( OnCompleteGameStartMotionHandler );
		isFirstStartMotion	= false;
	}
	
	/// <summary>
	/// A press resets per-drag state and restarts DragTouchPanel. A release first checks for a tap
	/// on a combinable block, then either returns the board plainly or fixes a direction from the
	/// pivot's angle and runs the emphasized reset.
	/// </summary>
	protected override void OnPress( bool isPressed )
	{
		if( !blockManager.IsPossibleGamePlay() || TutorialManager.Instance.IsDisplayIndividualMsgBox() )
		{return;}
		// The second argument is true on release and false on press.
		if( !blockManager.IsDragPossible( false, (!isPressed) ) ){return;}
		
		touchPressFlag	= isPressed;

		if( touchPressFlag )
		{
			isResetting		= false;
			
			isDragging		= true;
			enableTouchDispatch		= true; 
			
			if( pressStartPosition == null )
			{
				pressStartPosition		= Input.mousePosition;
			}
			pressPosition		= Input.mousePosition;

			dragTouchRotX		= dragTouchRotY	= 0;

			// Also stops any running return or tilt loop, so a new press interrupts them.
			StopAllCoroutines();
			StartCoroutine( DragTouchPanel() );
		}
		else
		{
			// A tap on a combinable block consumes the release, and no direction is decided.
			if( BlockCombineChk() )
			{
				return;
			}
			
			if( !blockManager.IsDragPossible( false, false ) )
			{
				return;
			}

			StopAllCoroutines();
			// If the board is within the threshold, time is over or the drag already ended, the
			// board returns without dispatching.
			if( !IsDragPossible() || blockManager.TimeGage.IsTimeOver || !isDragging )
			{
				CameraResetRotation();
				return;
			}

			// For example, a pivot at Euler (350, 20, 0) clamps to (-10, 20): |20| > |10|, so the
			// direction is Right.
			Vector3	clampedEuler	= ClampCameraEulerAngle( BlockPivot.localRotation.eulerAngles );
			if( Mathf.Abs(clampedEuler.y) > Mathf.Abs(clampedEuler.x) )
			{
				touchDirection	= (clampedEuler.y < 0) ? TouchDirection.Left : TouchDirection.Right;
			}
			else
			{
				touchDirection	= (clampedEuler.x < 0) ? TouchDirection.Down : TouchDirection.Up;
			}
			
			CameraResetRotation( true );

			isDragging	= false;
			pressStartPosition = null;

		}
	}
	
	/// <summary>
	/// Works only for a release that never became a drag. It raycasts from the pointer through the
	/// first camera against the block layer. If the hit belongs to a block the manager accepts, it
	/// cancels coroutines, returns the board and dispatches the combine event with the block's
	/// b_sameCombine. Returns true only in that case.
	/// </summary>
	private bool BlockCombineChk()
	{
		if( isResetting )
		{
			return false;
		}

		if( !UICamera.currentTouch.dragStarted )
		{
			//合体ブロックを押せるようにするため、一時的にブロックぜいん当たり判定を有効化する。
			BlockManager.Instance.UpdateBlockColliderForceEnabled( true );

			bool	isCombined	= false;
			
			RaycastHit	hit;
			if( Physics.Raycast( Camera.allCameras[0].ScreenPointToRay( Input.mousePosition ),
			                    out hit,
			                   Mathf.Infinity,
			                   blockManager.BlockLayerMask) )
			{
				Transform	hitTransform	= hit.collider.transform;
				// The hit collider sits on a child, so the Block component is read from its
				// parent, and the hit must lie under BlockRoot.
				if (hitTransform.parent != null && hitTransform.IsChildOf(BlockManager.Instance.BlockRoot.transform)) 
				{
					Block	block	= hitTransform.parent.GetComponent<Block>();
					if (
							(block != null)	&&
							(blockManager.SameBlockToIceDisp(block.Info))
							)
					{
						StopAllCoroutines();
						CameraResetRotation();
						DispatchEvent( new BlockCombineEventArgs( CombineBlockEventName, block.Info.b_sameCombine ) );
						
						isCombined	= true;
					}
				}
			}

			BlockManager.Instance.UpdateBlockColliderForceEnabled( false );

			if( isCombined )
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Each frame, the pointer offset from pressPosition × 0.35 gives the angle, clamped to ±55.
	/// Moving 100 px left gives dragAngleY = 35, and moving up gives a positive X rotation.
	/// </summary>
	IEnumerator DragTouchPanel() 
	{
		canApplyDrag	= true;
		
		Quaternion	previousTargetRotation	= Quaternion.identity;

		while( true )
		{
			dragAngleY	= -( Input.mousePosition.x - pressPosition.x )*0.35f;
			dragAngleX	= -( Input.mousePosition.y - pressPosition.y )*0.35f;
			
			dragAngleY	= Mathf.Max( -maxDragAngle, Mathf.Min(maxDragAngle, dragAngleY) );
			dragAngleX	= Mathf.Max( -maxDragAngle, Mathf.Min(maxDragAngle, dragAngleX) );
			
			// With the lock on, only the larger axis is kept: angles (x 20, y 30) become Euler(0,
			// 30, 0).
			if( lockSingleAxis )
			{
				if( Mathf.Abs(dragAngleY) > Mathf.Abs(dragAngleX) )
				{
					dragTargetRotation = Quaternion.Euler( 0, dragAngleY, 0 );
				}
				else
				{
					dragTargetRotation = Quaternion.Euler( -dragAngleX, 0, 0 );
				}
			}
			else
			{
				dragTargetRotation = Quaternion.Euler( -dragAngleX, dragAngleY, 0 );
			}
			
			
			// During the tutorial, a frame the tutorial disallows is skipped without moving the
			// pivot or updating previousTargetRotation.
			if(	TutorialManager.isTutorialActive &&
			   !dragTargetRotation.eulerAngles.Equals( Vector3.zero ) &&
			   !TutorialManager.Instance.IsPossibleDragDir( ClampCameraEulerAngle(dragTargetRotation.eulerAngles), ClampCameraEulerAngle(previousTargetRotation.eulerAngles) ) )
			{
				yield return null;
				continue;
			} 
			
			previousTargetRotation		= dragTargetRotation;
			
			// Each frame closes 45% of the remaining gap, starting from the pivot's world
			// rotation.
			BlockPivot.localRotation = Quaternion.Slerp( BlockPivot.rotation, dragTargetRotation, 0.45f );
			
			Vector3	appliedEulerAngles	= BlockPivot.localRotation.eulerAngles;
			float	appliedAngleX	= appliedEulerAngles.x;
			float	appliedAngleY	= appliedEulerAngles.y;
			if( appliedAngleX > 180 ) { appliedAngleX -= 360; }
			if( appliedAngleY > 180 ) { appliedAngleY -= 360; }
			
			// Reaching 35 degrees on either axis ends the drag early, using the same tie rule as
			// OnPress, where X wins on equal magnitudes.
			if( (Mathf.Abs( appliedAngleX ) >= 35f) || (Mathf.Abs( appliedAngleY ) >= 35f) )
			{
				if( Mathf.Abs(appliedAngleY) > Mathf.Abs(appliedAngleX) )
				{
					touchDirection	= (appliedAngleY < 0) ? TouchDirection.Left : TouchDirection.Right;
				}
				else
				{
					touchDirection	= (appliedAngleX < 0) ? TouchDirection.Down : TouchDirection.Up;
				}
				
				CameraResetRotation( true );
				pressStartPosition = null;
				break;
			} 
			else 
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Starts by name so the string StopCoroutine can cancel the previous run, leaving only one
	/// return active. Unity cannot start a coroutine on an inactive object, hence the check.
	/// </summary>
	private void	CameraResetRotation( bool dragEmphasis = false )
	{
		StopCoroutine( "ResetRotateCamera" );
		if( !gameObject.activeInHierarchy )
		{
			return;
		}

		StartCoroutine( "ResetRotateCamera", dragEmphasis );
	}
	/// <summary>
	/// Runs up to three phases: a snap to one axis, an optional emphasized swing that dispatches
	/// the direction, then a 0.3 s easeOutBack return to identity. dragEmphasis marks a decided
	/// direction.
	/// </summary>
	IEnumerator	ResetRotateCamera( bool dragEmphasis )
	{
		if( enableTouchDispatch )
		{
			// In a tutorial, any emphasized reset dispatches; otherwise time must also not be
			// over.
			enableTouchDispatch	= (MainPanelScript.Instance.IsTutorial) ? dragEmphasis : !blockManager.TimeGage.IsTimeOver && dragEmphasis;
		}
		if( enableTouchDispatch )
		{
			blockManager.TimeGage.PauseTime( true );
		}

		// An emphasized reset that will not dispatch plays the warning sound instead.
		if( dragEmphasis && !enableTouchDispatch )
		{
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
			Debug.Log (string.Format("BlockTouchControl>ResetRotateCamera b_dragEmphasis:{0}  b_enableTouchDispatch:{1}", dragEmphasis, enableTouchDispatch));
		}
		
		if( dragEmphasis )
		{
			// Counts every emphasized reset, whether or not it dispatches.
			this.rollbackCount++;
			this.itemUseCount++;
		}
		
		isResetting		= true;

		// Each wait below lasts deltaTime / timeScale, which is roughly one unscaled frame.
		float	timeScaleInverse = 1f/Time.timeScale;
		
		if( lockSingleAxis )
		{
			// Drops the off-axis component at once, choosing the axis from touchDirection.
			Vector3	currentEuler	= BlockPivot.localRotation.eulerAngles;
			
			BlockPivot.localRotation = (touchDirection == TouchDirection.Right || touchDirection == TouchDirection.Left) 
				? Quaternion.Euler(0, currentEuler.y, 0)
				: Quaternion.Euler(currentEuler.x, 0, 0);
		}
		else
		{
			// Keeps X when |x| > |y|, otherwise Y, then slerps 70% per step until within 1 degree
			// and snaps.
			Vector3		clampedEuler		= ClampCameraEulerAngle( BlockPivot.localRotation.eulerAngles );
			bool		isHorizontalDrag	= Mathf.Abs(clampedEuler.x) > Mathf.Abs(clampedEuler.y);
			Quaternion	snapRotation		= Quaternion.Euler( isHorizontalDrag ? new Vector3(clampedEuler.x, 0, 0) : new Vector3(0, clampedEuler.y, 0) );

			while( true )
			{
				BlockPivot.localRotation	= Quaternion.Slerp(BlockPivot.localRotation, snapRotation, 0.7f );
				if( Quaternion.Angle(BlockPivot.localRotation, snapRotation) < 1f )
				{
					BlockPivot.localRotation	= snapRotation;
					break;
				}
				yield return new WaitForSeconds( Time.deltaTime*timeScaleInverse );
			}
		}

		float durationSeconds = 0f;
		float	progress = 0f;
		float	elapsedTime = 0f;
		Quaternion		startRotation = Quaternion.identity;

		if( dragEmphasis )
		{
			Quaternion	targetRotation = Quaternion.identity;

			float	returnAngle	= 55f - dragThresholdAngle;

			switch( touchDirection )
			{
				case TouchDirection.Right:
					targetRotation = Quaternion.Euler( 0, returnAngle, 0 );
					break;
				case TouchDirection.Left:
					targetRotation = Quaternion.Euler( 0, -returnAngle, 0 );
					break;
				case TouchDirection.Up:
					targetRotation = Quaternion.Euler( returnAngle, 0, 0 );
					break;
				case TouchDirection.Down:
					targetRotation = Quaternion.Euler( -returnAngle, 0, 0 );
					break;
			}

			// Pivot at y = 36 with direction Right: 36 + 45 = 81, clamped to 55, so the swing
			// covers 19 degrees.
			Vector3	clampedTargetEuler	= ClampCameraEulerAngle( BlockPivot.localRotation.eulerAngles ) +
				                                       					 ClampCameraEulerAngle( targetRotation.eulerAngles );
			clampedTargetEuler = new Vector3( Mathf.Max( -maxDragAngle, Mathf.Min(maxDragAngle, clampedTargetEuler.x) ),
			                         Mathf.Max( -maxDragAngle, Mathf.Min(maxDragAngle, clampedTargetEuler.y) ), 0 );
			targetRotation	= Quaternion.Euler( clampedTargetEuler );


			startRotation = BlockPivot.localRotation;

			Vector3	startEuler = ClampCameraEulerAngle( BlockPivot.localRotation.eulerAngles );
			Vector3	targetEuler = ClampCameraEulerAngle( targetRotation.eulerAngles );
			float	angleDifference = Mathf.Abs((touchDirection != TouchDirection.Up && touchDirection != TouchDirection.Down) ? startEuler.y - targetEuler.y : startEuler.x - targetEuler.x );
			float	maxDuration = 0.2f;
			// The easing helper's time for this angle difference is capped at 0.2 s.
			durationSeconds = Mathf.Min(maxDuration,GARRONIX.Easing.ReturenEquation( 0, 0, 30, maxDuration, angleDifference ) );

			progress		= 0f;
			elapsedTime		= 0f;

			while( true )
			{
				elapsedTime += Time.deltaTime*1f/Time.timeScale;
				progress = Mathf.Min(1f, elapsedTime/durationSeconds);

				BlockPivot.localRotation = Quaternion.SlerpUnclamped( startRotation, targetRotation, GARRONIX.Easing.easeOutSine( 0, 1, progress ) );

				// Fires once per reset, at 30% of the swing. In online owner mode it sends a
				// packet with the direction and visible block info before the local event.
				if( canApplyDrag && progress >= 0.3f )
				{
					canApplyDrag	= false;
					if( enableTouchDispatch )
					{
						if( BlockManager.Instance.IsOnlineOwnerMode )
						{
							MultiplayModule			packetSender	= MultiplayModule.GetInstance();

							Hashtable	directionPacket	=  new Hashtable();
							directionPacket.Add("dir",  touchDirection );
							directionPacket.Add("blocksInfo", BlockManager.Instance.GetSendVSModeBlockVisibleInfo() );
							
							packetSender.SendPacketToOther((byte)MultiplayModule.PacketType.TouchDirection, packetSender.ConvertToByte(directionPacket));
						}
						DispatchEvent( new BlockTouchEvent( BlockTouchEvent.DragDirectionEventName, touchDirection ) );
						enableTouchDispatch	= false;
					}
				}

				if( progress >= 1f )
				{
					break;
				}
				
				yield return new WaitForSeconds( Time.deltaTime*timeScaleInverse );
			}

		}

		// This return counts scaled deltaTime, unlike the swing. The wait comes before the check,
		// so the frame with progress 1 is applied before the loop exits.
		durationSeconds	= 0.3f;
		elapsedTime	= 0;
		progress	= 0;
		startRotation	= BlockPivot.localRotation;
		while( true )
		{

			elapsedTime += Time.deltaTime;
			progress = Mathf.Min(1f, elapsedTime/durationSeconds);

			BlockPivot.localRotation = Quaternion.SlerpUnclamped( startRotation, Quaternion.identity, GARRONIX.Easing.easeOutBack( 0, 1, progress ) );

			yield return new WaitForSeconds( Time.deltaTime*timeScaleInverse );

			if( progress >= 1f )
			{
				break;
			}

		}

		// If the coroutine is stopped early, this flag stays true until a press or game start
		// clears it.
		isResetting		= false;
	} 
	
	/// <summary>
	/// Directions 0 to 3 choose which axis gets ±60 and set the other to 15; other values keep the
	/// previous angles. A linear tween drives OnUpdateShuffleItemHandler.
	/// </summary>
	public void		ShuffleItem( float duration, int direction )
	{
		LeanTween.cancel( gameObject );
		
		float	mainAngle	= 60f;
		float	subAngle	= 15f;

		switch( direction )
		{
			case 0:	shuffleAngleX = mainAngle;	shuffleAngleY = subAngle;	break;
			case 1:	shuffleAngleX = -mainAngle;	shuffleAngleY = subAngle;	break;
			case 2:	shuffleAngleX = subAngle;	shuffleAngleY = mainAngle;	break;
			case 3:	shuffleAngleX = subAngle;	shuffleAngleY = -mainAngle;	break;
		}

		BlockPivot.localRotation = Quaternion.identity;
		LeanTween.value( gameObject, 0, 1, duration ).setEase( LeanTweenType.linear ).setOnUpdate( OnUpdateShuffleItemHandler );
	}
	
	public bool	IsPossibleRollback()
	{
		return (rollbackCount > 0);
	}
	
	/// <summary>
	/// Maps 0..360 to -180..180 on x and y only: 350 becomes -10, and z is untouched.
	/// </summary>
	Vector3 ClampCameraEulerAngle( Vector3 euler )
	{
		if( euler.x > 180 )	{euler.x = euler.x - 360;}
		if( euler.y > 180 )	{euler.y = euler.y - 360;}
		
		return euler;
	}
	
	/// <summary>
	/// True only if the pivot is past 10 degrees on either axis and the manager allows dragging.
	/// </summary>
	bool IsDragPossible( bool strict = false )
	{
		Vector3	currentEuler	= ClampCameraEulerAngle( BlockPivot.localRotation.eulerAngles );
		
		bool	isOverThreshold	= ((Mathf.Abs(currentEuler.x) > dragThresholdAngle) || (Mathf.Abs(currentEuler.y) > dragThresholdAngle));
		
		return ( isOverThreshold && blockManager.IsDragPossible( strict ) );
	}
	
	/// <summary>
	/// Takes the current reading as the neutral pose and restarts StartTilt by name.
	/// </summary>
	private void	ResetTiltProp()
	{
		baseAcceleration = Input.acceleration;
		tiltOffset = Vector3.zero;
		tiltVelocity = Vector3.zero;
		
		StopCoroutine( "StartTilt" );
		StartCoroutine( "StartTilt" );
	}
	
	// The device's tilt from the way it was held at ResetTiltProp turns the board as a drag does,
	// 100 degrees per unit of acceleration within the angle limits; 35 degrees fixes the direction.
	// The tilt must come back under the threshold before it can fire again.
	IEnumerator	StartTilt()
	{
		// For example, with a base y of -0.8, a live y of -0.7 gives a delta of 0.1 and an X
		// target of 10 degrees.
		Vector3	baseAccel	= new Vector3( baseAcceleration.x, Mathf.Max(minAccelY, Mathf.Min(maxAccelY, baseAcceleration.y)) );
		bool	isArmed		= true;
		
		while( true )
		{
			Vector3	delta	= AdjustAccelometer() - baseAccel;
			Vector3	target	= new Vector3( ClampAngle(delta.y*100f, minAngleX, maxAngleX), ClampAngle(-delta.x*100f, minAngleY, maxAngleY), 0 );
			if( lockSingleAxis )
			{
				if( Mathf.Abs(target.y) > Mathf.Abs(target.x) )	{target.x = 0;}
				else											{target.y = 0;}
			}
			
			if( !isArmed )
			{
				isArmed	= (Mathf.Abs(target.x) < dragThresholdAngle) && (Mathf.Abs(target.y) < dragThresholdAngle);
			}
			else if( !isDragging && !isResetting && blockManager.IsDragPossible( false ) )
			{
				// MoveTowards limits the offset's change to 5 degrees per frame.
				tiltVelocity	= Vector3.MoveTowards( tiltOffset, target, 5f ) - tiltOffset;
				tiltOffset		+= tiltVelocity;
				BlockPivot.localRotation	= Quaternion.Euler( tiltOffset.x, tiltOffset.y, 0 );
				
				if( (Mathf.Abs(tiltOffset.x) >= 35f) || (Mathf.Abs(tiltOffset.y) >= 35f) )
				{
					if( Mathf.Abs(tiltOffset.y) > Mathf.Abs(tiltOffset.x) )
					{
						touchDirection	= (tiltOffset.y < 0) ? TouchDirection.Left : TouchDirection.Right;
					}
					else
					{
						touchDirection	= (tiltOffset.x < 0) ? TouchDirection.Down : TouchDirection.Up;
					}
					// Sets the same dispatch flags a drag would, then disarms until the tilt comes
					// back.
					canApplyDrag		= true;
					enableTouchDispatch	= true;
					tiltOffset			= Vector3.zero;
					isArmed				= false;
					CameraResetRotation( true );
				}
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// The y reading ends up within [-0.95, -0.65]: -0.5 becomes -0.65, and -1.2 becomes -0.95.
	/// </summary>
	Vector3		AdjustAccelometer()
	{
		Vector3	acceleration	= Input.acceleration;
		return new Vector3( acceleration.x, Mathf.Max(minAccelY,Mathf.Min(new float[]{maxAccelY, Input.acceleration.y, 0})) );
	}
	
	public	string	GetStateInfo()
	{
		System.Text.StringBuilder	builder	= new System.Text.StringBuilder();
		
		builder.Append( "BlockTouchControl Info_____________________\n");
		builder.Append( "blockProcessState :" + blockProcessState + " b_touchPressFlag :" + touchPressFlag + " cameraFOV :" + cameraFov + " fovDistance:" + fovDistance + "\n\n");
		
		return builder.ToString();
	}
	
	private void OnCompleteConfDataHandlerAtTouchControl( bool success )
	{
		SetInit();
	}
	
	/// <summary>
	/// Start and Resume enable the component and show the panel. Start also resets state and plays
	/// the intro. Any other state disables touch and stops coroutines; in online mode it also
	/// returns a turned board.
	/// </summary>
	public	void		ChangeGameStateAtTouchPanelHandler( GameStateEvent	evt )
	{
		if( (evt.State == GameStateEvent.GameState.Start) || (evt.State == GameStateEvent.GameState.Resume) )
		{
			// Enabling runs OnEnable, which turns the collider on; on Start, StartMotion turns it
			// off again until the intro completes.
			this.enabled = true;
			
			isTouchBlocked	= false;
			if( !TouchPanel.activeSelf )
			{
				TouchPanel.SetActive( true );
			}

			if( evt.State == GameStateEvent.GameState.Start )
			{
				isResetting		= false;
				touchPressFlag	= false;
				rollbackCount		= 0;

				StartMotion();
			}

			if( !evt.IsContinue )
			{
				itemUseCount	= 0;
			}


			if( (evt.State == GameStateEvent.GameState.Resume) && !TutorialManager.isTutorialActive )
			{
				TouchCollider.enabled = true;
			}

		} else
		{
			if( evt.State == GameStateEvent.GameState.Init )
			{
				rollbackCount		= 0;
			}
			
			this.enabled = false;

			TouchCollider.enabled = false;
			StopAllCoroutines();

			if( MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online &&
			   BlockPivot.localRotation != Quaternion.identity )
			{
				CameraResetRotation();
			}
		}
	}
	
	/// <summary>
	/// An item use counts the same as an emphasized reset.
	/// </summary>
	private	void		OnUseItemAtTouchPanelHandler( BlockItemEvent  evt )
	{
		this.rollbackCount++;
		this.itemUseCount++;
	}
	
	/// <summary>
	/// Stops the drag and tilt coroutines; the board is returned only if a drag was in progress.
	/// </summary>
	private	void		OnTimeoutAtTouchPanelHandler( GameEvent  evt )
	{
		StopAllCoroutines();

		if( isDragging )
		{
			CameraResetRotation();
		}

		isDragging = false;
	}

	/// <summary>
	/// Scales the start angles by 1 - value: if they read back as (89, 146), value 0.5 gives (44.5,
	/// 73, 0).
	/// </summary>
	private	void		OnUpdateGameStartMotionHandler( float value )
	{
		float	angleX;
		float	angleY;		
		
		angleX = gameStartRotation.eulerAngles.x*(1-value);
		angleY = gameStartRotation.eulerAngles.y*(1-value);
		
		BlockPivot.localRotation = Quaternion.Euler( angleX,
		                                             angleY,
		                                             0f );
	}

	private		void		OnCompleteGameStartMotionHandler()
	{
		BlockPivot.localRotation = Quaternion.identity;
		blockManager.OnCompleteGameStartMotionFromTouchControl();

		TouchCollider.enabled	= true;
	}

	private void		OnChangeBlockProcessStateHandler()
	{
		blockProcessState	= blockManager.ProcessStateProp;
	}

	private void		OnBlockCrashHandler( BlockCrashEvent evt )
	{
	}
	
	/// <summary>
	/// The offset rises linearly to half of fovDistance at value 0.5, then falls back: value 0.25
	/// adds a quarter of fovDistance.
	/// </summary>
	private	void		OnUpdateCrashblockCameraFOVHandler( float value )
	{
		BlockCamera.fieldOfView	= cameraFov + (fovDistance * ((value<0.5f) ? ( value ) : ( 1-value )) ) ;
	}
	/// <summary>
	/// Value 0 to 0.5 maps to an eased rate from 0 to 1, and 0.5 to 1 to an eased rate from 1 back
	/// to 0. With direction 0 the peak is about (60, 15, 0).
	/// </summary>
	private void		OnUpdateShuffleItemHandler( float value )
	{
		float	rate;
		
		if( value < 0.5f )
		{
			rate	= value*2;
			rate	= GARRONIX.Easing.easeOutExpo( 0, 1, rate );
		}
		else
		{
			rate	= (value*2)-1;
			rate	= GARRONIX.Easing.easeOutBack( 1, 0, rate );
		}
		
		float	angleX = shuffleAngleX * rate;
		float	angleY = shuffleAngleY * rate;
		BlockPivot.localRotation = Quaternion.Euler( angleX,
		                                             angleY,
		                                             0 );
	}

	public Vector3	GetAdjustPlateScaleFromScreen()
	{
		float	scale	= 0.2596685f * IntroScript.Instance.BackgroundObj.transform.localScale.y;
		return new Vector3( scale, scale, scale );
	}

	public void	PanelDragEnabled( bool isEnabled )
	{
		TouchCollider.enabled = isEnabled;
	}

	/// <summary>
	/// The state-change check guards all four registrations, so repeated calls add each listener
	/// only once.
	/// </summary>
	private void AddEvent()
	{
		if( !MainPanelScript.Instance.HasEventListener( GameStateEvent.ChangeStateEventName, gameObject, "ChangeGameStateAtTouchPanelHandler" ))
		{
			MainPanelScript.Instance.AddEventListener( GameStateEvent.ChangeStateEventName, gameObject,"ChangeGameStateAtTouchPanelHandler", 0, false, GetType().Name );

			UpdateModule.GetInstance().AddCompleteUpdateInfoListener( OnCompleteConfDataHandlerAtTouchControl );


			BlockManager.Instance.ItemManager.AddEventListener( BlockItemManager.UseItemEventName, gameObject,"OnUseItemAtTouchPanelHandler" );
			BlockManager.Instance.TimeGage.AddEventListener( TimeGageUI.TimeOutEventName, gameObject, "OnTimeoutAtTouchPanelHandler" );
		}
		
	}
	/// <summary>
	/// Wraps the angle by 360 at most once, then clamps it to [min, max].
	/// </summary>
	float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360f) { angle += 360f;}
		if (angle > 360f) { angle -= 360f; }
		return Mathf.Clamp(angle, min, max);
	}
}
