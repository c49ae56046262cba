/// <summary>
/// Base of every entry that a ViewList shows (ViewListItemData, FriendScore); the list and its
/// cells hold entries by this type and each cell casts to its own.
/// </summary>
public class CollectionItemBase
{
}
