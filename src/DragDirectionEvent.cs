/// <summary>
/// Sent by a ViewList when a drag starts: the way the pointer moved along the list's axis.
/// </summary>
public class DragDirectionEvent : GameEvent
{
	public enum Direction
	{
		Negative,
		Positive
	}

	public Direction DragDirection;

	public DragDirectionEvent(string eventType, Direction direction) : base(eventType)
	{
		this.DragDirection = direction;
	}
}
