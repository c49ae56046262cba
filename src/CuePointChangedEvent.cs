/// <summary>
/// Sent by a ViewList whenever its cue point moves: the new cue and whether the move goes on or
/// has come to rest. ListRolling moves the cells by it; panels wait for the rest.
/// </summary>
public class CuePointChangedEvent : GameEvent
{
	public static string CuePointChanged = "cuePointChanged";
	// the same event, under the names the panels listen by
	public static string ROLLING_LIST_COMPLETE = CuePointChanged;
	public static string IFGJKMNLBOP = CuePointChanged;

	public static string InitSliding = "initSliding";
	public static string InitSlideComplete = "initSlideComplete";
	public static string ExitSlideComplete = "exitSlideComplete";

	// states: the list is still moving, or has come to rest at the cue
	public const int Moving = 0;
	public const int Complete = 1;
	public const int ROLLING_MOVE_END = Complete;
	public const int MIHAHIKLGHM = Complete;

	public float OEIGAKBHBNK;

	public int m_type;

	public int FMDLDELFPDE
	{
		get { return m_type; }
	}

	public bool OFLFEPEFIHC
	{
		get { return m_type == Complete; }
	}

	public CuePointChangedEvent(string eventType, float cue, int state = Moving) : base(eventType)
	{
		this.OEIGAKBHBNK = cue;
		this.m_type = state;
	}
}
