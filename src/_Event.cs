using UnityEngine;
using System;
using System.Collections.Generic;


public class AdCompleteArgs : GameEvent
{
	public ADManager.MediaResult AdState;
	public AdCompleteArgs(string type, ADManager.MediaResult adState) : base(type)
	{
		this.AdState = adState;
	}
}

public class AnimationEvent : GameEvent
{
	public string Message;
	public AnimationEvent(string type, string message) : base(type)
	{
		this.Message = message;
	}
}

public class BlockStateEvent : GameEvent
{
	public BlockManager.ProcessState From;
	public BlockManager.ProcessState To;
	public string Tag;
	public BlockStateEvent(string type, BlockManager.ProcessState from, BlockManager.ProcessState to, string tag) : base(type)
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
	public enum BlockCrashKind { None, Single, Multiple }
	
	/// <summary>
	/// The constructor never reads EventName; the caller's type string is what reaches GameEvent.
	/// </summary>
	public static string EventName = "blockCrashEvent";
	public BlockCrashEvent.BlockCrashKind Kind;
	public Int32 Column;
	public Int32 Row;
	public Int32 CrashCount;
	public List<BlockInfo[]> BlockGroups;

	/// <summary>
	/// blockGroups and each array in it must be non-null, or the count throws.
	/// </summary>
	public BlockCrashEvent(string type, Int32 column, Int32 row, List<BlockInfo[]> blockGroups, BlockCrashEvent.BlockCrashKind kind) : base(type)
	{
		this.Column = column;
		this.Row = row;
		// The list is stored by reference, so later changes show through BlockGroups while
		// CrashCount stays as computed here.
		BlockGroups = blockGroups;
		// Counts only blocks flagged b_combineLeadBlock across every group: groups [lead, plain,
		// plain] and [lead, plain] give 2.
		for(int i = 0 ; i < BlockGroups.Count ; i++)
			CrashCount += Array.FindAll(BlockGroups[i], block => block.b_combineLeadBlock).Length;

		this.Kind = kind;
	}
}

public class DisturbBlockEventArgs : GameEvent
{
	public DisturbBlockType Kind;
	public BlockInfo Block;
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
	public BlockTouchControl.TouchDirection Touch;
	public BlockTouchEvent(string type, BlockTouchControl.TouchDirection touch) : base(type)
	{
		this.Touch = touch;
	}
}

public class BlockItemEvent : GameEvent
{
	public BlockItemKind Mode;
	public BlockItemEvent(string type, BlockItemKind mode) : base(type)
	{
		this.Mode = mode;
	}
}

public class FeverEventArgs : GameEvent
{
	public bool IsPaused;
	public FeverEventArgs(string type, bool isPaused) : base(type)
	{
		this.IsPaused = isPaused;
	}
}

public class GameStateEvent : GameEvent
{
	/// <summary>
	/// ParticleEffectManager subscribes under this name.
	/// </summary>
	public static String EventName = "changeGameState";
	
	/// <summary>
	/// Playing and Resumed both make the particle manager reparent its Value5 effects.
	/// </summary>
	public enum GameState {Idle, Loading, Playing, Paused, Won, Resumed, Lost, Quit}
	
	public GameStateEvent.GameState State2;
	public bool IsForced;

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
	public ScoreEventArgs(string type, Int32 left, Int32 top, Int32 right, Int32 count) : base(type)
	{
		this.Left = left;
		this.Top = top;
		this.Right = right;
		this.Count = count;
	}
}
