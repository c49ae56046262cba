/// <summary>
/// Plain numeric enums. Several also declare extra names as aliases of their numbered members, so
/// one value can appear under many names. Enum.ToString or GetName may return any one of those
/// aliases for a shared value. A switch cannot list two aliases of the same value as separate
/// cases, because the compiler rejects them as duplicate labels.
/// </summary>
public enum ConnectionState
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

/// <summary>
/// None is -1 and Lock is 0, so a field left at its default holds Lock, not None. Once, OnceShield
/// and two other names are aliases of Shield (1), while Twice and TwinceShield are aliases of
/// DoubleShield (2).
/// </summary>
public enum DisturbBlockType
{
	Negative1 = -1,
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	None = Negative1,
	Lock = Value0,
	Shield = Value1, Once = Shield, OnceShield = Shield, JOHHCOPMJLN = Shield,
	DoubleShield = Value2, Twice = DoubleShield, TwinceShield = DoubleShield,
	Buckler = Value3,
}

/// <summary>
/// Normal (0), Fail (1) and Preview (2) each have one extra alias.
/// </summary>
public enum BlockMakeType
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Normal = Value0, OKHDAGNGBHJ = Normal,
	Fail = Value1, BIIMMFEGJNP = Fail,
	Preview = Value2, PreviewBlock = Preview,
}

public enum ParticleKind
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
	Value6 = 6,
	Value7 = 7,
	Value8 = 8,
	Value9 = 9,
	Value10 = 10,
	Value11 = 11,
	Value12 = 12,
	/// <summary>
	/// Each name maps one-to-one onto Value0 through Value11, and Value12 has no second name.
	/// </summary>
	GameStart = Value0, Fail = Value1, Warn = Value2, Tension = Value3, JNIIBCJDOOH = Value4, Hayate = Value5,
	CNLBCJJLHBG = Value6, JKIFLHIBJAI = Value7, EJJNJOHBIKG = Value8, IHKEPILCOEE = Value9, MEGLFBIEPFJ = Value10, FFEHPCIJAGL = Value11,
}

public enum AlignmentMode
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

public enum ToggleState
{
	Value0 = 0,
	Value1 = 1,
}

public enum MessageType
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
	Value6 = 6,
	Value7 = 7,
	Value8 = 8,
	Value9 = 9,
	Value10 = 10,
	Value11 = 11,
}

/// <summary>
/// The enum has no Flags attribute, so a combined value such as 257 (1 plus 256) prints as the
/// number 257 rather than as member names.
/// </summary>
public enum FlagMask
{
	Value0 = 0,
	Value1 = 1,
	Value256 = 256,
}

public enum PlayerRole
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
}

public enum DirectionMode
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
}

public enum TextStyle
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
	Value6 = 6,
	Value7 = 7,
	Value8 = 8,
}

public enum ListMode
{
	Value0 = 0,
	Value1 = 1,
	Normal = Value0,
}

public enum AnalyticsScreen
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
	Value6 = 6,
	Value7 = 7,
	Value8 = 8,
	/// <summary>
	/// Value0 through Value7 each carry one alias, and Value8 has none.
	/// </summary>
	GFGMDKEMLIK = Value0, GNCEJEBABHJ = Value1, CCIEHHCALGG = Value2, LGFFHDJKHEB = Value3, NOEEKLPOAAB = Value4,
	Tutorial = Value5, GachaPanel = Value6, COLLECTIONPAGE = Value7,
}

public enum ScreenMode
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

public enum InputSource
{
	Value0 = 0,
	Value1 = 1,
}

public enum SoundChannel
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
}

public enum TouchPhase
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
}

/// <summary>
/// Members are listed out of numeric order. Because the values are explicit, the order has no
/// effect, and the default is still Value0.
/// </summary>
public enum BlendKind
{
	Value1 = 1,
	Value0 = 0,
}

public enum SpecialItemType
{
	Negative1 = -1,
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	/// <summary>
	/// None is -1 with five more aliases, so the default 0 is Joker, not None. The ValueN names
	/// cover only -1 to 4.
	/// </summary>
	None = Negative1, NONE = None, enumNone = None, normal = None, EMPTY = None, JKGKGBGBMFJ = None,
	Joker = Value0, Angel = Joker, AJNGFBGDHHA = Joker, JOKER_EFFECT = Joker, enumCrashRowSquare = Joker,
	Gift = Value1, Plus = Gift, Cross = Gift, ITEM_LIMIT_RELEASE = Gift, enumCrashColSquare = Gift,
	Bomb = Value2, enumSquareImage = Bomb,
	SameColor = Value3, SamecolorBomb = SameColor, RemoveSameColor = SameColor, enumArrowImage = SameColor, ITEM_BOM_LINE = SameColor, BAR = SameColor,
	RemoveDisturb = Value4, enumRainbow = RemoveDisturb, Line = RemoveDisturb, ITEM_BOM = RemoveDisturb, NUMBER = RemoveDisturb,
	/// <summary>
	/// These three values, 5 to 7, exist only under these names.
	/// </summary>
	EFJJCKLLELH = 5, ONMFOMNHNBC = 6, ITEM_CHAIN_EXPLORER = 7,
}

public enum CameraMode
{
	Value0 = 0,
	Value1 = 1,
}

public enum RewardType
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

public enum ListState
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Idle = Value0, InitSliding = Value1, ExitSliding = Value2, DragEnd = Value3,
}

public enum MenuState
{
	Value0 = 0,
	Value1 = 1,
}

/// <summary>
/// Values start at 1, so default(ShopTier) is 0, which matches no named member. QualityLevel has
/// the same gap.
/// </summary>
public enum ShopTier
{
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
}

public enum SaveSlot
{
	Value0 = 0,
	Value1 = 1,
}

public enum ListOrientation
{
	Value0 = 0,
	Value1 = 1,
	Vertical = Value0, Row = Vertical, Horizontal = Value1,
}

/// <summary>
/// None here is 4, so the default value 0 is SlotUndoItem.
/// </summary>
public enum BlockItemKind
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	SlotUndoItem = Value0, REMOVE_PARALYZE = SlotUndoItem, Rearrange = SlotUndoItem,
	RemoveDistrubItem = Value1, TOUR_REMOVE_DISTURB = RemoveDistrubItem,
	RemoveTwolineItem = Value2, RemoveTwoLine = RemoveTwolineItem, REMOVE_CROSS = RemoveTwolineItem,
	ShuffleItem = Value3, Shuffle = ShuffleItem, REMOVE_1COLOR = ShuffleItem,
	None = Value4,
}

public enum GameDifficulty
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

public enum QualityLevel
{
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
}

public enum ViewMode
{
	Value0 = 0,
	Value1 = 1,
}

public enum FadeState
{
	Value0 = 0,
	Value1 = 1,
}

public enum ScrollDirection
{
	Value2 = 2,
	Value1 = 1,
	Value0 = 0,
}

/// <summary>
/// Unlike DisturbBlockType, NONE here is 0, so a default ShieldState is NONE.
/// </summary>
public enum ShieldState
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	NONE = Value0, None = NONE, GFGMDKEMLIK = NONE,
	SHIELD = Value1, Once = SHIELD, OOAGCMGFCNK = SHIELD,
	ICE = Value2, NIKHIDBHGCD = ICE,
}

public enum LevelStage
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
}

public enum TeamSide
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
}

public enum BattleResult
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
}

public enum WeaponType
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

public enum EnemyType
{
	Value0 = 0,
	Value1 = 1,
}

public enum MissionStatus
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
}

public enum TimerState
{
	Value0 = 0,
	Value1 = 1,
	Negative1 = -1,
}

public enum BonusKind
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

public enum ParticleType
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
}

public enum TileKind
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
	Value5 = 5,
	Value6 = 6,
	Value7 = 7,
	Value8 = 8,
	Value9 = 9,
}
