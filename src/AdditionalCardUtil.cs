/*
 * Groups a list of blocks by their color value and answers simple questions about the groups:
 * whether some color has at least three blocks while a second color is also present, and how many
 * blocks there are in total. PossibleMatchInfo only holds a pivot cell, a color and two cell
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockCountInfo
{
    public List<List<BlockBase>> listofsamecolorblocklist;
    public bool isminimumthree;
    public BlockCountInfo()
    {
        listofsamecolorblocklist = new List<List<BlockBase>>();
        isminimumthree = false;
    }
    /// <summary>
    /// Appends one list per distinct color to the existing groups without clearing them, so
    /// repeated calls accumulate. For example, colors 2,2,5,2 give groups of sizes 1 and 3 after
    /// sorting, and isminimumthree becomes true.
    /// </summary>
    public void Count(List<BlockBase> blocklist)
    {
        //블록 색상 별 리스트에 집어넣기
        Dictionary<int, List<BlockBase>> dic = new Dictionary<int, List<BlockBase>>();
        List<BlockBase> temp;
        foreach (BlockBase bb in blocklist)
        {
            if(!dic.TryGetValue(bb.color,out temp))
            {
                temp = new List<BlockBase>();
                dic.Add(bb.color, temp);
            }
            temp.Add(bb);
        }

        foreach (List<BlockBase> list in dic.Values)
        {
            listofsamecolorblocklist.Add(list);
            if (!isminimumthree && list.Count >= 3)
                isminimumthree = true;
        }
        
        listofsamecolorblocklist.Sort(Compare);
    }

    /// <summary>
    /// Orders groups by ascending size, so the smallest color group ends up first.
    /// </summary>
    public int Compare(List<BlockBase> a, List<BlockBase> b)
    {
        if (a.Count > b.Count)return 1;
        if (a.Count < b.Count) return -1;
        return 0;
    }

    /// <summary>
    /// 3개 매치 가능성 
    /// </summary>
    /// <returns></returns>
    public bool IsPossibleToMakeThreeMatchPattern()
    {
        if ( isminimumthree && listofsamecolorblocklist.Count > 1)
            return true;
        return false;
    }

    public int TotalRemainBlockCount()
    {
        int count = 0;
        foreach (List<BlockBase> list in listofsamecolorblocklist)
        {
            count += list.Count;
        }
        return count;
    }
}

public class PossibleMatchInfo
{

    public BoardCell pivot;
    public int color;
    public List<BoardCell> fixedmatches;
    public List<BoardCell> targets;

    public PossibleMatchInfo()
    {

    }
}
