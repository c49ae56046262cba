using UnityEngine;
using System.Collections.Generic;

public class FacebookInviteList : ViewList {

    public UIToggle                     SelectAllToggle;

    /// <summary>
    /// New data clears the select-all toggle, since selections in the new list start from each
    /// friend's own IsChecked flag.
    /// </summary>
    public override void DataProvider (List<CollectionItemBase> data, float offset, float ratio) {
        base.DataProvider (data, offset, ratio);
        SelectAllToggle.PGKFCILHKEF = false;
    }


    protected override void AddEvent() {
        base.AddEvent ();
        GameObjectHelper.MakeEventDelegate (this, SelectAllToggle, "OnChangeSelectAllInviteHandler", SelectAllToggle.BHPEEKGDBCL);
    }

    /// <summary>
    /// A touch on the select-all toggle checks or clears every friend and reloads the cells in
    /// place. The reset in DataProvider changes the toggle by code and leaves the friends as they
    /// are.
    /// </summary>
    private void OnChangeSelectAllInviteHandler (UIWidgetContainer sender) {
        if (UICamera.OCIIEPIAGPC != sender.gameObject) {
            return;
        }
        foreach (CollectionItemBase item in Data) {
            ((FriendScore) item).IsChecked = SelectAllToggle.PGKFCILHKEF;
        }
        Refresh (CurrentCuePoint, CurrentCuePoint);
    }
}
