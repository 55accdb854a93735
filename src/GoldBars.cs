/*
 * Parses "pivots:sizeX:sizeY", where pivots is a comma list of "x.y" cells, into one GoldBar per
 * pivot, all sharing one size. For example, "1.2,4.2:2:1" gives two 2x1 bars. Destroy releases
 * every bar.
 */
using System.Collections.Generic;
using DorteRia;
using UnityEngine;

public class GoldBars
{
    Board _board;

    int _intSizeX;
    int _intSizeY;

    List<GoldBar>      _listGoldBars;
    
    public GoldBars()
    {
        _listGoldBars = new List<GoldBar>();
    }

    public void Destroy()
    {
        foreach (var goldbar in _listGoldBars)
        {
            goldbar.Destroy();
        }

        _listGoldBars.Clear();
        _listGoldBars = null;
    }
    
    public void SetData(Board board_, string data_)
    {
        _board = board_;
        
        var datas = data_.Split(':');

        _intSizeX   = int.Parse(datas[1]);
        _intSizeY   = int.Parse(datas[2]);

        string[] pivottokens = datas[0].Split(',');

        for (int i = 0, count = pivottokens.Length; i < count; i++)
        {
            var goldbar = new GoldBar();
            goldbar.SetData(_board, pivottokens[i], _intSizeX, _intSizeY);
            
            _listGoldBars.Add(goldbar);
        }
    }
}
