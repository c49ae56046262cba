/// <summary>
/// Holds twenty-three public string constants, Token01 through Token23. Because they are const,
/// each value is compiled into every assembly that reads it. Changing a value here therefore takes
/// effect elsewhere only after those assemblies are rebuilt. To let a value change without
/// rebuilding callers, it would have to become static readonly.
/// </summary>
public static class TokenConstants
{
	public const string Token01 = "PLACEHOLDER_TOKEN_01";
	public const string Token02 = "PLACEHOLDER_TOKEN_02";
	public const string Token03 = "PLACEHOLDER_TOKEN_03";
	public const string Token04 = "PLACEHOLDER_TOKEN_04";
	public const string Token05 = "PLACEHOLDER_TOKEN_05";
	public const string Token06 = "PLACEHOLDER_TOKEN_06";
	public const string Token07 = "PLACEHOLDER_TOKEN_07";
	public const string Token08 = "PLACEHOLDER_TOKEN_08";
	public const string Token09 = "PLACEHOLDER_TOKEN_09";
	public const string Token10 = "PLACEHOLDER_TOKEN_10";
	public const string Token11 = "PLACEHOLDER_TOKEN_11";
	public const string Token12 = "PLACEHOLDER_TOKEN_12";
	public const string Token13 = "PLACEHOLDER_TOKEN_13";
	public const string Token14 = "PLACEHOLDER_TOKEN_14";
	public const string Token15 = "PLACEHOLDER_TOKEN_15";
	public const string Token16 = "PLACEHOLDER_TOKEN_16";
	public const string Token17 = "PLACEHOLDER_TOKEN_17";
	public const string Token18 = "PLACEHOLDER_TOKEN_18";
	public const string Token19 = "PLACEHOLDER_TOKEN_19";
	public const string Token20 = "PLACEHOLDER_TOKEN_20";
	public const string Token21 = "PLACEHOLDER_TOKEN_21";
	public const string Token22 = "PLACEHOLDER_TOKEN_22";
	public const string Token23 = "PLACEHOLDER_TOKEN_23";
}
