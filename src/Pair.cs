/// <summary>
/// Two values kept together; IntroBlockAni pairs a random sort key with a value to shuffle a list.
/// </summary>
public class Pair<T1, T2>
{
	public T1 first;
	public T2 second;

	public Pair(T1 first, T2 second)
	{
		this.first = first;
		this.second = second;
	}
}
