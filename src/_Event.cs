/*
 * Defines the payload classes passed with game events. Each derives from GameEvent, hands its type
 * string to the base constructor and stores its values in public fields. Many read-only properties
 * are aliases that return one of those fields under another name, so an alias always agrees with
 * its field. Some classes also offer a static EventName, but no constructor uses it; the caller
 * supplies the type string. Enum aliases share numeric values with their targets, so they compare
 * equal and cannot both label cases in one switch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class AdCompleteArgs : GameEvent
{
	/// <summary>
	/// Result and adsEnum return this same value.
	/// </summary>
	public ADManager.MediaResult AdState;
	public ADManager.MediaResult Result { get { return AdState; } }
	public ADManager.MediaResult adsEnum { get { return AdState; } }
	public AdCompleteArgs(string type, ADManager.MediaResult adState) : base(type)
	{
		this.AdState = adState;
	}
}

public class AnimationEvent : GameEvent
{
	public string Message;
	public string mStrEventName { get { return Message; } }
	public AnimationEvent(string type, string message) : base(type)
	{
		this.Message = message;
	}
}

public class BlockStateEvent : GameEvent
{
	/// <summary>
	/// State, state, ProcessState, changeState and PJLKJKNMNAC all read To; only HOEJCGGNGDL reads
	/// From, and data reads Tag.
	/// </summary>
	public BlockManager.ProcessState From;
	public BlockManager.ProcessState To;
	public string Tag;
	public BlockManager.ProcessState State { get { return To; } }
	public BlockManager.ProcessState state { get { return To; } }
	public BlockManager.ProcessState ProcessState { get { return To; } }
	public BlockManager.ProcessState changeState { get { return To; } }
	public BlockManager.ProcessState PJLKJKNMNAC { get { return To; } }
	public BlockManager.ProcessState HOEJCGGNGDL { get { return From; } }
	public string data { get { return Tag; } }
	// The caller passes the new state first and the previous one second.
	public BlockStateEvent(string type, BlockManager.ProcessState to, BlockManager.ProcessState from, string tag) : base(type)
	{
		this.From = from;
		this.To = to;
		this.Tag = tag;
	}
}

public class BlockCombineEventArgs : GameEvent
{
	public bool IsEnabled;
	public BlockCombineEventArgs(string type, bool isEnabled) : base(type)
	{
		this.IsEnabled = isEnabled;
	}
}

public class BlockCrashEvent : GameEvent
{
	/// <summary>
	/// Values count from 0: None 0, Single 1, Multiple 2, NDDCDGECNDE 3, MEPIKHJBEKE 4, OKHDAGNGBHJ
	/// 5. Normal, NORMAL_MATCHING and Chain equal 3, and CrossItem and SameColorItem equal 4.
	/// Special restarts at 6, so Samecolor is 7 and TYPE is 10. ToString on an aliased value may
	/// return any name that shares it.
	/// </summary>
	public enum BlockCrashKind { None, Single, Multiple, NDDCDGECNDE, MEPIKHJBEKE, OKHDAGNGBHJ, Normal = NDDCDGECNDE, NORMAL_MATCHING = NDDCDGECNDE, Chain = NDDCDGECNDE,
		CrossItem = MEPIKHJBEKE, SameColorItem = MEPIKHJBEKE, Special = 6, Samecolor, MultiWay, MultiWayXShape, TYPE }
	
	public static string EventName = "blockCrashEvent";
	/// <summary>
	/// These are fields, not properties: each copies EventName when the class initializes, so
	/// assigning EventName later leaves them holding the old string.
	/// </summary>
	public static string JJAFGEJEOLH = EventName, CrashBlockEvent = EventName, CrashBlockEventName = EventName, CRASH_BLOCK = EventName,
		CrashBlock = EventName, Crash = EventName, CStruct_crash_str = EventName;
	public BlockCrashEvent.BlockCrashKind Kind;
	public Int32 Column;
	public Int32 Row;
	/// <summary>
	/// Set only in the constructor and never recomputed, so later edits to the BlockGroups list do
	/// not change it.
	/// </summary>
	public Int32 CrashCount;
	public List<BlockInfo[]> BlockGroups;
	public BlockCrashEvent.BlockCrashKind FBAPKFPJFNP { get { return Kind; } }
	public BlockCrashEvent.BlockCrashKind CrashKind { get { return Kind; } }
	public BlockCrashEvent.BlockCrashKind crashType { get { return Kind; } }
	public BlockCrashEvent.BlockCrashKind eMatchType { get { return Kind; } }
	public List<BlockInfo[]> DABKOEILGMK { get { return BlockGroups; } }
	public List<BlockInfo[]> CrashLines { get { return BlockGroups; } }
	public List<BlockInfo[]> blockInfoList { get { return BlockGroups; } }
	public List<BlockInfo[]> combinedBlockDatas { get { return BlockGroups; } }
	// Column holds the caller's crashed-block count, Row its combo index.
	public Int32 PKLDNDJBLCP { get { return Column; } }
	public Int32 jelatineCnt { get { return Column; } }
	public Int32 CIEDBGEBADL { get { return Row; } }
	public Int32 combo { get { return Row; } }
	public Int32 comboCount { get { return Row; } }
	public Int32 ComboCount { get { return Row; } }
	public Int32 ChainCount { get { return Column; } }
	/// <summary>
	/// Every name from here down returns CrashCount, the lead-block total summed in the
	/// constructor.
	/// </summary>
	public Int32 HIHBFJNFLDB { get { return CrashCount; } }
	public Int32 combineCnt { get { return CrashCount; } }
	public Int32 combineCount { get { return CrashCount; } }
	public Int32 SameColorCount { get { return CrashCount; } }
	public Int32 bSameColorCount { get { return CrashCount; } }

	public BlockCrashEvent(string type, Int32 column, Int32 row, List<BlockInfo[]> blockGroups, BlockCrashEvent.BlockCrashKind kind) : base(type)
	{
		this.Column = column;
		this.Row = row;
		// Stores the caller's list reference, not a copy.
		BlockGroups = blockGroups;
		// Counts lead blocks in every group: groups [lead, plain, plain] and [lead, lead] give
		// CrashCount 3. A null list throws NullReferenceException here, and a null group makes
		// Array.FindAll throw ArgumentNullException.
		for(int i = 0 ; i < BlockGroups.Count ; i++)
			CrashCount += Array.FindAll(BlockGroups[i], block => block.b_combineLeadBlock).Length;

		this.Kind = kind;
	}
}

public class DisturbBlockEventArgs : GameEvent
{
	public DisturbBlockType Kind;
	public BlockInfo Block;
	public DisturbBlockType blockType { get { return Kind; } }
	public BlockInfo blockInfo { get { return Block; } }
	public DisturbBlockEventArgs(string type, DisturbBlockType kind, BlockInfo block) : base(type)
	{
		this.Kind = kind;
		this.Block = block;
	}
}

public class SpecialBlockEventArgs : GameEvent
{
	public SpecialItemType Action;
	public BlockInfo Block;
	/// <summary>
	/// blockType reads Action, and BKMBHILCFBM is a second alias of Block beside blockInfo.
	/// </summary>
	public SpecialItemType blockType { get { return Action; } }
	public BlockInfo blockInfo { get { return Block; } }
	public BlockInfo BKMBHILCFBM { get { return Block; } }
	public SpecialBlockEventArgs(string type, SpecialItemType action, BlockInfo block) : base(type)
	{
		this.Action = action;
		this.Block = block;
	}
}

public class PreExplorerBlockEvent : GameEvent
{
	public static string EventName = "sameDispPreExplorerBlock";
	public Int32 Display;
	public Int32 Column;
	public PreExplorerBlockEvent(string type, Int32 display, Int32 column) : base(type)
	{
		this.Display = display;
		this.Column = column;
	}
}

public class BlockTouchEvent : GameEvent
{
	public static string EventName = "blockTouchedEvent";
	/// <summary>
	/// Like the aliases in BlockCrashEvent, these copy EventName once, when the class initializes.
	/// </summary>
	public static string DragDirectionEventName = EventName, TouchBlockEvent = EventName, MMJMJDOPMBG = EventName, TouchEventName = EventName, END_TOUCH = EventName;
	public BlockTouchControl.TouchDirection Touch;
	public BlockTouchControl.TouchDirection Direction { get { return Touch; } }
	public BlockTouchControl.TouchDirection direction { get { return Touch; } }
	public BlockTouchControl.TouchDirection GLLMLMJECIE { get { return Touch; } }
	public BlockTouchEvent(string type, BlockTouchControl.TouchDirection touch) : base(type)
	{
		this.Touch = touch;
	}
}

public class BlockItemEvent : GameEvent
{
	public BlockItemKind Mode;
	public BlockItemKind Kind { get { return Mode; } }
	public BlockItemKind blockItemType { get { return Mode; } }
	public BlockItemEvent(string type, BlockItemKind mode) : base(type)
	{
		this.Mode = mode;
	}
}

public class FeverEventArgs : GameEvent
{
	/// <summary>
	/// Stored as passed; the six properties below all return this one value.
	/// </summary>
	public bool IsPaused;
	// Every reader takes this flag as "fever switched on".
	public bool KLKCHJALCHI { get { return IsPaused; } }
	public bool isActiveFever { get { return IsPaused; } }
	public bool isChange { get { return IsPaused; } }
	public bool isModeOn { get { return IsPaused; } }
	public bool isUp { get { return IsPaused; } }
	public bool b_doneTutorial { get { return IsPaused; } }
	public FeverEventArgs(string type, bool isPaused) : base(type)
	{
		this.IsPaused = isPaused;
	}
}

public class GameStateEvent : GameEvent
{
	public static String EventName = "changeGameState";
	/// <summary>
	/// These thirteen alias fields each copy EventName once, when the class initializes.
	/// </summary>
	public static String OANKGJBHFIO = EventName, ChangeGameState = EventName, ChangeGameStateEvent = EventName, ChangeGameStateEventName = EventName,
		ChangeStateEventName = EventName, ChangeState = EventName, CHANGE_STATE = EventName, CHANGE_GAME_STATE = EventName, CHANGE = EventName,
		GAME_STATE_CHANGE = EventName, ON_CHANGE_GAMESTATE = EventName, StateChangedEvent = EventName, CStruct_change_str = EventName;
	
	/// <summary>
	/// Base values run from Idle 0 to AddBlock 16. Start is Playing (2), but Play equals Pause,
	/// which is Paused (3). Show and BONUSING_END_STATE are Resumed (5). GAME_OVER and Finish are
	/// GameOut (10), distinct from GameOver (11), and Offline is Processing (12). A test for
	/// Playing or Resumed therefore also matches Start, Resume and Show.
	/// </summary>
	public enum GameState {Idle, Loading, Playing, Paused, Won, Resumed, Lost, Quit,
		Stop2, Ready, GameOut, GameOver, Processing, Hide, Init, PlayStartControl, AddBlock,
		Start = Playing, Pause = Paused, Resume = Resumed, STOP = Stop2, ANEGKJDNMAH = Ready,
		OHIGEAFBJAI = Pause, BPLBLFPMMFA = Pause, Play = Pause, BONUSING_START_STATE = Pause,
		IINELCEAEAH = Resume, PMJEABOEEHL = Resume, Show = Resume, BONUSING_END_STATE = Resume,
		FGEDHMMONIM = GameOut, GAME_OVER = GameOut, PlayEnd = GameOut, Finish = GameOut, Ended = GameOut, COMPLETE_CHECK_STATE = GameOut,
		MHEPIKFOANK = Processing, Offline = Processing}
	
	/// <summary>
	/// State, state and GNCCNKLADOE return this field; IsContinue returns IsForced.
	/// </summary>
	public GameStateEvent.GameState State2;
	public bool IsForced;
	public GameStateEvent.GameState State { get { return State2; } }
	public GameStateEvent.GameState state { get { return State2; } }
	public GameStateEvent.GameState GNCCNKLADOE { get { return State2; } }
	public bool IsContinue { get { return IsForced; } }

	public GameStateEvent(string type, GameStateEvent.GameState state, bool isForced) : base(type)
	{
		this.State2 = state;
		this.IsForced = isForced;
	}
}

public class BuyCoinEvent : GameEvent
{
	public Int32 X;
	public Int32 Y;
	/// <summary>
	/// prevCoin reads X and currentCoin reads Y, both stored as passed.
	/// </summary>
	public Int32 prevCoin { get { return X; } }
	public Int32 currentCoin { get { return Y; } }
	public BuyCoinEvent(string type, Int32 x, Int32 y) : base(type)
	{
		this.X = x;
		this.Y = y;
	}
}

public class PayCoinEvent : GameEvent
{
	public Int32 Count;
	public Int32 Y;
	public PayCoinEvent(string type, Int32 count, Int32 y) : base(type)
	{
		this.Count = count;
		this.Y = y;
	}
}

public class RewardCoinEvent : GameEvent
{
	public Int32 Index;
	public Int32 Y;
	public Int32 NAGIPNNEKAE { get { return Index; } }
	public RewardCoinEvent(string type, Int32 index, Int32 y) : base(type)
	{
		this.Index = index;
		this.Y = y;
	}
}

public class ChargeEventData : GameEvent
{
	public Int32 Level;
	public Int32 Score;
	public DateTime Time;
	public ChargeEventData(string type, Int32 level, Int32 score, DateTime time) : base(type)
	{
		this.Level = level;
		this.Score = score;
		this.Time = time;
	}
}

public class InternetCheckArgs : GameEvent
{
	public bool IsActive;
	public bool IsConnected { get { return IsActive; } }
	public InternetCheckArgs(string type, bool isActive) : base(type)
	{
		this.IsActive = isActive;
	}
}

public class ResourceEventArgs : GameEvent
{
	public bool IsVisible;
	public ResourceEventArgs(string type, bool isVisible) : base(type)
	{
		this.IsVisible = isVisible;
	}
}

public class JelatineEventArgs : GameEvent
{
	public Int32 Count;
	/// <summary>
	/// NDCCECJCFJA, addValue and jelatine all read Count.
	/// </summary>
	public Int32 NDCCECJCFJA { get { return Count; } }
	public Int32 addValue { get { return Count; } }
	public Int32 jelatine { get { return Count; } }
	public JelatineEventArgs(string type, Int32 count) : base(type)
	{
		this.Count = count;
	}
}

public class ScoreEventArgs : GameEvent
{
	public Int32 Left;
	public Int32 Top;
	public Int32 Right;
	public Int32 Count;
	/// <summary>
	/// Mind the case: lower-case score reads Left, along with AddScore, AddedScore, EIOGCELECNM and
	/// baseValue. Upper-case Score reads Top, as does OHNNADEMNMP.
	/// </summary>
	public Int32 AddScore { get { return Left; } }
	public Int32 AddedScore { get { return Left; } }
	public Int32 EIOGCELECNM { get { return Left; } }
	public Int32 baseValue { get { return Left; } }
	public Int32 score { get { return Left; } }
	public Int32 Score { get { return Top; } }
	public Int32 OHNNADEMNMP { get { return Top; } }
	/// <summary>
	/// JelatineCount reads Right and BonusJelatineCount reads Count; the constructor takes left,
	/// top, right and count in that order.
	/// </summary>
	public Int32 JelatineCount { get { return Right; } }
	public Int32 BonusJelatineCount { get { return Count; } }
	public ScoreEventArgs(string type, Int32 left, Int32 top, Int32 right, Int32 count) : base(type)
	{
		this.Left = left;
		this.Top = top;
		this.Right = right;
		this.Count = count;
	}
}
