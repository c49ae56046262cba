/*
 * A view contract: takes item lists and flick events, toggles, and refreshes with a delta time.
 */
using System.Collections.Generic;

public interface IListView
{
	void UpdateData(List<CollectionItemBase> items);
	void Active(bool active);
	void OnFlickHandler(GameEvent gameEvent);
	void Refresh(float deltaTime, float offset = 0f);
}
