/*
 * Runs the online versus mode: it signs in to Google Play Games, finds an opponent by auto-match
 * or invitation, does a ready handshake, runs the pre-game countdown, and settles win/lose and
 * rematches. LaunchPanel(true) is the entry point. It registers event listeners once, reloads goal
 * score and play time from the VS node of the configuration XML, and starts or reuses sign-in.
 * Room progress arrives as VsState events in OnChangeVsStateHandler. Opponent packets arrive as
 * numeric codes in OnReceiveRealtimeMsg, and object payloads there are read by a BinaryFormatter
 * whose types PacketBinder limits. Shared bool flags such as isCreatingRoom, isMatchModeSelected,
 * isOwnReady and the two rematch-ready flags decide which step may run next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using System.Net.Json;
using System.Xml;
using System.Threading;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class VSManager : MonoBehaviour
{
		/// <summary>
		/// Page the VS flow is on. SetInitProp sets None, the panel-complete callbacks set ReadyUI
		/// and MatchUI, StartCountDown sets Playing, GameStart sets Game and ChkWinLose sets
		/// Result.
		/// </summary>
		public enum VSPage
		{
			None,
			ReadyUI,
			MatchUI,
			Playing,
			Game,
			Result
		}
		
		/// <summary>
		/// How the player looks for an opponent. ResetMatchMode, SetInitProp and GotoIntroPanel set
		/// it back to None. AutoMatch retries when a connection fails; Invite changes the status
		/// text, the failure handling and the decline message.
		/// </summary>
		public enum MatchMode
		{
			None,
			AutoMatch,
			Invite
		}
		
		/// <summary>
		/// Filled by AfterAuthenticate from the signed-in Play Games account, or with fixed values
		/// by AutoConnectASDebug.
		/// </summary>
		[HideInInspector]
		public string UserDisplayName;
		[HideInInspector]
		public string UserId;
		/// <summary>
		/// Set by AfterJoinnedRoom from the connected participant whose id is not our own.
		/// OtherUserGiveup clears it, and StartMatchJellygo replaces it with a localized name.
		/// </summary>
		[HideInInspector]
		public string OtherPlayerName;
		[HideInInspector]
		public string OtherParticipantId;
		public static string ApplicationPauseEventName = "applicationPauseEvent";
		/// <summary>
		/// Assigned in Awake, so it points to the last VSManager that woke. Other components and
		/// CancelMatch reach the manager through it.
		/// </summary>
		public static VSManager Instance;
		public VSBlockTouchControl touchControl;
		public VSUITopPanel topPanel;
		public VSReadyUI readyPanel;
		public VSMatchUI matchPanel;
		public GameObject countDownObject;
		private bool isInitialized;
		private bool isPlayGamesInitialized;
		private bool isAuthenticated;
		/// <summary>
		/// Last state requested through LaunchPanel. LaunchPanel only ignores a hide request when
		/// the panel is already hidden.
		/// </summary>
		private bool isPanelShown;
		/// <summary>
		/// True while this client is creating or joining a room. RequestAutoMatch reads it so a
		/// second room request is not sent. The Connected state only continues into
		/// AfterJoinnedRoom while it is set, and leaves the room otherwise.
		/// </summary>
		private bool isCreatingRoom;
		/// <summary>
		/// ChkStartMatch needs both this and isOwnReady before it starts the countdown.
		/// GetReadyOtherPacket only answers the opponent's ready packet when a mode has been
		/// selected.
		/// </summary>
		private bool isMatchModeSelected;
		private bool isOwnReady;
		private bool isInvitationAccepted;
		/// <summary>
		/// ResetStage sets it when a round begins. GameOut returns early when it is false, so the
		/// end-of-match sequence runs once, and invitations are declined while it is true.
		/// </summary>
		private bool isPlayingGame;
		private bool isJoinedRoomHandled;
		private bool isOwnGameOver;
		private bool isOtherGameOver;
		private bool isRematchRequested;
		private bool isStageCleared;
		/// <summary>
		/// ChkStartRematch starts a rematch only when both rematch-ready flags are true. Both flags
		/// are cleared when the game state becomes Ready.
		/// </summary>
		private bool isOwnRematchReady;
		private bool isOtherRematchReady;
		/// <summary>
		/// goalScore and playTime are read from the configuration XML in SetInitProp each time the
		/// panel opens, and are shown in the countdown message.
		/// </summary>
		private int goalScore;
		private int playTime;
		/// <summary>
		/// Number of failed auto-match attempts. A first request resets it to 0. Each ConnectFailed
		/// adds one and retries while the count is at most 2: failures 1 and 2 retry, and failure 3
		/// (count 3 &gt; 2) gives up and shows the ready panel.
		/// </summary>
		private int retryAutoMatchCount;
		private VSManager.MatchMode matchMode;
		private VSManager.VSPage currentPage;
		/// <summary>
		/// Built once in InitPlayGamesPlatform. It sends the sign-in result to AfterAuthenticate,
		/// and LaunchPanel uses it when the platform exists but no one is signed in yet.
		/// </summary>
		private Action<bool> authenticateCallback;
		private InvitationReceivedDelegate invitationDelegate;
		/// <summary>
		/// Replaced with a new formatter that has a PacketBinder before every object packet is
		/// deserialized in OnReceiveRealtimeMsg.
		/// </summary>
		private BinaryFormatter formatter;
		private Thread workerThread;
	
		/// <summary>
		/// Resolves each type named in a serialized packet as "typeName, assemblyName", without
		/// throwing on failure. It then throws SerializationException when the type cannot be found
		/// or fails IsAllowed, which stops Deserialize before any object of that type is made.
		/// </summary>
		private sealed class PacketBinder : SerializationBinder
		{
				public override Type BindToType(string assemblyName, string typeName)
				{
						Type type = Type.GetType(typeName + ", " + assemblyName, false);
						if (type == null || !IsAllowed(type))
						{
								throw new SerializationException("Unexpected packet type: " + typeName);
						}
						return type;
				}
	
				/// <summary>
				/// Arrays are checked by element type, and the only generic allowed is
				/// List&lt;T&gt; with an allowed T. Anything else must be a primitive, string,
				/// object, Hashtable, or a type from the assembly that holds
				/// BlockInfo.VSTypeBlockInfo. For example, List&lt;int[]&gt; passes (List&lt;&gt;,
				/// then int[], then int is primitive), while Dictionary&lt;string,int&gt; is
				/// rejected.
				/// </summary>
				private static bool IsAllowed(Type type)
				{
						if (type.IsArray)
						{
								return IsAllowed(type.GetElementType());
						}
						if (type.IsGenericType)
						{
								return type.GetGenericTypeDefinition() == typeof(List<>) && IsAllowed(type.GetGenericArguments()[0]);
						}
						return type.IsPrimitive || type == typeof(string) || type == typeof(object) || type == typeof(Hashtable) || type.Assembly == typeof(BlockInfo.VSTypeBlockInfo).Assembly;
				}
		}
	
		public bool IsInvitationAccepted
		{
				get
				{
						return isInvitationAccepted;
				}
		}
	
		public bool IsOwnGameOver
		{
				get
				{
						return isOwnGameOver;
				}
		}
	
		public bool IsOtherGameOver
		{
				get
				{
						return isOtherGameOver;
				}
		}
	
		public bool IsRematchRequested
		{
				get
				{
						return isRematchRequested;
				}
		}
	
		public bool IsStageCleared
		{
				get
				{
						return isStageCleared;
				}
		}
	
		public int Score
		{
				get
				{
						return goalScore;
				}
		}
	
		public int PlayTime
		{
				get
				{
						return playTime;
				}
		}
	
		public VSManager.MatchMode CurrentMatchMode
		{
				get
				{
						return matchMode;
				}
		}
	
		/// <summary>
		/// Registers this component as the global instance before any Start or event handler can
		/// use it.
		/// </summary>
		private void Awake()
		{
				VSManager.Instance = this;
		}
	
		/// <summary>
		/// The guard keeps AddEvent from registering the same listeners more than once.
		/// </summary>
		private void SetInit()
		{
				if (isInitialized)
				{
						return;
				}
				isInitialized = true;
				AddEvent();
		}
	
		/// <summary>
		/// Clears per-session state each time the panel is shown. If an attribute is missing, the
		/// XmlAttributeCollection indexer returns null and the .Value access throws. A non-numeric
		/// value makes Convert.ToInt32 throw FormatException.
		/// </summary>
		private void SetInitProp()
		{
				isPlayingGame = false;
				isCreatingRoom = false;
				isOwnGameOver = (this.isOtherGameOver = false);
				isRematchRequested = false;
				matchMode = VSManager.MatchMode.None;
				retryAutoMatchCount = 0;
				OtherPlayerName = null;
				XmlAttributeCollection attributes = PlayerSettings.GetInstance().ConfData.confXmlDoc.SelectSingleNode("/Data/VS").Attributes;
				goalScore = Convert.ToInt32(attributes["gameScore"].Value);
				playTime = Convert.ToInt32(attributes["playTime"].Value);
				countDownObject.SetActive(false);
				ChangeVSCurrentPage(VSManager.VSPage.None);
		}
	
		/// <summary>
		/// The flag is set before the try, so a failed activation is reported in a message box but
		/// not tried again. Sign-in does not start here; a later LaunchPanel or Authenticdate call
		/// starts it.
		/// </summary>
		private void InitPlayGamesPlatform()
		{
				if (isPlayGamesInitialized)
				{
						return;
				}
				isPlayGamesInitialized = true;
				this.authenticateCallback = delegate(bool success)
				{
						this.AfterAuthenticate(success, true);
				};
				try
				{
						this.InitPlayGamePlatformActive();
				}
				catch (Exception ex)
				{
						string str = ex.ToString();
						Debug.Log("VSManager>InitPlayGamesPlatform exception :" + str);
						MessageBox.GetInstance().ShowMessage("exception :" + str, null, null, null, 0f, false, null, true, null, false);
				}
		}
	
		/// <summary>
		/// Registers OnInvitationReceived so incoming invitations reach this manager, enables saved
		/// games, then initializes the platform and makes it active before anything calls
		/// PlayGamesPlatform.Instance.
		/// </summary>
		private void InitPlayGamePlatformActive()
		{
				PlayGamesClientConfiguration.Builder builder = new PlayGamesClientConfiguration.Builder();
				PlayGamesClientConfiguration configuration = builder.WithInvitationDelegate(new InvitationReceivedDelegate(this.OnInvitationReceived)).EnableSavedGames().Build();
				PlayGamesPlatform.InitializeInstance(configuration);
				PlayGamesPlatform.Activate();
				PlayGamesPlatform.DebugLogEnabled = false;
		}
	
		/// <summary>
		/// Clears everything tied to the chosen match mode, including isMatchModeSelected and
		/// isOwnReady, so a new selection must redo the ready handshake.
		/// </summary>
		private void ResetMatchMode()
		{
				isOwnGameOver = (this.isOtherGameOver = false);
				matchMode = VSManager.MatchMode.None;
				isMatchModeSelected = false;
				isRematchRequested = false;
				isOwnReady = false;
				isInvitationAccepted = false;
				isCreatingRoom = false;
		}
	
		/// <summary>
		/// Prepares one round. Unlike ResetMatchMode, it keeps the mode and ready flags and sets
		/// isPlayingGame, which GameOut and OnInvitationReceived depend on.
		/// </summary>
		private void ResetStage()
		{
				isPlayingGame = true;
				isOwnGameOver = (this.isOtherGameOver = false);
				isRematchRequested = false;
				isStageCleared = false;
				isCreatingRoom = false;
				isInvitationAccepted = false;
		}
	
		/// <summary>
		/// ResetStage must run first so that isPlayingGame is true before the board starts and can
		/// report game over.
		/// </summary>
		private void GameStart()
		{
				ResetStage();
				ChangeVSCurrentPage(VSManager.VSPage.Game);
				VSFeverControl.Instance.GameStart();
				topPanel.TimeGage.ResetUI();
				MainPanelScript.Instance.RealStartGame(true);
		}
	
		/// <summary>
		/// Ends the match once. The isPlayingGame check makes repeat calls do nothing. Code 30
		/// makes the opponent run OtherGameOver, and StopAllCoroutines stops any countdown still
		/// running before the win/lose coroutine starts.
		/// </summary>
		public void GameOut()
		{
				Debug.Log(string.Concat(new object[]
				{
						"VSManager>GameOut  b_playGame:",
						isPlayingGame,
						"  MainPanel.gameMode ;",
						MainPanelScript.Instance.CurrentMode
				}));
				if (!isPlayingGame)
				{
						return;
				}
				isPlayingGame = false;
				if (BlockManager.Instance.IsOnlineOwnerMode)
				{
						MultiplayModule.GetInstance().SendPacketToOther(30, null);
				}
				StopAllCoroutines();
				StartCoroutine(ChkWinLose());
		}
	
		/// <summary>
		/// Aborts a round that may not proceed. It forces GameOver, moves to Ready 0.1 seconds
		/// later, shows the ready panel again and gives one heart back.
		/// </summary>
		private void GameOutBeforeVSGamestart()
		{
				isPlayingGame = false;
				StopAllCoroutines();
				MainPanelScript.Instance.ChangeGameState(GameStateEvent.GameState.GameOver, false);
				MainPanelScript.Instance.StartCoroutine(MainPanelScript.Instance.ExecChangeGameState(GameStateEvent.GameState.Ready, 0.1f));
				readyPanel.LaunchPanel(true, false);
				IntroScript.Instance.HeartView.RewardHeart(1);
		}
	
		/// <summary>
		/// Only hiding an already hidden panel is rejected. Showing again always reinitializes
		/// through SetInitProp. Sign-in has three paths: create the platform the first time, replay
		/// AfterAuthenticate when already signed in, or otherwise call Authenticate.
		/// </summary>
		public bool LaunchPanel(bool show, bool fromPopupManager = false)
		{
				if (this.isPanelShown == show && !show)
				{
						Debug.Log("VSManager>LaunchPanel return because  b_showFlag is Same :" + this.isPanelShown);
						return false;
				}
				Debug.Log(string.Concat(new object[]
				{
						"--------VSManaager>LaunchPanel  b_showFlag :",
						show,
						" b_fromPopupManager :",
						fromPopupManager
				}));
				this.isPanelShown = show;
				if (show)
				{
						if (!isInitialized)
						{
								SetInit();
						}
						SetInitProp();
						MainPanelScript.Instance.ChangeGameMode(MainPanelScript.GameMode.Online);
						if (!isPlayGamesInitialized)
						{
								InitPlayGamesPlatform();
						}
						else
						{
								if (isAuthenticated)
								{
										AfterAuthenticate(isAuthenticated, true);
								}
								else
								{
										PlayGamesPlatform.Instance.Authenticate(authenticateCallback, false);
								}
						}
						readyPanel.LaunchPanel(true, false);
				}
				else
				{
						StopAllCoroutines();
						readyPanel.LaunchPanel(false, false);
						matchPanel.LaunchPanel(false);
				}
				return true;
		}
	
		/// <summary>
		/// flag is taken before isCreatingRoom is set, so only the first call during a room attempt
		/// creates a game. ConnectFailed clears isCreatingRoom before it retries. The negated
		/// isFirstRequest tells both panel and module that this is a retry. In the editor this only
		/// logs.
		/// </summary>
		public void RequestAutoMatch(bool isFirstRequest)
		{
				if (isFirstRequest)
				{
						retryAutoMatchCount = 0;
				}
				if (!Application.isEditor)
				{
						bool flag = !isCreatingRoom;
						isCreatingRoom = true;
						Debug.Log(string.Format("VSManager>RequestAutoMatch  *************  isConnected :{0} b_requestCreateRooom:{1}", PlayGamesPlatform.Instance.RealTime.IsRoomConnected(), flag));
						if (flag)
						{
								matchPanel.CreateQuickGame(!isFirstRequest);
								MultiplayModule.GetInstance().CreateQuickGame(!isFirstRequest);
						}
				}
				else
				{
						Debug.Log("VSManager>RequestAutoMatch  *************");
				}
		}
	
		/// <summary>
		/// Takes the opponent's name and id from the connected participant list. If several others
		/// are present, the last one in the list wins. In owner mode it sends our profile image URL
		/// with code 101. After 2 seconds it sends our ready signal when a mode is selected.
		/// </summary>
		private IEnumerator AfterJoinnedRoom()
		{
				isJoinedRoomHandled = false;
				if (!Application.isEditor)
				{
						List<GooglePlayGames.BasicApi.Multiplayer.Participant> participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
						if (participants != null)
						{
								string ownParticipantId = PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;
								GooglePlayGames.BasicApi.Multiplayer.Participant participant = null;
								for (int i = 0; i < participants.Count; i++)
								{
										participant = participants[i];
										if (!ownParticipantId.Equals(participant.ParticipantId))
										{
												OtherPlayerName = participant.DisplayName;
												OtherParticipantId = participant.ParticipantId;
										}
								}
								Debug.Log(string.Concat("!!! VSManager>AfterJoinnedRoom  s_ownParticipantID :", ownParticipantId, "  s_otherParticipantID:", OtherParticipantId));
								matchPanel.AfterJoinnedRoom();
						}
				}
				else
				{
						OtherPlayerName = "@ QuaviZo @";
						matchPanel.AfterJoinnedRoom();
				}
				string userImageUrl = readyPanel.UserImageUrl;
				if (BlockManager.Instance.IsOnlineOwnerMode && !string.IsNullOrEmpty(userImageUrl))
				{
						MultiplayModule.GetInstance().SendPacketToOther(101, MultiplayModule.GetInstance().ConvertToByte(userImageUrl));
				}
				MainPanelScript.Instance.VsResultPanel.AfterJoinnedRoom();
				yield return new WaitForSeconds(2f);
				if (isMatchModeSelected)
				{
						SendOwnReady();
						matchPanel.LaunchPanel(false);
						MainPanelScript.Instance.StartGame(MainPanelScript.GameMode.Online);
				}
		}
	
		/// <summary>
		/// Starts the countdown only when this side has both picked a mode and sent ready.
		/// StopAllCoroutines first so that only one countdown can run.
		/// </summary>
		private void ChkStartMatch()
		{
				if (isMatchModeSelected && isOwnReady)
				{
						StopAllCoroutines();
						StartCoroutine(StartCountDown(0.5f));
				}
		}
	
		/// <summary>
		/// Timeline after the delay: status message, then 1 s, then the countdown pops in with
		/// READY, then 1 s, a sprite swap, 0.5 s, GO, 1 s, a shrink, and GameStart. That is 3.5
		/// seconds plus the delay. LaunchPanel(false) calls StopAllCoroutines, but no yield follows
		/// it, so GameStart still runs in this step.
		/// </summary>
		private IEnumerator StartCountDown(float delay)
		{
				Debug.Log("VSManager>StartCountDown  ! :" + delay);
				yield return new WaitForSeconds(delay);
				matchPanel.ChangeStatusMsg(LocalizeModule.GetValue("BeginMatch", "이제 곧 매치가 시작됩니다. !!!"), 0f);
				yield return new WaitForSeconds(1f);
				ChangeVSCurrentPage(VSManager.VSPage.Playing);
				SoundCenter.GetInstance().BGPauseSound(true, null);
				matchPanel.LaunchPanel(false);
				if (IntroScript.Instance.IsLaunched)
				{
						IntroScript.Instance.LaunchPanel(false);
				}
				countDownObject.SetActive(true);
				countDownObject.transform.localScale = Vector3.zero;
				UISprite character = countDownObject.transform.Find("Charac").GetComponent<UISprite>();
				character.spriteName = "TutorialCharac";
				LeanTween.cancel(countDownObject);
				LeanTween.scale(countDownObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
				Font font = LocalizeModule.GetInstance().DefaultFont;
				UILabel messageLabel = countDownObject.transform.Find("label").GetComponent<UILabel>();
				string message = LocalizeModule.GetValue("VSStartGameMsg", "제한 시간 0%초 안에 1%점을 달성 하면 승리. !!!");
				if (JellyGoMode.IsStageActive)
				{
						message = string.Format("{0}\n({1})", message, LocalizeModule.GetValue("VSPracticeMsg", "연습 게임 결과는 플레이에 반영되지 않습니다. !!!"));
				}
				string[] colors = new string[]
				{
						"c2700f",
						"f86915"
				};
				// The '%' markers in the localized text are rewritten by
				// StringUtil.ReplaceIncreasePattern2 with the two colors. string.Format then gets
				// playTime as argument 0 and goalScore, grouped by thousands, as argument 1; for
				// example 30000 becomes "30,000".
				string formattedMessage = string.Format(StringUtil.ReplaceIncreasePattern2(message, "%", 0, colors, null), playTime, string.Format("{0:#,0}", goalScore));
				messageLabel.text = formattedMessage;
				messageLabel.trueTypeFont = font;
				UILabel tooltipLabel = countDownObject.transform.Find("ToolTipObj/label").GetComponent<UILabel>();
				tooltipLabel.text = LocalizeModule.GetValue("VSReady", "READY !");
				tooltipLabel.trueTypeFont = font;
				SoundCenter.GetInstance().PlaySound("Sounds/Common/ReadySnd", false, 1f, 0f, 1f, null);
				yield return new WaitForSeconds(1f);
				character.spriteName = "TutorialCharac1";
				yield return new WaitForSeconds(0.5f);
				tooltipLabel.text = LocalizeModule.GetValue("VSGo", "GO !");
				SoundCenter.GetInstance().PlaySound("Sounds/Common/GoSnd", false, 1f, 0f, 1f, null);
				character.spriteName = "TutorialCharac";
				yield return new WaitForSeconds(1f);
				LeanTween.scale(countDownObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(delegate()
				{
						countDownObject.SetActive(false);
				});
				LaunchPanel(false, false);
				GameStart();
		}
	
		/// <summary>
		/// Moves to GameOver at once, waits 2 s before topPanel decides the result, then 1 s more
		/// before the Result page and the main panel's GameOut.
		/// </summary>
		private IEnumerator ChkWinLose()
		{
				MainPanelScript.Instance.ChangeGameState(GameStateEvent.GameState.GameOver, false);
				SoundCenter.GetInstance().PlaySound("Sounds/Common/FailGameSnd", false, 1f, 0f, 1f, null);
				yield return new WaitForSeconds(2f);
				topPanel.ChkWinLose();
				yield return new WaitForSeconds(1f);
				ChangeVSCurrentPage(VSManager.VSPage.Result);
				MainPanelScript.Instance.GameOut();
		}
	
		/// <summary>
		/// Handles an opponent who disconnected. It marks them game over and not rematch-ready, and
		/// forgets their identity so a later match fills it again. The result panel is updated only
		/// if it is open.
		/// </summary>
		private void OtherUserGiveup()
		{
				isOtherGameOver = true;
				isOtherRematchReady = false;
				OtherPlayerName = (OtherParticipantId = null);
				VSBlockManager.Instance.OtherUserGameOver();
				if (MainPanelScript.Instance.VsResultPanel.IsOpen)
				{
						MainPanelScript.Instance.VsResultPanel.OtherDefaultGame();
				}
				topPanel.OtherUserGiveup();
				SoundCenter.GetInstance().PlaySound("Sounds/Common/GiveUpSnd", false, 1f, 0f, 1f, null);
		}
	
		public void OwnGameOver()
		{
				isOwnGameOver = true;
				topPanel.OwnGameOver();
		}
	
		/// <summary>
		/// Applies the opponent's game-over packet (code 30) to the mirrored board and top panel.
		/// OwnGameOver updates only our own flag and panel.
		/// </summary>
		private void OtherGameOver()
		{
				isOtherGameOver = true;
				VSBlockManager.Instance.OtherUserGameOver();
				topPanel.OtherGameOver();
		}
	
		/// <summary>
		/// When our side leaves the room during play, the block manager starts its game-over
		/// coroutine by name, with 0.5 as its argument. In the editor, this manager's coroutines
		/// are also stopped.
		/// </summary>
		private void OwnLeftRoom()
		{
				if (MainPanelScript.Instance.State == GameStateEvent.GameState.Start)
				{
						BlockManager.Instance.StartCoroutine("StartGameOverBlock", 0.5f);
				}
				if (Application.isEditor)
				{
						StopAllCoroutines();
				}
		}
	
		/// <summary>
		/// Resets every board, fever and panel subsystem for a new round. It is shared by rematch,
		/// invitation accept, the intro return and the next-opponent request.
		/// </summary>
		public void ReadyMatch()
		{
				if (MainPanelScript.Instance.VsResultPanel.IsOpen)
				{
						MainPanelScript.Instance.VsResultPanel.ReadyRematch();
				}
				VSBlockManager.Instance.ReadyRematch();
				BlockManager.Instance.ReadyRematch();
				FeverControl.Instance.ReadyRematch();
				UITopPanel.Instance.ReadyRematch();
				topPanel.ReadyRematch();
		}
	
		/// <summary>
		/// Uses one 1-second delay for both the result panel's transition and the wait before the
		/// countdown. The countdown then runs with no extra delay.
		/// </summary>
		private void StartRematch()
		{
				ReadyMatch();
				float delay = 1f;
				MainPanelScript.Instance.VsResultPanel.StartRematch(delay);
				base.StartCoroutine(StartRematchCountDown(delay));
		}
	
		private IEnumerator StartRematchCountDown(float delay)
		{
				matchPanel.LaunchPanel(true);
				yield return new WaitForSeconds(delay);
				StartCoroutine(StartCountDown(0f));
		}
	
		/// <summary>
		/// LaunchPanel runs before the flags are set because its SetInitProp clears isCreatingRoom.
		/// Setting isCreatingRoom and isMatchModeSelected afterwards lets the Connected event enter
		/// AfterJoinnedRoom and send ready by itself.
		/// </summary>
		private void SetAcceptInvitation(Invitation invitation)
		{
				if (!isPanelShown)
				{
						LaunchPanel(true, false);
				}
				isCreatingRoom = true;
				isInvitationAccepted = true;
				isMatchModeSelected = true;
				PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation.InvitationId, MultiplayModule.GetInstance());
				ReadyMatch();
		}
	
		/// <summary>
		/// A room attempt already under way is left before a new one starts, so isCreatingRoom only
		/// ever covers one room.
		/// </summary>
		public void CreateInviteScreen()
		{
				Debug.Log("*************** VSManager>CreateInviteScreen  b_createRoomProcess :" + isCreatingRoom);
				if (isCreatingRoom)
				{
						PlayGamesPlatform.Instance.RealTime.LeaveRoom();
				}
				isCreatingRoom = true;
				MultiplayModule.GetInstance().CreateInviteScreen();
		}
	
		/// <summary>
		/// Unity calls this on pause and resume. Only a pause during an owner-mode game acts. It
		/// ends the round locally, freezes time and input, leaves the room if it is connected, and
		/// shows a message whose button returns to the intro panel.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{
				if (paused && BlockManager.Instance.IsOnlineOwnerMode && isPlayingGame)
				{
						isPlayingGame = false;
						MessageBox.GetInstance().ShowMessage("VS 모드 접속이 종료 되었습니다 !", null, new Action<object>[]
						{
								delegate(object arg)
								{
										MainPanelScript.Instance.GotoIntroPanel();
								}
						}, null, 0f, false, null, true, null, false);
						BlockManager.Instance.StartCoroutine(BlockManager.Instance.StartGameOverBlock(0f));
						BlockManager.Instance.TimeGage.PauseTime(true);
						BlockManager.Instance.TouchControl.enabled = false;
						topPanel.TimeGage.GameOut();
						if (!Application.isEditor && PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
						{
								PlayGamesPlatform.Instance.RealTime.LeaveRoom();
						}
				}
		}
	
		/// <summary>
		/// Returns false when hearts are short. The mode is still recorded, but isMatchModeSelected
		/// stays false. When a room is still connected, for example after a previous match, no new
		/// room is requested and the ready signal is sent directly.
		/// </summary>
		public bool SelectedVSMatchMode(VSManager.MatchMode mode)
		{
				ResetMatchMode();
				matchMode = mode;
				if (!ChkEnoughHeart())
				{
						return false;
				}
				isMatchModeSelected = true;
				MainPanelScript.Instance.VsResultPanel.ReadyOwnRematch();
				matchPanel.LaunchPanel(true);
				if (!IntroScript.Instance.IsLaunched)
				{
						IntroScript.Instance.LaunchPanel(true);
				}
				if (Application.isEditor || !PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
				{
						switch (matchMode)
						{
						case VSManager.MatchMode.AutoMatch:
								RequestAutoMatch(true);
								break;
						case VSManager.MatchMode.Invite:
								matchPanel.CreateInvitation();
								CreateInviteScreen();
								break;
						}
				}
				else
				{
						SendOwnReady();
				}
				return true;
		}
	
		/// <summary>
		/// In the editor it reports success and loads a fixed best score of 500000. On a device, an
		/// already signed-in user gets callback(true) without AfterAuthenticate running. Otherwise
		/// the result goes through AfterAuthenticate before it is passed to the callback.
		/// </summary>
		public void Authenticdate(Action<bool> callback)
		{
				if (!isPlayGamesInitialized)
				{
						InitPlayGamesPlatform();
				}
				if (Application.isEditor)
				{
						if (callback != null)
						{
								callback(true);
						}
						OnLoadCompleteLeaderboardScore(500000);
				}
				else
				{
						bool flag = PlayGamesPlatform.Instance.IsAuthenticated();
						Debug.Log("VSManager>Authenticate==================   b_authendticate:" + flag);
						if (flag)
						{
								if (callback != null)
								{
										callback(true);
								}
						}
						else
						{
								PlayGamesPlatform.Instance.Authenticate(delegate(bool success)
								{
										this.AfterAuthenticate(success, false);
										if (callback != null)
										{
												callback(success);
										}
								}, false);
						}
				}
		}
	
		/// <summary>
		/// Fills in fixed user values and marks a room attempt as under way, so the simulated
		/// connect event is handled as our own room.
		/// </summary>
		public void AutoConnectASDebug()
		{
				UserId = "tester01";
				UserDisplayName = "tester01 coolGuy !!!";
				isCreatingRoom = true;
				MultiplayModule.GetInstance().OnRoomConnected(true);
		}
	
		public void SendOwnGameOver()
		{
				if (BlockManager.Instance.IsOnlineOwnerMode)
				{
						MultiplayModule.GetInstance().SendPacketToOther(30, null);
				}
		}
	
		/// <summary>
		/// Time-out ending. Unlike GameOut it does not check isPlayingGame, stop coroutines or send
		/// code 30. Each side's own timer reaches this point.
		/// </summary>
		public void GameTimeOver()
		{
				this.isPlayingGame = false;
				SoundCenter.GetInstance().PlaySound("Sounds/Common/TimeOverSnd", false, 1f, 0f, 1f, null);
				this.topPanel.GameTimeOver();
				base.StartCoroutine(this.ChkWinLose());
		}
	
		/// <summary>
		/// After an accepted invitation, the ready panel is skipped and the match panel opens
		/// directly.
		/// </summary>
		public void CompleteVSReadyUI()
		{
				ChangeVSCurrentPage(VSManager.VSPage.ReadyUI);
				if (isInvitationAccepted)
				{
						readyPanel.LaunchPanel(false, false);
						matchPanel.LaunchPanel(true);
				}
		}
	
		public void CompleteVSMatchUI()
		{
				this.ChangeVSCurrentPage(VSManager.VSPage.MatchUI);
		}
	
		public void GotoIntroPanel()
		{
				this.matchMode = VSManager.MatchMode.None;
				this.readyPanel.GotoIntroPanel();
				this.matchPanel.GotoIntroPanel();
				this.ReadyMatch();
				this.LaunchPanel(false, false);
		}
	
		/// <summary>
		/// True in the editor, during a JellyGo stage, or when more than one participant is
		/// connected, which means us plus at least one opponent. On Start, a false result cancels
		/// the round.
		/// </summary>
		public bool IsInspectGame()
		{
				return Application.isEditor || JellyGoMode.IsStageActive || PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants().Count > 1;
		}
	
		/// <summary>
		/// Code 51 always tells the opponent a rematch was asked for. Code 53 and the local ready
		/// flag follow only when we have enough hearts. The opponent's handler for 53 sets its
		/// other-ready flag and runs ChkStartRematch, so the rematch starts on whichever side
		/// becomes ready second.
		/// </summary>
		public void RequestRematch()
		{
				this.isRematchRequested = true;
				if (BlockManager.Instance.IsOnlineOwnerMode)
				{
						MultiplayModule.GetInstance().SendPacketToOther(51, null);
				}
				if (this.ChkEnoughHeart())
				{
						this.isOwnRematchReady = true;
						if (BlockManager.Instance.IsOnlineOwnerMode)
						{
								MultiplayModule.GetInstance().SendPacketToOther(53, null);
						}
						this.ChkStartRematch();
				}
		}
	
		/// <summary>
		/// Gives back the heart taken for the attempt, shows the ready panel and clears the mode
		/// flags.
		/// </summary>
		public void CancelMatch()
		{
				IntroScript.Instance.HeartView.IncreseHeartSinceCancelVSPanel();
				VSManager.Instance.readyPanel.LaunchPanel(true, false);
				this.ResetMatchMode();
		}
	
		/// <summary>
		/// Starts a match against the local JellyGo opponent with no room or handshake. The
		/// countdown begins at once.
		/// </summary>
		public void StartMatchJellygo()
		{
				this.OtherPlayerName = LocalizeModule.GetValue("JellyGo", "JellyGo");
				this.matchPanel.StartMatchJellygo();
				MainPanelScript.Instance.StartGame(MainPanelScript.GameMode.Online);
				base.StartCoroutine(this.StartCountDown(0f));
		}
	
		/// <summary>
		/// On success it stores the account id and name, then loads one player-centered all-time
		/// score. Convert.ToInt32 throws OverflowException if that score exceeds the int range. On
		/// failure it reports sign-in failure and plays a warning sound.
		/// </summary>
		private void AfterAuthenticate(bool success, bool fromLaunch = false)
		{
				Debug.Log("VSManager>AfterAuthenticate  success->" + success);
				this.isAuthenticated = success;
				if (this.isAuthenticated)
				{
						this.UserId = PlayGamesPlatform.Instance.GetUserId();
						this.UserDisplayName = PlayGamesPlatform.Instance.GetUserDisplayName();
						GlobalConfig.GetInstance().OnSignInSuccessed(this.UserDisplayName);
						PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID", LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, delegate(LeaderboardScoreData data)
						{
								Debug.Log("VSManager>AfterAuthenticate ::LoadScores PlayerScore.value :" + data.PlayerScore.value);
								int score = Convert.ToInt32(data.PlayerScore.value);
								this.OnLoadCompleteLeaderboardScore(score);
						});
				}
				else
				{
						GlobalConfig.GetInstance().OnSignInFailed();
						SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd", false, 1f, 0f, 1f, null);
				}
		}
	
		public void RequestOtherMatch()
		{
				this.ReadyMatch();
				this.readyPanel.LaunchPanel(true, false);
				if (!IntroScript.Instance.IsLaunched)
				{
						IntroScript.Instance.LaunchPanel(true);
				}
		}
	
		/// <summary>
		/// Sets isOwnReady before sending code 1, so when the opponent's code 1 comes back
		/// GetReadyOtherPacket does not reply again.
		/// </summary>
		private void SendOwnReady()
		{
				this.isOwnReady = true;
				if (BlockManager.Instance.IsOnlineOwnerMode)
				{
						MultiplayModule.GetInstance().SendPacketToOther(1, null);
				}
				this.ChkStartMatch();
		}
	
		public void ChkStartRematch()
		{
				if (this.isOwnRematchReady && this.isOtherRematchReady)
				{
						this.StartRematch();
				}
		}
	
		/// <summary>
		/// Only records the page; setting the same page again does nothing.
		/// </summary>
		private void ChangeVSCurrentPage(VSManager.VSPage page)
		{
				if (this.currentPage == page)
				{
						return;
				}
				this.currentPage = page;
		}
	
		/// <summary>
		/// Ready handshake: whichever side gets the other's code 1 first answers with its own
		/// ready, if it has chosen a mode and not yet sent ready. Each side then reaches
		/// ChkStartMatch.
		/// </summary>
		private void GetReadyOtherPacket()
		{
				if (this.isMatchModeSelected)
				{
						if (!this.isOwnReady)
						{
								this.SendOwnReady();
						}
				}
		}
	
		/// <summary>
		/// Only the first listener is checked, because all five are always added together. A second
		/// call therefore adds none of them.
		/// </summary>
		private void AddEvent()
		{
				MultiplayModule instance = MultiplayModule.GetInstance();
				if (!instance.HasEventListener(MultiplayModule.ChangeVsStateEventName, base.gameObject, "OnChangeVsStateHandler"))
				{
						instance.AddEventListener(MultiplayModule.ChangeVsStateEventName, base.gameObject, "OnChangeVsStateHandler", 0, false);
						instance.AddEventListener(MultiplayModule.ReceiveRealtimeMsgEventName, base.gameObject, "OnReceiveRealtimeMsg", 0, false);
						MainPanelScript.Instance.AddEventListener(GameStateEvent.ChangeGameStateEventName, base.gameObject, "OnChangeGameStateAtVSManager", 0, false, string.Empty);
						UITopPanel.Instance.AddEventListener(UITopPanel.AddScoreEventName, base.gameObject, "OnAddScoreVSManager", 0, false, string.Empty);
						BlockManager.Instance.ItemManager.AddEventListener(BlockItemManager.UseItemEventName, base.gameObject, "OnUseBlockItemAtVSManager", -1, false, string.Empty);
				}
		}
	
		/// <summary>
		/// Sends code 35 to the opponent and also feeds the same packet into our own receive
		/// handler, so both clients apply the extra play time the same way. It does nothing unless
		/// our participant status is Joined.
		/// </summary>
		public void AddVSPlayTime()
		{
				if (MultiplayModule.GetInstance().GetParticipnatStatus() == GooglePlayGames.BasicApi.Multiplayer.Participant.ParticipantStatus.Joined)
				{
						MultiplayModule.GetInstance().SendPacketToOther(35, null);
						byte[] array = MultiplayModule.GetInstance().MakeSendPacket(35, null);
						MultiplayModule.GetInstance().OnRealTimeMessageReceived(true, MultiplayModule.GetInstance().OpponentId, array);
				}
		}
	
		/// <summary>
		/// Returns IsEnoughHeart's answer. The callback passed to it opens the heart panel.
		/// </summary>
		private bool ChkEnoughHeart()
		{
				HeartPanel heartPanel = IntroScript.Instance.HeartView;
				Action<object>[] callbacks = new Action<object>[]
				{
						delegate(object arg)
						{
								IntroScript.Instance.HeartView.LaunchPanel(true, false);
						}
				};
				if (!heartPanel.IsEnoughHeart(callbacks, null, false))
				{
						return false;
				}
				return true;
		}
	
		/// <summary>
		/// Stores the leaderboard score as the best score, then refreshes the intro, top panel and
		/// challenge-mode check that read it.
		/// </summary>
		private void OnLoadCompleteLeaderboardScore(int score)
		{
				PlayerSettings.GetInstance().BestScore = score;
				IntroScript.Instance.UpdateBestscoreFromLeaderboard(PlayerSettings.GetInstance().BestScore);
				UITopPanel.Instance.UpdateBestscoreFromLeaderboard();
				MainPanelScript.Instance.PlayGuide.ChkEnableChallengeMode(false);
		}
	
		public void OnSavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
		{
				Debug.Log("** OnSavedGameSelected   status :" + status);
		}
	
		/// <summary>
		/// Connected goes on only for a room we are creating outside a JellyGo stage; any other
		/// connection is left. isCreatingRoom is cleared in every case. Failure retries auto-match,
		/// or gives a heart back for an invitation. A lost peer counts as the opponent giving up.
		/// </summary>
		private void OnChangeVsStateHandler(TypedEvent e)
		{
				Debug.Log("::: VSManager>OnChangeVSStateHandler  state :" + e.EventKind.ToString());
				switch (e.EventKind)
				{
				case MultiplayModule.VsState.Setup:
						if (this.matchMode == VSManager.MatchMode.AutoMatch)
						{
								this.matchPanel.ChangeStatusMsg(LocalizeModule.GetValue("SearchOtherMatch", "매치 상대 검색 중입니다 !!!"), 0f);
						}
						else
						{
								if (this.matchMode == VSManager.MatchMode.Invite)
								{
										this.matchPanel.ChangeStatusMsg(LocalizeModule.GetValue("VSWaitInvite", "초대 메시지를 보낸 친구의 응답을 기다리고 있습니다. !!!"), 0f);
								}
						}
						break;
				case MultiplayModule.VsState.Connected:
						if (!this.isCreatingRoom || JellyGoMode.IsStageActive)
						{
								if (!Application.isEditor)
								{
										PlayGamesPlatform.Instance.RealTime.LeaveRoom();
								}
						}
						else
						{
								base.StartCoroutine(this.AfterJoinnedRoom());
						}
						this.isCreatingRoom = false;
						break;
				case MultiplayModule.VsState.ConnectFailed:
						this.matchPanel.ChangeStatusMsg(LocalizeModule.GetValue("FailMatchOther", "매치 상대 선정에 실패하였습니다. !!!"), 0f);
						if (this.matchMode == VSManager.MatchMode.AutoMatch)
						{
								this.retryAutoMatchCount++;
								Debug.Log("i_retryAutoMatchCnt :" + this.retryAutoMatchCount);
								if (this.retryAutoMatchCount > 2)
								{
										this.isCreatingRoom = false;
										this.readyPanel.LaunchPanel(true, false);
										this.matchPanel.LaunchPanel(false);
								}
								else
								{
										this.RequestAutoMatch(false);
								}
						}
						else
						{
								if (this.matchMode == VSManager.MatchMode.Invite)
								{
										this.isCreatingRoom = false;
										IntroScript.Instance.HeartView.IncreseHeartSinceCancelVSPanel();
										this.readyPanel.LaunchPanel(true, false);
										this.matchPanel.LaunchPanel(false);
								}
						}
						break;
				case MultiplayModule.VsState.Left:
						this.isCreatingRoom = false;
						if (!JellyGoMode.IsStageActive)
						{
								this.OwnLeftRoom();
						}
						break;
				case MultiplayModule.VsState.PeersLost:
						this.isCreatingRoom = false;
						if (!JellyGoMode.IsStageActive)
						{
								this.OtherUserGiveup();
						}
						break;
				case MultiplayModule.VsState.ParticipantLeft:
						if (this.isCreatingRoom)
						{
								this.isCreatingRoom = false;
								this.OtherUserGiveup();
								if (this.matchMode == VSManager.MatchMode.Invite)
								{
										// In this case the event is a ParticipantTypedEvent, so
										// the cast gives the name of the player who declined.
										string displayName = ((ParticipantTypedEvent)e).Subject.DisplayName;
										this.matchPanel.DeclineInvitation(displayName);
										MessageBox.GetInstance().ShowMessage(string.Format("{0} 님이 대전을 요청을 거부하셨습니다", displayName), null, null, null, 0f, false, null, true, null, false);
								}
						}
						break;
				}
		}
	
		/// <summary>
		/// Acts only in Online mode. Stop2 leaves the room and returns to the intro. Start cancels
		/// the round when IsInspectGame is false. Ready clears both rematch flags. Every state is
		/// then passed on to the board, touch and top panel handlers.
		/// </summary>
		private void OnChangeGameStateAtVSManager(GameStateEvent e)
		{
				if (MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online)
				{
						GameStateEvent.GameState state = e.State;
						switch (state)
						{
						case GameStateEvent.GameState.Stop2:
								if (this.isAuthenticated && PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
								{
										MultiplayModule.GetInstance().LeaveRoom();
								}
								this.GotoIntroPanel();
								break;
						case GameStateEvent.GameState.Start:
								if (!this.IsInspectGame())
								{
										MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("GiveupRematch", "상대가 대결을 포기했습니다 !!!"), null, null, null, 0f, false, null, true, null, false);
										this.GameOutBeforeVSGamestart();
								}
								break;
						case GameStateEvent.GameState.Ready:
								this.isOwnRematchReady = (this.isOtherRematchReady = false);
								break;
						}
						VSBlockManager.Instance.OnChangeGameStateAtVSManager(e);
						this.touchControl.OnChangeGameStateAtVSManager(e);
						this.topPanel.OnChangeGameStateAtVSToppanel(e);
				}
		}
	
		/// <summary>
		/// Updates our side of the score bar. In owner mode it sends code 10 with the keys that the
		/// code 10 receive branch reads back: score, jelatine and i_addScore.
		/// </summary>
		private void OnAddScoreVSManager(ScoreEventArgs e)
		{
				if (MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online)
				{
						this.topPanel.AddScore(true, e.Score, 0, e.AddedScore);
						if (BlockManager.Instance.IsOnlineOwnerMode)
						{
								Hashtable hashtable = new Hashtable();
								hashtable.Add("score", e.Score);
								hashtable.Add("jelatine", e.JelatineCount + e.BonusJelatineCount);
								hashtable.Add("i_addScore", e.AddedScore);
								MultiplayModule.GetInstance().SendPacketToOther(10, MultiplayModule.GetInstance().ConvertToByte(hashtable));
						}
				}
		}
	
		/// <summary>
		/// Shuffle and Rearrange change the whole board, so the full block state is sent again and
		/// the opponent's mirrored board stays in step.
		/// </summary>
		private void OnUseBlockItemAtVSManager(BlockItemEvent e)
		{
				if (BlockManager.Instance.IsOnlineOwnerMode)
				{
						switch (e.Kind)
						{
						case BlockItemKind.Shuffle:
						case BlockItemKind.Rearrange:
								BlockManager.Instance.SendCurrentBlockInfo();
								break;
						}
				}
		}
	
		/// <summary>
		/// Packets are dropped in the Ready state unless the result panel is open. The rematch
		/// codes 51 and 53 arrive in that state. Codes 3 and 52 are accepted but do nothing.
		/// </summary>
		private void OnReceiveRealtimeMsg(DataResponseEvent e)
		{
				if (MainPanelScript.Instance.State == GameStateEvent.GameState.Ready && !MainPanelScript.Instance.VsResultPanel.IsOpen)
				{
						return;
				}
				switch (e.Code)
				{
				case 1:
						this.GetReadyOtherPacket();
						break;
				case 3:
						break;
				case 4:
						// Each object payload gets a new formatter with PacketBinder, so only the
						// allowed types can come out of Deserialize.
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								List<int[]> startMotionList = (List<int[]>)this.formatter.Deserialize(stream);
								VSBlockManager.Instance.PlayStartMotion(startMotionList);
								this.touchControl.StartMotion();
						}
						break;
				case 5:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								Hashtable hashtable = (Hashtable)this.formatter.Deserialize(stream);
								// The (int) cast unboxes the value, so it throws
								// InvalidCastException unless the sender stored a boxed int.
								BlockTouchControl.TouchDirection dir = (BlockTouchControl.TouchDirection)((int)hashtable["dir"]);
								List<BlockInfo.VSTypeBlockInfo> blocksInfo = (List<BlockInfo.VSTypeBlockInfo>)hashtable["blocksInfo"];
								VSBlockManager.Instance.DragTouchPanel(dir, blocksInfo);
						}
						break;
				case 6:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								Hashtable hashtable = (Hashtable)this.formatter.Deserialize(stream);
								int[] putPossibleAry = (int[])hashtable["a_putPossibleAry"];
								int[] newMakeBlockType = (int[])hashtable["a_newMakeBlockType"];
								VSBlockManager.Instance.MakeNewBlock(putPossibleAry, newMakeBlockType);
						}
						break;
				case 7:
						VSBlockManager.Instance.OnTimeOutGageHandler();
						break;
				case 8:
						// The payload's first four bytes, read in the machine's byte order, give
						// the index of the block in VSBlockManager.Blocks.
						VSBlockManager.Instance.SameBlockToIceDisp(VSBlockManager.Instance.Blocks[BitConverter.ToInt32(e.Payload, 0)], false);
						break;
				case 10:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								Hashtable hashtable = (Hashtable)this.formatter.Deserialize(stream);
								int score = Convert.ToInt32(hashtable["score"]);
								int jelatineNum = Convert.ToInt32(hashtable["jelatine"]);
								int addScore = 0;
								// i_addScore may be missing. A missing Hashtable key reads as
								// null, so addScore stays 0.
								if (hashtable["i_addScore"] != null)
								{
										addScore = Convert.ToInt32(hashtable["i_addScore"]);
								}
								this.topPanel.AddScore(false, score, jelatineNum, addScore);
						}
						break;
				case 11:
						VSFeverControl.Instance.ApplyFeverMode(true, false);
						break;
				case 12:
						VSFeverControl.Instance.ApplyFeverMode(false, false);
						break;
				case 15:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								Hashtable hashtable = (Hashtable)this.formatter.Deserialize(stream);
								SpecialItemType itemType = (SpecialItemType)((int)hashtable["itemType"]);
								BlockInfo.VSTypeBlockInfo blockInfo = (BlockInfo.VSTypeBlockInfo)hashtable["blockInfo"];
								VSBlockManager.Instance.ApplySpecialBlock(itemType, blockInfo);
						}
						break;
				case 16:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								Hashtable hashtable = (Hashtable)this.formatter.Deserialize(stream);
								DisturbBlockType itemType = (DisturbBlockType)((int)hashtable["itemType"]);
								BlockInfo.VSTypeBlockInfo blockInfo = (BlockInfo.VSTypeBlockInfo)hashtable["blockInfo"];
								VSBlockManager.Instance.ApplyDisturbBlock(itemType, blockInfo);
						}
						break;
				case 20:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								Hashtable hashtable = (Hashtable)this.formatter.Deserialize(stream);
								List<BlockInfo.VSTypeBlockInfo> blocksInfo = (List<BlockInfo.VSTypeBlockInfo>)hashtable["blocksInfo"];
								VSBlockManager.Instance.UpdateBlockInfoSinceVSOther(blocksInfo);
						}
						break;
				case 22:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								Hashtable hashtable = (Hashtable)this.formatter.Deserialize(stream);
								List<BlockInfo.VSTypeBlockInfo[]> blocksInfo = (List<BlockInfo.VSTypeBlockInfo[]>)hashtable["blocksInfo"];
								VSBlockManager.Instance.CrashBlockInfoFromVS(blocksInfo);
						}
						break;
				case 30:
						this.OtherGameOver();
						break;
				case 50:
						if (MainPanelScript.Instance.VsResultPanel.IsOpen)
						{
								MainPanelScript.Instance.VsResultPanel.OtherDefaultGame();
						}
						break;
				case 51:
						VSResultPanel resultPanel = MainPanelScript.Instance.VsResultPanel;
						if (resultPanel.IsOpen)
						{
								resultPanel.OtherRequestRematch();
						}
						break;
				case 52:
						break;
				case 53:
						// The guard ignores a repeated code 53, so the result panel and the
						// rematch check run once per round.
						if (!this.isOtherRematchReady)
						{
								this.isOtherRematchReady = true;
								MainPanelScript.Instance.VsResultPanel.OtherReadyRematch();
								this.ChkStartRematch();
						}
						break;
				case 101:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								string text = (string)this.formatter.Deserialize(stream);
								matchPanel.UpdateOtherUserProfileURL(text);
						}
						break;
				// The payload is a serialized string holding JSON. It is parsed into a
				// JsonObjectCollection for the match panel's win/lose display.
				case 40:
						this.formatter = new BinaryFormatter { Binder = new PacketBinder() };
						using (MemoryStream stream = new MemoryStream(e.Payload))
						{
								string winloseJson = (string)this.formatter.Deserialize(stream);
								JsonTextParser jsonTextParser = new JsonTextParser();
								JsonObjectCollection trackResult = (JsonObjectCollection)jsonTextParser.Parse(winloseJson);
								this.matchPanel.UpdateOtherWinloseInfo(trackResult);
						}
						break;
				}
		}
	
		/// <summary>
		/// Invitations are declined during play. Without auto-accept, an invitation that comes
		/// while we are sending one ourselves is neither accepted nor declined. Otherwise a yes/no
		/// dialog appears. Auto-accept sets isCreatingRoom so the Connected event continues into
		/// AfterJoinnedRoom.
		/// </summary>
		public void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
		{
				Debug.Log(string.Format("****************** VSManager>OnInvitationReceived invitation :{0} b_shouldAutoAccept:{1} b_createRoomProcess:{2}", invitation, shouldAutoAccept, this.isCreatingRoom));
				if (this.isPlayingGame)
				{
						PlayGamesPlatform.Instance.RealTime.DeclineInvitation(invitation.InvitationId);
				}
				else
				{
						if (!shouldAutoAccept)
						{
								if (this.matchMode != VSManager.MatchMode.Invite)
								{
										MessageBox.GetInstance().ShowMessage(string.Format("{0} 님이 대전을 요청 하셨습니다 \n대전에 응하시겠습니까?", invitation.Inviter.DisplayName), new string[]
										{
												"예",
												"아니오"
										}, new Action<object>[]
										{
												delegate(object arg)
												{
														this.SetAcceptInvitation(invitation);
												},
												delegate(object arg)
												{
														// Declining also drops any room attempt of our own
														// that is in progress before the invitation is
														// refused.
														if (this.isCreatingRoom)
														{
																this.isCreatingRoom = false;
																PlayGamesPlatform.Instance.RealTime.LeaveRoom();
														}
														PlayGamesPlatform.Instance.RealTime.DeclineInvitation(invitation.InvitationId);
												}
										}, null, 0f, false, null, true, null, false);
								}
						}
						else
						{
								this.isCreatingRoom = true;
								PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation.InvitationId, MultiplayModule.GetInstance());
						}
				}
		}
}
