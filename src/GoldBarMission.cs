/*
 * Builds one GoldBars group per data token and destroys them together. A null board or null or
 * empty data is ignored.
 */
using System.Collections.Generic;
using DorteRia;
using UnityEngine;

public class GoldBarMission
{
    List<GoldBars> _listGoldBars;

    Board _board;

    public GoldBarMission()
    {
        _listGoldBars = new List<GoldBars>();
    }

    public void Destroy()
    {
        foreach (var goldbar in _listGoldBars)
        {
            goldbar.Destroy();
        }

        _listGoldBars.Clear();
        _listGoldBars = null;

        _board = null;
    }

    public void SetData(Board board_, List<string> data_)
    {
        if (board_ == null || data_ == null || data_.Count == 0)
        {
            return;
        }

        _board = board_;

        GoldBars goldbars;

        foreach (var token in data_)
        {
            goldbars = new GoldBars();
            goldbars.SetData(_board, token);
            
            _listGoldBars.Add(goldbars);
        }
    }
}
