/// <summary>
/// Static holder that nests six enums, each referenced as EnumCatalog.Name. All of them start at 0
/// and count up by one, with two to eight members.
/// </summary>
public static class EnumCatalog
{
	public enum PermissionLevel
	{
		Value0 = 0,
		Value1 = 1,
	}

	public enum DisplayFormat
	{
		Value0 = 0,
		Value1 = 1,
	}

	public enum ErrorSeverity
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
		Value6 = 6,
	}

	public enum AuthMethod
	{
		Value0 = 0,
		Value1 = 1,
	}

	public enum NetworkTier
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
		Value6 = 6,
		Value7 = 7,
	}

	public enum CacheMode
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
	}
}
