public enum ConnectionState
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

/// <summary>
/// default(DisturbBlockType) is Value0, not Negative1, so unset fields start at Value0; the same
/// holds for SpecialItemType and TimerState.
/// </summary>
public enum DisturbBlockType
{
	Negative1 = -1,
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
}

public enum BlockMakeType
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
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
/// Values use separate bits, so they combine with |: Value1 | Value256 is 257, which has no named
/// member.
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

/// <summary>
/// Same name as UnityEngine.TouchPhase; in global-namespace code the bare name means this enum, so
/// qualify Unity's when reading touches.
/// </summary>
public enum TouchPhase
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
}

/// <summary>
/// Declaration order does not matter: Enum.GetValues sorts by unsigned value, giving Value0 before
/// Value1; negatives such as Negative1 elsewhere come last.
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
}

public enum MenuState
{
	Value0 = 0,
	Value1 = 1,
}

/// <summary>
/// No member is 0, yet default(ShopTier) is 0, an unnamed value that unset fields hold;
/// QualityLevel behaves the same.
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
}

public enum BlockItemKind
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
	Value3 = 3,
	Value4 = 4,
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

public enum ShieldState
{
	Value0 = 0,
	Value1 = 1,
	Value2 = 2,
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
