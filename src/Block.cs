/*
 * Drives the visible cube for one grid cell. It reads and writes that cell's BlockInfo and turns
 * its state into transform, material and child-object changes, mostly through LeanTween tweens and
 * coroutines started by name on this GameObject. SetBlock must run first. ResetProp looks up the
 * lock, shield, buckler and special children the first time a Normal or Fail block is reset, and
 * later calls that touch those children rely on it. Many entry points cancel this object's tweens
 * before starting new ones, so a later animation replaces an earlier one. Finished moves and
 * new-block fills are reported to BlockManager in Normal mode or to VSBlockManager in Versus mode,
 * and Mode also gates most sounds and particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {

	/// <summary>
	/// Normal routes callbacks to BlockManager and enables sounds and most particles. Versus routes
	/// move and new-block completions to VSBlockManager and skips most sound and particle work.
	/// </summary>
	public enum GameMode { 
		Normal = 0,
		Versus = 1, 
	}

	public Block.GameMode					Mode;
	public bool							ElectricActive;
	public Transform						BlockTransform;
	public BlockInfo						Info;
	public Block							SelfBlock;
	/// <summary>
	/// Read-only accessors that return Mode, SelfBlock and Info as they are.
	/// </summary>
	public Block.GameMode MAAEEFDLILP { get { return Mode; } }
	public Block CIBNHHMAJHP { get { return SelfBlock; } }
	public BlockInfo MDNOJOFAHCG { get { return Info; } }
	[HideInInspector]
	public BoxCollider						BlockCollider;
	[HideInInspector]
	public RubberEffect_garronix				RubberEffect;
	[HideInInspector]
	public RubberEffect_garronix				SpecialRubberEffect;

	/// <summary>
	/// Set once by ResetProp, so the child lookups in InitNormalBlock run only on the first Normal
	/// or Fail reset of this instance.
	/// </summary>
	bool									isNormalBlockInit;
	protected bool IsRotating;
	/// <summary>
	/// Copied from MakeNewBlock's notifyOnComplete and cleared on the tween's first update.
	/// OnStartLastNewMakeBlockHandler therefore fires once, after the delay, rather than every
	/// frame.
	/// </summary>
	private bool							notifyLastNewBlock;
	int										makeOrder;
	/// <summary>
	/// UnitSize and BaseScale are copied from BlockManager in SetBlock. UnitSize scales offsets,
	/// pushes and jitter. BaseScale is the resting uniform scale that most tweens return to.
	/// </summary>
	protected float							UnitSize;
	public float							BaseScale;
	/// <summary>
	/// Shared by the roll in MoveBlock and by AddRotationLikeTension, which overwrites it with a 45
	/// degree tilt target after a roll ends.
	/// </summary>
	protected Vector3						RotationAngles;
	Vector3									moveStartPos;
	Vector3									pathStartPos;
	Vector3									startScale;
	/// <summary>
	/// Three waypoints used by MakeNewBlock and ShowFailDisp: a point one BaseScale along -Z from
	/// the start, a raised midpoint halfway along X, and the cell's v3_initPos.
	/// </summary>
	Vector3[]								pathPoints;
	Quaternion								makeRotation;

	Transform								specialBlock;
	Transform								shieldMeshObj;
	Transform								onceMesh;
	Transform								twiceMesh;
	Transform								lockMesh;
	Transform								bucklerObj;
	Transform								steelCubeA;
	Transform								steelCubeB;

	/// <summary>
	/// Target of the game-over tint: dark grey at 0.9 alpha, which OnUpdateGameOverStateHandler
	/// lerps _Color toward.
	/// </summary>
	Color									gameOverColor = new Color(0.3f, 0.3f, 0.3f, 0.9f);
	/// <summary>
	/// UV offsets for _MainTex, indexed by the int value of FaceState. The order must match that
	/// enum: entry 0 is Normal and entry 4 is GameOver.
	/// </summary>
	Vector2[]								faceOffsets = new Vector2[] {
												new Vector2(0.0f, 0.0f),
												new Vector2(0.0f, -0.333f),
												new Vector2(0.333f, -0.333f),
												new Vector2(0.0f, -0.666f),
												new Vector2(0.333f, -0.666f),
											};
	private enum FaceState {
		Normal = 0,
		FaceOne = 1,
		FaceTwo = 2,
		Surprised = 3,
		GameOver = 4,
	}
	/// <summary>
	/// Transform of the start-motion ParticleSystem, or null when PlayStartMotion ran without a
	/// particle. It is checked before pausing.
	/// </summary>
	Transform								startParticle;
	protected Renderer BlockRenderer;

	public static int DefaultCount = 2;

	//생성 할 때 호출
	public virtual void SetBlock(BlockInfo blockInfo) {
		// Non-Normal make types are reset and laid out here. Normal blocks are only deactivated;
		// ResetProp runs for them later in MakeNewBlock, MakeNewBlockInplace or
		// ContinueGameFillBlock. ResetProp reads Info rather than blockInfo, so Info must already
		// hold this block's data.
		Mode = Block.GameMode.Normal;
		SelfBlock = this;
		UnitSize = BlockManager.BlockSize;
		BaseScale = BlockManager.BlockStep;
		RotationAngles = Vector3.zero;

		BlockMakeType		makeType = blockInfo.blockMakeType;
		// The child named "Block" carries the mesh, renderer, collider and main rubber effect.
		// Every later use of BlockRenderer or RubberEffect depends on this lookup.
		BlockTransform		= transform.Find("Block");
		RubberEffect		= BlockTransform.GetComponent<RubberEffect_garronix>();
		BlockRenderer		= BlockTransform.GetComponent<Renderer>();	

		if (makeType != BlockMakeType.Normal) {
			ResetProp();
		}
		else {
			gameObject.SetActive(false);
		}
	}

	//블록 위치 초기화 호출
	public void ResetProp() {
		// Returns the root to the cell's resting pose (v3_initPos, BaseScale, no rotation), then
		// applies setup for the make type.
		transform.localPosition = Info.v3_initPos;
		transform.localScale = Vector3.one * BaseScale;
		transform.localRotation = Quaternion.identity;

		BlockMakeType makeType = Info.blockMakeType;
		switch(makeType) {
		case BlockMakeType.Normal:
			if(isNormalBlockInit == false) {
				isNormalBlockInit = true;
				InitNormalBlock();
			}

			// Normal blocks start with the collider off and every tween and coroutine stopped.
			// Special children are then hidden, and any same-colour pairing is undone while the
			// rubber vertices are kept as they are.
			ElectricActive			= false;
			BlockCollider			= BlockTransform.GetComponent<BoxCollider>();
			BlockCollider.enabled = false;

			LeanTween.cancel(gameObject);
			StopAllCoroutines();
			ResetNormalBlockSpecialProp();
			ReleaseSameBlockToIceDisp(true);
			break;
		case BlockMakeType.Fail:
			if(isNormalBlockInit == false) {
				isNormalBlockInit = true;
				InitNormalBlock();
			}
			lockMesh.gameObject.SetActive(false);
			specialBlock.gameObject.SetActive(false);
			break;
		// Preview blocks move to PreviewBlockLayer together with their mesh child, and their
		// rubber effect is put to sleep. This branch does not run InitNormalBlock, so specialBlock
		// may still be null.
		case BlockMakeType.Preview:
			GameObject GameObject = gameObject;
			int GameObject2 = LayerMask.NameToLayer("PreviewBlockLayer");
			BlockTransform.gameObject.layer = GameObject2;
			GameObject.layer = GameObject2;
			RubberEffectEnabled(false);
			break;
		}

		// Without refresh this only hides empty cells, stopping their tweens and coroutines, and
		// shows filled ones.
		UpdateVisible();
	}

	/// <summary>
	/// The shield and buckler meshes are searched under their own parents, so each parent must
	/// exist with its exact name before its children can be found.
	/// </summary>
	void InitNormalBlock() {
		specialBlock		= transform.Find("SpecialBlock");
		lockMesh			= transform.Find("LockMesh");
		shieldMeshObj		= transform.Find("ShieldMeshObj");
		onceMesh			= shieldMeshObj.Find("OnceMesh");
		twiceMesh			= shieldMeshObj.Find("TwiceMesh");
		bucklerObj			= transform.Find("BucklerObj");
		steelCubeA			= bucklerObj.Find("SteelCube_A");
		steelCubeB			= bucklerObj.Find("SteelCube_B");

		SpecialRubberEffect	= specialBlock.GetComponent<RubberEffect_garronix>();
	}

	//무작위 드랍, 연출 호출
	public void PlayStartMotion(int		blockType,
								bool	showStartParticle,
								int		index,
								bool	isInitial,
								float	extraDelay) {
		// The refresh shows the block with its current shield, item and image. The zero scale that
		// follows keeps it hidden until the delayed tween starts.
		UpdateVisible(true);
		transform.localScale = Vector3.zero;
		StopAllCoroutines();
		LeanTween.cancel(gameObject);
		// Blocks appear 0.1 s apart. For example, index 3 with extraDelay 0.2 starts after 0.3 +
		// 0.1 + 0.2 = 0.6 s.
		float delay = (index * 0.1f + 0.1f) + extraDelay;
		LeanTween.value(gameObject, 0.0f, 1.0f, 0.9f).setDelay(delay).setEase(LeanTweenType.linear).setOnUpdate(delegate(float value)
		{
			// Over 0.9 s the scale grows from 10% to 100% of BaseScale, while the X rotation
			// unwinds from -500 degrees to 0.
			transform.localScale = (Vector3.one * BaseScale) * (value * 0.9f + 0.1f);
			transform.localRotation = Quaternion.Euler(new Vector3((1.0f - value) * -500.0f, 0.0f, 0.0f));
			// The depth offset is a triangle: zero at both ends and 8 × 0.5 = 4 UnitSize along
			// local -Z at value 0.5. The block pops out and drops back into its cell.
			transform.localPosition = Info.v3_initPos + ((Vector3.back * UnitSize) * 8.0f * ((value >= 0.5f) ? ((-1f * value) + 1f) : value));
		}).setOnStart(delegate
		{
			// The particle is parented to this block and textured with a star image chosen by
			// Info.i_type. Its ParticleSystem transform is kept so the completion callback can
			// pause it.
			if(showStartParticle) {
				var particleObj_Garronix = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.GameStart, BlockManager.Instance.GameOverParticle, Vector3.one);
				particleObj_Garronix.name = "startParticleEffect";
				var particleTransform = particleObj_Garronix.transform;
				particleTransform.parent = this.transform;
				particleTransform.localPosition = Vector3.zero;
				particleTransform.localScale = Vector3.one;
				
				var componentInChildren = particleObj_Garronix.GetComponentInChildren<ParticleSystem>();
				componentInChildren.enableEmission = true;
				particleObj_Garronix.transform.GetComponent<Hayate>().enabled = true;
				startParticle = componentInChildren.transform;
				
				componentInChildren.GetComponent<Renderer>().material.SetTexture("_MainTex", Resources.Load("Images/Effects/FollowJewelEffectImg/star" + Info.i_type) as Texture);
			}						
			else {
				this.startParticle = null;
			}
		}).setOnComplete(delegate()
		{
			// Emission stops when the block lands, then the idle blinking loop starts.
			if(startParticle != null) {
				this.PauseGameStartParticleEffect();
			}
			StartFaceAni();
		});
	}

	//블록이동 호출
	public void MoveBlock(	Vector3									rotateAxis,
							bool									isLastBlock			= false,
							BlockTouchControl.TouchDirection		touchDirection		= BlockTouchControl.TouchDirection.Left) {
		// Slides the block from its current position to v3_initPos, optionally rolling it.
		// Duration is 0.2 s for a one-cell move; otherwise it comes from the easing curve on
		// i_moveBlockCnt, and it drops to 80% during fever.
		Info.b_samecolorItemExec = false;
		LeanTween.cancel(gameObject);
		moveStartPos = transform.localPosition;
		float duration = Info.i_moveBlockCnt != 1 ? GARRONIX.Easing.ReturenEquation(2.0f, 0.25f, 3f, 0.30f, (float)Info.i_moveBlockCnt) : 0.2f;
		if(FeverControl.Instance.IsFeverActive == true) {
			duration			*= 0.8f;
		}
		// Info decides whether this direction allows a roll. The roll totals 90 degrees per cell
		// about rotateAxis from identity, so a three-cell move turns 270 degrees.
		IsRotating				= Info.IsPossibleRotation(touchDirection);
		if(IsRotating == true) {
			RotationAngles = rotateAxis * (float)Info.i_moveBlockCnt * 90.0f;
			transform.localRotation = Quaternion.identity;
		}
		
		transform.localScale = Vector3.one * BaseScale;		
		// The rubber effect sleeps while sliding and wakes at tween start only if Info allows
		// tension. The random 0 to 0.06 s delay staggers the blocks of one move.
		RubberEffectEnabled(false);

		LeanTween.value(gameObject, delegate(float value, float ratio)
		{
			transform.localPosition = GARRONIX.Easing.NormalLerp(moveStartPos, Info.v3_initPos, value);
			if(IsRotating == true) {
				transform.localRotation = Quaternion.Euler(RotationAngles * value);
			}
		}, 0.0f, 1.0f, duration)
		.setEase(LeanTweenType.linear)
		.setDelay(Random.Range(0.0f, 0.06f))
		.setOnStart(delegate() {
			if(Info.IsPossibleTension() == true) {
				RubberEffectEnabled(true);	
			}
		})
		.setOnComplete(delegate(object param) {
			// isLastBlock arrives through setOnCompleteParam. Position and rotation snap to their
			// exact end values. A rolled block that cannot stretch and is not locked gets a short
			// tilt instead.
			bool isLast				= (bool)param;
			transform.localPosition	= Info.v3_initPos;
			if(IsRotating == true) {
				transform.localRotation	= Quaternion.Euler(RotationAngles);
				if(Info.IsPossibleTension() == false && Info.b_lock == false) {
					AddRotationLikeTension();
				}
			}
			// Only the block flagged last reports the move. In Normal mode it also plays the
			// landing sound and cancels the rolling-sound repeat started below.
			if(isLast == true) {
				if(Mode != Block.GameMode.Versus) {
					BlockManager.Instance.OnCompleteBlockMoveHandler();
					SoundCenter.GetInstance().PlaySound("Sounds/Common/BlockMoveCompleteSnd");
					CancelInvoke("PlayBlockRollingSnd");
				}
				else {
					VSBlockManager.Instance.OnCompleteBlockMoveHandler();
				}
			}
		}).setOnCompleteParam(isLastBlock);

		// One rolling tick per cell. For example, a 0.6 s move over three cells repeats
		// PlayBlockRollingSnd every 0.2 s until the last block's completion cancels it.
		if(isLastBlock == true && Mode == Block.GameMode.Normal) {
			float interval			= duration / Info.i_moveBlockCnt;
			InvokeRepeating("PlayBlockRollingSnd", interval, interval);
		}
	}

	//점프 블록 날라가기 호출
	public void ExplorerBlock(	float										duration,
								float										delay,
								int											effectType				= 0,
								bool										isChain					= false,
								int											explodeLevel			= -1,
								int											crashVariant			= -1,
								SpecialItemType								itemType				= SpecialItemType.None,
								System.Action<BlockInfo>					onExploded				= null) {
		// The tween value is never read; the tween only supplies the delay and the start and
		// completion callbacks. The arguments after delay go to the crash effect and to
		// Info.ExecExplodeBlock.
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 0.0f, 1.0f, duration).setDelay(delay).setEase(LeanTweenType.easeInOutBack).setOnStart(delegate
		{
			// If the cell is already empty when the delay ends, the tween is cancelled, so neither
			// the effects nor the completion refresh run.
			if(Info.b_empty) {
				LeanTween.cancel(gameObject);
				return;
			}
			// The crash effect sits at the cell's world position, pushed half a BaseScale along
			// the touch control's forward axis.
			UITopPanel.Instance.PlayCrashBlockEffect(this, transform.parent.TransformPoint(Info.v3_initPos) + BlockTouchControl.Instance.transform.forward * BaseScale * 0.5f,
				effectType, false, crashVariant);

			if(Info.e_itemIndex == SpecialItemType.None && this.Info.b_crossItemCombine == true) {
				BlockManager.Instance.DispBlockEffect(SpecialItemType.Cross,  this.transform.parent.TransformPoint(Info.v3_initPos + Vector3.back * BaseScale));
			}

			transform.localPosition = Info.v3_initPos;
			// After ExecExplodeBlock, an emptied cell shrinks to zero at once and a cell that is
			// still filled gets a random rubber push.
			Info.ExecExplodeBlock(	itemType,
									explodeLevel,
									onExploded);
			if(Info.b_empty) {
				transform.localScale = Vector3.zero;
			}
			else {
				RubberEffectEnabled(true);
				this.StartCubeTension();
			}

			if(BlockManager.Instance.ItemManager.IsItemActive == true) {
				// The warn particle position is mapped from the main camera's viewport into the UI
				// camera's world space, so it lines up on screen.
				ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.Warn, BlockManager.Instance.WarnParticle, UICamera.MainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(transform.parent.TransformPoint(Info.v3_initPos))));
			}
			if(Mode == Block.GameMode.Normal && BlockManager.Instance.ItemManager.IsItemActive == false) {
				// Random.Range with int bounds excludes 5, so one of five sounds, numbered 0 to 4,
				// is chosen.
				SoundCenter.GetInstance().PlaySound(string.Format("Sounds/Common/BlockOneExplode{0}Snd", Random.Range(0, 5)));
			}
		}).setOnComplete(delegate()
		{
			// The refresh deactivates the object if the explosion emptied the cell; otherwise it
			// reapplies shield, item and image.
			UpdateVisible(true);
		});
	}

	//이동 호출
	public void SwapBlock() {
		// Empty cells stay where they are; filled ones jump to v3_curPos with no animation.
		if(Info.b_empty == false) {
			transform.localPosition = Info.v3_curPos;
		}
	}

	//새로운 블록 만들기 호출
	public void MakeNewBlock(	int			index,
								bool		notifyOnComplete,
								Block		sourceBlock,
								bool		isFast) {
		// Flies a new block from sourceBlock's on-screen position into its cell along a curve
		// while it grows to BaseScale.
		ResetProp();
		ChangeBlockImg();
		makeOrder					= index;
	
		// The source is seen through the UI camera. Its viewport point, with depth set to
		// ViewportZ, is turned back into a world point by the main camera, so the new block starts
		// where the source appears.
		Vector3 viewportPoint		= UICamera.MainCamera.WorldToViewportPoint(sourceBlock.transform.position);
		float z						= BlockManager.ViewportZ;
		viewportPoint.z				= z;
		transform.position			= Camera.main.ViewportToWorldPoint(viewportPoint);
		// The source's localScale goes through the same viewport mapping as if it were a position,
		// and z then takes the x value.
		viewportPoint				= UICamera.MainCamera.WorldToViewportPoint(sourceBlock.transform.localScale);
		viewportPoint.z				= z;
		startScale					= Camera.main.ViewportToWorldPoint(viewportPoint);
		startScale.z				= startScale.x;
		transform.localScale		= startScale;
		makeRotation				= Quaternion.Euler(0, 360, 0);
		transform.localRotation		= Quaternion.identity;

		pathStartPos				= transform.localPosition;
		pathPoints					= new Vector3[3];
		pathPoints[0]				= pathStartPos + (Vector3.back * BaseScale);
		pathPoints[1]				= pathStartPos + (Vector3.up * BaseScale * 0.5f) + (Vector3.right * 
										((Info.v3_initPos - pathStartPos) * 0.5f).x) + (Vector3.back * BaseScale * 1.0f);
		pathPoints[2]				= Info.v3_initPos;
		RubberEffectEnabled(false);

		bool resetVertexDone		= false;
		// Blocks start 0.085 s apart, so index 4 waits 0.34 s. Duration comes from the curve on
		// the grid's cell count, capped at 1 s, then scaled by 0.7 in fever or otherwise by 0.5
		// when isFast.
		float delay					= index * 0.085f;
		float duration				= Mathf.Min(1.0f, GARRONIX.Easing.ReturenEquation(2.0f, 0.6f, 25f, 1f, (float)(Info.GridX * Info.GridY)));
		if(FeverControl.Instance.IsFeverActive == true) {
			duration				*= 0.7f;
		}
		else if(isFast == true) {
			duration				*= 0.5f;
		}
		notifyLastNewBlock			= notifyOnComplete;

		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, delegate(float value, float ratio) {
			transform.localScale = Vector3.LerpUnclamped(startScale, Vector3.one * BaseScale, value);
			// PathControlPointGenerator pads the three waypoints to five control points. Interp
			// then walks two Catmull-Rom sections and lands exactly on v3_initPos at value 1.
			transform.localPosition = Interp(PathControlPointGenerator(pathPoints), value);
			if(notifyLastNewBlock == true) {
				notifyLastNewBlock	= false;
				if(Mode != Block.GameMode.Versus) {
					BlockManager.Instance.OnStartLastNewMakeBlockHandler(true);
				}
				else {
					VSBlockManager.Instance.OnStartLastNewMakeBlockHandler(true);
				}
			}
			// Once 40% of the tween's time has passed, the rubber mesh is reset and woken for the
			// arrival. resetVertexDone, captured by the closure, limits this to once per call.
			if(resetVertexDone == false && ratio > 0.4f) {
				resetVertexDone		= true;
				RubberEffect.ResetToOriginVertex();
				RubberEffectEnabled(true);
			}
		}, 0f, 1f, duration).setDelay(delay)
		.setEase(LeanTweenType.easeOutQuad)
		.setOnComplete(delegate() {
			if(notifyOnComplete == true) {
				if(Mode != Block.GameMode.Versus) {
					BlockManager.Instance.OnCompleteMakeNewBlockHandler();
				}
				else {
					VSBlockManager.Instance.OnCompleteMakeNewBlockHandler();
				}
			}
			
			// On arrival the rubber effect gets a push of length 0.3 in the direction of
			// transform.position minus pathStartPos.
			RubberEffect.AddTransfer((this.transform.position - this.pathStartPos).normalized * 0.3f);
		});
		if(Mode == Block.GameMode.Normal) {
			// The sound is scheduled for the block's delay plus 30% of its flight. A random value
			// from 0.2 to 1.0 is passed as the next argument.
			SoundCenter.GetInstance().PlaySound("Sounds/Common/BlockNewMoveSnd", false, 1.0f, delay + duration * 0.3f, Random.Range(0.2f, 1.0f), BlockManager.Instance.SoundSource);
		}
	}

	//저장했던 블록파일 불러오기 호출
	public void MakeNewBlockInplace() {
		// Same reset and re-skin as the first steps of MakeNewBlock, but with no flight or scale
		// animation.
		ResetProp();
		ChangeBlockImg();
	}

	//게임 계속하기 호출
	public void ContinueGameFillBlock(Block		sourceBlock) {
		// Resets and re-skins the block in place, as MakeNewBlockInplace does.
		ResetProp();
		ChangeBlockImg();
	}

	/// <summary>
	/// Every item type refreshes the special child's display from Info's pairing flags, and in
	/// Normal mode plays the bonus-count effect at the cell. None resets the mesh scale and hides
	/// the special child. The Joker check reads Info.e_itemIndex, not itemType.
	/// </summary>
	public void ChangeItemBlock(SpecialItemType itemType) {
		switch(itemType) {
		case SpecialItemType.Joker:
		case SpecialItemType.Bomb:
		case SpecialItemType.Cross:
		case SpecialItemType.Line:
		case SpecialItemType.SameColor:
			SpecialRubberEffect.SameBlockIceDisp(Info.b_sameCombine, Info.b_combineLeadBlock, Info);
			if(Mode == Block.GameMode.Normal) {
				GameOverBonusCount.Instance.ApplyMakeItemEffect(transform.parent.TransformPoint(this.Info.v3_initPos));
			}
			break;
		case SpecialItemType.None:
			BlockTransform.localScale = Vector3.one;
			this.specialBlock.gameObject.SetActive(false);
			break;
		}

		if(Info.e_itemIndex == SpecialItemType.Joker) {
			SetJokerEffect(true);
		}
	}

	public void SetJokerEffect(bool enable, int level = 1) {
		// Stopping by name first keeps at most one ExecJokerEffect running, because starting by
		// name again would add a second copy.
		StopCoroutine("ExecJokerEffect");
		if(enable == true) {
			StartCoroutine("ExecJokerEffect");
		}
	}

	void StopJokerEffect() {
		StopCoroutine("ExecJokerEffect");
	}

	/// <summary>
	/// Endless colour cycle for a joker. Each step bounces _Color from one palette entry to the
	/// next over 0.6 s, and also _OutlineColor and _SColor when the block is not flagged new, then
	/// rests 0.3 s. It ends only when stopped by name or by StopAllCoroutines.
	/// </summary>
	IEnumerator ExecJokerEffect() {
		float easeValue, elapsedTime, duration;
		int stepIndex;
		Color curColor, curShadowColor, nextShadowColor, nextColor, curOutlineColor, nextOutlineColor;
		easeValue		= 0.0f;
		elapsedTime		= 0.0f;
		duration		= 0.6f;
		stepIndex		= 0;
		curColor		= curShadowColor		= nextShadowColor		= nextColor		= curOutlineColor		= nextOutlineColor = Color.white;
		
		BlockManager manager = BlockManager.Instance;
		// The material is captured once and reassigned every frame. This puts it back after
		// ChangeBlockType swaps in an array material at the start of each step.
		Material blockMaterial		= BlockRenderer.material;
		blockMaterial.SetTexture("_MainTex", manager.LockTexture);
		blockMaterial.SetColor("_HColor", Color.white);
		
		// Palette indices wrap modulo this count, so it must be positive; a zero would make the
		// modulo throw.
		int colorCount			= PlayerSettings.GetInstance().TileTypeNew;
		string colorPropertyName		= "_Color";

		GarronixButtonScale  buttonScale = BlockTransform.gameObject.GetComponent<GarronixButtonScale>();
		if(buttonScale == null) {
			buttonScale	= BlockTransform.gameObject.AddComponent<GarronixButtonScale>();
		}
		buttonScale.PressEffect = false;

		ParticleObj_Garronix jokerParticle = null;
		if(Mode == Block.GameMode.Normal) {
			// In Normal mode only, a tension particle is parented to the mesh child half a
			// UnitSize against the touch control's forward axis. It is re-shown and re-placed at
			// each step.
			jokerParticle = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.Tension, BlockManager.Instance.TensionParticle, BlockTransform.position + BlockTouchControl.Instance.transform.forward * -1f * UnitSize * 0.5f, Vector3.one, false, BlockTransform);
		}
		while(true) {
			// Example with i_type 2 and five colours: step 0 fades 2→3, and step 3 fades 0→1
			// because 5 % 5 is 0 and 6 % 5 is 1.
			int curIndex = (Info.i_type + stepIndex) % colorCount;
			curColor		= manager.CombineColors[curIndex];
			curShadowColor	= manager.FlashColors[curIndex];
			curOutlineColor	= manager.PreviewColors[curIndex];

			int nextIndex	= (Info.i_type + stepIndex + 1) % colorCount;
			nextColor		= manager.CombineColors[nextIndex];
			nextShadowColor	= manager.FlashColors[nextIndex];
			nextOutlineColor	= manager.PreviewColors[nextIndex];

			ChangeBlockType(curIndex);
			buttonScale.OnHoverForce(true, 1f);
			if(jokerParticle != null) {
				jokerParticle.ShowParticle();
				jokerParticle.transform.position = BlockTransform.position + (BlockTouchControl.Instance.transform.forward * -1f * UnitSize * 0.5f);
			}
			elapsedTime = 0f;
			// The inner loop ends when the bounce reaches 1 or the cell is emptied. Clamping
			// elapsedTime to duration makes the last frame land exactly on 1.
			while(Info.b_empty == false) {
				elapsedTime		+= Time.deltaTime;
				elapsedTime 	=  Mathf.Min(duration, elapsedTime);
				easeValue		=  GARRONIX.Easing.easeOutBounce(0f, 1f, elapsedTime / duration);
				blockMaterial.SetColor(colorPropertyName, Color.LerpUnclamped(curColor, nextColor, easeValue));
				if(Info.b_isNew == false) {
					blockMaterial.SetColor("_OutlineColor", Color.LerpUnclamped(curOutlineColor, nextOutlineColor, easeValue));
					blockMaterial.SetColor("_SColor", Color.LerpUnclamped(curShadowColor, nextShadowColor, easeValue));
				}
				BlockRenderer.material = blockMaterial;
				
				if(easeValue >= 1f) {
					break;
				}
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);
			stepIndex++;
		}
	}

	public void ChangeSameColorAdjoin(int blockType) {
		// Normal mode also notifies BlockManager and plays the fail particle. The joker cycle
		// stops first, so it cannot recolour the block after it has been fixed on blockType.
		if(Mode == Block.GameMode.Normal) {
			BlockManager.Instance.StartSameAdjoinColorBlock();
			ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.Fail, BlockManager.Instance.FailParticle, transform.position);
		}
		SetJokerEffect(false);
		ChangeBlockType(blockType);
	}

	public void MakeLockBlock() {
		ChangeBlockImg();
	}

	public void SetShieldBlock(	bool										animate					= true,
								bool										showParticle			= false) {
		// Shows the shield mesh for the current state: Once shows onceMesh, and any other non-None
		// state shows twiceMesh, the other mesh being hidden. The root then pulses through
		// OnUpdateShieldBlockChangeHandler, or jumps to its end value when animate is false.
		bool hasShield = Info.blockShieldState.Equals(ShieldState.None) == false;
		shieldMeshObj.gameObject.SetActive(	hasShield);
		RubberEffectEnabled(Info.IsPossibleTension());
		if(Info.blockShieldState.Equals(ShieldState.None) == false) {
			if(Info.blockShieldState.Equals(ShieldState.Once)) {
				onceMesh.gameObject.SetActive(true);
				onceMesh.localScale = Vector3.one * 1.05f;
				LeanTween.cancel(onceMesh.gameObject);
				LeanTween.scale(onceMesh.gameObject, Vector3.one * 1.05f, 0.8f).setEase(LeanTweenType.easeOutBack);
				
				twiceMesh.gameObject.SetActive(false);
			}
			else {
				twiceMesh.gameObject.SetActive(true);
				twiceMesh.localScale = Vector3.one * 1.05f;
				LeanTween.cancel(twiceMesh.gameObject);
				LeanTween.scale(twiceMesh.gameObject, Vector3.one * 1.05f, 0.8f).setEase(LeanTweenType.easeOutBack);
				
				onceMesh.gameObject.SetActive(false);
			}
			transform.localRotation = Quaternion.identity;
			if(animate == true) {
				LeanTween.value(gameObject, 0.0f, 1.0f, 0.8f).setEase(LeanTweenType.easeInOutBack).setOnUpdate(OnUpdateShieldBlockChangeHandler);
			}
			else {
				OnUpdateShieldBlockChangeHandler(1.0f);
			}
		}
		else {
			// Removing the shield resets the rubber mesh and runs the smaller pulse from 1 to 0.
			// Both pulses end at BaseScale.
			RubberEffect.ResetToOriginVertex();

			if(animate == true) {
				LeanTween.value(gameObject, 1.0f, 0.0f, 0.8f).setEase(LeanTweenType.easeInOutBack).setOnUpdate(OnUpdateShieldBlockChangeHandler);
			}
			else {
				OnUpdateShieldBlockChangeHandler(0.0f);
			}
		}

		// A new clear particle is instantiated, StartDestroyParticle is called on it, and its
		// ParticleSystem child, if any, takes the combine colour of Info.i_type.
		if(showParticle == true) {
			var clearParticle = Instantiate(BlockManager.Instance.ClearParticle, Vector3.zero, Quaternion.identity) as ParticleObj_Garronix;
			clearParticle.transform.position = this.transform.position + this.transform.TransformPoint(Vector3.down * 100.0f + Vector3.back * 50f);
			clearParticle.StartDestroyParticle();
			var clearParticleSystem = clearParticle.GetComponentInChildren<ParticleSystem>();
			if(clearParticleSystem != null) {
				clearParticleSystem.startColor = BlockManager.Instance.CombineColors[this.Info.i_type];
			}
		}
	}

	public void MakeBucklerBlock() {
		// Shows the buckler with only cube A visible and the root at BaseScale; rubber wobble
		// follows Info's tension rule.
		bucklerObj.gameObject.SetActive(true);
		steelCubeB.gameObject.SetActive(false);
		transform.localScale = Vector3.one * BaseScale;

		RubberEffectEnabled(Info.IsPossibleTension());
	}

	public void ChangeBucklerState(	bool isFirstCube,
									bool noDelay) {
		// The chosen cube appears at zero scale and then grows over 0.4 s, after 0.3 s unless
		// noDelay is set. The handlers below choose the cube to scale and keep visible from the
		// parity of Info.i_bucklerCnt, not from isFirstCube.
		if(isFirstCube == true) {
			steelCubeA.gameObject.SetActive(true);
			steelCubeA.localScale = Vector3.zero;
		}
		else {
			steelCubeB.gameObject.SetActive(true);
			steelCubeB.localScale = Vector3.zero;
		}

		LeanTween.cancel(bucklerObj.gameObject);
		LeanTween.value(bucklerObj.gameObject, 0.0f, 1.0f, 0.4f).setDelay(noDelay == false ? 0.3f : 0f).setEase(LeanTweenType.easeOutBack).setOnUpdate(OnUpdateBucklerChangeColor).setOnComplete(OnCompleteBucklerChangeColor);
	}

	void RemoveBucklerByExplodeBlock() {
		LeanTween.value(gameObject, 0.0f, 1.0f, 0.8f).setEase(LeanTweenType.easeInOutBack).setOnUpdate(OnUpdateRemoveBucklerHandler);
	}

	public void ShuffleItem(float duration) {
		// Empty cells are hidden and skip the rest. Filled ones return to the normal material,
		// start at v3_curPos and glide to v3_initPos over duration.
		gameObject.SetActive(Info.b_empty == false);
		if(Info.b_empty) {
			return;
		}
		RestoreNewProp(true);
		transform.localScale = Vector3.one * BaseScale;
		transform.localPosition = Info.v3_curPos;
		RubberEffect.ResetToOriginVertex();
		LeanTween.cancel(gameObject);
		var moveTween = LeanTween.moveLocal(gameObject, Info.v3_initPos, duration).setEase(LeanTweenType.easeInOutCirc);
		// For a pair, the lead re-aims its stretched mesh at its partner on every frame of the
		// glide and shows the item texture. The other half keeps its mesh centred.
		if(Info.b_sameCombine == true) {
			if(Info.b_combineLeadBlock == true) {
				moveTween.setOnUpdate(OnUpdateShuffleItemHandler);
				BlockRenderer.material.SetTexture("_MainTex", BlockManager.Instance.ItemTextures[Info.i_type]);
			}
			else {
				BlockTransform.localPosition = Vector3.zero;
			}
		}
		// This is an exclusive or: the joker cycle is toggled only when the shuffle changed the
		// Joker status, so an unchanged joker keeps its running coroutine.
		if(Info.e_preShuffleItemIndex.Equals(SpecialItemType.Joker) && !Info.e_itemIndex.Equals(SpecialItemType.Joker) ||
			!Info.e_preShuffleItemIndex.Equals(SpecialItemType.Joker) && Info.e_itemIndex.Equals(SpecialItemType.Joker)) {
			SetJokerEffect(Info.e_itemIndex.Equals(SpecialItemType.Joker));
		}
	}

	public void RollbackBlock(bool isLast, int order) {
		// Blocks start 0.01 s per order apart, so order 20 waits 0.2 s. All tweens and coroutines
		// stop first. The refresh and the pairing display are then reapplied from Info before the
		// 0.3 s tween.
		float duration		= 0.3f;
		float delay			= 0.01f * order;
		LeanTween.cancel(gameObject);
		StopAllCoroutines();
		UpdateVisible(true);
		if(Info.b_sameCombine) {
			SameBlockIceDisp(Info.b_combineLeadBlock, Info.combineOtherBlock);
		}
		else {
			ReleaseSameBlockToIceDisp(false);
		}
		LeanTween.value(gameObject, 0.0f, 1.0f, duration).setDelay(delay).setOnUpdate(OnUpdateRollbackBlockHandler).setOnComplete(OnCompleteRollbackBlockHandler).setOnCompleteParam(isLast);
	}

	public void ApplyJokerEffectPreExplode(float duration, int blockType) {
		// Ends the joker cycle, fixes the block on blockType, and fades _Color alpha from 0 up to
		// about 0.745 over duration. The fade runs only if the material has _Color.
		StopJokerEffect();
		ChangeBlockType(blockType);
		Material material	= BlockRenderer.material;
		Color color			= material.GetColor("_Color");
		color.a				= 0;
		if(material.HasProperty("_Color")) {
			material.SetColor("_Color", color);
			color.a			= 0.74509803921568627450980392156863f;
			LeanTween.color(BlockRenderer.gameObject, color, duration);
		}
	}



	void OnUpdateShieldBlockChangeHandler(float value) {
		if(Info.blockShieldState.Equals(ShieldState.None) == false) {
			// Pulse curve: a triangle of value that peaks at 0.5. The peak is 1.25 × BaseScale
			// with a shield and 1.1 × BaseScale without; the scale is BaseScale at 0 and at 1.
			transform.localScale = Vector3.one * (BaseScale + BaseScale * 0.5f * (value < 0.5f ? value : 1.0f - value));
		}
		else {
			transform.localScale = Vector3.one * (BaseScale + BaseScale * 0.2f * (value < 0.5f ? value : 1.0f - value));
		}
	}

	void OnUpdateRemoveBucklerHandler(float value) {
		transform.localScale = Vector3.one * (BaseScale + BaseScale * 0.5f * (value < 0.5f ? value : 1.0f - value));
	}

	void OnUpdateRollbackBlockHandler(float value) {
		// Each frame lerps from the current scale and position rather than a fixed start, so the
		// block closes in quickly and reaches the target exactly at value 1. Empty cells shrink to
		// zero.
		float targetScale = !Info.b_empty ? BaseScale : 0f;
		transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * targetScale, value);
		transform.localPosition = GARRONIX.Easing.NormalLerp(transform.localPosition, Info.v3_initPos, value);
		
		if(this.Info.b_sameCombine) {
			OnUpdateShuffleItemHandler(0f);
		}
	}

	void OnCompleteRollbackBlockHandler(object param) {
		bool isLast		= (bool)param;
		// Only the last block in Normal mode reports the rollback; Versus gets no callback here.
		if(isLast && Mode == Block.GameMode.Normal) {
			BlockManager.Instance.CompleteRollbackBlock();
		}
	}

	public void DispTutorialMatchBlock(bool highlight) {
		// Highlight swaps in the lock material for this block's type; otherwise the normal block
		// material is used.
		if(highlight == true) {
			BlockRenderer.material	= BlockManager.Instance.LockMaterials[Info.i_type];
		}
		else {
			BlockRenderer.material	= BlockManager.Instance.BlockMaterials[Info.i_type];
		}
	}

	public void SameBlockIceDisp(	bool isLeadBlock,
									Block otherBlock,
									float duration = -1f) {
		// Lays out one half of a same-colour pair. The lead's mesh is stretched toward the
		// partner, and the other half's mesh is hidden.
		if(Info.b_sameCombine) {
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one * BaseScale;
			if(isLeadBlock == true) {
				BlockTransform.GetComponent<MeshFilter>().mesh = BlockManager.Instance.BlockMesh;
				// The lead's mesh is turned so its up axis points at the partner and is moved half
				// a UnitSize toward it. For example, a partner one cell to the right puts the mesh
				// half a cell right, between the two.
				BlockTransform.rotation = Quaternion.FromToRotation(Vector3.up, otherBlock.Info.v3_initPos - Info.v3_initPos);
				BlockTransform.localPosition = this.transform.InverseTransformVector((otherBlock.Info.v3_initPos - Info.v3_initPos).normalized * UnitSize * 0.5f);
				BlockTransform.GetComponent<MeshRenderer>().enabled = true;

				// The collider centre moves halfway toward the partner, expressed in the mesh
				// child's local space, and the special child follows the mesh.
				BlockCollider.center		= BlockTransform.InverseTransformVector(transform.position - otherBlock.transform.position) * 0.5f;
				specialBlock.localPosition		= BlockTransform.localPosition;
				specialBlock.rotation			= BlockTransform.rotation;
				RubberEffectEnabled(Info.IsPossibleTension());
			}
			else {
				BlockTransform.localPosition	= Vector3.zero;
				BlockTransform.GetComponent<MeshRenderer>().enabled	= false;
				BlockCollider.center			= Vector3.zero;
			}
			// Both halves show the item texture with the face offset cleared. Blinking stops,
			// since it would move the UVs again.
			BlockRenderer.material.SetTexture("_MainTex", BlockManager.Instance.ItemTextures[Info.i_type]);
			BlockRenderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f, 0.0f));
			RubberEffect.SameBlockIceDisp(Info.b_sameCombine, isLeadBlock);
			SpecialRubberEffect.SameBlockIceDisp(Info.b_sameCombine, isLeadBlock, Info);
			StopFaceAni();
		}
		else {
			ReleaseSameBlockToIceDisp(false);
		}
		// A duration of -1 means a random 0.4 to 0.8 s bounce. Versus skips the bounce and only
		// settles the scale.
		if(Mode == Block.GameMode.Normal) {
			LeanTween.value(gameObject, 0.0f, 1.0f, duration != -1f ? duration : Random.Range(0.4f, 0.8f)).setEase(LeanTweenType.easeInOutBounce).setOnUpdate(OnUpdateSameBlockDispHandler).setOnComplete(OnCompleteSameBlockDispHandler);
		}
		else {
			OnCompleteSameBlockDispHandler();
		}
	}

	public void ReleaseSameBlockToIceDisp(bool keepVertex) {
		// Undoes the pairing layout: the mesh is centred and shown, the collider is centred, and
		// the normal texture returns.
		BlockTransform.localPosition	= Vector3.zero;
		BlockTransform.localScale = Vector3.one;
		BlockTransform.localRotation	= Quaternion.identity;
		
		specialBlock.localPosition	= BlockTransform.localPosition;
		specialBlock.rotation		= BlockTransform.rotation;
		
		transform.localRotation 	= Quaternion.identity;
		BlockTransform.GetComponent<MeshRenderer>().enabled	= true;
		// An i_type of -1 has no texture entry, so the texture is left as it is.
		if(Info.i_type != -1) {
			BlockRenderer.material.SetTexture("_MainTex", BlockManager.Instance.BlockTextures[Info.i_type]);
		}
		BlockCollider.center = Vector3.zero;
		RubberEffect.SameBlockIceDisp(false, false);
		// With keepVertex set, the main rubber vertices and the special child's display are left
		// alone.
		if(keepVertex == false) {
			RubberEffect.ResetToOriginVertex();
			SpecialRubberEffect.SameBlockIceDisp(false, false, Info);
		}
		
		if(gameObject.activeSelf) {
			StartFaceAni();
		}
	}

	public void RestoreNewProp(bool force = false) {
		// force re-applies the normal material even for blocks not flagged new. Both the new flag
		// and the cross-combine flag are cleared in every case.
		if(Info.b_isNew || force) {
			BlockRenderer.material	= BlockManager.Instance.BlockMaterials[Info.i_type];
		}
		if(Info.b_isNew) {
			if(gameObject.activeSelf) {
				StartFaceAni();
			}
		}
		Info.b_isNew					= false;
		Info.b_crossItemCombine		= false;
	}

	public void PauseGameStartParticleEffect() {
		// Stops new emission and disables the particle's companion behaviour. startParticle must
		// be set before this is called.
		var startParticleSystem		= startParticle.GetComponentInChildren<ParticleSystem>();
		startParticleSystem.enableEmission = false;
		(startParticleSystem.transform.GetComponent<Hayate>() as Behaviour).enabled = false;
	}

	public void HItElectricEffect(int step) {
		// Step 0 marks the block electrified and places it on its cell. Step 1 jitters it by ±0.1
		// UnitSize on each axis, because Random.Range(0, 2) gives 0 or 1, and times 2 minus 1 that
		// becomes -1 or 1. Any other step returns it to v3_initPos. In this class ElectricActive
		// is cleared only in ResetProp.
		if(step == 0) {
			ElectricActive		= true;	
		}
		if(step == 1) {
			transform.localPosition	= Info.v3_initPos + 
				Vector3.right * UnitSize * (float)(UnityEngine.Random.Range(0, 2) * 2 - 1) * 0.1f +
				Vector3.up * UnitSize * (float)(UnityEngine.Random.Range(0, 2) * 2 - 1) * 0.1f +
				Vector3.back * UnitSize * (float)(UnityEngine.Random.Range(0, 2) * 2 - 1) * 0.1f;
		}
		else {
			transform.localPosition = Info.v3_initPos;
		}
	}

	public void ResumeGame() {
		// Restarts the joker cycle, since StopAllCoroutines calls elsewhere end it.
		if(Info.e_itemIndex == SpecialItemType.Joker) {
			SetJokerEffect(true);
		}
	}

	public void PreExplodeEffect(float duration, float delay) {
		// The surprised face is scheduled at three times the delay, independent of duration. For
		// example, delay 0.2 gives 0.6 s.
		LeanTween.value(gameObject, 0, 1.0f, duration).setDelay(delay).setOnUpdate(OnUpdatePreExplodeEffectHandler).setOnComplete(OnCompletePreExplodeEffectHandler);
		Invoke("StartSurpriseFaceAni", delay * 3f);
	}

	protected void AddRotationLikeTension() {
		// The tilt target is 45 degrees about the axis BlockManager returns for its current touch
		// direction. The tween runs on the mesh child's GameObject, so cancelling the root's
		// tweens does not stop it.
		RotationAngles = BlockManager.Instance.GetRotateAngAsTouchdir(BlockManager.Instance.touchDirection) * 45f;
		LeanTween.value(BlockTransform.gameObject, 0f, 1f, 0.3f).setEase(LeanTweenType.easeOutBack).setOnUpdate(OnUpdateAddRotationLikeTensionHandler);
	}

	protected Vector3[] PathControlPointGenerator(Vector3[] path) {
		// Builds Catmull-Rom control points. The path is copied into indices 1..n, and a mirrored
		// point is added at each end; for example, the start gets p0 + (p0 - p1). A path whose
		// first and last points match is closed by wrapping the end points around instead.
		Vector3[] suppliedPath = path;
		Vector3[] controlPoints;
		int offset = 2;
		controlPoints = new Vector3[suppliedPath.Length + offset];
		System.Array.Copy(suppliedPath, 0, controlPoints, 1, suppliedPath.Length);
		controlPoints[0] = controlPoints[1] + (controlPoints[1] - controlPoints[2]);
		controlPoints[controlPoints.Length - 1] = controlPoints[controlPoints.Length - 2] + (controlPoints[controlPoints.Length - 2] - controlPoints[controlPoints.Length - 3]);
		if (controlPoints[1] == controlPoints[controlPoints.Length - 2]) {
			Vector3[] loopSpline = new Vector3[controlPoints.Length];
			System.Array.Copy(controlPoints, loopSpline, controlPoints.Length);
			loopSpline[0] = loopSpline[loopSpline.Length - 3];
			loopSpline[loopSpline.Length - 1] = loopSpline[2];
			controlPoints = new Vector3[loopSpline.Length];
			System.Array.Copy(loopSpline, controlPoints, loopSpline.Length);
		}
		return (controlPoints);
	}

	protected Vector3 Interp(Vector3[] points, float t) {
		// For five points there are two sections. At t 0.75, t × 2 = 1.5 selects section 1 with u
		// 0.5. At t 1 the section index is clamped to 1 with u 1, which returns points[3], the
		// last waypoint.
		int numSections = points.Length - 3;
		int currentPoint = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
		float u = (t * numSections) - currentPoint;
		Vector3 a = points[currentPoint];
		Vector3 b = points[currentPoint + 1];
		Vector3 c = points[currentPoint + 2];
		Vector3 d = points[currentPoint + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
						+ (2f * a - 5f * b + 4f * c - d) * (u * u)
						+ (-a + c) * u
						+ 2f * b
						);
	}

	protected void RubberEffectEnabled(bool enable) {
		// specialBlock is null until InitNormalBlock runs. Its rubber effect is left alone while
		// that child is hidden.
		RubberEffect.SetForceSleep(!enable);
		if(specialBlock != null && specialBlock.gameObject.activeSelf) {
			SpecialRubberEffect.SetForceSleep(!enable);
		}
	}

	protected virtual void OnUpdateSetBlockHandler(float value) {
		transform.localScale = Vector3.one * BaseScale * (value * 0.9f + 0.1f);
		transform.localRotation = Quaternion.Euler(new Vector3((1.0f - value) * -500.0f, 0.0f, 0.0f));
		transform.localPosition = Info.v3_initPos + Vector3.back * UnitSize * 8.0f * (value < 0.5f ? value : 1.0f - value);
	}

	void OnCompleteExplorerHandler() {
		UpdateVisible(true);
	}

	void OnStartGameMotionBlockHandler(bool showStartParticle) {
		if(showStartParticle == false) {
			startParticle = null;
			return;
		}
		var particle = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.GameStart, BlockManager.Instance.GameOverParticle, Vector3.one);
		particle.name = "startParticleEffect";
		Transform particleTransform = particle.transform;
		particleTransform.parent = transform;
		particleTransform.localPosition = Vector3.zero;
		particleTransform.localScale = Vector3.one;

		var particleSystemComp = particle.GetComponentInChildren<ParticleSystem>();
		particleSystemComp.enableEmission = true;
		particle.transform.GetComponent<Hayate>().enabled = true;
		startParticle = particleSystemComp.transform;

		Texture starTexture = Resources.Load("Images/Effects/FollowJewelEffectImg/star" + Info.i_type) as Texture;
		particleSystemComp.GetComponent<Renderer>().material.SetTexture("_MainTex", starTexture);
	}

	void OnCompleteStartGameMotionBlockHandler() {
		if(startParticle != null) {
			PauseGameStartParticleEffect();
		}
		StartFaceAni();
	}

	void OnUpdateFailDispBlockHandler(float value) {
		// Same scale and curve as the flight in MakeNewBlock, driven by ShowFailDisp's tween
		// value.
		transform.localScale = Vector3.LerpUnclamped(startScale, Vector3.one * BaseScale, value);
		transform.localPosition = Interp(PathControlPointGenerator(pathPoints), value);
	}

	void OnCompleteFailDispBlockHandler(object param) {
		bool loop = (bool)param;
		// When loop is set, the block bobs 1.5 UnitSize toward the parent's -Z and back in
		// ping-pong until HideFailDisp cancels it. Otherwise it takes the normal material if
		// flagged new and turns grey.
		if(loop) {
			LeanTween.moveLocal(gameObject, Info.v3_initPos + transform.parent.InverseTransformDirection(Vector3.back) * UnitSize * 1.5f, 0.5f).setEase(LeanTweenType.linear).setLoopType(LeanTweenType.pingPong);
		}
		else {
			RestoreNewProp();
			UpdateGameOverState();
		}
	}

	void OnStartDispPreviewBlockHandler() {
		// Runs when the rotation tween starts after its delay, so each block stays at zero scale
		// until its turn. Empty cells stay at zero.
		if(Info.b_empty == false) {
			transform.localScale = BlockOtherUI.PreviewBlockSpacing * Vector3.one;
		}
	}

	void OnUpdateSameBlockDispHandler(float value) {
		// The triangle pulse peaks at 1.25 × BaseScale when value is 0.5.
		transform.localScale = Vector3.one * (BaseScale + (value < 0.5f ? value : 1.0f - value) * BaseScale * 0.5f);
	}

	void OnCompleteSameBlockDispHandler() {
		transform.localScale = Vector3.one * BaseScale;
	}

	void OnUpdatePreExplodeEffectHandler(float value) {
		// The block rises half a UnitSize against the touch control's forward axis while its scale
		// dips. Up to 0.5 the scale is BaseScale × (1 − value), then BaseScale × value, so it is
		// halved at 0.5 and whole at 1.
		Vector3 raisedPos = Info.v3_initPos + BlockTouchControl.Instance.transform.forward * -UnitSize * 0.5f;
		transform.localPosition = GARRONIX.Easing.NormalLerp(Info.v3_initPos, raisedPos, value);
		if(value >= 0.5f) {
			transform.localScale = Vector3.one * BaseScale * value;
		}
		else {
			transform.localScale = Vector3.one * (BaseScale * (1.0f - value));
		}
	}

	void OnCompletePreExplodeEffectHandler() {
		// Snaps back onto the cell once the tween ends, undoing the rise at once.
		transform.localPosition = Info.v3_initPos;
	}

	void OnUpdateShuffleItemHandler(float value = 0f) {
		Block otherBlock = Info.combineOtherBlock;
		// Only the lead of a live pair moves. Its mesh is placed at most half a UnitSize from this
		// block toward the partner and turned to face it. The rollback update calls this with 0,
		// and value is not read.
		if(otherBlock == null || Info.b_sameCombine == false || Info.b_combineLeadBlock == false) {
			return;
		}
		BlockTransform.position = Vector3.MoveTowards(transform.position, otherBlock.transform.position, UnitSize * 0.5f);
		BlockTransform.rotation = Quaternion.FromToRotation(Vector3.up, otherBlock.transform.position - Info.block.transform.position);
	}

	void OnUpdateAddRotationLikeTensionHandler(float value) {
		// Slerps by a triangle of value: the tilt is half the target, 22.5 degrees, at 0.5 and
		// back to identity at 1. Unclamped slerp follows easeOutBack's overshoot past 1.
		float amount = value < 0.5f ? value : 1.0f - value;
		transform.localRotation = Quaternion.SlerpUnclamped(Quaternion.identity, Quaternion.Euler(RotationAngles), amount);
	}

	void OnUpdateBucklerChangeColor(float value) {
		// Even i_bucklerCnt scales cube A and odd scales cube B; the completion handler then
		// leaves only that cube visible.
		if(Info.i_bucklerCnt % 2 == 0) {
			steelCubeA.localScale = Vector3.one * value;
		}
		else {
			steelCubeB.localScale = Vector3.one * value;
		}
	}

	void OnCompleteBucklerChangeColor() {
		bool showFirst = Info.i_bucklerCnt % 2 == 0;
		steelCubeA.gameObject.SetActive(showFirst);
		steelCubeB.gameObject.SetActive(!showFirst);
	}

	public virtual void StartFaceAni(bool forceChange = false) {
		// Starting a coroutine on an inactive object fails, hence the early return. The running
		// loop is stopped by name before restarting so only one runs.
		if(gameObject.activeInHierarchy == false) {
			return;
		}
		StopCoroutine("ExecFaceReadyAni");
		StartCoroutine("ExecFaceReadyAni", forceChange);
	}

	void StopFaceAni() {
		StopCoroutine("ExecFaceReadyAni");
	}

	IEnumerator ExecFaceReadyAni(bool forceChange) {
		Material faceMaterial = BlockRenderer.material;
		float faceDelay = 0.4f;
		// With forceChange, or on a 1 in 7 chance, the block blinks at once. The loop then waits 2
		// to 6.5 s, shows one of the two faces for 0.4 s and returns to Normal, without end.
		if(forceChange || Random.Range(0, 7) == 0) {
			ChangeCubeFace(Random.Range(0, 2) != 0 ? FaceState.FaceTwo : FaceState.FaceOne);
			yield return new WaitForSeconds(faceDelay);
			ChangeCubeFace(FaceState.Normal);
		}

		while(true) {
			yield return new WaitForSeconds(UnityEngine.Random.Range(2.0f, 6.5f));
			ChangeCubeFace(Random.Range(0, 2) != 0 ? FaceState.FaceTwo : FaceState.FaceOne);
			yield return new WaitForSeconds(faceDelay);
			ChangeCubeFace(FaceState.Normal);
		}
	}

	void ChangeCubeFace(FaceState face) {
		// Surprised and GameOver stop the blink loop so that face stays. Paired blocks keep their
		// item texture at offset zero, so their UVs are not moved.
		switch(face) {
		case FaceState.Surprised:
		case FaceState.GameOver:
			StopFaceAni();
			break;
		}

		if(Info.b_sameCombine == false) {
			BlockRenderer.material.SetTextureOffset("_MainTex", faceOffsets[(int)face]);
		}
	}

	void StartSurpriseFaceAni() {
		ChangeCubeFace(FaceState.Surprised);
	}

	public void StartCubeTension() {
		// A push of 0.4 UnitSize in a random direction within the local XY plane.
		this.RubberEffect.AddTransfer(Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right * UnitSize * 0.4f);
	}

	public void StartCubeTensionRobust() {
		// A push of one full UnitSize straight along -Z.
		this.RubberEffect.AddTransfer(Vector3.back * UnitSize);
	}

	public void StartCubeTensionBackward(float power) {
		// Straight along -Z, scaled by power; a power of 1 matches StartCubeTensionRobust.
		this.RubberEffect.AddTransfer(Quaternion.Euler(0f, 0f, 0f) * Vector3.back * UnitSize * power);
	}

	public void StartCubeTensionFromAfterSamecubeEffect(float angle) {
		// Wakes and resets the rubber mesh first, so the 0.8 UnitSize push at angle starts from
		// the original shape.
		this.RubberEffectEnabled(true);
		this.RubberEffect.ResetToOriginVertex();
		this.RubberEffect.AddTransfer(Quaternion.Euler(0f, 0f, angle) * Vector3.right * this.UnitSize * 0.8f);
	}

	public void UpdateVisible(bool refresh = false) {
		// Empty cells are deactivated and all their tweens and coroutines stop. Filled cells are
		// rebuilt only when refresh is set.
		gameObject.SetActive(Info.b_empty == false);
		if(Info.b_empty) {
			LeanTween.cancel(gameObject);
			StopAllCoroutines();
		}
		else if(refresh) {
			// Info.SetShieldBlock receives its own current state, then item and image are rebuilt
			// from Info.
			Info.SetShieldBlock(Info.blockShieldState);
			ChangeItemBlock(Info.e_itemIndex);
			ChangeBlockImg();
		}
	}

	public void RemoveDisturb(BlockInfo blockInfo) {
		// The buckler child follows Info.b_buckler before the refresh and the disturb effect.
		bucklerObj.gameObject.SetActive(Info.b_buckler);
		UpdateVisible(true);
		ExplodeDisturbEffect(blockInfo);
	}

	public void ExplodeDisturbEffect(BlockInfo blockInfo) {
		UITopPanel.Instance.MakeExplorerDisturbBlockEffect(blockInfo);
		// Only a block outside a pair whose given info still has a shield wobbles.
		if(Info.b_sameCombine == false && blockInfo.blockShieldState.Equals(ShieldState.None) == false) {
			RubberEffectEnabled(true);
			RubberEffect.ResetToOriginVertex();
			StartCubeTension();
		}
	}

	void ResetNormalBlockSpecialProp() {
		// Clears Info's special flags and hides the buckler and special children.
		Info.ResetNormalBlockSpecialProp();
		
		bucklerObj.gameObject.SetActive(false);
		specialBlock.gameObject.SetActive(false);
	}

	public void ShowFailDisp(int				index,
							BlockInfo			sourceInfo,
							bool				loop) {
		// Takes the shield material of its type and starts from sourceInfo's block on screen. In
		// Normal mode that is the block's world position; in other modes v3_initPos is used as the
		// world point.
		BlockRenderer.material = BlockManager.Instance.ShieldMaterials[Info.i_type];
		
		Vector3 viewportPoint = UICamera.MainCamera.WorldToViewportPoint(Mode != GameMode.Normal ? sourceInfo.v3_initPos :
				sourceInfo.block.transform.position);
		float z						= BlockManager.ViewportZ;
		viewportPoint.z				= z;

		transform.position			= Camera.main.ViewportToWorldPoint(viewportPoint);
		// Starts at 86% of the source block's scale.
		transform.localScale		= sourceInfo.block.transform.localScale * 0.86f;
		transform.localRotation		= Quaternion.identity;

		moveStartPos				= transform.localPosition;

		RubberEffect.ResetToOriginVertex();
		ChangeBlockImg(BlockMakeType.Fail);
		pathStartPos				= transform.localPosition;
		pathPoints					= new Vector3[3];
		pathPoints[0]				= pathStartPos + (Vector3.back * BaseScale);
		// The arc rises 1.5 BaseScale, three times the 0.5 used in MakeNewBlock.
		pathPoints[1]				= pathStartPos + (Vector3.up * BaseScale * 1.5f) + (Vector3.right * 
										((Info.v3_initPos - pathStartPos) * 0.5f).x) + (Vector3.back * BaseScale * 1.0f);
		pathPoints[2]				= Info.v3_initPos;
		
		// Blocks start 0.07 s apart. Duration uses the same capped curve as MakeNewBlock but
		// without the fever or fast cuts.
		float delay					= index * 0.07f;
		float duration				= Mathf.Min(1.0f, GARRONIX.Easing.ReturenEquation(2.0f, 0.6f, 25f, 1f, (float)(Info.GridX * Info.GridY)));
		
		LeanTween.cancel(gameObject);
		
		LeanTween.value(gameObject, 0.0f, 1.0f, duration).setDelay(delay).setOnUpdate(OnUpdateFailDispBlockHandler).setOnComplete(OnCompleteFailDispBlockHandler).setOnCompleteParam(loop);
		// The GameOver face also stops the blink loop.
		ChangeCubeFace(Block.FaceState.GameOver);
		// The reach sound plays once, timed to the first block's arrival.
		if(index == 0) {
			SoundCenter.GetInstance().PlaySound("Sounds/Common/BlockReachSnd", false, 1f, duration + delay);
		}
	}

	public void HideFailDisp() {
		// Stops the fly-in or the ping-pong bob, leaving the block where it is.
		LeanTween.cancel(gameObject);
	}

	public void UpdateGameOverState(bool animate = true) {
		// Tints from white to grey over 0.8 s, or at once when animate is false, and holds the
		// GameOver face.
		if(animate) {
			LeanTween.value(gameObject, 0.0f, 1.0f, 0.8f).setOnUpdate(OnUpdateGameOverStateHandler);
		}
		else {
			OnUpdateGameOverStateHandler(1.0f);
		}
		ChangeCubeFace(Block.FaceState.GameOver);
	}

	public void RestoreNormalState(float duration = 0.8f) {
		// Plays the tint backward from grey to white. The face returns to Normal, but blinking is
		// not restarted here.
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 1.0f, 0.0f, duration).setOnUpdate(OnUpdateGameOverStateHandler);
		ChangeCubeFace(Block.FaceState.Normal);
	}

	void OnUpdateGameOverStateHandler(float value) {
		// At value 0.5 the tint is halfway: rgb 0.65 and alpha 0.95.
		BlockRenderer.material.SetColor("_Color", Color.Lerp(Color.white, gameOverColor, value));
	}

	public void UpdateGameContinueState() {
		// Restores white. The non-lead half of a pair keeps its mesh hidden, since the lead's mesh
		// spans both cells.
		BlockRenderer.material.SetColor("_Color", Color.white);
		if(Info.b_sameCombine && !Info.b_combineLeadBlock) {
			BlockTransform.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	public void DispEndingEffect(	float				duration,
									float				delay,
									Vector3				rotation) {
		// Shrinks to zero with one of two eases picked at random, while turning by rotation on top
		// of the current world Euler angles. Both tweens share duration and delay.
		StopAllCoroutines();
		transform.localPosition = Info.v3_initPos;
		RubberEffectEnabled(false);
		LeanTween.scale(gameObject, Vector3.zero, duration).setDelay(delay).setEase(Random.Range(0, 2) != 0 ? LeanTweenType.easeInOutExpo : LeanTweenType.easeInOutBack);
		Vector3 targetAngles = transform.rotation.eulerAngles + rotation;
		LeanTween.rotate(gameObject, targetAngles, duration).setDelay(delay).setEase(LeanTweenType.easeOutCubic);
	}

	public void DispPreviewBlock(	int					index,
									Vector3				targetRotation,
									bool				immediate) {
		LeanTween.cancel(gameObject);
		// With immediate set, the object is deactivated and only its final position and scale are
		// written. Otherwise it enters from half the layout's width to the left, turned 270
		// degrees about Y at zero scale.
		gameObject.SetActive(immediate == false);
		if(immediate == false) {
			ChangeBlockImg();
			transform.localRotation		= Quaternion.Euler(0f, 270f, 0f);
			transform.localScale		= Vector3.zero;
			transform.localPosition		= Info.v3_initPos + Vector3.left * LayoutManager.Instance.ObjectBounds.size.x * 0.5f;
			float baseDuration			= 0.35f;
			// For index 2, the turn waits 0.36 s and lasts 0.45 s, while the slide waits 0.1 s and
			// lasts 0.41 s.
			LeanTween.rotateLocal(gameObject, targetRotation, baseDuration + (index * 0.05f)).setDelay(index * 0.18f).setEase(LeanTweenType.easeOutBack).setOnStart(OnStartDispPreviewBlockHandler);
			LeanTween.moveLocal(gameObject, Info.v3_initPos, baseDuration + (index * 0.03f)).setDelay(index * 0.05f).setEase(LeanTweenType.easeOutBack);
		}
		else {
			transform.localPosition	= Info.v3_initPos;
			transform.localScale	= BlockOtherUI.PreviewBlockSpacing * Vector3.one;
		}
	}

	public void HidePreviewBlock() {
		// Only empty cells are hidden; filled ones stay active.
		gameObject.SetActive(Info.b_empty == false);
	}

	public void ChangeBlockImg(BlockMakeType makeType = BlockMakeType.Normal) {
		// Only Normal blocks toggle the lock mesh. The toggle runs only when Info.b_lock differs
		// from the mesh's visibility, so repeated calls do not restart the pop-in.
		if(Info.blockMakeType == BlockMakeType.Normal) {
			bool lockVisible = lockMesh.gameObject.activeSelf;
			bool isLock = Info.b_lock;
			if((isLock && lockVisible == false) || (isLock == false && lockVisible != false)) {
				if(isLock) {
					transform.localRotation = Quaternion.identity;
					lockMesh.gameObject.SetActive(true);
					lockMesh.localScale = Vector3.zero;
					LeanTween.scale(lockMesh.gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutBack);
					RubberEffectEnabled(false);
				}
				else {
					lockMesh.gameObject.SetActive(false);
					BlockTransform.localScale = Vector3.one;
					if(Info.IsPossibleTension()) {
						RubberEffectEnabled(true);
					}
				}
			}
		}
		ChangeBlockType(Info.i_type);
	}

	void ChangeBlockType(int blockType) {
		// Blocks flagged new use ShieldMaterials, others BlockMaterials; paired blocks also get
		// the item texture. Any exception, such as a blockType outside the arrays, is logged and
		// not rethrown.
		try {
			if(Info.b_isNew == false) {
				BlockRenderer.material		= BlockManager.Instance.BlockMaterials[blockType];
			}
			else {
				BlockRenderer.material		= BlockManager.Instance.ShieldMaterials[blockType];
			}
			if(Info.b_sameCombine) {
				BlockRenderer.material.SetTexture("_MainTex", BlockManager.Instance.ItemTextures[blockType]);
			}
		}
		catch(System.Exception e) {
			Debug.Log("Exception :" + e.Message);
		}
	}

	int GetEndOfNum(BlockTouchControl.TouchDirection touchDirection) {
		int columns			= BlockManager.Instance.Columns;
		switch(touchDirection) {
		case BlockTouchControl.TouchDirection.Left:
			return columns - Info.i_moveBlockCnt - Info.GridX;
		case BlockTouchControl.TouchDirection.Down:
			return columns - Info.i_moveBlockCnt - Info.GridY;
		case BlockTouchControl.TouchDirection.Right:
			return Info.GridX - Info.i_moveBlockCnt;
		case BlockTouchControl.TouchDirection.Up:
			return Info.GridY - Info.i_moveBlockCnt;
		}
		return 0;
	}

	bool IsRestrictBlock() {
		// Locked or shielded blocks count as restricted and keep their rubber vertices.
		return Info.b_lock || !Info.blockShieldState.Equals(ShieldState.None);
	}

	public void ResetRubberBlocksEffect() {
		if(IsRestrictBlock() == false) {
			RubberEffect.ResetToOriginVertex();
		}
	}

	public void DisableNewProp() {
		// Clears the new flag and re-skins with the normal material for the current type.
		Info.b_isNew				= false;
		ChangeBlockType(Info.i_type);
	}

	void PlayBlockRollingSnd() {
		// Invoked by name from MoveBlock's InvokeRepeating and cancelled by name, so the name must
		// match both strings.
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NewBlockReachSnd", false, 0.3f);
	}

	public override string ToString() {
		// Grid position as "x,y"; GridX 3 and GridY 5 give "3,5".
		return string.Format("{0},{1}", Info.GridX, Info.GridY);
	}

	public string ToStringCompact() {
		// Delegates to Info's own ToString.
		return Info.ToString();
	}
}
