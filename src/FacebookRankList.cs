/*
 * Ranking list view that binds items through the ViewList base and shows EmptyLabel only when the
 * supplied list has no entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
public class FacebookRankList : ViewList {

    public UILabel EmptyLabel;
    public FacebookRankList() {

    }
    public override void DataProvider(List<CollectionItemBase> list, float viewWidth, float viewHeight) {

        base.DataProvider(list, viewWidth, viewHeight);
        EmptyLabel.gameObject.SetActive(list.Count == 0);

    }
}
