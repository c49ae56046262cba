/// <summary>
/// One entry of a ViewList's data: its index in the list and the address of its image.
/// </summary>
public class ViewListItemData : CollectionItemBase
{
	public int Index;
	public string Url;

	public ViewListItemData(int index, string url)
	{
		this.Index = index;
		this.Url = url;
	}
}
