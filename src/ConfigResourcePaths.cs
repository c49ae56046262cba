/// <summary>
/// Holds one constant: the path of the Resources folder used for configuration assets.
/// </summary>
public class ConfigResourcePaths
{
	public const string ResourcesFolder = "Extensions/StansAssetsConfig/Resources";
}
