/*
 * Runs one player's square block board. It builds the grid, slides blocks in a touch direction,
 * explodes connected same-type groups, spawns each next batch, and drives the item, fail,
 * game-over and ending effects. OnCompleteBlockMoveHandler is the public end-of-move entry: it
 * fills crashBlockGroups through CheckSameBlock and starts ExplorerBlock, and AfterExplorerBlock
 * then leads on to MakeNewBlock. The completion handlers return play to WaitingInput, and each
 * entry into that state snapshots the board for rollback. Every search shares the row-major blocks
 * array (index y * columnCount + x) and its b_mark flags. GameStart must run SetInit before
 * anything else touches blocks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

public class BlockManager : EventDispatcher, IFeverHost
{
		/// <summary>
		/// Set in Awake. A second Awake shows a message and then replaces the earlier instance.
		/// </summary>
		public static BlockManager Instance;
		/// <summary>
		/// Seconds per group step in explosion timing. ExplorerBlock adds groupIndex *
		/// ExplodeInterval * 0.4 to each block's delay and also passes this value on to
		/// BlockInfo.ExplorerBlock.
		/// </summary>
		public float ExplodeInterval = 0.2f; 
		/// <summary>
		/// Seconds between blocks within one group. With the defaults, block 3 of group 2 waits 3 *
		/// 0.08 + 2 * 0.2 * 0.4 = 0.40 s.
		/// </summary>
		public float explodeStagger = 0.08f;
		
		/// <summary>
		/// True only until the first GameStart finishes. That first start gives every start motion
		/// an extra 0.1 s delay; later starts add none.
		/// </summary>
		bool isFirstStart = true;
		/// <summary>
		/// Start-motion entries with an index below this value, the first five, are told to play
		/// the fast motion.
		/// </summary>
		int fastStartMotionCount = 5;
		
		/// <summary>
		/// Length in seconds of the flicker loop in ExecRemoveDisturbEffect. electricWait is the
		/// pause after the lines appear and before they move to the electric layer.
		/// </summary>
		float electricDuration = 0.9f;
		float electricWait = 0.2f;
		/// <summary>
		/// Seconds the same-colour effect spends spiralling its sprite and easing the emit points
		/// out to the target blocks.
		/// </summary>
		float easeDuration = 0.8f;
		/// <summary>
		/// Set in SetInit as 98 percent of the board width divided by the column count. For
		/// example, a touch panel 10 units wide on a 7-column board gives 9.8 / 7 = 1.4, and
		/// BlockStep becomes 1.358. Static, so it reflects the latest SetInit.
		/// </summary>
		public static float BlockSize;
		public static float BlockStep;
		/// <summary>
		/// Viewport depth of the block plane as seen by the main camera, measured in MakeBlock.
		/// </summary>
		public static float ViewportZ;
    
		/// <summary>
		/// Both counts come from PlayerSettings TileSize in SetInit, so the board is always square.
		/// </summary>
		int columnCount;
		int rowCount;
		// widthtile 
		public int Columns {
				get { return columnCount; }
		}
		// heightile 
		public int Rows {
				get { return rowCount; }
		}

		/// <summary>
		/// Set only through SetIgnoreCheckBlockState. When true, OnCompleteBlockMoveHandler skips
		/// CheckSameBlock and explodes whatever crashBlockGroups already holds.
		/// </summary>
		public bool IsIgnoreCheckBlock {
				get { return ignoreCheckBlock; }
		}

		/// <summary>
		/// When true, MakeNewBlock without isForce spawns nothing and goes straight to
		/// OnCompleteMakeNewBlockHandler.
		/// </summary>
		public bool IsIgnoreMakeNewBlock {
				get { return ignoreMakeNewBlock; }
		}

		public bool IsDisturbEffectRunning {
				get { return isDisturbEffectRunning; }
		}

		public bool IsSamecolorRunning {
				get { return isSamecolorRunning; }
		}

		public bool IsOnlineMode {
				get { return isOnlineMode; }
		}

		/// <summary>
		/// Gates every packet this class sends: it requires online play while JellyGoMode has no
		/// active stage.
		/// </summary>
		public bool IsOnlineOwnerMode {
				get { return isOnlineMode && !JellyGoMode.IsStageActive; }
		}

		public float ElectricWait {
				get { return electricWait; }
		}

		public float EaseDuration {
				get { return easeDuration; }
		}

		/// <summary>
		/// Returns the live array, so callers see later refills made by GetMakeNewBlockType and
		/// MakeNewBlockType.
		/// </summary>
		public int[] NewBlockTypeArray {
				get { return newBlockTypes; }
		}

		public Bounds BoardBounds {
				get { return boardBounds; }
		}

		public BlockInfo[] BlockArray {
				get { return blocks; }
				// A null assignment only shows a message and keeps the current array.
				set {
						if (value == null)
								MessageBox.GetInstance ().ShowMessage ("BlockManager>>_ablocks value is null ! ");
						else
								blocks = value;
				}
		}

		public List<BlockInfo[]> CrashBlockGroups {
				get { return crashBlockGroups; }
		}
		
		/// <summary>
		/// GameStart clears this when the tile size changes, so SetInit rebuilds the geometry for
		/// the new size.
		/// </summary>
		bool isInitialized;
		/// <summary>
		/// Set by StartSameAdjoinColorBlock. AfterExplorerBlock consumes it to skip the clean-board
		/// check for that turn, and IsDragPossible refuses drags while it is set if asked to.
		/// </summary>
		bool isSameColorItemActive;
		/// <summary>
		/// Set when a level-up removal is requested. The next change into WaitingInput restarts
		/// ExecRemoveOneGroupBlockByLevelUp, which clears the flag.
		/// </summary>
		bool isLevelUpRemovePending;
		bool ignoreCheckBlock;
		bool ignoreMakeNewBlock;
		bool isDisturbEffectRunning;
		bool isSamecolorRunning;
		bool isOnlineMode;
		/// <summary>
		/// Prevents a second clean bonus from starting until the player confirms the first message.
		/// </summary>
		bool isCleanBonusShowing;
    
		/// <summary>
		/// blockLayer is the layer index given to block objects; the two masks are bit masks built
		/// by shifting layer indices.
		/// </summary>
		int blockLayer;
		public int BlockLayerMask;
		int bgPanelLayerMask;
    
		float boardWidth;
		/// <summary>
		/// Centre of the top-left cell in board space, set by MakeBlock. Row 0 is the top row and
		/// column 0 the leftmost.
		/// </summary>
		float startPosX;
		float startPosY;
    	
    		int[] moveDirX = new int[]{ 0, 1, 0, -1 };
    		int[] moveDirY = new int[]{ -1, 0, 1, 0 };
    		/// <summary>
    		/// Neighbour offsets used by every flood fill, in the order left, up, right, down; row
    		/// numbers grow downwards.
    		/// </summary>
    		int[] adjoinDirX = new int[]{ -1, 0, 1, 0 };
    		int[] adjoinDirY = new int[]{ 0, -1, 0, 1 };
    		/// <summary>
    		/// Counts of blocks to spawn per turn, cycled by patternIndex and feverPatternIndex.
    		/// Both are reloaded from config each time GetMakeNewBlockType runs.
    		/// </summary>
    		int[] normalPattern;
    		int[] feverPattern;
    		/// <summary>
    		/// Types for the next spawn. Its length is the largest count in any pattern, so every
    		/// pattern's count fits.
    		/// </summary>
    		int[] newBlockTypes;

		public ProcessState ProcessStateProp {
				get { return processState; }
				private set { processState = value; }
		}
		
		/// <summary>
		/// Position in normalPattern. The GameStartMotion state sets it to 0, and MakeNewBlockType
		/// advances it by one, modulo the pattern length, before each spawn.
		/// </summary>
		private int patternIndex;
		private int feverPatternIndex;
		/// <summary>
		/// Number of blocks to place in the next MakeNewBlock, taken from the current pattern entry
		/// or from the tutorial.
		/// </summary>
		int newMakeBlockCount;
		int comboCount;

		public GameObject BlockRoot;
		public GameObject FailDispRoot;
		public GameObject BlockPrefab;
		public GameObject EffectPrefab;  
		public ParticleObj_Garronix CrashParticle;
		public ParticleObj_Garronix CombineParticle;
		public ParticleObj_Garronix WarnParticle;
		public ParticleObj_Garronix FailParticle;
		public ParticleObj_Garronix GameOverParticle;
		public ParticleObj_Garronix ClearParticle;
		public ParticleObj_Garronix BonusParticle;
		public ParticleObj_Garronix AngelParticle;
		public ParticleObj_Garronix TensionParticle;
    
		public GameObject ElectricRoot;
		public ElectricLine ElectricLinePrefab;
		public GameObject ElectricEndPrefab;
		
		List<Transform> electricEmits;
		List<Transform> electricEndPoints;
		public Color[] ElectricColors;
		public Camera ElectricCamera;
		public Light ElectricLight;
		private AudioSource electricSound;
		[HideInInspector]
		public AudioSource SoundSource;
    
		public BlockTouchControl TouchControl;
		public BlockOtherUI OtherUI;
		public BlockItemManager ItemManager;
		public TimeGageUI TimeGage;
	
		[HideInInspector]
		public Material BlockMaterial;
		public Material DiamondMaterial;
		public Material ShieldMaterial;
		public Color ElectricStartColor;
		public Color ElectricEndColor;

		public Color[] CombineColors;
		public Color[] FlashColors;
		public Color[] RubberColors;
		public Material[] BlockMaterials;
		public Material[] ShieldMaterials;
		public Texture[] BlockTextures;
		public Texture[] ItemTextures;
		public Texture ShieldTexture;
		public Material[] LockMaterials;
		public Texture[] BucklerTextures;
		public Texture[] DisturbTextures;
		public Texture LockTexture;
		public Color[] PreviewColors;
		public Mesh BlockMesh;
		public Mesh ShieldMesh;
		public Mesh LockMesh;
  		public Renderer[] BlockRenderers;

		Bounds boardBounds;
		/// <summary>
		/// The board in row-major order: cell (x, y) is blocks[y * columnCount + x].
		/// </summary>
		BlockInfo[] blocks;
		/// <summary>
		/// Cells a failed spawn tried to fill. They are kept so that continuing or ending the game
		/// can fill them with the previewed types.
		/// </summary>
		BlockInfo[] failDispRefBlocks;
		BlockInfo[] spareBlocks;
		/// <summary>
		/// Five pooled display blocks shown over the board when a spawn fails, created on first
		/// use.
		/// </summary>
		BlockInfo[] failDispBlocks;
		
		/// <summary>
		/// Destination cells of the last move, filled by SwapMoveBlock.
		/// </summary>
		List<BlockInfo> moveBlocks;
		/// <summary>
		/// Groups the next ExplorerBlock run will explode. CheckSameBlock, UseItem_RemoveTwoLine
		/// and UseItem_RemoveDistrub replace this list.
		/// </summary>
		List<BlockInfo[]> crashBlockGroups;
		public BlockTouchControl.TouchDirection touchDirection;

		Vector3 leftEndingAngle;
		Vector3 rightEndingAngle;
		public static string ChangeProcessStateEvent = "changeProcessState"; 
		public static string CompleteGameStartMotionEvent = "completeGameStartMotion";
		public static string RejectBlockMoveSlideEvent = "rejectBlockMoveSlide";
		public static string RejectBlockMoveSlideForTiltEvent = "rejectBlockMoveSlideForTilt";
		public static string CompleteNewMakeBlockEvent = "completeNewMakeBlock";
		public static string NotingCrashBlockEvent = "notingCrashBlock";
		public static string CompleteDispEndingBlockEvent = "completeDispEndingBlock";
		public static string CleanGameBlockEvent = "cleanGameBlock";
  
		Quaternion rightRotation;

		/// <summary>
		/// Keeps the last two board snapshots together with their pattern position, spawn count and
		/// next types. A restore takes the board from the older snapshot but the index pair and
		/// types from the newer one, then empties every list, so a second rollback needs two fresh
		/// snapshots.
		/// </summary>
		class RollbackCache
		{
				public List<BlockInfo[]> blockCaches;
				public List<int[]> indexCaches;
				public List<int[]> typeCaches;
		  
				public RollbackCache ()
				{
						blockCaches = new List<BlockInfo[]> ();
						indexCaches = new List<int[]> ();
						typeCaches = new List<int[]> ();
				}

				/// <summary>
				/// Deep-clones every cell through BlockInfo.Clone and copies the types array, so
				/// later play leaves the snapshot unchanged. Each list then drops its oldest entry
				/// beyond two: after snapshots A, B and C, only B and C remain.
				/// </summary>
				public void CacheData (BlockInfo[] sourceBlocks, int patternIndex, int newMakeBlockCount, int[] newBlockTypes)
				{
						BlockInfo[] modules = new BlockInfo[sourceBlocks.Length];			  	
						int i;
						for (i=0; i< sourceBlocks.Length; i++) {
								modules [i] = sourceBlocks [i].Clone ();
						}
						
						blockCaches.Add (modules);
						if (blockCaches.Count > 2)
								blockCaches.RemoveAt (0);
						
						indexCaches.Add (new int[] { 
								patternIndex,
								newMakeBlockCount
						});
						
						if (indexCaches.Count > 2)
								indexCaches.RemoveAt (0);

						int[] modules3 = new int[newBlockTypes.Length];
						System.Array.Copy (newBlockTypes, modules3, newBlockTypes.Length);
						typeCaches.Add (modules3);
						
						if (typeCaches.Count > 2)
								typeCaches.RemoveAt (0);
				}
		  
				/// <summary>
				/// Reads First and Last without checking the counts, so callers check
				/// IsPossibleRollbackInfo before calling.
				/// </summary>
				public BlockInfo[] Rollback (out int[] indexInfo, out int[] blockTypes)
				{
						BlockInfo[] modules = blockCaches.First ();
						blockCaches.Clear ();

						indexInfo = indexCaches.Last ();
						blockTypes = typeCaches.Last ();

						indexCaches.Clear ();
						typeCaches.Clear ();
						return modules;
				}
		  
				public void ResetCacheData ()
				{
						blockCaches.Clear ();
						indexCaches.Clear ();
						typeCaches.Clear ();
				}
		  
				/// <summary>
				/// Copies an item index applied after the latest snapshot into the matching cell of
				/// the newest snapshot, found by grid coordinates. With no snapshot it does
				/// nothing.
				/// </summary>
				public void ApplySpecialItem (BlockInfo itemBlock)
				{
						BlockInfo[] modules = ((blockCaches.Count <= 0) ? null : blockCaches.Last ());

						if (modules != null) {
								BlockInfo cached = Array.Find (modules, (BlockInfo b) => {
										return b.GridX.Equals (itemBlock.GridX) && b.GridY.Equals (itemBlock.GridY);
								} );
			    				
								if (cached != null)
										cached.e_itemIndex = itemBlock.e_itemIndex;
						}
				}
		}

		/// <summary>
		/// One candidate for the two-line item. Axis "y" means rows LineIndex and LineIndex + 1,
		/// "x" means those two columns, and Blocks holds their visible, non-new cells.
		/// </summary>
		public struct CrashGroupCandidate
		{
				public string Axis;
				public int LineIndex;
				public List<BlockInfo> Blocks;

				public CrashGroupCandidate (string axis, int lineIndex, List<BlockInfo> blocks)
				{
						Axis = axis;
						LineIndex = lineIndex;
						Blocks = blocks;
				}
		}
		
		RollbackCache rollbackCache;
		List<ElectricLine> electricLines;

		
		/// <summary>
		/// Steps of the turn cycle. Members written as "= Name" share that member's value, so the
		/// switch in ChangeProcessState and every comparison treat them as the same state.
		/// </summary>
		public enum ProcessState
		{
				Idle,
				GameStartMotion,
				WaitingInput,
				BlockMoving,
				CheckingBlocks,
				NewBlockReady,
				NewBlockMaking,
				CompleteMove,
				FailDisplay,
				GameOverCheck,
				RemoveTwoLine,
				LevelUpRemoving,
				Paused,
				Rollback2,
				MakeNewBlockCheck,
				Ending,
				Standby = WaitingInput,
				StandBy = GameStartMotion,
				BJOCKMPAINA = WaitingInput,
				TurnConsumed = CompleteMove,
				Crashing = CheckingBlocks,
				Dropping = MakeNewBlockCheck,
				CarryIn = NewBlockMaking,
				ONDHBHBKPEC,
		}
		
		private ProcessState processState;
		/////////////////////////////////////////////
    
		void Awake ()
		{
				// Casting a UnityEngine.Object to bool gives false for a destroyed instance, so
				// only a live earlier manager triggers the message; this instance becomes Instance
				// either way.
				if ((bool)Instance)
						MessageBox.GetInstance ().ShowMessage ("BlockManager>Awake Exception instance is not null ! ");

				Instance = this;
		}
    
		void Start ()
		{
				// The electric camera and light stay off until an electric effect turns them on.
				ElectricCamera.enabled = false;
				ElectricLight.enabled = false;
	
				rightRotation = Quaternion.FromToRotation (Vector3.forward, Vector3.right);
				// Registers the state, touch, timeout and item listeners, at most once.
				AddEvent ();
		}

		/// <summary>
		/// Builds the board geometry from the touch control's transform: its position and local
		/// scale define boardBounds, and 98 percent of the width is shared equally among the
		/// columns. Runs once per tile size. Layer lookups, pattern loading, the block material,
		/// the rollback cache and the effect pools are also set up here.
		/// </summary>
		void SetInit ()
		{
				if (isInitialized)
						return;
		
				isInitialized = true;
				moveBlocks = new List<BlockInfo> ();
				crashBlockGroups = new List<BlockInfo[]> ();
		
				Transform transform = BlockTouchControl.Instance.transform;
				boardBounds = new Bounds (transform.position, transform.localScale);
				columnCount = PlayerSettings.GetInstance ().TileSize;
				rowCount = columnCount;
				boardWidth = boardBounds.size.x * 0.98f;
				BlockSize = boardWidth / columnCount;
				BlockStep = BlockSize * 0.97f;
				isSameColorItemActive = false;
				isLevelUpRemovePending = false;
				
				blockLayer = LayerMask.NameToLayer ("BlockLayer");
				BlockLayerMask = 1 << LayerMask.NameToLayer ("BlockLayer");
				bgPanelLayerMask = 1 << LayerMask.NameToLayer ("BlockBGPanelLayer");

				leftEndingAngle = Quaternion.FromToRotation (Vector3.forward, Vector3.left).eulerAngles;
				rightEndingAngle = Quaternion.FromToRotation (Vector3.forward, Vector3.right).eulerAngles;
				// Also loads normalPattern and feverPattern, which
				// ChangeProcessState(GameStartMotion) reads later.
				newBlockTypes = GetMakeNewBlockType ();
		
				Shader shader = Shader.Find ("Garronix/BlockDiamond");
				BlockMaterial = new Material (shader);
				ElectricRoot.SetActive (false);
				
				// Places the fail display at the board's position so its blocks line up with the
				// cells.
				FailDispRoot.transform.position = BlockRoot.transform.position;
				OtherUI.SetInit ();
		
				rollbackCache = new RollbackCache ();

				if (SoundSource == null)
						SoundSource = gameObject.AddComponent<AudioSource> ();

				// Scales each preview renderer to the size of one block.
				Vector3 scale = Vector3.one * BlockSize;
				for (int i = 0, max = BlockRenderers.Length; i < max; i++) {
						BlockRenderers [i].transform.localScale = scale;		
				}

				electricLines = new List<ElectricLine> ();
				electricEmits = new List<Transform> ();
				electricEndPoints = new List<Transform> ();

		}
    
		/// <summary>
		/// Starts a round. A changed tile size destroys the old block objects, forcing SetInit and
		/// MakeBlock to rebuild. The board is then reset, rollback snapshots are dropped and the
		/// state goes to Idle. GetShowForceAry supplies (cell index, type) pairs, each played as a
		/// start motion with the last one flagged as final. In owner mode the pairs are also sent
		/// 0.1 s later.
		/// </summary>
		public void GameStart ()
		{
	  
				int modules = PlayerSettings.GetInstance ().TileSize;
				if (!modules.Equals (columnCount)) {
						isInitialized = false;
			
						if (blocks != null)
								for (int i = 0; i < blocks.Length; i++)
										Destroy (blocks [i].block.gameObject);

						blocks = null;
				}
		
				if (!isInitialized)
						SetInit ();
		
				isOnlineMode = MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online;
				ResetBlock ();
				ResetCacheData ();
	 
				ChangeProcessState (ProcessState.Idle);
	  
				isSameColorItemActive = false;	
				isDisturbEffectRunning = false;
				isSamecolorRunning = false;
		
				isCleanBonusShowing = false;
				comboCount = 0;
		
				// The 0.1 s delay applies only to the first start of the session.
				float motionDelay = ((isFirstStart) ? 0.1f : 0.0f);
		
				List<int[]> forceList = GetShowForceAry ();
				for (int n=0; n<forceList.Count; n++) {
						blocks [forceList [n] [0]].PlayStartMotion (forceList [n] [1], (n < fastStartMotionCount), n, (n == forceList.Count - 1), motionDelay);
				}
		
				if (IsOnlineOwnerMode) {
						StartCoroutine (SendPacketDelay (0.1f, 4, MultiplayModule.GetInstance ().ConvertToByte (forceList)));
				}     

				// Reset for the new round. ChangeProcessState(GameStartMotion) later sets
				// patternIndex to 0 and takes the spawn count from that entry, before
				// MakeNewBlockType advances it.
				patternIndex = feverPatternIndex = -1; 
				
				HideFailDispBlock ();
				isFirstStart = false;
		}
    
		/// <summary>
		/// Resets the block.
		/// </summary>
		public void ResetBlock ()
		{
				// Also reloads the spawn patterns. Needs SetInit to have created moveBlocks and
				// crashBlockGroups. Blocks are created on the first call and afterwards reset in
				// place.
				newBlockTypes = GetMakeNewBlockType ();
		
				moveBlocks.Clear ();
				crashBlockGroups.Clear ();
		
				if (blocks == null)
						MakeBlock ();
		
				foreach (BlockInfo ProductModule in blocks) {
						ProductModule.Reset ();
						ProductModule.block.ResetProp ();
				}

				TouchControl.ResetBlock (BlockSize);
				// No spawn has failed yet in the new round.
				failDispRefBlocks = null;
		}
    
		/// <summary>
		/// Makes the block.
		/// </summary>
		void MakeBlock ()
		{
				// Creates one block object per cell, row by row. Inside the loops i is the row and
				// y is the column, so the object is named "column_row" and index equals i *
				// columnCount + y. With boardWidth 9.8 and BlockSize 1.4, startPosX is -4.2,
				// startPosY is 4.2, and column 2 of row 1 sits at (-1.4, 2.8, -0.7). The objects
				// start at local zero; the cell position is passed to BlockInfo.
				blocks = new BlockInfo[columnCount * rowCount];

				Vector3 blockPos = Vector3.zero;
				Vector2 blockScale = new Vector2 (BlockSize, BlockSize);
				startPosX = -boardWidth * 0.5f + BlockSize * 0.5f;
				startPosY = boardWidth * 0.5f - BlockSize * 0.5f;
				int index = 0;

				GameObject blockObj;
				Block blockComp;
				Transform blockTrans;
				Transform pd = BlockRoot.transform;
				// Half a block along negative z; ViewportZ is measured at this depth.
				float z = -BlockSize * 0.5f;
				ViewportZ = Camera.main.WorldToViewportPoint (pd.position + new Vector3 (0, 0, z)).z;
				for (int i=0; i<rowCount; i++) {
						for (int y=0; y<columnCount; y++) {
								blockPos.Set (startPosX + y * BlockSize, startPosY - (i * BlockSize), z);

								blockObj = Instantiate (BlockPrefab) as GameObject;
								blockTrans = blockObj.transform;
								blockTrans.parent = pd;
								blockTrans.localRotation = Quaternion.identity;
								blockTrans.localScale = Vector3.one;
								blockTrans.localPosition = Vector3.zero;
								blockObj.name = y + "_" + i;
								blockObj.layer = blockLayer;
								blockComp = blockObj.AddComponent <Block> ();
								blocks [index] = new BlockInfo (index, y, i, BlockMakeType.OKHDAGNGBHJ, blockPos, blockComp, pd, false);
								blockComp.SetBlock (blocks [index]);
								index++;
						}
		}
		}
    
		/// <summary>
		/// Caches the rollback info.
		/// </summary>
		public void CacheRollbackInfo ()
		{
				// Also snapshots OtherUI state, so the board and the UI roll back together.
				rollbackCache.CacheData (blocks, patternIndex, newMakeBlockCount, newBlockTypes);
				OtherUI.CacheRollbackInfo ();
		}
		
		/// <summary>
		/// Rollbacks the block info.
		/// </summary>
		public void Rollback ()
		{
				// Enters Rollback2 before restoring the cells. Each current cell is rolled back to
				// its cached twin, and the last cell that is visible in the snapshot gets the
				// final flag. The counter passed along only advances past cells visible before or
				// after the rollback: cells (empty both times, visible, ...) get 0, 0, 1 and so
				// on. If the snapshot has no visible cell, only a message is shown, but the
				// patterns and OtherUI are still restored.
				ChangeProcessState (ProcessState.Rollback2);
	  
				int[] modules;
				BlockInfo[] cachedBlocks = rollbackCache.Rollback (out modules, out newBlockTypes);
				patternIndex = modules [0];
				newMakeBlockCount = modules [1];
	  
				int index = Array.FindLastIndex (cachedBlocks, b => !b.b_empty);
				if (index != -1) {
						int i = 0;
						for (int j=0; j<blocks.Length; j++) {
								blocks [j].RollbackBlock (cachedBlocks [j], j == index, i);		
								if (!blocks [j].b_empty || !cachedBlocks [j].b_empty)
										i++;
						}
				} else {
						MessageBox.GetInstance ().ShowMessage ("BlockManager>Rollback exception not find show block !");
				}

				Instance.OtherUI.Rollback ();
		}
		
		/// <summary>
		/// Resets the cache data.
		/// </summary>
		public void ResetCacheData ()
		{
				rollbackCache.ResetCacheData ();
		}
		
		/// <summary>
		/// Check rollback info.
		/// </summary>
		/// <returns><c>true</c> rollback is possible, otherwise, <c>false</c>.</returns>
		public bool IsPossibleRollbackInfo ()
		{
				// True once two snapshots exist, since Rollback restores the older one.
				return (rollbackCache.blockCaches.Count > 1);
		}
    
		/// <summary>
		/// Changes the state of the process.
		/// </summary>
		/// <param name="state">State.</param>
		public void ChangeProcessState (ProcessState state, string eventName = null)
		{
				// Stores the new state, runs that state's side effects, then dispatches
				// ChangeProcessStateEvent with the new state, the previous state and the optional
				// event name. Listeners therefore see the side effects already done. Every entry
				// into WaitingInput takes a rollback snapshot and turns colliders off, and also
				// restarts a pending level-up removal by name.
				ProcessState prevState = ProcessStateProp;
				ProcessStateProp = state;
				
				if (ProcessStateProp == ProcessState.WaitingInput && isLevelUpRemovePending) {
						StopCoroutine ("ExecRemoveOneGroupBlockByLevelUp");
						StartCoroutine ("ExecRemoveOneGroupBlockByLevelUp");
				}
				
				switch (state) {
				case ProcessState.GameStartMotion:
						{
								patternIndex = 0;
								// Opens the round on the first normal pattern entry and snapshots
								// it, before WaitingInput adds a second snapshot.
								newMakeBlockCount = normalPattern [patternIndex];
								CacheRollbackInfo ();
								break;
						}

				case ProcessState.WaitingInput:
						CacheRollbackInfo ();
						UpdateBlockColliderForceEnabled (false);
						break;
		  
				case ProcessState.BlockMoving:
						break;
		 
				case ProcessState.CheckingBlocks:
						break;
		 
				case ProcessState.NewBlockReady:
						{
								int n = 0;
								int max = blocks.Length;
								for (; n<max; n++) {
										// Drops the buckler state on every visible buckler block
										// once the new blocks are ready.
										BlockInfo module = blocks [n];

										if (!module.b_empty && module.b_buckler)
												module.ChangeBucklerState (false);
								}
								
								break;
						}
		 
				case ProcessState.NewBlockMaking:
						UpdateBlockColliderForceEnabled (false);
						break;
				}
 
				DispatchEvent (new BlockStateEvent (
						ChangeProcessStateEvent,
						ProcessStateProp,
						prevState,
						eventName
				)
				);
		}
    
		/// <summary>
		/// Checks the same block.
		/// </summary>
		public List<BlockInfo[]> CheckSameBlock (int matchCount, bool checkOnly = false, BlockInfo[] source = null)
		{
				// Finds groups of at least matchCount connected cells. The marks are cleared, then
				// each explodable cell in row-major order starts a flood fill. Groups that are too
				// small are discarded, and their blocks with item index 0 are unmarked so they can
				// still join another group. For example, with matchCount 3, two touching cells of
				// one type are dropped and three are kept. With checkOnly, crashBlockGroups is
				// left unchanged and only the return value holds the result.
				if (source == null)
						source = blocks;
		  
				int i;
				for (i=0; i<source.Length; i++) {
						source [i].b_mark = false;
				}
		  
				List<BlockInfo[]> groupList = new List<BlockInfo[]> ();
				List<BlockInfo> adjoinList = new List<BlockInfo> ();
				
				BlockInfo statcode;
				for (int y=0; y<rowCount; y++) {
						for (int x=0; x < columnCount; x++) {
								statcode = source [y * columnCount + x];

								if (!statcode.IsPossibleExplose ())
										continue;
				  
								adjoinList.Clear ();
								ChkAdjoinBlock (x, y, statcode.i_type, ref adjoinList, source);
				  
								if (adjoinList.Count >= matchCount) {
										groupList.Add (adjoinList.ToArray ());
								} else {
										adjoinList.ForEach (b => {
												if ((int)b.e_itemIndex == 0)
														b.b_mark = false;
										}
			 								 );
								}
						}
				}
		  
				if (!checkOnly)
						crashBlockGroups = groupList;

				return groupList;
		}
	
		/// <summary>
		/// Chks the adjoin block.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="type">Type.</param>
		public void ChkAdjoinBlock (int x, int y, int type, ref List<BlockInfo> result, BlockInfo[] source, bool skipNew = false)
		{
				// Depth-first fill from (x, y) into result, marking each cell it adds. A neighbour
				// joins if IsPossibleExplose allows it and it has the same type or item index 0.
				// skipNew only applies to the starting cell, because the recursive calls use the
				// default. Recursion depth can reach the cell count.
				BlockInfo statcode = source [y * columnCount + x];
				if (skipNew && statcode.b_isNew)
						return;
		   			
				statcode.b_mark = true;
				result.Add (statcode);
		
				int nextX, nextY;
				for (int i = 0; i < adjoinDirX.Length; i ++) {
						nextX = x + adjoinDirX [i];
						nextY = y + adjoinDirY [i];
						if (nextX >= 0 && nextX < columnCount && nextY >= 0 && nextY < rowCount) {
								statcode = source [nextY * columnCount + nextX];
								if (statcode != null && statcode.IsPossibleExplose ()) {
										if (statcode.i_type == type || (int)statcode.e_itemIndex == 0) {
												ChkAdjoinBlock (nextX, nextY, type, ref result, source);
										}
								}
						}
				}				
		}
    
		/// <summary>
		/// Checks the same combine block.
		/// </summary>
		void CheckSameCombineBlock ()
		{
		  
				// Builds one two-block group for each lead cell of a combined pair that has a
				// partner, skipping new cells and cells already taken. The result replaces
				// crashBlockGroups.
				int n;
				for (n=0; n < blocks.Length; n++) {
						blocks [n].b_mark = false;
				}
		  
				crashBlockGroups = new List<BlockInfo[]> ();
		  
				BlockInfo leadBlock = null;
				BlockInfo otherBlock = null;
				
				for (int y=0; y<rowCount; y++) {
						for (int x=0; x<columnCount; x++) {
								leadBlock = blocks [y * columnCount + x];
								if (leadBlock.b_mark || !leadBlock.b_sameCombine || !leadBlock.b_combineLeadBlock || leadBlock.b_isNew)
										continue;
			 	  
								otherBlock = leadBlock.combineOtherBlock.Info;
								if (otherBlock == null)
										continue;
				    	
								crashBlockGroups.Add (new BlockInfo[] { leadBlock, otherBlock });
								
								leadBlock.b_mark = true;
								otherBlock.b_mark = true;
						}
				}
		}

		/// <summary>
		/// Splits all empty cells into connected regions using four-way adjacency. Marking puts
		/// each empty cell in exactly one region; for example, an empty row and an empty cell below
		/// it form one region.
		/// </summary>
		public List<BlockInfo[]> CheckEmptySameBlock ()
		{
		  
				int n;
				for (n=0; n < blocks.Length; n++) {
						blocks [n].b_mark = false;
				}
		  
				List<BlockInfo[]> groupList = new List<BlockInfo[]> ();
				List<BlockInfo> adjoinList = new List<BlockInfo> ();
		  
				BlockInfo statcode;
				for (int y=0; y<rowCount; y++) {
						for (int x=0; x<columnCount; x++) {
								statcode = blocks [y * columnCount + x];
				    	
								if (statcode.b_mark || !statcode.b_empty)
										continue;
				    	
								adjoinList.Clear ();
								ChkAdjoinEmptyBlock (x, y, statcode.i_type, ref adjoinList);			
				    	
								if (adjoinList.Count >= 1) {
										groupList.Add (adjoinList.ToArray ());
								}
						}
				}
				
				return groupList;
		}
    
		void ChkAdjoinEmptyBlock (int x, int y, int type, ref List<BlockInfo> result)
		{
				BlockInfo statcode = blocks [y * columnCount + x];
				statcode.b_mark = true;
				result.Add (statcode);
		
				int nextX, nextY;
				
				for (int i = 0; i < adjoinDirX.Length; i++) {
						nextX = x + adjoinDirX [i];
						nextY = y + adjoinDirY [i];
						if (nextX >= 0 && nextX < columnCount && nextY >= 0 && nextY < rowCount) {
								statcode = blocks [nextY * columnCount + nextX];
								if (!statcode.b_mark && statcode.b_empty)
										ChkAdjoinEmptyBlock (nextX, nextY, type, ref result);
						}
				}	
		}
    
		/// <summary>
		/// Explodes crashBlockGroups in stages. Jokers first show their colour and get 0.3 s. Every
		/// block then plays a pre-explode effect staggered by group, after which jellybeans,
		/// explosions and combo sounds are scheduled and one BlockCrashEvent reports the turn. With
		/// no groups it waits 0.2 s, reports NotingCrashBlockEvent and continues through
		/// AfterExplorerBlock. The field is read again after each yield, so replacing it mid-run
		/// changes what explodes.
		/// </summary>
		IEnumerator ExplorerBlock (bool playComboSound)
		{

				if (crashBlockGroups != null && crashBlockGroups.Count > 0) {

						bool hasJoker = false;
						float jokerWait = 0.3f;
						int i;
						for (i=0; i<crashBlockGroups.Count; i++) {
								BlockInfo[] group = crashBlockGroups [i];
				     
								int j;
								for (j=0; j<group.Length; j++) {
										BlockInfo groupBlock = group [j];
				     
										// A joker explodes as the colour of the first non-joker
										// block in its group; a group made only of jokers keeps
										// the joker's own type.
										if (groupBlock.e_itemIndex == SpecialItemType.AJNGFBGDHHA) {
												hasJoker = true;
												BlockInfo colorBlock = Array.Find (crashBlockGroups [i], (BlockInfo b) => {
														return b.e_itemIndex != SpecialItemType.AJNGFBGDHHA;
												});
												int jokerType = colorBlock != null ? colorBlock.i_type : groupBlock.i_type;

												groupBlock.block.ApplyJokerEffectPreExplode (
														jokerWait, 
														jokerType
												);
										}
								}
						}
			 			
						if (hasJoker) {
								yield return new WaitForSeconds (jokerWait);
						}

						float preExplodeTime = 0.26f;
						float preExplodeDelay = 0.13f;
						float groupStep = 0.05f;
						// Extra wait so the last group's delayed pre-explode finishes: with 3
						// groups the coroutine waits 0.26 + 0.13 + 3 * 0.05 = 0.54 s.
						float groupDelay = (float)crashBlockGroups.Count * groupStep;

						crashBlockGroups.ForEach ((BlockInfo[] group) => {
								Array.ForEach (group, (BlockInfo groupBlock) => {
										// IndexOf gives this group's position, so group k starts
										// 0.13 + k * 0.05 s after the call.
										groupBlock.block.PreExplodeEffect (preExplodeTime, preExplodeDelay + crashBlockGroups.IndexOf (group) * groupStep);
								});
								
						}
						);

						yield return new WaitForSeconds (preExplodeTime + preExplodeDelay + groupDelay);
						
						if (playComboSound)
								StartCoroutine (PlayExplorerBlockSnd (Mathf.Min (4, comboCount), 0f));
  
						int crashCount = crashBlockGroups.Sum (g => g.Length);
						
						// With shuffle active the combo index is 0; otherwise it is the group
						// count minus one, so three groups report 2.
						int comboIndex = ((!ItemManager.IsShuffleActive) ? (crashBlockGroups.Count - 1) : 0);
						float maxDelay = 0f;

						bool itemInUse = ItemManager.IsItemInUse;
						// Jellybeans come only from plain matches, not from special items,
						// shuffles or disturb removal.
						bool giveJellybean = (!ItemManager.IsSpecialItemApplied && !ItemManager.IsShuffleActive && !ItemManager.IsRemoveDisturbActive);
						bool feverPending = FeverControl.Instance.IsFeverPending;
	  
						BlockMakeModule.Instance.StartReadyExplode ();
	
						int groupIndex;
						for (groupIndex = 0; groupIndex < crashBlockGroups.Count; groupIndex++) {
								// Finds the first block in the group with a non-zero item index
								// that IsPossibleDestroy accepts. Its type goes to every block's
								// ExplorerBlock, or -1 when there is none.
								BlockInfo itemBlock = Array.Find (crashBlockGroups [groupIndex], b => {
										return (int)b.e_itemIndex != 0 && b.IsPossibleDestroy (SpecialItemType.JKGKGBGBMFJ);
								} );
      					
								int itemType = itemBlock != null ? itemBlock.i_type : -1;
								float jellybeanDelay = 0f;
	      
								int index2, max;
								for (index2 = 0, max = crashBlockGroups [groupIndex].Length; index2 < max; index2++) {
		       
										// Jellybeans start at the third block of a group, or at
										// the second while fever is pending. For group 1 of four
										// blocks without fever, blocks 2 and 3 get delays of 0.24
										// s and 0.32 s, or 0 while an item is in use.
										if (giveJellybean && index2 > (feverPending ? 0 : 1)) {
												jellybeanDelay = 0f;
												if (index2 > 0)
														jellybeanDelay += index2 * explodeStagger;

												jellybeanDelay += (groupIndex * ExplodeInterval) * 0.4f;
			        			
												if (itemInUse)
														jellybeanDelay = 0f;

												UITopPanel.Instance.CreateJellybeanFromCrashblock (
														crashBlockGroups [groupIndex] [index2].block,
														max, 
														index2, 
														jellybeanDelay
												);
										}
								}
	       
								for (int index3 = 0; index3 < crashBlockGroups [groupIndex].Length; index3++) {

										BlockInfo groupBlock = crashBlockGroups [groupIndex] [index3];
										// Cells emptied since the check are skipped.
										if (groupBlock.b_empty)
												continue;

										float explodeDelay = 0f;
										if (index3 > 0)
												explodeDelay += index3 * explodeStagger;

										explodeDelay += ((groupIndex * ExplodeInterval) * 0.4f);

										// While an item is in use, every block explodes at once.
										if (itemInUse)
												explodeDelay = 0f;

										maxDelay = Mathf.Max (maxDelay, explodeDelay);
			    				
										groupBlock.ExplorerBlock (
												ExplodeInterval,
												explodeDelay, 
												max, 
												false, 
												itemType,
												index3, 
												SpecialItemType.JKGKGBGBMFJ,
												null
										);
								}
	       
								// Each group after the first gets a combo clip; for example, group
								// 2 plays BlockCombo2 after 2 * 0.2 * 0.7 = 0.28 s. These clips
								// are skipped while an item is in use.
								if (groupIndex > 0) {
										if (!ItemManager.IsItemInUse) {
												float soundDelay = groupIndex * ExplodeInterval;
												soundDelay *= 0.7f;
												StartCoroutine (PlayExplorerBlockSnd (groupIndex, soundDelay));
										}
								}
						}

						// crashCount is the total number of blocks across all groups; the kind
						// tells listeners whether an item caused the crash.
						DispatchEvent (new BlockCrashEvent (
								BlockCrashEvent.JJAFGEJEOLH, 
								crashCount, 
								comboIndex, 
								crashBlockGroups, 
								(ItemManager.IsItemInUse ? BlockCrashEvent.BlockCrashKind.MEPIKHJBEKE : BlockCrashEvent.BlockCrashKind.NDDCDGECNDE)
						)
						);
	       						
						if (MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online) {
								SendExplodeBlockInfo (crashBlockGroups);
						}
				} else {	  
						yield return new WaitForSeconds (0.2f);
		
						DispatchEvent (new GameEvent (NotingCrashBlockEvent));
		
						AfterExplorerBlock ();
		
						Debug.Log ("**************** BlockManager>ExplorerBlock Exception  :S_NOTING_CRASH_BLOCK  !!! ");
				}
		}
    
		/// <summary>
		/// After the explorer block.
		/// </summary>
		public void AfterExplorerBlock ()
		{
				// An active same-colour item consumes the flag and continues at once. Otherwise an
				// empty board shows the clean bonus, whose confirmation calls
				// ExecAfterExplorerBlock later.
				if (isSameColorItemActive) {
						isSameColorItemActive = false;
						ExecAfterExplorerBlock ();
				} else if (GetCntVisibleBlock () == 0) {
						StartCoroutine (DispCleanBonusBlock ());
				} else {
						ExecAfterExplorerBlock ();
				}
		}
    
		/// <summary>
		/// Continues after an explosion. The online state is sent first. The flow then stops in
		/// state FGEDHMMONIM, hands over to GameOverBonusCount in MHEPIKFOANK, and otherwise spawns
		/// new blocks. While an item is in use and blocks remain, spawning is skipped and play
		/// returns to waiting input without picking new types.
		/// </summary>
		public void ExecAfterExplorerBlock ()
		{

				if (MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online) {
						SendCurrentBlockInfo ();
				}

				if (MainPanelScript.Instance.State == GameStateEvent.GameState.FGEDHMMONIM) {
						return;
				} else if (MainPanelScript.Instance.State == GameStateEvent.GameState.MHEPIKFOANK) {
						GameOverBonusCount.Instance.AfterExplorerBlock ();
						return;
				}		
		
				if (!ItemManager.IsItemInUse || GetCntVisibleBlock () == 0) {
						MakeNewBlock ();
				} else {
						OnStartLastNewMakeBlockHandler (false);
				}
		}
		
		/// <summary>
		/// Makes the new block.
		/// </summary>
		public void MakeNewBlock (bool isForce = false)
		{
				// Places the next batch. The tutorial, the fail display, ignoreMakeNewBlock and a
				// pending lighting effect can each stop it first. If GetPutPossibleNewblockAry
				// finds at least newMakeBlockCount cells, the extras are cut and each cell gets
				// its type from newBlockTypes and its matching preview block. The preview is then
				// hidden and the state becomes NewBlockReady. Fewer cells means the batch does not
				// fit, and the fail display starts.
				if (TutorialManager.isTutorialActive && !TutorialManager.Instance.IsPossibleNewMakeBlock ())
						return;
		
				if (ProcessStateProp == ProcessState.FailDisplay)
						return;

				if (!isForce && ignoreMakeNewBlock) {
						OnCompleteMakeNewBlockHandler ();
						return;
				}
				
				if (UITopPanel.Instance.IsReadyLighting (isForce))
						return;
    
				BlockInfo[] newBlocks = GetPutPossibleNewblockAry (
						newMakeBlockCount,
						newMakeBlockCount, 
						false
				);

				crashBlockGroups.Clear ();
			 
				if (newBlocks.Length >= newMakeBlockCount) {
						// Any extra cells are cut so that cells, types and previews line up by
						// index.
						if (newBlocks.Length > newMakeBlockCount)
								Array.Resize (ref newBlocks, newMakeBlockCount);
						BlockInfo[] previewBlocks = OtherUI.PreviewBlocks;
						
						for (int i=0; i<newBlocks.Length; i++) {
								newBlocks [i].MakeNewBlock (
										newBlockTypes [i],
										i,
										(i == newBlocks.Length - 1),
										previewBlocks [i].block
								);
						}

						OtherUI.SetInvisiblePreviewblocks ();

						// Sends packet 6 with the chosen cell indices and the full types array.
						if (IsOnlineOwnerMode) {
								Hashtable packetData = new Hashtable ();
								packetData.Add ("a_putPossibleAry", newBlocks.Select (b => b.i_index).ToArray ());
								packetData.Add ("a_newMakeBlockType", newBlockTypes);

								MultiplayModule multiplay = MultiplayModule.GetInstance ();
								multiplay.SendPacketToOther (6, multiplay.ConvertToByte (packetData));
						}
						
						ChangeProcessState (ProcessState.NewBlockReady);
				} else {
						StartCoroutine (DisplayFailNewBlock (newBlocks));
				}
		}
    
		/// <summary>
		/// Shows where the failed batch would have gone. The found cells are topped up to
		/// newMakeBlockCount with random other cells: needing 4 with 2 free cells adds 2 filled
		/// cells. The display blocks for the added cells get the last flag set. Only five display
		/// blocks exist, so at most five targets are shown. Game over follows after 4 s.
		/// </summary>
		IEnumerator DisplayFailNewBlock (BlockInfo[] refBlocks)
		{
				if (MainPanelScript.Instance.State != GameStateEvent.GameState.FGEDHMMONIM) {

						ChangeProcessState (ProcessState.FailDisplay);
		
						if (failDispBlocks == null) {
								MakeFailDispBlock ();
						}

						FailDispRoot.SetActive (true);

						int refCount = refBlocks.Length;
						
						if (refBlocks.Length < newMakeBlockCount) {
								List<BlockInfo> refList = new List<BlockInfo> (refBlocks);
								// Cells not already chosen, so no cell is picked twice.
								List<BlockInfo> restList = Array.FindAll (blocks, b => Array.IndexOf (refBlocks, b) == -1).ToList ();
								
								int addCount = newMakeBlockCount - refBlocks.Length;
								for (int n = 0; n < addCount; n++) {
										BlockInfo picked = restList [UnityEngine.Random.Range (0, restList.Count)];
										refList.Add (picked);
										restList.Remove (picked);
								}

								refBlocks = refList.ToArray ();
						} else {
								// MakeNewBlock calls this only with fewer cells than needed, so
								// reaching this branch just shows a message and ends.
								MessageBox.GetInstance ().ShowMessage ("BlockManager>DisplayFailNewBlock Exception :a_failDispRefBlocks.Length >= i_newMakeBlockCount");
								yield break;
						}

						BlockInfo[] previewBlocks = OtherUI.PreviewBlocks;
				  
						BlockInfo statcode = null;
						for (int i=0; i<failDispBlocks.Length; i++) {
								statcode = failDispBlocks [i];
								// Display blocks beyond the target count stay hidden.
								statcode.block.gameObject.SetActive (i < refBlocks.Length);
								if (!statcode.block.gameObject.activeSelf)
										continue;
				    	
								if (i >= newMakeBlockCount)
										continue;
				    	
								if (i >= refBlocks.Length)
										continue;
				    	
								statcode.ShowFailDisp (
										refBlocks [i],
										i,
										previewBlocks [i],
										i > refCount - 1
								);
						}
			
						OtherUI.SetInvisiblePreviewblocks ();
			
						// Kept so ContinueGameAtGameOut and FillEmptyBlockAtGameOver can fill
						// these cells.
						failDispRefBlocks = refBlocks;
						StartCoroutine (StartGameOverBlock (4f));
				}
		}

		/// <summary>
		/// Plays the fail sound and turns every block to its game-over look at once. Online play
		/// sends its game over to VSManager immediately and calls OwnGameOver after the delay;
		/// single play calls GameOut after the delay.
		/// </summary>
		public IEnumerator StartGameOverBlock (float delay)
		{
				SoundCenter.GetInstance ().PlaySound ("Sounds/Common/FailGameSnd"); 
		  
				Array.ForEach (blocks, b => b.block.UpdateGameOverState (true));
				
				if (isOnlineMode)
						VSManager.Instance.SendOwnGameOver ();
				
				yield return new WaitForSeconds (delay);
				
				if (isOnlineMode)
						VSManager.Instance.OwnGameOver ();
				else
						MainPanelScript.Instance.GameOut ();
		}

		/// <summary>
		/// Used when the board is full with nothing to explode. After the delay it starts the
		/// game-over sequence in state MHEPIKFOANK, and otherwise tries MakeNewBlock again.
		/// </summary>
		IEnumerator StartGameOverNewBlock (float delay)
		{
				yield return new WaitForSeconds (delay);
	
				if (MainPanelScript.Instance.State == GameStateEvent.GameState.MHEPIKFOANK) {
						StartCoroutine (StartGameOverBlock (0.1f));
						yield break;
				}
 
				MakeNewBlock ();
		}
    
		/// <summary>
		/// Continues the game at game out.
		/// </summary>
		public void ContinueGameAtGameOut ()
		{
				// Resumes after a game out. Empty cells from the failed batch are filled with the
				// types the display showed, new-block looks are cleared, and a random band of
				// three rows or three columns explodes to make room. A BlockCrashEvent with a
				// fixed count of 15 and one group is sent, then play returns to WaitingInput.
				int i;
				if (failDispRefBlocks != null && failDispRefBlocks.Length > 0) {
						for (i=0; i<failDispBlocks.Length; i ++) {	     
								// Only display blocks that are still shown, over cells that are
								// still empty, are filled.
								if (failDispBlocks [i].block.gameObject.activeSelf && failDispRefBlocks [i].b_empty)
										failDispRefBlocks [i].ContinueGameFillBlock (failDispBlocks [i].i_type, failDispRefBlocks [i].block);      
						}
				}
		  
				HideFailDispBlock ();
		  
				Array.ForEach (blocks, b => {
						if (b.b_isNew)
								b.block.DisableNewProp ();

						b.block.UpdateGameContinueState ();
				});
	  
				List<BlockInfo> crashed = new List<BlockInfo> ();
				if (UnityEngine.Random.Range (0, 2) == 0) {
						// Random.Range with int bounds excludes the upper bound, so the start row
						// is at most rowCount - 3 and all three rows fit; 7 rows allow starts 0 to
						// 4.
						int startLine = UnityEngine.Random.Range (0, rowCount - 2);
						
						BlockInfo statcode = null;
						for (int j=startLine; j<startLine + 3; j++) {
								for (int y=0; y<columnCount; y++) {
										statcode = blocks [j * columnCount + y];
										// Passes 0 for a destroyable item block and -1 otherwise,
										// in the slot where ExplorerBlock passes the group's item
										// type.
										int index3  = ((int)statcode.e_itemIndex != 0 && statcode.IsPossibleDestroy (SpecialItemType.JKGKGBGBMFJ)) ? 0 : -1;
										// In both branches the delay grows with the column index,
										// so the band clears column by column in 0.1 s steps.
										statcode.ExplorerBlock (ExplodeInterval, y * 0.1f, columnCount, false, index3, -1, SpecialItemType.JKGKGBGBMFJ, null);

										crashed.Add (statcode);
								}
		  	 
						}
				} else {
						int startLine = UnityEngine.Random.Range (0, columnCount - 2);
						
						BlockInfo statcode = null;
						for (int y=startLine; y<startLine + 3; y++) {
								for (int j=0; j<rowCount; j++) {
										statcode = blocks [j * columnCount + y];
										int index3 = ((int)statcode.e_itemIndex != 0 && statcode.IsPossibleDestroy (SpecialItemType.JKGKGBGBMFJ)) ? 0 : -1;
										statcode.ExplorerBlock (ExplodeInterval, y * 0.1f, columnCount, false, index3, -1, SpecialItemType.JKGKGBGBMFJ, null);

										crashed.Add (statcode);
								}
						}
				}

				Array.ForEach (blocks, b => {
						if (!b.b_empty)
								b.block.StartFaceAni (true);
				}
				);
	  
				int crashScore = 15;
				List<BlockInfo[]> crashGroups = new List<BlockInfo[]> (); 
				crashGroups.Add (crashed.ToArray ());
				BlockCrashEvent crashEvent = new BlockCrashEvent (
						BlockCrashEvent.JJAFGEJEOLH,
						crashScore,
						0,
						crashGroups,
						BlockCrashEvent.BlockCrashKind.NDDCDGECNDE);
				
				DispatchEvent (crashEvent);
				ChangeProcessState (ProcessState.WaitingInput);
		}
    
		/// <summary>
		/// Gets the min move value to dir.
		/// </summary>
		/// <returns>The min move value to dir.</returns>
		int GetMinMoveValueToDir (BlockInfo target, BlockTouchControl.TouchDirection dir, List<BlockInfo> visited = null, BlockInfo[] source = null)
		{
				// Counts the free cells a block can travel in dir. It walks from the far edge back
				// towards the target, counting empty cells and restarting at 0 on a lock, so only
				// the empties between the nearest lock and the target count. A combined block on
				// the way limits the result to its partner's value, found recursively, and visited
				// keeps a pair from recursing into each other forever. Example: Left from column
				// 1, with cells 2 to 5 being empty, lock, empty, empty, the scan from 5 gives 1,
				// 2, 0, 1, so 1.
				int x = target.GridX;
				int y = target.GridY;
				int count = 0;
				
				BlockInfo statcode = null;
				BlockInfo otherBlock = null;
				
				if (visited == null)
						visited = new List<BlockInfo> ();

				if (source == null)
						source = blocks;
				
				if (target.b_lock)
						return 0;
		
				switch (dir) {
				case BlockTouchControl.TouchDirection.Left:
						// In index terms Left moves towards higher column numbers and Right
						// towards lower ones, so Left scans the cells after x.
						for (int i = columnCount - 1; i > x; i--) {
								statcode = source [y * columnCount + i];
								if (statcode.b_empty) {
										count++;
								} else if (statcode.b_lock) {
										count = 0;
								} else if (statcode.b_sameCombine) {
										otherBlock = statcode.combineOtherBlock.Info;
				    						
										if (visited.Find (b => b.IsSame (otherBlock)) == null) {
												visited.Add (otherBlock);
												count = Mathf.Min (count, GetMinMoveValueToDir (otherBlock, dir, visited, source));
										}
								}
						}
						
						break;
	      
				case BlockTouchControl.TouchDirection.Right:
						for (int i = 0; i < x; i++) {
								statcode = source [y * columnCount + i];
								if (statcode.b_empty) {
										count++;
								} else if (statcode.b_lock) {
										count = 0;
								} else if (statcode.b_sameCombine) {
										otherBlock = statcode.combineOtherBlock.Info;
										if (visited.Find (b => b.IsSame (otherBlock)) == null) {
												visited.Add (otherBlock);
												count = Mathf.Min (count, GetMinMoveValueToDir (otherBlock, dir, visited, source));
										}
								}
						}
						
						break;
	    
				case BlockTouchControl.TouchDirection.Up:
						for (int i=0; i<y; i++) {
								statcode = source [i * columnCount + x];
								if (statcode.b_empty) {
										count++;
								} else if (statcode.b_lock) {
										count = 0;
								}else if (statcode.b_sameCombine) {
										otherBlock = statcode.combineOtherBlock.Info;
										if (visited.Find (b => b.IsSame (otherBlock)) == null) {
												visited.Add (otherBlock);
												count = Mathf.Min (count, GetMinMoveValueToDir (otherBlock, dir, visited, source));
										}
								}
						}
						
						break;
	      
				case BlockTouchControl.TouchDirection.Down:
						for (int i = rowCount - 1; i > y; i--) {
								statcode = source [i * columnCount + x];
								if (statcode.b_empty) {
										count++;
								} else if (statcode.b_lock) {
										count = 0;
								}  else if (statcode.b_sameCombine) {
										otherBlock = statcode.combineOtherBlock.Info;
										if (visited.Find (b => b.IsSame (otherBlock)) == null) {
												visited.Add (otherBlock);
												count = Mathf.Min (count, GetMinMoveValueToDir (otherBlock, dir, visited, source));
										}
								}
						}
		    
						break;
				}
		
				return count;
		}
    
		/// <summary>
		/// Checks the move block.
		/// </summary>
		void CheckMoveBlock (BlockInfo[] source, BlockTouchControl.TouchDirection dir)
		{
				// Sets i_moveBlockCnt for every cell of each line in dir. The walk starts at the
				// destination edge and counts empty cells, and each block moves by the count so
				// far. A lock resets the count to 0 and stays put, and a combined block lowers the
				// count to its partner's limit for itself and every block behind it. For Left on
				// row [A, _, B, _], index 3 counts 1 so B moves 1, then index 1 counts 2 so A
				// moves 2.
				BlockInfo statcode = null;
  				int count = 0;
				
				switch (dir) {

				case BlockTouchControl.TouchDirection.Left:
						for (int y=0; y<rowCount; y++) {
								count = 0;
								for (int i = columnCount - 1; i >= 0; i--) {
										statcode = source [y * columnCount + i];
										if (statcode.b_empty) {
												count++;
										} else if (count > 0 && i < columnCount - 1) {
												if (statcode.b_lock) {
														count = 0;
												} else if (statcode.b_sameCombine) {
														count = Mathf.Min (count, GetMinMoveValueToDir (statcode.combineOtherBlock.Info, dir, null, source));
												}

												statcode.i_moveBlockCnt = count;
										} else {
												statcode.i_moveBlockCnt = 0;
										}
								}
						}
						
						break;
	      
				case BlockTouchControl.TouchDirection.Right:
						for (int y=0; y<rowCount; y++) {
								count = 0;
								for (int i=0; i<columnCount; i++) {				
										statcode = source [y * columnCount + i];
										if (statcode.b_empty) {
												count++;
										} else if (count > 0 && i > 0) {
												if (statcode.b_lock) {
														count = 0;
												} else if (statcode.b_sameCombine) {
														count = Mathf.Min (count, GetMinMoveValueToDir (statcode.combineOtherBlock.Info, dir, null, source));
												}
					
												statcode.i_moveBlockCnt = count;
										} else {
												statcode.i_moveBlockCnt = 0;
										}
								}
						}
						break;
	    
				case BlockTouchControl.TouchDirection.Up:
						for (int i=0; i<columnCount; i++) {
								count = 0;
								for (int y=0; y<rowCount; y++) {
										statcode = source [y * columnCount + i];
										if (statcode.b_empty) {
												count++;
										} else if (count > 0 && y > 0) {
												if (statcode.b_lock) {
														count = 0;
												} else if (statcode.b_sameCombine) {
														count = Mathf.Min (count, GetMinMoveValueToDir (statcode.combineOtherBlock.Info, dir, null, source));
												}
					
												statcode.i_moveBlockCnt = count;
										} else {
												statcode.i_moveBlockCnt = 0;
										}
								}
						}
		    
						break;
	      
				case BlockTouchControl.TouchDirection.Down:
						for (int i=0; i<columnCount; i++) {
								count = 0;
								for (int y=rowCount - 1; y>= 0; y--) {
										statcode = source [y * columnCount + i];
										if (statcode.b_empty) {
												count++;
										} else if (count > 0 && y < rowCount - 1) {
												if (statcode.b_lock) {
														count = 0;
												} else if (statcode.b_sameCombine) {
														count = Mathf.Min (count, GetMinMoveValueToDir (statcode.combineOtherBlock.Info, dir, null, source));
												}
					
												statcode.i_moveBlockCnt = count;
										} else {
												statcode.i_moveBlockCnt = 0;
										}
								}
						}
		    
						break;
				}
		}
    
		/// <summary>
		/// Swaps the move block.
		/// </summary>
		void SwapMoveBlock (bool checkOnly, BlockInfo[] source, BlockTouchControl.TouchDirection dir, bool immediate = false)
		{
		  
				// Applies the counts from CheckMoveBlock, visiting each line from the destination
				// edge so blocks nearer that edge are swapped first. Each destination cell is
				// recorded in moveBlocks even with checkOnly, which only skips the swap, so
				// callers can test a direction without changing the board.
				BlockInfo currentblock;
				BlockInfo outBlock;

				switch (dir) {
				case BlockTouchControl.TouchDirection.Left:
						for (int y=0; y<rowCount; y++) {
								for (int x=columnCount - 1; x >= 0; x--) {
										currentblock = source [y * columnCount + x];
										if (currentblock.i_moveBlockCnt > 0) {
												// Left moves towards higher indices, so the
												// destination is x plus the count.
												outBlock = source [y * columnCount + x + currentblock.i_moveBlockCnt];
				    			 				
												if (!checkOnly)
														currentblock.SwapBlock (outBlock, immediate);
				    			 				
												moveBlocks.Add (outBlock);
										}
								}
						}
						
						break;
	      
				case BlockTouchControl.TouchDirection.Right:
						for (int y=0; y<rowCount; y++) {
								for (int x=0; x < columnCount; x++) {
										currentblock = source [y * columnCount + x];
										if (currentblock.i_moveBlockCnt > 0) {
												outBlock = source [y * columnCount + x - currentblock.i_moveBlockCnt];
				    			 				
												if (!checkOnly)
														currentblock.SwapBlock (outBlock, immediate);
				    			 				
												moveBlocks.Add (outBlock);
										}
								}
						}
		    
						break;
	    
				case BlockTouchControl.TouchDirection.Up:
						for (int x=0; x<columnCount; x++) {
								for (int y=0; y<rowCount; y++) {
										currentblock = source [y * columnCount + x];
										if (currentblock.i_moveBlockCnt > 0) {
												outBlock = source [(y - currentblock.i_moveBlockCnt) * columnCount + x];
          		    
												if (!checkOnly)
														currentblock.SwapBlock (outBlock, immediate);
          		    
												moveBlocks.Add (outBlock);
										}
								}
						}
	      
						break;
	      
				case BlockTouchControl.TouchDirection.Down:
						for (int x=0; x<columnCount; x++) {
								for (int y=rowCount - 1; y>= 0; y--) {
										currentblock = source [y * columnCount + x];
										if (currentblock.i_moveBlockCnt > 0) {
												outBlock = source [(y + currentblock.i_moveBlockCnt) * columnCount + x];
					    							
												if (!checkOnly)
														currentblock.SwapBlock (outBlock, immediate);
					    							
												moveBlocks.Add (outBlock);
										}
								}
						}

						break;	      
				}
		}	
				
		/// <summary>
		/// Toggles a combined pair. An uncombined, non-joker target pairs with the first orthogonal
		/// neighbour the fill reaches that is neither combined nor a joker and passes
		/// ChkAdjoinBlock's type rule. A combined target is split from its partner. Successful
		/// local toggles by the owner send packet 8 with the target index. Returns false when the
		/// tutorial forbids it, the target is a joker, or no partner exists; in the last case a
		/// tension cue plays during NewBlockMaking or WaitingInput.
		/// </summary>
		public bool SameBlockToIceDisp (BlockInfo target, bool fromRemote = false, BlockInfo[] source = null)
		{
				if (!GlobalConfig.GetInstance ().TutorialDone && TutorialManager.isTutorialActive && !TutorialManager.Instance.IsPossibleCombine ())
						return false;
		
				if (target.e_itemIndex == SpecialItemType.AJNGFBGDHHA)
						return false;
	
				bool isNotCombined = !target.b_sameCombine;
		  
				if (source == null)
						source = blocks;
	
				if (isNotCombined) {
						for (int i=0; i<source.Length; i++) {
								source [i].b_mark = false;
						}
			
						List<BlockInfo> adjoinList = new List<BlockInfo> ();
						ChkAdjoinBlock (target.GridX, target.GridY, target.i_type, ref adjoinList, source, true);
						int targetX = target.GridX;
						int targetY = target.GridY;
						
						// The fill may reach distant cells; only cells one step away in the same
						// row or column remain.
						adjoinList = adjoinList.FindAll (b => !b.b_sameCombine && b.e_itemIndex != SpecialItemType.AJNGFBGDHHA && (b.GridX.Equals (targetX) && Mathf.Abs (b.GridY - targetY) == 1 || b.GridY.Equals (targetY) && Mathf.Abs (b.GridX - targetX) == 1));
						if (adjoinList.Count > 0) {
								target.SameBlockToIceDisp (true, true, adjoinList [0].block, -1f, fromRemote);
								adjoinList[0].SameBlockToIceDisp (true, false, target.block, -1f, fromRemote);

								if (IsOnlineOwnerMode && !fromRemote) {
										MultiplayModule multiplay = MultiplayModule.GetInstance ();
										multiplay.SendPacketToOther (
												8, BitConverter.GetBytes (target.i_index)
										);
								}

								// Feedback plays only for local actions on a block in mode 0.
								if (!fromRemote && (int)target.block.Mode == 0) {
										AndroidManagerScript.GetInstance ().CallAndroidMessage ("VibrateExec_small", string.Empty);
										SoundCenter.GetInstance ().PlaySound ("Sounds/Common/CombineSnd");
								}		
						} else {
								if (ProcessStateProp == ProcessState.NewBlockMaking || ProcessStateProp == ProcessState.WaitingInput) {
										if (!fromRemote) {
												target.block.StartCubeTension ();
												SoundCenter.GetInstance ().PlaySound ("Sounds/Common/PopupSnd");
										}
								}
								
								return false;
						}
				} else {
						if (!target.b_sameCombine)
								return false;

						if (IsOnlineOwnerMode && !fromRemote) {
								MultiplayModule multiplay = MultiplayModule.GetInstance ();
								multiplay.SendPacketToOther (
										8, BitConverter.GetBytes (target.i_index)
								);
						}

						BlockInfo otherBlock = target.combineOtherBlock.Info;
						target.SameBlockToIceDisp (false, true, otherBlock.block, -1f, fromRemote);
						otherBlock.SameBlockToIceDisp (false, false, target.block, -1f, fromRemote);
						
						if (!fromRemote)
								SoundCenter.GetInstance ().PlaySound ("Sounds/Common/NormalClickSnd");
				}
				
				return true;
		}
    
		/// <summary>
		/// Picks the next batch's count and types and shows them in the preview. The tutorial can
		/// supply both. Otherwise the pattern index advances (the fever index while fever is
		/// active), and a pool holding each of tileLen types ratio times is drawn without
		/// replacement. With tileLen 4 and ratio 1, up to four blocks all get distinct types; ratio
		/// 2 lets a type appear at most twice.
		/// </summary>
		private void MakeNewBlockType ()
		{

				if (TutorialManager.isTutorialActive && TutorialManager.Instance.IsPossibleGetMakeNewBlockType ()) {
						int[] modules = TutorialManager.Instance.GetMakeNewBlockType ();
						newBlockTypes = new int[modules.Length];

						for (int i=0; i<modules.Length; i++)
								newBlockTypes [i] = modules [i];
			
						newMakeBlockCount = modules.Length;
				} else {
						// A fresh zeroed array of the largest pattern size; this call also reloads
						// both patterns.
						newBlockTypes = GetMakeNewBlockType ();

						if (!FeverControl.Instance.IsFeverActive) {
								patternIndex = (patternIndex + 1) % normalPattern.Length;
								newMakeBlockCount = normalPattern [patternIndex];
						} else {
								feverPatternIndex = (feverPatternIndex + 1) % feverPattern.Length;
								newMakeBlockCount = feverPattern [feverPatternIndex];
						}
						
						int tileLen = MainPanelScript.Instance.PlayGuide.GetBlockTileLen ();
						int[] ratios = PlayerSettings.GetInstance ().ConfData.GetCreateCubePatternDiferentRatio (BlockTouchControl.Instance.RollbackCount);
						// The ratio list is indexed by the same pattern position as the count, so
						// each pattern entry has its own repeat limit.
						int ratio = ratios [FeverControl.Instance.IsFeverActive ? feverPatternIndex : patternIndex];
						List<int> typePool = new List<int> ();
						
						for (int i = 0; i < ratio; i++) {
								typePool.AddRange (Enumerable.Range (0, tileLen).ToList ());
						}
						
						for (int x = 0; x < newMakeBlockCount; x++) {
								// Removing the drawn value takes one copy out of the pool, which
								// enforces the per-type limit.
								int pickedType = typePool [UnityEngine.Random.Range (0, typePool.Count)];
								newBlockTypes [x] = pickedType;
								typePool.Remove (pickedType);
						}
				}

				// No preview is shown in state MHEPIKFOANK.
				if (MainPanelScript.Instance.State != GameStateEvent.GameState.MHEPIKFOANK) {
						OtherUI.DispPreviewBlock (newBlockTypes, newMakeBlockCount);
				}
		}
		
		/// <summary>
		/// Dispatchs the crash event from cross item.
		/// </summary>
		public void DispatchCrashEventFromCrossItem (List<BlockInfo> crossBlocks, int crossIndex)
		{
				// Reports a cross-item hit as one crash group of its visible blocks with combo
				// index 0. Nothing is sent when all of them are empty.
				int comboIndex = 0;
				List<List<BlockInfo>> groups = new List<List<BlockInfo>> ();
				List<BlockInfo> visibleBlocks = new List<BlockInfo> ();
				
				BlockInfo crossBlock;
				foreach (BlockInfo item in crossBlocks) {
						crossBlock = item;
						if (!crossBlock.b_empty) {
								visibleBlocks.Add (crossBlock);
						}
				}

				if (visibleBlocks.Count > 0) {
						groups.Add (visibleBlocks);
				}
		
				if (groups.Count > 0) {
						List<BlockInfo[]> groupArrays = new List<BlockInfo[]> ();
						int i;
						for (i=0; i<groups.Count; i++) {
								groupArrays.Add (Enumerable.ToArray (groups [i]));
						}
			  
						int crashCount = Enumerable.Sum (groupArrays, g => g.Length);
						BlockCrashEvent crashEvent = new BlockCrashEvent (
								BlockCrashEvent.JJAFGEJEOLH,
								crashCount,
								comboIndex,
								groupArrays,
								BlockCrashEvent.BlockCrashKind.NDDCDGECNDE
						);
						DispatchEvent (crashEvent);
				}
		}
    
		/// <summary>
		/// Removes the one group block by level up.
		/// </summary>
		public void RemoveOneGroupBlockByLevelUp (bool isForce)
		{
				// Requests the level-up removal unless the state is MHEPIKFOANK. A removal already
				// running is left alone; the pending flag then makes ChangeProcessState restart it
				// at the next WaitingInput.
				if (MainPanelScript.Instance.State == GameStateEvent.GameState.MHEPIKFOANK) {
						return;
				}

				isLevelUpRemovePending = true;
				if (ProcessStateProp != ProcessState.LevelUpRemoving) {
						StopCoroutine ("ExecRemoveOneGroupBlockByLevelUp");
						StartCoroutine ("ExecRemoveOneGroupBlockByLevelUp", isForce);
				}		
		}
    
		/// <summary>
		/// Removes half of the visible, settled blocks with an electric effect from the jewel's
		/// position. Targets are random, half the candidates rounded up, so 7 candidates give 4.
		/// Lines appear and move to the electric layer after 0.2 s. For 0.4 s the light then
		/// flickers and the emit point jitters by plus or minus 5 percent of a block on each axis
		/// every 0.03 s. The targets then explode with delays of 0.05 s per target, capped at 0.2
		/// s. The cleanup at the end runs even when nothing was removed.
		/// </summary>
		IEnumerator ExecRemoveOneGroupBlockByLevelUp (bool isForce)
		{
				isLevelUpRemovePending = false;
				ElectricRoot.SetActive (true);
    
				List<BlockInfo> candidates = new List<BlockInfo> ();
				Array.ForEach (blocks, b => {
						if (!b.b_empty && !b.b_isNew)
								candidates.Add (b);
				}
				);

				// CeilToInt of half the count: 1 candidate gives 1, and 0 gives 0.
				int removeCount = Mathf.CeilToInt (candidates.Count / 2f);
				List<BlockInfo> targets = new List<BlockInfo> ();

				for (int j=0; j<removeCount; j++) {
						int pick = UnityEngine.Random.Range (0, candidates.Count);
						targets.Add (candidates [pick]);
						candidates.RemoveAt (pick);
				}
    
				if (removeCount > 0) {
						ChangeProcessState (ProcessState.LevelUpRemoving);
						BlockMakeModule.Instance.StartReadyExplode ();

						UpdateBlockRubberEffect (false, blocks);
    	
						if (PlayerSettings.GetInstance ().UseEffectSound) {
								if (electricSound == null) {
										electricSound = gameObject.AddComponent<AudioSource> ();
										AudioClip electricClip = Resources.Load ("Sounds/Common/ElectricSnd") as AudioClip;
										electricSound.clip = electricClip;
								}

								electricSound.Play ();
						}
		
						ElectricCamera.enabled = true;
						ElectricLight.enabled = true;
    
						int flashCount = 0;
						int defaultLayer = LayerMask.NameToLayer ("Default");
    
						ElectricLine line = null;
						List<ElectricLine> lines = new List<ElectricLine> ();

						Transform emit = MakeElectricEmit ();
						Vector3 jewelPos = UITopPanel.Instance.GetUIJewelWorldPos ();
						emit.position = jewelPos;

						foreach (BlockInfo target in targets) {
								line = MakeElectricLine (defaultLayer, target.block.transform, emit, ElectricColors [flashCount % ElectricColors.Length], false);
								// flashCount stays 0 in this loop, so each line gets
								// ElectricColors[0].
								lines.Add (line);
								ElectricLight.enabled = flashCount % 2 == 0;
								target.block.HItElectricEffect (0);
						}
			
						yield return new WaitForSeconds (0.2f);

						int electricLayer = LayerMask.NameToLayer ("ElectricEffectLayer");
						for (int n = 0, max = lines.Count; n < max; n ++) {
								if (lines [n].enabled)
										lines [n].gameObject.layer = electricLayer;
						}

						Vector3 basePos = emit.position;
						float startTime = Time.time;
						float duration = 0.4f;
						while (true) {
								ElectricLight.enabled = flashCount % 2 == 0;
								flashCount ++;
				    
								if (Time.time - startTime > duration) {
										break;
								}
				    
								foreach (BlockInfo target in targets) {
										target.block.HItElectricEffect (1);
								}

								// Random.Range(0, 2) * 2 - 1 is -1 or +1, giving one of four
								// diagonal offsets.
								Vector3 shakePos = basePos + Vector3.right * BlockSize * (UnityEngine.Random.Range (0, 2) * 2 - 1) * 0.05f + Vector3.up * BlockSize * (UnityEngine.Random.Range (0, 2) * 2 - 1) * 0.05f;
								emit.position = shakePos;
								UITopPanel.Instance.TopJewel.AssignZigzagJellybeanPos (shakePos);
								yield return new WaitForSeconds (0.03f);
						}

						float explodeDelay = 0f;
						flashCount = 0;
						foreach (BlockInfo target in targets) {
								// Targets after the fourth all wait the capped 0.2 s.
								explodeDelay = Mathf.Min (0.2f, flashCount * 0.05f);
								target.block.HItElectricEffect (2);
								target.ExplorerBlock (ExplodeInterval, explodeDelay, 0, false, -1, -1, SpecialItemType.JKGKGBGBMFJ, null);
								flashCount ++;
						}

						UITopPanel.Instance.TopJewel.ApplyLevelupCrashOnegroup (false);

						for (int n = 0, max = lines.Count; n < max; n ++) {
								lines [n].enabled = false;
								lines [n].gameObject.SetActive (false);
						}

						List<BlockInfo[]> crashGroups = new List<BlockInfo[]> ();
						crashGroups.Add (targets.ToArray ());
						DispatchEvent (new BlockCrashEvent (
								BlockCrashEvent.JJAFGEJEOLH,
								removeCount,
								0,
								crashGroups,
								BlockCrashEvent.BlockCrashKind.MEPIKHJBEKE
						)
						);
				}

				isLevelUpRemovePending = false;
				ElectricCamera.enabled = false;
				ElectricLight.enabled = false;
				ElectricRoot.SetActive (false);

				if (electricSound && electricSound.isPlaying)
						electricSound.Stop ();

				isSameColorItemActive = false;
				UpdateBlockRubberEffect (true, blocks);
		}
    
		/// <summary>
		/// Builds five display blocks under FailDispRoot and leaves the root hidden.
		/// </summary>
		void MakeFailDispBlock ()
		{
				failDispBlocks = new BlockInfo[5];
		
				GameObject blockObj;
				Block blockComp;
				Vector3 blockPos = Vector3.zero;
				Vector2 blockScale = new Vector2 (BlockSize, BlockSize);
		 
				for (int i=0; i<failDispBlocks.Length; i++) {
						blockObj = Instantiate (BlockPrefab) as GameObject;
						blockObj.name = "MakeFailDispBlock";
						blockObj.transform.parent = FailDispRoot.transform;
						blockObj.transform.localScale = Vector3.one;
						blockObj.transform.localPosition = Vector3.zero;
						blockObj.layer = blockLayer;
						blockComp = blockObj.AddComponent <Block> ();
						failDispBlocks [i] = new BlockInfo (i, 0, 0, BlockMakeType.BIIMMFEGJNP, Vector3.zero, blockComp, FailDispRoot.transform, false);
						blockComp.SetBlock (failDispBlocks [i]);
				}
		
				FailDispRoot.SetActive (false);
		}
		
		/// <summary>
		/// Runs the ending sequence. The fail display is hidden, failed cells are filled with their
		/// previewed types, and every visible block plays an ending effect delayed by distY * 0.2 +
		/// distX * 0.05. Each distance is measured to the nearer edge, so outer blocks go first.
		/// Blocks in the left half turn towards leftEndingAngle and the rest to the right. After
		/// 0.7 s it opens the result page, or hands over to VSBlockManager online.
		/// </summary>
		public IEnumerator ApplyEndingBlock ()
		{
				if (failDispBlocks != null) {
						for (int i = 0; i < failDispBlocks.Length; i++) {
								failDispBlocks [i].block.HideFailDisp ();
						}
				}

				FailDispRoot.SetActive (false);
				FillEmptyBlockAtGameOver (true);
		
				int halfColumns = columnCount / 2;
				int halfRows = rowCount / 2;
	
				int distX = 0;
				int distY = 0;
				BlockInfo[] allBlocks = blocks;
				for (int i = 0; i < allBlocks.Length; i++) {
						BlockInfo endingBlock = allBlocks [i];
						if (endingBlock.b_empty)
								continue;
			   
						distX = endingBlock.GridX;
						// With 7 columns (half 3), column 5 gives 2 and column 3 stays 3.
						if (distX > halfColumns)
								distX = columnCount - distX;
			   
						distY = endingBlock.GridY;
						if (distY > halfRows)
								distY = rowCount - endingBlock.GridY;
			    
						endingBlock.block.DispEndingEffect (0.3f, distY * 0.2f + distX * 0.05f, endingBlock.GridX <= halfColumns ? leftEndingAngle : rightEndingAngle);
				}

				SoundCenter.GetInstance ().PlaySound ("Sounds/Common/BlocksEndingSnd");
				yield return new WaitForSeconds (0.3f + 0.4f);

				if (MainPanelScript.Instance.ContinuePanel.EKEPALBIKAG) {
					MainPanelScript.Instance.PlayGameOutSnd();
				}

				if (MainPanelScript.Instance.CurrentMode != MainPanelScript.GameMode.Online) {
						MainPanelScript.Instance.ResultPanel.LaunchPage (true);
				} else {
						VSBlockManager.Instance.ApplyEndingBlock ();
				}
		}
    
		/// <summary>
		/// Every 1.5 s plus a random 1.2 to 2.5 s, pushes one random visible block's rubber effect
		/// back along the panel's forward axis and sideways in a random in-plane direction. Stops
		/// once the board is empty.
		/// </summary>
		IEnumerator RandomBlockTension ()
		{
				while (true) {
						yield return new WaitForSeconds (1.5f);
						IEnumerable<BlockInfo> visibleBlocks = Array.FindAll (blocks, b => !b.b_empty);
						if (visibleBlocks.ToArray ().Length == 0)
								break;
			  	  
						int pick = UnityEngine.Random.Range (0, visibleBlocks.Count ());
						RubberEffect_garronix rubber = visibleBlocks.ToList () [pick].block.RubberEffect;
			  	  
						if (rubber != null) {
								Transform touchTrans = BlockTouchControl.Instance.transform;
								rubber.AddTransfer (touchTrans.forward * -BlockSize * 0.3f + Quaternion.AngleAxis (UnityEngine.Random.Range (0f, 360f), touchTrans.forward) * touchTrans.right * BlockSize * 0.4f);
						}
			 	  
						yield return new WaitForSeconds (UnityEngine.Random.Range (1.2f, 2.5f));
				}
		}

		/// <summary>
		/// GameStart uses this to send the start layout 0.1 s after the motions begin.
		/// </summary>
		IEnumerator SendPacketDelay (float delay, int packetId, byte[] packetData)
		{
				yield return new WaitForSeconds (delay);
				MultiplayModule.GetInstance ().SendPacketToOther (4, packetData);
		}

		/// <summary>
		/// Picks the two adjacent rows or columns holding the most visible, non-new blocks and
		/// makes them the only crash group. Each candidate gathers blocks from both lines. After
		/// the first pair, the first line's list is reused from the previous pass's second line, so
		/// each line is scanned once. removeBlocks receives every cell of the two lines, empty or
		/// not, for the effects. Returns false when even the best pair is empty. List.Sort is not
		/// stable, so among equal counts the winner is not fixed.
		/// </summary>
		public bool UseItem_RemoveTwoLine (out List<BlockInfo> removeBlocks)
		{
				ItemManager.IsSpecialItemApplied = true;
				List<CrashGroupCandidate> candidates = new List<CrashGroupCandidate> ();
		
				BlockInfo statcode = null;
				List<BlockInfo> lineBlocks = null;
				List<BlockInfo> pairBlocks = null;
		 
				int y, x, i;
				for (y = 0; y < rowCount - 1; y++) {
						pairBlocks = new List<BlockInfo> ();
						for (x = 0; x < 2; x ++) {
								if (y == 0 || x > 0) {
										lineBlocks = new List<BlockInfo> ();
										for (i=0; i<columnCount; i++) {
												statcode = blocks [(y + x) * columnCount + i];
												if (!statcode.b_isNew && !statcode.b_empty)
														lineBlocks.Add (statcode);
										}
								}

								pairBlocks.AddRange (lineBlocks);
						}

						candidates.Add (new CrashGroupCandidate ("y", y, pairBlocks));
				}
				
				for (x = 0; x < columnCount - 1; x++) {
						pairBlocks = new List<BlockInfo> ();
						for (i = 0; i < 2; i ++) {
								if (x == 0 || i > 0) {
										lineBlocks = new List<BlockInfo> ();
										for (y=0; y<rowCount; y++) {
												statcode = blocks [y * columnCount + (x + i)];
												if (!statcode.b_isNew && !statcode.b_empty)
														lineBlocks.Add (statcode);
										}
								}

								pairBlocks.AddRange (lineBlocks);
						}

						candidates.Add (new CrashGroupCandidate ("x", x, pairBlocks));
				}

				candidates.Sort (
						(a, b) => -(a.Blocks.Count.CompareTo (b.Blocks.Count))
				);
				
				CrashGroupCandidate best = Enumerable.First (candidates);
				removeBlocks = new List<BlockInfo> ();
		
				if (best.Blocks.Count == 0)
						return false;
						 
				crashBlockGroups = new List<BlockInfo[]> {
						best.Blocks.ToArray ()
				};
				
				switch (best.Axis) {
				case "x":
						for (i=0; i<rowCount; i++) {
								for (y=best.LineIndex; y<best.LineIndex + 2; y++) {
										statcode = blocks [i * columnCount + y];
										removeBlocks.Add (statcode);
								}
						}		      
						break;

				case "y":
						for (i=0; i<columnCount; i++) {
								for (y=best.LineIndex; y<best.LineIndex + 2; y++) {
										statcode = blocks [y * columnCount + i];
										removeBlocks.Add (statcode);
								}
						}
		      
						break;
				}
		
				return true;
		}
    
		/// <summary>
		/// Needs UseItem_RemoveTwoLine to have set crashBlockGroups. Plays combine particles in
		/// batches of three, so cells 0 to 2 start at 0 s and cells 3 to 5 at 0.207 s, then
		/// restarts ExplorerBlock without the combo sound.
		/// </summary>
		public void ExecUseItem_RemoveTwoLine (List<BlockInfo> removeBlocks)
		{		  
				ChangeProcessState (ProcessState.RemoveTwoLine);	
				float effectDelay = 0f;
				int effectCount = 0;
				for (int x=0, max=removeBlocks.Count; x<max; x++) {
						BlockInfo statcode = removeBlocks [x];

						Instance.DispBlockEffect (
								SpecialItemType.EFJJCKLLELH,
								statcode.block.transform.parent.TransformPoint (statcode.v3_initPos + Vector3.back * BlockSize),
								effectDelay
						);

						effectCount ++;
						if (effectCount > 2) {
								effectCount = 0;
								effectDelay += 0.207f;
						}
				}

				// Keep the string form: StopCoroutine(string) only stops coroutines that were
				// started with a string name.
				StopCoroutine ("ExplorerBlock");
				StartCoroutine ("ExplorerBlock", false);
		}
    
		/// <summary>
		/// Removes all disturb blocks. A versus-mode angel hands the call to VSBlockManager. With
		/// immediate, the blocks are stripped at once and explode as one group; otherwise the
		/// electric effect runs, and it needs a non-null angelBlock for its position. Returns false
		/// when there is nothing to remove.
		/// </summary>
		public bool UseItem_RemoveDistrub (bool immediate, BlockInfo angelBlock = null)
		{

				if (angelBlock != null && angelBlock.block.Mode == Block.GameMode.Versus) {
						return VSBlockManager.Instance.UseItem_RemoveDistrub (immediate, angelBlock);
				}

				List<BlockInfo> disturbBlocks = new List<BlockInfo> ();
		
				foreach (BlockInfo module in blocks) {
						if (module.IsDistrub ())
								disturbBlocks.Add (module);
				}
		
				if (disturbBlocks.Count == 0)
						return false;

				if (immediate) {
						int i, max;
						for (i=0, max=disturbBlocks.Count; i<max; i++) {
								disturbBlocks [i].RemoveDistrub ();
						}

						crashBlockGroups = new List<BlockInfo[]> {
								disturbBlocks.ToArray ()
						};
		
						StopCoroutine ("ExplorerBlock");
						StartCoroutine ("ExplorerBlock", false);
				} else {
						RemoveDisturbEffect (disturbBlocks, angelBlock);
				}
				
				return true;
		}
    
		/// <summary>
		/// Packs the arguments into a Hashtable because the coroutine is started by name and can
		/// take only one argument.
		/// </summary>
		public void RemoveDisturbEffect (List<BlockInfo> disturbBlocks, BlockInfo angelBlock, bool enableFinishEffectSnd = true)
		{
				
				if (disturbBlocks == null || disturbBlocks.Count == 0)
						return;

				Hashtable effectParams = new Hashtable ();
				effectParams.Add ("crashBlocks", disturbBlocks);
				effectParams.Add ("angelBlockInfo", angelBlock);
				effectParams.Add ("enableFinishEffectSnd", true);

				StartCoroutine ("ExecRemoveDisturbEffect", effectParams);
		}
    
		/// <summary>
		/// Electric effect from the angel block's position to each disturb block. Lines appear and
		/// wait electricWait, then flicker for electricDuration. Each block then loses only its
		/// disturb state, and the lines and angel sprite are put away. The camera, light and sound
		/// are turned off only when the table's flag is true. Rubber effects sleep during the
		/// effect and wake at the end.
		/// </summary>
		IEnumerator ExecRemoveDisturbEffect (Hashtable effectParams)
		{
				isDisturbEffectRunning = true;
				ElectricRoot.SetActive (true);
				
				List<BlockInfo> crashBlocks = (List<BlockInfo>)effectParams ["crashBlocks"];
				BlockInfo angelBlock = (BlockInfo)effectParams ["angelBlockInfo"];
				
				Vector3 angelPos = angelBlock.block.transform.parent.TransformPoint (angelBlock.v3_initPos);
				// Maps the board point to the UI camera through viewport space, so the sprite
				// appears over the block.
				Vector3 angelUIPos = UICamera.DDMJHGKNJCJ.ViewportToWorldPoint (UnityEngine.Camera.main.WorldToViewportPoint (angelPos));
				
				int crashCount = crashBlocks.Count;
				if (crashCount > 0) {
						UpdateBlockRubberEffect (false, crashBlocks.ToArray ());

						if (PlayerSettings.GetInstance ().UseEffectSound) {
								if (electricSound == null) {
										electricSound = gameObject.AddComponent<AudioSource> ();
										AudioClip electricClip = Resources.Load ("Sounds/Common/ElectricSnd") as AudioClip;
										electricSound.clip = electricClip;
								}

								electricSound.Play ();
						}
				
						ElectricCamera.enabled = true;
						ElectricLight.enabled = true;
						
						int defaultLayer = LayerMask.NameToLayer ("Default");

						int flashCount = 0;
						Transform emit = MakeElectricEmit ();
						emit.position = angelPos;
						ElectricAngelObj angelObj = ItemManager.SetVisibleAngelSprite (true, null, angelUIPos);

						ElectricLine line = null;
						List<ElectricLine> lines = new List<ElectricLine> ();
				
						foreach (var crashBlock in crashBlocks) {
								line = MakeElectricLine (defaultLayer, crashBlock.block.transform, emit, ElectricColors [flashCount % ElectricColors.Length], false);
								lines.Add (line);
								crashBlock.block.HItElectricEffect (0);
						}
				
						yield return new WaitForSeconds (this.electricWait);
				
						int electricLayer = LayerMask.NameToLayer ("ElectricEffectLayer");
						for (int n = 0, max = lines.Count; n < max; n ++) {
								if (lines [n].enabled)
										lines [n].gameObject.layer = electricLayer;
		 				}

						float startTime = Time.time;
						float duration = this.electricDuration;
						while (true) {
								ElectricLight.enabled = ((flashCount % 2 == 0));
								flashCount ++;
						
								if (Time.time - startTime > duration) {
										break;
								}
						
								foreach (var crashBlock in crashBlocks) {
										crashBlock.block.HItElectricEffect (1);
								}

								yield return new WaitForSeconds (0.03f);
						}

						foreach (var crashBlock in crashBlocks) {
								crashBlock.block.HItElectricEffect (2);
								crashBlock.RemoveOnlyDistrub ();
						}

						for (int n = 0, max = lines.Count; n < max;  n ++) {
								lines [n].enabled = false;
								lines [n].gameObject.SetActive (false);
						}
						
						ItemManager.SetVisibleAngelSprite (false, angelObj, default(Vector3));
						
						if (effectParams.ContainsKey ("enableFinishEffectSnd") && (bool)effectParams ["enableFinishEffectSnd"]) {
								ElectricCamera.enabled = false;
								ElectricLight.enabled = false;
								ElectricRoot.SetActive (false);
								
								if (electricSound && electricSound.isPlaying)
										electricSound.Stop ();
						}
				}

				isSameColorItemActive = false;	
				UpdateBlockRubberEffect (true, crashBlocks.ToArray ());
				isDisturbEffectRunning = false;
		}
    
		/// <summary>
		/// The sound plays only when the item was not already active.
		/// </summary>
		public void StartSameAdjoinColorBlock ()
		{
				if (!isSameColorItemActive)
						SoundCenter.GetInstance ().PlaySound ("Sounds/Common/ChangeAdjoinSameColorItemSnd");

				isSameColorItemActive = true;
		}
    
		/// <summary>
		/// Completes the same adjoin color block.
		/// </summary>
		public bool CompleteSameAdjoinColorBlock ()
		{
				// Only valid while waiting for input or with new blocks ready. It then runs the
				// end-of-move path so the item's matches explode.
				if (ProcessStateProp != ProcessState.NewBlockReady && ProcessStateProp != ProcessState.WaitingInput){
			return false;
				}

				OnCompleteBlockMoveHandler ();
				return true;
		}
    
		/// <summary>
		/// Turns one random lockable block into a lock block. Candidates are visible, not new, not
		/// locked, and have item index JKGKGBGBMFJ. Without apply it only reports whether one
		/// exists and leaves targetBlock alone.
		/// </summary>
		public bool MakeLockBlock (ref BlockInfo targetBlock, bool apply, BlockInfo[] source = null)
		{
				if (source == null)
						source = blocks;

				BlockInfo[] lockables = Array.FindAll (source, b => {
						return !b.b_empty && !b.b_isNew && !b.b_lock && b.e_itemIndex == SpecialItemType.JKGKGBGBMFJ;
				}
				);
				if (lockables.Length == 0)
						return false;
		
				if (apply) {
						targetBlock = lockables [UnityEngine.Random.Range (0, lockables.Length)];
						targetBlock.MakeLockBlock (true);
				}
				
				return true;
		}
		
		/// <summary>
		/// Works like MakeLockBlock, but targetBlock is chosen even without apply, and only blocks
		/// in shield state GFGMDKEMLIK qualify. Disturb type JOHHCOPMJLN sets state OOAGCMGFCNK and
		/// every other type sets NIKHIDBHGCD, each with its own sound in mode 0.
		/// </summary>
		public bool MakeShieldBlock (DisturbBlockType disturbType, ref BlockInfo targetBlock, bool apply, BlockInfo[] source = null)
		{
				if (source == null)
						source = blocks;

				BlockInfo[] shieldables = Array.FindAll (source, b => {
						return !b.b_empty && !b.b_isNew && b.e_itemIndex == SpecialItemType.JKGKGBGBMFJ && b.blockShieldState == ShieldState.GFGMDKEMLIK;
				}
		 );

				if (shieldables.Length == 0)
						return false;
		
				targetBlock = shieldables [UnityEngine.Random.Range (0, shieldables.Length)];
				if (apply) {
						if (disturbType == DisturbBlockType.JOHHCOPMJLN) {
								targetBlock.SetShieldBlock (ShieldState.OOAGCMGFCNK, true, true);
	
								if ((int)targetBlock.block.Mode == 0)
										SoundCenter.GetInstance ().PlaySound ("Sounds/Common/MakeDisturbBlock_iceSnd");
						} else {
								targetBlock.SetShieldBlock (ShieldState.NIKHIDBHGCD, true, true);
	
								if ((int)targetBlock.block.Mode == 0)
										SoundCenter.GetInstance ().PlaySound ("Sounds/Common/MakeDisturbBlock_freezeSnd");
						}
				}

				return true;
		}
		
		/// <summary>
		/// Picks a random visible, non-new block with item index JKGKGBGBMFJ; locked or shielded
		/// blocks are not excluded here.
		/// </summary>
		public bool MakeBucklerBlock (ref BlockInfo targetBlock, bool apply, BlockInfo[] source = null)
		{
				if (source == null)
						source = blocks;

				BlockInfo[] bucklerables = Array.FindAll (source, b => {
						return !b.b_empty && !b.b_isNew && b.e_itemIndex == SpecialItemType.JKGKGBGBMFJ;
				});

				if (bucklerables.Length == 0)
						return false;
		
				if (apply) {
						targetBlock = bucklerables [UnityEngine.Random.Range (0, bucklerables.Length)];
						targetBlock.MakeBucklerBlock ();
						
						if ((int)targetBlock.block.Mode == 0)
								SoundCenter.GetInstance ().PlaySound ("Sounds/Common/MakeDisturbBlock_blackSnd");
				}
				
				return true;
		}	
		
		/// <summary>
		/// Disps the block effect.
		/// </summary>
		public void DispBlockEffect (SpecialItemType effectType, Vector3 position, float delay = 0f)
		{
				// A positive delay re-enters through ExecDispBlockEffect with delay 0. Only
				// EFJJCKLLELH and ONMFOMNHNBC produce particles; other types do nothing.
				if (delay > 0f) {
						StartCoroutine (ExecDispBlockEffect (effectType, position, delay));
				} else {
						switch (effectType) {
						case SpecialItemType.EFJJCKLLELH:
								ParticleEffectManager.GetInstance ().MakeParticle (ParticleKind.JNIIBCJDOOH, CombineParticle, position);
								break;
		      
						case SpecialItemType.ONMFOMNHNBC:
								ParticleEffectManager.GetInstance ().MakeParticle (ParticleKind.CNLBCJJLHBG, Instance.CrashParticle, position);
								break;
						}
				}
		}
		
		IEnumerator ExecDispBlockEffect (SpecialItemType effectType, Vector3 position, float delay)
		{
				yield return new WaitForSeconds (delay);
				DispBlockEffect (effectType, position);
		}

		public void ApplySamecolorExplode (List<BlockInfo> sameBlocks, BlockInfo itemBlock)
		{
				StartCoroutine (ExecApplysamecolorExplode (sameBlocks, itemBlock));
		}
		
		/// <summary>
		/// Same-colour item effect, with one line per same block from the item's position, coloured
		/// by the first block's type. For easeDuration the item sprite spins 5 degrees a frame and
		/// spirals outwards, its radius growing 30 per second at five turns a second. The centre
		/// emit follows the sprite in board space, and each emit moves from the centre towards its
		/// block by the eased progress. Lines of blocks already emptied are hidden. All blocks then
		/// explode after 0.3 s, one crash event is sent, and the effects are put away.
		/// </summary>
		IEnumerator ExecApplysamecolorExplode (List<BlockInfo> sameBlocks, BlockInfo itemBlock)
		{
				if (0 < sameBlocks.Count) {
						isSamecolorRunning = true;
						UpdateBlockRubberEffect (false, sameBlocks.ToArray ());
						ElectricRoot.SetActive (true);
						ElectricCamera.enabled = true;
     
						int defaultLayer = LayerMask.NameToLayer ("Default");
     
						Transform[] emits = new Transform[sameBlocks.Count];
						Vector3 itemPos = itemBlock.block.transform.position;
						for (int x=0, max=sameBlocks.Count; x<max; x++) {
								emits [x] = MakeElectricEmit ();
								emits [x].gameObject.SetActive (true);
								emits [x].position = itemPos;
						}
     
						Transform[] endPoints = new Transform[sameBlocks.Count];
						
						Color lineColor = CombineColors [sameBlocks [0].i_type];
						Vector3 endPointPos = UICamera.DDMJHGKNJCJ.ViewportToWorldPoint (UnityEngine.Camera.main.WorldToViewportPoint (itemBlock.block.transform.position));
						for (int x=0, max=sameBlocks.Count; x<max; x++) {
								endPoints [x] = MakeElectricEndPoint ();
								endPoints [x].gameObject.SetActive (true);
								endPoints [x].position = endPointPos;
						}
     
						Transform centerEmit = MakeElectricEmit ();
						centerEmit.gameObject.SetActive (true);
						centerEmit.position = itemBlock.block.transform.position;
     
						Vector3 spritePos = UICamera.DDMJHGKNJCJ.ViewportToWorldPoint (UnityEngine.Camera.main.WorldToViewportPoint (itemBlock.block.transform.position));
						SamecubeEffectObj spriteObj = ItemManager.GetSamecubeItemSpriteObj (spritePos);
     
						ElectricLine line = null;
						List<ElectricLine> lines = new List<ElectricLine> ();
						
						for (int x=0, max=sameBlocks.Count; x<max; x++) {
								line = MakeElectricLine (defaultLayer, emits [x], centerEmit, lineColor, true);
								lines.Add (line);
						}
     
						yield return new WaitForSeconds (0.2f);
      
						int electricLayer = LayerMask.NameToLayer ("ElectricEffectLayer");
						for (int x=0, max=lines.Count; x<max; x++) {
								if (lines [x].enabled)
										lines [x].gameObject.layer = electricLayer;
						}
      
						float startTime = Time.time;
						float progress = 0;
						Transform emitTrans = null;
						Vector3 blockPos = Vector3.zero;
      
						Vector3 centerPos = centerEmit.position;
						Vector3 spriteBasePos = spriteObj.transform.localPosition;
						float radius = 0;
						float angle = 0;
						// 2π * 5 radians per second is five full turns a second.
						float angleSpeed = 2 * Mathf.PI * 5f;
						Quaternion spinStep = Quaternion.Euler (0, 0, 5);
						
						while (true) {
								// Progress runs from 0 to 1 over easeDuration and is then shaped
								// by easeOutBack.
								progress = Mathf.Min (1f, (Time.time - startTime) / easeDuration);
								progress = GARRONIX.Easing.easeOutBack (0f, 1f, progress);
	     
								if (Time.time - startTime >= easeDuration)
										break;
								
								angle += angleSpeed * Time.deltaTime;
								spriteObj.transform.localRotation *= spinStep;
								spriteObj.transform.localPosition = spriteBasePos + Vector3.right * Mathf.Cos (angle) * radius + Vector3.up * Mathf.Sin (angle) * radius +
									Vector3.back * 50;
								radius += Time.deltaTime * 30;
								centerEmit.position = UnityEngine.Camera.main.ViewportToWorldPoint (UICamera.DDMJHGKNJCJ.WorldToViewportPoint (spriteObj.transform.position));
								centerPos = centerEmit.position;
		      
								for (int x=0, max=lines.Count; x<max; x++) {
										emitTrans = emits [x];
										blockPos = sameBlocks [x].block.transform.position;
										emitTrans.position = Vector3.Lerp (centerPos, blockPos, progress);
			   								endPoints [x].transform.position = UICamera.DDMJHGKNJCJ.ViewportToWorldPoint (UnityEngine.Camera.main.WorldToViewportPoint (emitTrans.position));
			       		// A block emptied during the effect loses its line and end point.
			       		if (sameBlocks [x].b_empty) {
												lines [x].enabled = false;
												lines [x].gameObject.SetActive (false);
												endPoints [x].gameObject.SetActive (false);
			     			}
								}
		    
								yield return null;
						}
						
						float explodeDelay = 0.3f;
						
						foreach (BlockInfo sameBlock in sameBlocks) {
								sameBlock.ExplorerBlock (ExplodeInterval, explodeDelay, 0, false, -1, -1, SpecialItemType.JKGKGBGBMFJ, null);
								Vector3 offset = sameBlock.block.transform.position - itemBlock.block.transform.position;
								// Atan2 gives the direction from the item to the block in degrees,
								// so each block's tension points away from the item.
								sameBlock.block.StartCubeTensionFromAfterSamecubeEffect (Mathf.Atan2 (offset.y, offset.x) * Mathf.Rad2Deg);
						}

						int crashCount = sameBlocks.Count;
						List<BlockInfo[]> crashGroups = new List<BlockInfo[]> ();
						crashGroups.Add (sameBlocks.ToArray ());
						BlockCrashEvent crashEvent = new BlockCrashEvent (
				BlockCrashEvent.JJAFGEJEOLH,
				crashCount,
				0,
				crashGroups,
				BlockCrashEvent.BlockCrashKind.NDDCDGECNDE
		);
						
						DispatchEvent (crashEvent);
     
						int n, count;

						for (n = 0, count = lines.Count; n < count; n ++) {
								lines [n].enabled = false;
								lines [n].gameObject.SetActive (false);
						}
						
						for (n = 0, count = endPoints.Length; n < count; n ++) {
								endPoints [n].gameObject.SetActive (false);
						}
						
						centerEmit.gameObject.SetActive (false);
						ElectricCamera.enabled = false;
						ElectricRoot.SetActive (false);
						
						spriteObj.gameObject.SetActive (false);
		
		UpdateBlockRubberEffect (true, sameBlocks.ToArray ());
						
						isSamecolorRunning = false;
						
						yield return new WaitForSeconds (explodeDelay + 0.3f);
				}

				if (GetCntVisibleBlock () == 0)
						yield return DispCleanBonusBlock ();
		}
		
		/// <summary>
		/// Completes the rollback block.
		/// </summary>
		public void CompleteRollbackBlock ()
		{
				// Entering WaitingInput here also takes a new rollback snapshot.
				ChangeProcessState (ProcessState.WaitingInput);
		}
		
		/// <summary>
		/// Adds the event.
		/// </summary>
		private void AddEvent ()
		{
				// The check on the state listener keeps all four registrations from being added
				// twice. Handlers are looked up by method name, so renaming
				// ChangeGameStateHandler, OnTouchBlockHandler, OnTimeOutGageHandler or
				// OnApplyBlockItemHandler breaks them.
				if (!MainPanelScript.Instance.HasEventListener (GameStateEvent.OANKGJBHFIO, gameObject, "ChangeGameStateHandler")) {
						MainPanelScript.Instance.AddEventListener (GameStateEvent.OANKGJBHFIO, gameObject, "ChangeGameStateHandler", 10, false, GetType ().Name);
						TouchControl.AddEventListener (BlockTouchEvent.MMJMJDOPMBG, gameObject, "OnTouchBlockHandler", 0, false, string.Empty);
						TimeGage.AddEventListener (TimeGageUI.TimeOutEventName, gameObject, "OnTimeOutGageHandler", 0, false, string.Empty);
						ItemManager.AddEventListener (BlockItemManager.SpecialBlockEventName, gameObject, "OnApplyBlockItemHandler", 0, false, string.Empty);
				}
		}
		
		/// <summary>
		/// Removes the event.
		/// </summary>
		private void RemoveEvent ()
		{
				MainPanelScript.Instance.RemoveEventListener (GameStateEvent.OANKGJBHFIO, gameObject, "ChangeGameStateHandler");
				TouchControl.RemoveEventListener (BlockTouchEvent.MMJMJDOPMBG, gameObject, "OnTouchBlockHandler");
		}
    
		/// <summary>
		/// Hides the fail disp block.
		/// </summary>
		private void HideFailDispBlock ()
		{
				// Does nothing before the display blocks exist.
				if (failDispBlocks == null)
						return;
		 
				foreach (BlockInfo failBlock in failDispBlocks)
						failBlock.block.HideFailDisp ();
		
				FailDispRoot.SetActive (false);
		}
		
		/// <summary>
		/// Plaies the explorer block snd.
		/// </summary>
		/// <returns>The explorer block snd.</returns>
		/// <param name="currentIndex">Current index.</param>
		IEnumerator PlayExplorerBlockSnd (int currentIndex, float delay)
		{
				// The clip name is built from the index: 2 plays "Sounds/Common/BlockCombo2".
				yield return new WaitForSeconds (delay);
				SoundCenter.GetInstance ().PlaySound ("Sounds/Common/BlockCombo" + currentIndex);
		}
		
		/// <summary>
		/// Gets the cnt visible block.
		/// </summary>
		/// <returns>The cnt visible block.</returns>
		public int GetCntVisibleBlock (BlockInfo[] source = null)
		{
				// Counts the non-empty cells of source, or of the board when source is null.
				if (source == null)
						source = blocks;
				
				return Array.FindAll (source, b => !b.b_empty).Length;
		}
    
		/// <summary>
		/// Returns -1 when the board is empty.
		/// </summary>
		public int GetVisibleFirstBlockIndex ()
		{
				return Array.FindIndex (blocks, b => !b.b_empty);
		}
		
		/// <summary>
		/// Shows the clean-board bonus one at a time; a call while one is showing only plays a
		/// warning. After 1 s of fever display, a message shows the localized text, with "%" turned
		/// into "{0}" so string.Format fills in the score. Confirming the message clears the flag,
		/// continues the turn through ExecAfterExplorerBlock and adds the score.
		/// CleanGameBlockEvent is dispatched before the confirmation.
		/// </summary>
		IEnumerator DispCleanBonusBlock ()
		{
				if (isCleanBonusShowing) {
						SoundCenter.GetInstance ().PlaySound ("Sounds/Common/WarningSnd");
						yield break;
				}

				isCleanBonusShowing = true;
				float showTime = 1f;
				FeverControl.Instance.DispCleanBonusBlock (true, showTime);
				SoundCenter.GetInstance ().PlaySound ("Sounds/Common/GreateScoreSnd");
				yield return new WaitForSeconds (showTime);
				
				FeverControl.Instance.DispCleanBonusBlock (false, 0f);
				
				int bonusScore = PlayerSettings.GetInstance ().ConfData.GetCleanAllBlockBonusScore ();
				string bonusText = LocalizeModule.GetValue ("CleanBonusScore", "클린 보너스 점수 {0}");
				bonusText = bonusText.Replace ("%", "{0}");
				
				MessageBox.GetInstance ().ShowMessage (
						string.Format (
								bonusText, 
								bonusScore
						),
						null,
						new Action<object>[] {
								delegate(object result) {
										isCleanBonusShowing = false;
										ExecAfterExplorerBlock ();
										UITopPanel.Instance.AddScore (bonusScore, true);
								}
						},
						null, 0f, false, null, false
				);

				DispatchEvent (new GameEvent (CleanGameBlockEvent));
		}

		/// <summary>
		/// Only the flat index is range-checked, so x must stay within 0..columnCount-1. With 7
		/// columns, (7, 0) gives index 7, which is the first cell of row 1.
		/// </summary>
		BlockInfo GetBlockFromXYIndex (int x, int y)
		{
				int index = y * columnCount + x;
				if (index < 0 || index >= blocks.Length) {
						return null;
				}
		
				return blocks [index];
		}
    
		/// <summary>
		/// True when the next turn's count is at least the number of empty cells. For example, 49
		/// cells with 46 visible leave 3 empty, so a next count of 3 warns.
		/// </summary>
		public bool ChkWarnIndicate ()
		{
			int nextCount = FeverControl.Instance.IsFeverActive ? feverPattern [(feverPatternIndex + 1) % feverPattern.Length] : normalPattern [(patternIndex + 1) % normalPattern.Length];
			return nextCount >= blocks.Length - GetCntVisibleBlock ();
		}

		public string GetStateInfo ()
		{
				return string.Empty;
		}
    
		/// <summary>
		/// Treats blocks[0]'s collider as the state of all colliders; force rewrites all of them
		/// anyway. Colliders are enabled only in WaitingInput.
		/// </summary>
		private void UpdateBlockColliderEnabled (bool force = false)
		{
				if (ProcessStateProp == ProcessState.WaitingInput) {
						if (!blocks [0].block.BlockCollider.enabled || force) {
								for (int i=0; i<blocks.Length; i++)
										blocks [i].block.BlockCollider.enabled = true;
						}
				} else {
						if (blocks [0].block.BlockCollider.enabled || force) {
								for (int i=0; i<blocks.Length; i++)
										blocks [i].block.BlockCollider.enabled = false;    
						}
				}
		}
    
		/// <summary>
		/// Like UpdateBlockColliderEnabled, blocks[0]'s collider stands for all. Every collider is
		/// set to the requested value only when the first one differs from it.
		/// </summary>
		public void UpdateBlockColliderForceEnabled (bool enable)
		{
				if (enable) {
						if (!blocks [0].block.BlockCollider.enabled) {
								for (int i=0; i<blocks.Length; i++)
										blocks [i].block.BlockCollider.enabled = true;
						}
				} else {
						if (blocks [0].block.BlockCollider.enabled) {
				for (int i=0; i<blocks.Length; i++)
						blocks [i].block.BlockCollider.enabled = false;    
						}
				}
		}
		
		/// <summary>
		/// With enable false, the rubber effect of each visible, tension-capable target goes to
		/// sleep; with true it wakes.
		/// </summary>
		private void UpdateBlockRubberEffect (bool enable, BlockInfo[] targets)
		{
				BlockInfo statcode = null;
				for (int i=0; i<targets.Length; i++) {
						statcode = targets [i];
						if (!statcode.b_empty && statcode.IsPossibleTension ())
								statcode.block.RubberEffect.SetForceSleep (!enable);
				}
		}
		
		/// <summary>
		/// Reloads normalPattern and feverPattern for the current rollback count. Returns a zeroed
		/// array as long as the largest count among the normal, fever and tutorial patterns; for
		/// example, [2, 3], [4] and [1] give length 4.
		/// </summary>
		public int[] GetMakeNewBlockType ()
		{
				QuaviZoConfData confData = PlayerSettings.GetInstance ().ConfData;
				int rollbackCount = BlockTouchControl.Instance.RollbackCount;
	 
				normalPattern = confData.GetCreateCubePattern (rollbackCount, false);
				feverPattern = confData.GetCreateCubePattern (rollbackCount, true);
				int[] tutorialPattern = TutorialManager.Instance.GetTutorialCubePattern ();
	 
				int[] merged = new int[normalPattern.Length + feverPattern.Length + tutorialPattern.Length];

				normalPattern.CopyTo (merged, 0);
				feverPattern.CopyTo (merged, normalPattern.Length);
				tutorialPattern.CopyTo (merged, normalPattern.Length + feverPattern.Length);
	  
				return new int[merged.OrderBy (b => b).Last ()];
		}

		/// <summary>
		/// Empty; calls have no effect.
		/// </summary>
		public void DisplayBlockTrace (int index, bool visible, int type = 0, Vector3 position = default(Vector3))
		{
		}	

		/// <summary>
		/// Fills each still-empty cell of the failed batch with the matching preview block's type.
		/// With showGameOver, it then sets that block's game-over state to false.
		/// </summary>
		private void FillEmptyBlockAtGameOver (bool showGameOver = false)
		{
				if (failDispRefBlocks != null) { 
						BlockInfo statcode = null;
						
						for (int i=0, max=failDispRefBlocks.Length; i<max; i++) {
								statcode = failDispRefBlocks [i];
								
								if (statcode.b_empty) {
										statcode.MakeNewBlockInplace (OtherUI.PreviewBlocks [i].i_type);

										if (showGameOver)
												statcode.block.UpdateGameOverState (false);
								}
						}
				}
		}
				
		/// <summary>
		/// Reuses the first inactive emit transform, or creates a new one under ElectricRoot. New
		/// emits are active, so an emit is reused only after something deactivates it.
		/// </summary>
		private Transform MakeElectricEmit ()
		{
				Transform retTransform = null;
				
				for (int i=0, max=electricEmits.Count; i<max; i++) {
						if (!electricEmits [i].gameObject.activeSelf) {
								retTransform = electricEmits [i];
								break;
						}
				}
				
				if (retTransform == null) {
						GameObject emitObj = new GameObject ();
						emitObj.name = string.Format ("electricEmitObj_{0}", electricEmits.Count);
						emitObj.transform.parent = ElectricRoot.transform;
						retTransform = emitObj.transform;
						electricEmits.Add (retTransform);
				}
				
				return retTransform;
		}
    
		/// <summary>
		/// Pool of end-point objects under the item manager's transform, reused when inactive.
		/// </summary>
		private Transform MakeElectricEndPoint ()
		{
				Transform endPoint = null;
				
				for (int i=0, max=electricEndPoints.Count; i<max; i++) {
						if (!electricEndPoints [i].gameObject.activeSelf) {
								endPoint = electricEndPoints [i];
								break;
						}
				}
				
				if (endPoint == null) {
						GameObject endPointObj = Instantiate (ElectricEndPrefab) as GameObject;
						endPointObj.name = string.Format ("electricEndPoint_{0}", electricEndPoints.Count);
				  
						endPointObj.transform.parent = Instance.ItemManager.transform;
				  
						endPointObj.transform.localScale = Vector3.one;
						endPoint = endPointObj.transform;
						electricEndPoints.Add (endPoint);
				}
				
				return endPoint;
		}
    
		/// <summary>
		/// Reuses the first disabled ElectricLine or instantiates a new one. The line gets four
		/// transforms: the emit three times, then the target. Without fixedShape the line gets
		/// random parameters; with it, fixed values are used and the colour is forced opaque.
		/// </summary>
		private ElectricLine MakeElectricLine (int layer, Transform target, Transform emit, Color lineColor, bool fixedShape = false)
		{
				ElectricLine electricLine = null;
				for (int i=0, max=electricLines.Count; i<max; i++) {
						if (!electricLines [i].enabled) {
								electricLine = electricLines [i];
								break;
						}
				}

				if (electricLine == null) {
						electricLine = Instantiate (ElectricLinePrefab) as ElectricLine;
						electricLines.Add (electricLine);
				}

				electricLine.IPLJDNAPJDP = new Transform[] {
						emit,
						emit,
						emit,
						target
				};

				if (!fixedShape) {
						electricLine.NPIJMLNJFEE = UnityEngine.Random.Range (1.5f, 4.1f);
						electricLine.BLLGDCPOAIH = UnityEngine.Random.Range (15f, 20f);
				} else {
						electricLine.NPIJMLNJFEE = 3.5f;
						electricLine.BLLGDCPOAIH = 7f;
						lineColor.a = 1f;
				}
				
				electricLine.HPDBIJHOPOF = lineColor;
				electricLine.enabled = true;
				electricLine.gameObject.layer = layer;
				electricLine.gameObject.SetActive (true);
				
				return electricLine;
		}
		
		/// <summary>
		/// Builds the initial layout as (cell index, type) pairs: GetCreateInitCubeCnt distinct
		/// random cells, with types redrawn so that no type appears more than three times. Until
		/// the tutorial is done, it supplies its own list.
		/// </summary>
		public List<int[]> GetShowForceAry ()
		{
				if (!GlobalConfig.GetInstance ().TutorialDone && TutorialManager.isTutorialActive)
						return TutorialManager.Instance.GetShowForceAry ();
				
				// Cell indices 0 to columnCount² - 1, removed as they are used so each cell is
				// picked once.
				List<int> indexPool = Enumerable.Range (0, columnCount * columnCount).ToList ();
				List<int[]> result = new List<int[]> ();
				
				int tileLen = MainPanelScript.Instance.PlayGuide.GetBlockTileLen ();
				int pickedIndex;
				
				int[] initCubes = new int[ PlayerSettings.GetInstance().ConfData.GetCreateInitCubeCnt() ];
				List<int> usedTypes = new List<int> ();
				
				for(int i=0; i< initCubes.Length; i++) {
						pickedIndex = indexPool [UnityEngine.Random.Range (0, indexPool.Count)];	
						indexPool.Remove (pickedIndex);
						
						int pickedType = UnityEngine.Random.Range (0, tileLen);
            					// Counts how often pickedType was already used; a fourth use is
            					// rejected.
            					while(usedTypes.Sum(b => b == pickedType ? 1 : 0) >= 3 ){
							pickedType = UnityEngine.Random.Range(0, tileLen);
						}
            					usedTypes.Add(pickedType);
						result.Add (new int[]{ pickedIndex, pickedType});
				}
				
				return result;
		}

		/// <summary>
		/// Chooses cells for the next batch. Empty cells are shuffled. When there are enough and
		/// the play guide allows it, AssignMatchPos picks the cells, falling back to the first
		/// needCount shuffled cells if it returns none. Otherwise up to needCount cells are
		/// returned, or fewer when the board is nearly full, which MakeNewBlock treats as a
		/// failure. During the tutorial without fever, the tutorial supplies its own cells.
		/// </summary>
		public BlockInfo[] GetPutPossibleNewblockAry (int needCount, int maxCount, bool largestFirst, BlockInfo[] source = null)
		{
				if (TutorialManager.isTutorialActive && !FeverControl.Instance.IsFeverActive && !GlobalConfig.GetInstance().TutorialDone) {
						return TutorialManager.Instance.GetPutPossibleNewblockAry ();
				} else {
						if (source == null)
								source = blocks;

						int n;
			  
						for (n = 0; n<source.Length; n++) {
								source [n].b_mark = false;
						}
			  
						List<BlockInfo[]> groupList = new List<BlockInfo[]> ();
						var overEmptyBlock = System.Array.FindAll (source, b => b.b_empty).ToList ();

						BlockInfo swapBlock;
						int i;
						// Each position swaps with a random position anywhere in the list.
						for (i = 0; i < overEmptyBlock.Count; i++) {
								int pick = UnityEngine.Random.Range (0, overEmptyBlock.Count);
								swapBlock = overEmptyBlock [i];
								overEmptyBlock [i] = overEmptyBlock [pick];
								overEmptyBlock [pick] = swapBlock;
						}
						
						PlayGuideModule playGuide = MainPanelScript.Instance.PlayGuide;
						if (overEmptyBlock.Count >= needCount && playGuide.IsPossibleMatchAssignPos ()) {
								List<BlockInfo> bbiList = playGuide.AssignMatchPos (overEmptyBlock, needCount, source);
								overEmptyBlock = bbiList.Count == 0 ? overEmptyBlock.GetRange (0, Mathf.Min (needCount, overEmptyBlock.Count)) : bbiList;
						} else {
								overEmptyBlock = overEmptyBlock.GetRange (0, Mathf.Min (needCount, overEmptyBlock.Count));
						}

						groupList.Add (overEmptyBlock.ToArray ());
						
						if (groupList.Count > 0) {
								BlockInfo[] selected;
								if (largestFirst) {
										groupList.Sort (
												(a, b) => -a.Length.CompareTo (b.Length)
										);

										selected = groupList [0];
								} else {
										selected = groupList [UnityEngine.Random.Range (0, groupList.Count)];
								}
								
								return selected;
						} else {
								return new BlockInfo[0];
						}
				}

		}

		/// <summary>
		/// Overload that stops growing once result reaches limitCount; the limit is checked right
		/// after each cell is added.
		/// </summary>
		void ChkAdjoinEmptyBlock (int x, int y, ref List<BlockInfo> result, int limitCount, BlockInfo[] source = null)
		{
				if (source == null)
						source = blocks;
				
				int nextX, nextY;
				BlockInfo emptyBlock = source [y * columnCount + x];
				
				emptyBlock.b_mark = true;
				result.Add (emptyBlock);
				
				if (result.Count >= limitCount)
						return;
				
				for (int i = 0; i < adjoinDirX.Length; i++) {
						nextX = x + adjoinDirX [i];
						nextY = y + adjoinDirY [i];
						if (nextX >= 0 && nextX < columnCount && nextY >= 0 && nextY < rowCount) {
								emptyBlock = source [nextY * columnCount + nextX];
								if (emptyBlock != null && emptyBlock.b_empty && !emptyBlock.b_mark) {
										ChkAdjoinEmptyBlock (nextX, nextY, ref result, limitCount, source);
								}
						}
				}
		}
    
		/// <summary>
		/// Resets every move count, computes the counts for dir, and swaps the cells unless
		/// checkOnly is set. Returns the destination cells in a new moveBlocks list, which is empty
		/// when nothing can move.
		/// </summary>
		public List<BlockInfo> GetMoveBlocksToDir (BlockTouchControl.TouchDirection dir, bool checkOnly, bool immediate = false, BlockInfo[] source = null)
		{
				if (source == null)
						source = blocks;

				foreach (BlockInfo currentblock in source)  
						currentblock.i_moveBlockCnt = 0;
		
				CheckMoveBlock (source, dir);
				moveBlocks = new List<BlockInfo> ();
				
				SwapMoveBlock (checkOnly, source, dir, immediate);

				return moveBlocks;		
		}

		/// <summary>
		/// Drags need game state Start and state WaitingInput or NewBlockMaking, plus NewBlockReady
		/// when allowNewBlockReady is set. With checkSameColor, drags are also refused while the
		/// same-colour item is active.
		/// </summary>
		public bool IsDragPossible (bool checkSameColor = false, bool allowNewBlockReady = false)
		{
				if (MainPanelScript.Instance.State != GameStateEvent.GameState.Start)
						return false;

				if (!allowNewBlockReady) {
						if (ProcessStateProp != ProcessState.WaitingInput && ProcessStateProp != ProcessState.NewBlockMaking) {
								return false;
						}
				} else if (ProcessStateProp != ProcessState.NewBlockReady && ProcessStateProp != ProcessState.WaitingInput && ProcessStateProp != ProcessState.NewBlockMaking) {
						return false;
				}
				
				if (checkSameColor && isSameColorItemActive) {
						return false;
				}
				
				return true;
		}
    
		/// <summary>
		/// True when any cell is empty; a full board means no further spawn fits.
		/// </summary>
		public bool IsPossibleGamePlay (BlockInfo[] source = null)
		{
				if (source == null)
						source = blocks;
		
				for (int i = 0, max = source.Length; i < max; i++) {
						if (source [i].b_empty)
								return true;
				}
				
				return false;
		}
    
		/// <summary>
		/// True when any visible block is unlocked.
		/// </summary>
		private bool IsMovePossibleBlockChk ()
		{
				for (int i=0; i<blocks.Length; i++) {
						if (!blocks [i].b_empty && !blocks [i].b_lock)
								return true;
				}
				
				return false;
		}
    
		/// <summary>
		/// Tries each direction with checkOnly, so the board is not changed, though moveBlocks is
		/// replaced by the last tried result.
		/// </summary>
		private bool IsPossibleAnyDirMoveChk (BlockTouchControl.TouchDirection currentDir)
		{
				bool isPossible = false;
				BlockTouchControl.TouchDirection[] dirs = new BlockTouchControl.TouchDirection[] { BlockTouchControl.TouchDirection.Down, BlockTouchControl.TouchDirection.Right, BlockTouchControl.TouchDirection.Left, BlockTouchControl.TouchDirection.Up };
				
				for (int i=0; i<dirs.Length; i++) {
						if (GetMoveBlocksToDir (dirs [i], true).Count > 0) {
								isPossible = true;
								break;
						}
				}
		
				return isPossible;
		}

		/// <summary>
		/// Axis for each direction's roll: Left and Right turn about the y axis, Up and Down about
		/// the x axis, each pair with opposite signs.
		/// </summary>
		public Vector3 GetRotateAngAsTouchdir (BlockTouchControl.TouchDirection dir)
		{
				switch (dir) {
				case BlockTouchControl.TouchDirection.Left:
						return Vector3.up * -1; 

				case BlockTouchControl.TouchDirection.Right:
						return Vector3.up * 1; 

				case BlockTouchControl.TouchDirection.Up:
						return Vector3.right * 1; 

				case BlockTouchControl.TouchDirection.Down:
						return Vector3.right * -1; 

				default:
						return Vector3.zero;
				}
		}
    
		public void SetIgnoreCheckBlockState (bool ignore)
		{
				ignoreCheckBlock = ignore;
		}
    
		public void SetIgnoreMakeNewBlockState (bool ignore)
		{
				ignoreMakeNewBlock = ignore;
		}

		public BlockInfo GetBlockInfoAtPosIndex (int x, int y)
		{
				int index = y * columnCount + x;
				if (index < 0 || index >= blocks.Length)
						return null;
				   					
				return blocks [index];
		}

		/// <summary>
		/// Converts only the visible cells, each to a VSTypeBlockInfo for the opponent.
		/// </summary>
		public List<BlockInfo.VSTypeBlockInfo> GetSendVSModeBlockVisibleInfo (BlockInfo[] source = null)
		{
				if (source == null)
						source = blocks;
		
				List<BlockInfo.VSTypeBlockInfo> infoList = new List<BlockInfo.VSTypeBlockInfo> ();
				for (int i=0, max=source.Length; i<max; i++) {
						if (!source [i].b_empty) {
								infoList.Add (BlockInfo.VSTypeBlockInfo.MakeVSTypeBlockInfo (source [i]));
						}
				}
		
				return infoList;
		}
    
		/// <summary>
		/// Packet 20 carries the full visible board and is sent in owner mode after each explosion.
		/// </summary>
		public void SendCurrentBlockInfo ()
		{
				if (!IsOnlineOwnerMode) {
						return;
				}
		 
				MultiplayModule multiplay = MultiplayModule.GetInstance ();
				Hashtable packetData = new Hashtable ();
				packetData.Add ("blocksInfo", GetSendVSModeBlockVisibleInfo (null));
		
				multiplay.SendPacketToOther (20, multiplay.ConvertToByte (packetData));
		}
		
		/// <summary>
		/// Packet 22 carries each exploding group as its own VSTypeBlockInfo array.
		/// </summary>
		void SendExplodeBlockInfo (List<BlockInfo[]> explodeGroups)
		{
				if (!IsOnlineOwnerMode) {
						return;
				}
		 
				MultiplayModule multiplay = MultiplayModule.GetInstance ();
				Hashtable packetData = new Hashtable ();
				
				List<BlockInfo.VSTypeBlockInfo[]> groupInfos = new List<BlockInfo.VSTypeBlockInfo[]> ();
				for (int i = 0, max = explodeGroups.Count; i < max; i ++) {
						BlockInfo.VSTypeBlockInfo[] modules = new BlockInfo.VSTypeBlockInfo[explodeGroups [i].Length];
						for (int j = 0, max2 = explodeGroups [i].Length; j < max2; j ++) {
								modules [j] = BlockInfo.VSTypeBlockInfo.MakeVSTypeBlockInfo (explodeGroups [i] [j]);
						}

						groupInfos.Add (modules);
				}
		
				packetData.Add ("blocksInfo", groupInfos);

				multiplay.SendPacketToOther (22, multiplay.ConvertToByte (packetData));
		}
		
		public void DispGameOverBlock ()
		{
				Array.ForEach (blocks, b => b.block.UpdateGameOverState (true));
		}
    
		public void ReadyRematch ()
		{
				BlockRoot.SetActive (false);
		}
    
		/// <summary>
		/// Hides the fail display and fills the failed cells before the bonus count starts.
		/// </summary>
		public void ReadyGameoverBonusCount ()
		{
				FailDispRoot.SetActive (false);
				FillEmptyBlockAtGameOver (true);
		}
    
		private void OnApplyBlockItemHandler (SpecialBlockEventArgs itemEvent)
		{
				// Keeps the newest rollback snapshot in step with an item applied to a cell.
				rollbackCache.ApplySpecialItem (itemEvent.BKMBHILCFBM);	
		}

    
		//////////////////////////////////////////
		//
		// Event Handlers
		//
		//////////////////////////////////////////
    
		// handler for change game state.
		private void ChangeGameStateHandler (GameStateEvent stateEvent)
		{

				// Shows or hides the board for each game state. Start runs GameStart, and
				// PMJEABOEEHL resumes the visible blocks. FGEDHMMONIM and GameOver stop the
				// level-up coroutine and drop the rollback snapshots. GameOver also shows
				// game-over blocks when the board is full or the versus top panel flag is set.
				switch (stateEvent.GNCCNKLADOE) {

				case GameStateEvent.GameState.Stop2:
						BlockRoot.SetActive (false);
						TouchControl.ChangeGameStateAtTouchPanelHandler (stateEvent);
						break;

				case GameStateEvent.GameState.ANEGKJDNMAH:
						BlockRoot.SetActive (false);
						break;
      
				case GameStateEvent.GameState.Start:
						BlockRoot.SetActive (true);
						GameStart ();
						break;
      
				case GameStateEvent.GameState.BPLBLFPMMFA:
						BlockRoot.SetActive (false);
						break;
      
				case GameStateEvent.GameState.PMJEABOEEHL:
						BlockRoot.SetActive (true);
      
						int n = 0;
						int max = blocks.Length;
						for (; n < max; n++) {
								if (!blocks [n].b_empty)
										blocks [n].block.ResumeGame ();
						}
						break;

				case GameStateEvent.GameState.FGEDHMMONIM:
				case GameStateEvent.GameState.GameOver:
						{
								StopCoroutine ("ExecRemoveOneGroupBlockByLevelUp");
								ResetCacheData ();

								if ( stateEvent.GNCCNKLADOE == GameStateEvent.GameState.GameOver ){
										if (!IsPossibleGamePlay () || VSManager.Instance.topPanel.KAKKPOPBOIJ.AMPDEKEMIBF){
							DispGameOverBlock ();
										}
								}
								
								break;
						}
				}
		}
    
		/// <summary>
		/// Applies a touch direction. When blocks can move, the state becomes BlockMoving and each
		/// destination block animates; the one with the largest move count is flagged, the first
		/// such block on ties. Otherwise the move is rejected. Unless blocks are being checked,
		/// every coroutine on this component stops and the state returns to WaitingInput with
		/// RejectBlockMoveSlideEvent. If free cells exist but no direction moves anything, a
		/// message's callback spawns the next batch.
		/// </summary>
		private void OnTouchBlockHandler (BlockTouchEvent touchEvent)
		{
				touchDirection = touchEvent.GLLMLMJECIE;
				moveBlocks = GetMoveBlocksToDir (touchDirection, false);
				if (moveBlocks.Count > 0) {
						ChangeProcessState (ProcessState.BlockMoving);
						BlockInfo statcode = moveBlocks.OrderByDescending (b => b.i_moveBlockCnt).First ();

						BlockInfo lastBlockInfo = null;
						Vector3 rotateAngle = GetRotateAngAsTouchdir (touchDirection);
						for (int i = 0; i < moveBlocks.Count; i ++) { 
								lastBlockInfo = moveBlocks [i];
								lastBlockInfo.block.MoveBlock (rotateAngle, lastBlockInfo == statcode, touchDirection); 
						}

						moveBlocks.Clear ();
						SoundCenter.GetInstance ().PlaySound ("Sounds/Common/BlockReachSnd", false, 0.8f);
				} else {
						if (ProcessStateProp != ProcessState.CheckingBlocks) {
								// StopAllCoroutines also ends any explosion or electric effect
								// started from this component.
								StopAllCoroutines ();
								ChangeProcessState (ProcessState.WaitingInput, RejectBlockMoveSlideEvent);
						}
						
						SoundCenter.GetInstance ().PlaySound ("Sounds/Common/BlockMoveWarningSnd");
						AndroidManagerScript.GetInstance ().CallAndroidMessage ("VibrateExec", string.Empty);
						
						if (IsPossibleGamePlay () && !IsPossibleAnyDirMoveChk (touchDirection)) {
								MessageBox.GetInstance ().ShowMessage (LocalizeModule.GetValue ("ImpossibleDrag", "드래그 가능한 방향이 없습니다 !"), new string[] {
				LocalizeModule.GetValue ("OK", "OK"),
				LocalizeModule.GetValue ("Close", "Close")
			},
						new Action<object>[] { 
										delegate(object result) {
												MakeNewBlock ();
										}
								}
						);
						}
				}
		}
    
		/// <summary>
		/// The end-of-move path. A tutorial handler may take over. Otherwise new blocks get their
		/// normal look and the state passes CompleteMove. Unless ignoreCheckBlock is set,
		/// CheckSameBlock refills crashBlockGroups and the state moves to CheckingBlocks.
		/// ExplorerBlock then explodes the groups.
		/// </summary>
		public void OnCompleteBlockMoveHandler (bool playComboSound = false)
		{

				if (TutorialManager.isTutorialActive && TutorialManager.Instance.OnCompleteBlockMoveHandler ())
						return;
		  
				foreach (BlockInfo moveBlock in blocks) {
						if (!moveBlock.b_empty && moveBlock.b_isNew) {
								moveBlock.block.RestoreNewProp ();
						}
				}
		
				ChangeProcessState (ProcessState.CompleteMove);
		
				if (!ignoreCheckBlock) {
						// While fever is pending, two blocks make a match instead of the
						// configured count.
						int matchCount = !FeverControl.Instance.IsFeverPending ? PlayerSettings.GetInstance ().MatchCount : 2;
						CheckSameBlock (matchCount);
						ChangeProcessState (ProcessState.CheckingBlocks);
				}
		
				StopCoroutine ("ExplorerBlock");
				StartCoroutine ("ExplorerBlock", playComboSound);
		}
    
		/// <summary>
		/// Acts only during game state Start. Returns to WaitingInput except during level-up
		/// removal, the game-over check, or state MHEPIKFOANK. It then picks the next batch's count
		/// and types unless makeNewType is false.
		/// </summary>
		public void OnStartLastNewMakeBlockHandler (bool makeNewType = true)
		{
				if (MainPanelScript.Instance.State != GameStateEvent.GameState.Start)
						return;
		 
				if (ProcessStateProp != ProcessState.LevelUpRemoving && ProcessStateProp != ProcessState.GameOverCheck && MainPanelScript.Instance.State != GameStateEvent.GameState.MHEPIKFOANK) {
						ChangeProcessState (ProcessState.WaitingInput);
				}
		
				if (makeNewType)
						MakeNewBlockType ();
		}
    	    
		/// <summary>
		/// Ignored during the fail display or the game-over check. When the board is full after
		/// spawning, it checks for matches without changing crashBlockGroups. No match means
		/// GameOverCheck and a retry after 2 s; a match runs the end-of-move path to explode it.
		/// </summary>
		public void OnCompleteMakeNewBlockHandler ()
		{
		  
				if (ProcessStateProp == ProcessState.FailDisplay || ProcessStateProp == ProcessState.GameOverCheck)
						return;
		   
				if (ProcessStateProp != ProcessState.CheckingBlocks && ProcessStateProp != ProcessState.MakeNewBlockCheck) {
						ChangeProcessState (ProcessState.NewBlockMaking);
				}
		
				if (!IsPossibleGamePlay ()) {
						foreach (BlockInfo newBlock in blocks)
								newBlock.block.RestoreNewProp ();
			   
						// Here fever must be active, not just pending, for a match count of two.
						int matchCount = !FeverControl.Instance.IsFeverActive ? PlayerSettings.GetInstance ().MatchCount : 2;
						if (CheckSameBlock (matchCount, true).Count == 0) {
								ChangeProcessState (ProcessState.GameOverCheck);
								StartCoroutine (StartGameOverNewBlock (2f));
						} else { 
								OnCompleteBlockMoveHandler ();
						}
				}
		}
		
		// completed gamestart motion. the only use game state notify.
		public void OnCompleteGameStartMotionFromTouchControl ()
		{
				// The GameStartMotion state sets pattern 0 and takes a snapshot;
				// OnStartLastNewMakeBlockHandler then moves to WaitingInput and picks the first
				// batch's types.
				DispatchEvent (new GameEvent (CompleteGameStartMotionEvent));
				ChangeProcessState (ProcessState.GameStartMotion);
				OnStartLastNewMakeBlockHandler ();
				MainPanelScript.Instance.PlayBGSnd (1.0f);
		}
    
		/// <summary>
		/// Outside the tutorial, running out of time counts as a finished move, and in owner mode
		/// packet 7 is sent with no data.
		/// </summary>
		private void OnTimeOutGageHandler (GameEvent timeOutEvent)
		{
				if (!MainPanelScript.Instance.IsTutorial) {
						OnCompleteBlockMoveHandler ();

						if(IsOnlineOwnerMode){
								MultiplayModule.GetInstance().SendPacketToOther(7 , null);
						}
				}
		}
}
