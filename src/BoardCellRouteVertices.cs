/*
 * Keeps the route vertices found for one board cell: a single top-priority vertex plus a list of
 * secondary vertices with no repeats, and the smallest and largest depth from a generator reported
 * so far. The first non-secondary vertex takes the top slot and later ones spill into the
 * secondary list. clear returns every field to its constructor state, so one instance can be
 * reused across passes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class BoardCellRouteVertices
{
    public bool isblockpopulatablelinearly = false;
    public BoardCell topPrioirtyRouteVertex = null;
    public List<BoardCell> secondaryPriorityRouteVertices = null;

    /// <summary>
    /// Starting values of 99 and -1 let the first SetTopPriorityDepthFromGenerator call replace
    /// both; a depth above 99 never lowers the minimum.
    /// </summary>
    public int mintopdepthfromgenerator = 99;
    public int maxtopdepthfromgenerator = -1;

    public BoardCellRouteVertices()
    {
        topPrioirtyRouteVertex = null;
        secondaryPriorityRouteVertices = new List<BoardCell>();
    }

    public void clear()
    {
        topPrioirtyRouteVertex = null;
        secondaryPriorityRouteVertices.Clear();

        this.mintopdepthfromgenerator = 99;
        this.maxtopdepthfromgenerator = -1;

        this.isblockpopulatablelinearly = false;
    }

    /// <summary>
    /// If a top vertex already exists, a non-secondary call is demoted to the secondary list. The
    /// secondary list is not checked against the top slot, so adding the current top cell again
    /// puts it in both places.
    /// </summary>
    public void addVertex(BoardCell boardcell, bool isSecondary = false)
    {
        if (isSecondary == false)
        {
            if (topPrioirtyRouteVertex != null)
            {
                if (secondaryPriorityRouteVertices.IndexOf(boardcell) == -1)
                {
                    secondaryPriorityRouteVertices.Add(boardcell);
                }
                return;
            }
            topPrioirtyRouteVertex = boardcell;
        }
        else
        {
            if (secondaryPriorityRouteVertices.IndexOf(boardcell) == -1)
            {
                secondaryPriorityRouteVertices.Add(boardcell);
            }
        }
    }

    /// <summary>
    /// True when the cell is the top vertex or in the secondary list; with no top vertex set, a
    /// null argument also returns true.
    /// </summary>
    public bool IsNormalVertex(BoardCell target_)
    {
        if (topPrioirtyRouteVertex != target_ && secondaryPriorityRouteVertices.IndexOf(target_) == -1) return false;
        return true;
    }

    public void SetTopPriorityDepthFromGenerator(int depth_)
    {
        this.isblockpopulatablelinearly = true;
        // Example: depths 5 then 3 then 7 leave min 3 and max 7.
        this.mintopdepthfromgenerator = Mathf.Min(this.mintopdepthfromgenerator, depth_);
        this.maxtopdepthfromgenerator = Mathf.Max(this.maxtopdepthfromgenerator, depth_);
    }
}
