using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewListTests
{
    class Cell : ViewListItem
    {
        public int Shown = -1;
        public override bool LoadImg(int dataIndex, bool force = false)
        {
            bool loaded = base.LoadImg(dataIndex, force);
            if (loaded) Shown = ((ViewListItemData)childDataHolder).Index;
            return loaded;
        }
    }

    class CueListener : MonoBehaviour
    {
        public List<CuePointChangedEvent> Events = new List<CuePointChangedEvent>();
        void OnCue(CuePointChangedEvent e) { Events.Add(e); }
    }

    // One column of three visible rows with four cells, over ten data items.
    static ViewList MakeList()
    {
        var go = new GameObject("List");
        var list = go.AddComponent<ViewList>();
        go.AddComponent<ListRolling>();
        list.ColumnCount = 1; list.RowCount = 3; list.ItemWidth = 100; list.ItemHeight = 50;
        list.Orientation = ListOrientation.Vertical;
        list.DragArea = new GameObject("DragArea").AddComponent<UISprite>();
        list.DetectLayers = 1;
        list.ItemArray = new ViewListItem[4];
        for (int i = 0; i < 4; i++)
        {
            var cell = new GameObject("Cell" + i);
            cell.transform.SetParent(go.transform, false);
            list.ItemArray[i] = cell.AddComponent<Cell>();
        }
        list.Init("test");
        list.DataProvider(Enumerable.Range(0, 10).Select(i => (CollectionItemBase)new ViewListItemData(i, "")).ToList(), 0, 0);
        EngineHost.Frame();
        return list;
    }

    // The data index each cell shows, ordered by the cue the cell sits at; -1 for a hidden cell.
    static (float cue, int shown)[] Shown(ViewList list)
    {
        return list.ItemArray.Cast<Cell>().OrderBy(c => c.CuePoint)
            .Select(c => (c.CuePoint, c.gameObject.activeSelf ? c.Shown : -1)).ToArray();
    }

    [Fact]
    public void ListMovedToACuePointShowsThatPartOfTheData()
    {
        EngineHost.Reset();
        var list = MakeList();

        list.AssignMoveCuePoint(new TweenSettings(-5, float.NaN, true, false));
        Assert.Equal(new[] { (0f, 5), (1f, 6), (2f, 7), (3f, 8) }, Shown(list));

        // At the end of the data the cell below the last item is hidden.
        list.AssignMoveCuePoint(new TweenSettings(-7, float.NaN, true, false));
        Assert.Equal(new[] { (0f, 7), (1f, 8), (2f, 9), (3f, -1) }, Shown(list));
    }

    [Fact]
    public void SmoothMoveEasesOutPastTheTargetAndSettlesOnIt()
    {
        EngineHost.Reset();
        var list = MakeList();
        var listener = new GameObject("Listener").AddComponent<CueListener>();
        list.AddEventListener(CuePointChangedEvent.CuePointChanged, listener.gameObject, "OnCue");

        list.AssignMoveCuePoint(new TweenSettings(-2.5f, float.NaN, true, true));
        EngineHost.Run(1.5f);

        // easeOutBack overshoots by about a tenth of the way (a linear move by at most one frame's step).
        var events = listener.Events;
        Assert.Contains(events, e => e.m_type == CuePointChangedEvent.Moving && e.OEIGAKBHBNK < -2.65f);
        Assert.Equal(CuePointChangedEvent.Complete, events.Last().m_type);
        Assert.Equal(-2.5f, events.Last().OEIGAKBHBNK);
        Assert.Equal(new[] { (-0.5f, 2), (0.5f, 3), (1.5f, 4), (2.5f, 5) }, Shown(list));
    }
}
