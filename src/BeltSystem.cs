/*
 * Holds one Belt per data string and steps them together. SetData ignores a null board or null or
 * empty data and leaves the list empty. Run advances every belt one step in list order, and
 * Destroy tears each belt down.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeltSystem
{
    List<Belt> _listBelt;
    Board _board;

    public BeltSystem()
    {
        _listBelt = new List<Belt>();
    }

    public void Destroy()
    {
        foreach (var belt in _listBelt)
        {
            belt.Destroy();
        }
        _listBelt.Clear();
        _listBelt = null;

        _board = null;
    }

    public void SetData(Board board_, string[] beltdata_)
    {
        if(board_ ==null || beltdata_ == null || beltdata_.Length == 0)
        {
            return;
        }

        _board = board_;

        Belt belt;
        
        for(int i=0; i<beltdata_.Length; i++)
        {
            belt = new Belt();
            belt.SetData(_board, beltdata_[i]);

            _listBelt.Add(belt);
        }
    }


    public void Run()
    {
        foreach (var belt in _listBelt)
        {
            belt.Run();
        }
    }
}
