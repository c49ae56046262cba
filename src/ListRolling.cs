/*
 * Keeps a grid of list items scrolling together. SetProp must run first to store the items, grid
 * size and orientation, pick the line count and put the name of the matching handler in
 * CallbackName. Each motion event then moves the first item of every line with MoveUpdate, and the
 * other items in that line copy its position on the same axis.
 */
using UnityEngine;
using System.Collections.Generic;

/*
    목록에 결합하는 스크롤 처리
*/

public class ListRolling : MonoBehaviour
{
    List<ViewListItem> items;
    int lineCount;
    int columnCount;
    int rowCount;
    ListOrientation orientation;

    [HideInInspector] public string CallbackName;

    
    public void SetProp(List<ViewListItem> items, int columnCount, int rowCount, ListOrientation orientation)
    {
        this.items = items;
        this.columnCount = columnCount;
        this.rowCount = rowCount;
        this.orientation = orientation;
        // This is one more line than the column or row count. For Row with rowCount 4 it gives 5,
        // so items must hold 5 full lines.
        lineCount = this.orientation != ListOrientation.Row ? this.columnCount + 1 : this.rowCount + 1;
        // The string is the name of the handler below that fits this orientation.
        if (orientation == ListOrientation.Row)
        {
            CallbackName = "OnRollingPort";
        }
        else
        {
            CallbackName = "OnRollingLand";
        }
    }

    /**
        핸드폰 자세가 세로일 때
    */
    public void OnRollingPort(CuePointChangedEvent motion)
    {
        ViewListItem leadItem;
        float leadPosition;
        bool isInertia = motion.OFLFEPEFIHC;
        // A NaN value returns before any item moves.
        if (float.IsNaN(motion.OEIGAKBHBNK))
        {
            return;
        }

        for (int line = 0; line < lineCount; line++)
        {
            leadItem = items[line * columnCount];
            leadItem.MoveUpdate(motion.OEIGAKBHBNK, isInertia);
            leadPosition = leadItem.LLEPINJGIAI;

            for (int column = 1; column < columnCount; column++)
            {
                items[line * columnCount + column].MoveY(leadPosition);
            }
        }
    }

    /**
        핸드폰 자세가 가로일 때
    */
    public void OnRollingLand(CuePointChangedEvent motion)
    {
        ViewListItem leadItem;
        float leadPosition;
        bool isInertia = motion.OFLFEPEFIHC;


        for (int line = 0; line < lineCount; line++)
        {
            // This is the same layout with rowCount items per line, and the followers copy the
            // lead's X position.
            leadItem = items[line * rowCount];
            leadItem.MoveUpdate(motion.OEIGAKBHBNK, isInertia);
            leadPosition = leadItem.KENLAFEANNH;

            for (int row = 1; row < rowCount; row++)
            {
                items[line * rowCount + row].MoveX(leadPosition);
            }
        }
    }
}
