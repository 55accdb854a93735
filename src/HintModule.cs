/*
 * Finds a move to suggest and, after an idle delay, plays hint animations on its blocks. HintInfo
 * carries a candidate block group from BoardUtil. HintSet holds the blocks and match type of one
 * suggestion and switches them between hint and idle animations. HintModule builds the sets, picks
 * the current one and times its display. Callers build sets with SetHint or
 * CheckAndSetDoubleClickableSpecialBlockAvailable, then StartHint; UpdateMe shows the hint once
 * the delay runs out, and StopHint or Clear turns it off.
 */
using UnityEngine;
using DorteRia;
using System.Collections.Generic;

/// <summary>
/// Produced by BoardUtil.FindPossibleHintInfo. SetHint turns a group into a HintSet only when it
/// has more than two blocks.
/// </summary>
public class HintInfo
{
    public List<BlockBase> hintBlocks; //힌트로 명시될 블럭 그룹
    public E_MATCHTYPE matchType = E_MATCHTYPE.NORMAL; // 블럭 그룹이 발동될 수 있는 스킬 타입

    public HintInfo()
    {
        hintBlocks = new List<BlockBase>();
    }
}

public class HintModule
{    
    /// <summary>
    /// Counts down from _fDelay (2s) after StartHint; UpdateMe shows the hint when it reaches zero.
    /// </summary>
    private float _fTimer;
    private float _fDelay = 2.0f;

    /// <summary>
    /// Set by Clear and SetDirty. SetHint rebuilds only while this is set, and clears it when it
    /// does.
    /// </summary>
    private bool _bDirty;
    private bool _bPlaying;
    private bool _bHintOn;

    private List<HintSet> _listHintSets;
    private HintSet _currentHintSet;

    public HintModule()
    {
        _listHintSets = new List<HintSet>();
    }

    public void Destroy()
    {

    }

    public void UpdateMe(float delta_)
    {
        // Nothing counts down until StartHint runs. Once shown, the hint stays on until StopHint
        // or Clear.
        if(!_bPlaying || _bHintOn)
            return;

        _fTimer -= delta_;
        if(_fTimer <= 0.0f)
        {
            HintOn();
        }
    }

    public void Clear()
    {
        // The hint is turned off before the sets are dropped, so their blocks return to idle
        // animation first.
        _bDirty = true;
        StopHint();
        _listHintSets.Clear();
        _currentHintSet = null;
    }

    public void SetDirty()
    {
        _bDirty = true;
        Clear();
    }

    public void StartHint()
    {
        _bPlaying = true;
        _fTimer = _fDelay;
    }

    public void StopHint()
    {
        _bPlaying = false;
        HintOff();
    }

    private void HintOn()
    {
        // These guards stop the hint or idle animations from being replayed on blocks already in
        // that state.
        if(_bHintOn)
            return;

        _bHintOn = true;
        if (_currentHintSet != null)
            _currentHintSet.HintOn();
    }

    private void HintOff()
    {
        if(!_bHintOn)
            return;

        _bHintOn = false;
        if (_currentHintSet != null)
            _currentHintSet.HintOff();
    }

    /// <summary>
    /// 특수 블록에 더블클릭으로 유도하는 힌트
    /// </summary>
    public bool CheckAndSetDoubleClickableSpecialBlockAvailable(Board board_)
    {
        _listHintSets.Clear();
        List<BoardCell> listDoubleClickableSpecialBlockCell = new List<BoardCell>(); //더블클릭 가능한 특수 블록셀
                
        BoardCell bcTemp;
        for (int y = 0; y < board_.colCount; y++)
        {
            for (int j = 0; j < board_.rowCount; j++)
            {
                bcTemp = board_.getBoardCellByPos(y, j);
                if (bcTemp == null)
                    continue;

                if (bcTemp.isUsing && bcTemp.IsTileOccupiable())
                {
                    if (bcTemp.block == null || (!(bcTemp.block is SpecialBlockBase)))
                        continue;

                    if (!bcTemp.block.IsPoppableState() || !(bcTemp.block as SpecialBlockBase).IsActivatableByDoubleClick())
                        continue;

                    HintSet hintsetTemp = new HintSet();
                    hintsetTemp.SetBlocks(new List<BlockBase>() { bcTemp.block }, E_MATCHTYPE.NORMAL);
                    _listHintSets.Add(hintsetTemp);
                }
            }
        }

        if (_listHintSets.Count == 0)   
            return false; //유도할 특수 블럭이 없다.
            
        SetCurrentHint();
        return true;
    }

    /// <summary>
    /// 힌트생성.
    /// </summary>
    public bool SetHint(Board board_)
    {
        if (!_bDirty)
            return true;

        _bDirty = false;

        _listHintSets.Clear();
        List<BoardCell> listNormalBlockCell = new List<BoardCell>(); //더블클릭 불가능한 블럭셀
        List<BoardCell> listSpecialBlockCell = new List<BoardCell>(); //더블클릭 가능한 특수 블록셀


        BoardCell bcTemp;
        for (int y = 0; y < board_.colCount; y++)
        {
            for (int j = 0; j < board_.rowCount; j++)
            {
                bcTemp = board_.getBoardCellByPos(y, j);
                if (bcTemp == null)
                    continue;

                // Only user-swappable cells are candidates. An empty cell lands in the normal
                // list, because a null block is not a SpecialBlockBase.
                if (bcTemp.isUsing && bcTemp.IsTileOccupiable() && bcTemp.IsUserSwappable())
                {
                    if (bcTemp.block is SpecialBlockBase)
                        listSpecialBlockCell.Add(bcTemp);
                    else
                        listNormalBlockCell.Add(bcTemp);
                }
            }
        }

        if (listNormalBlockCell.Count == 0 && listSpecialBlockCell.Count == 0)
        {
            //추천스킬 대상이 없음.
            return false;
        }

        bool bSpecialAble = false;

        //특수블록 스킬 확인.
        Utility.ShuffleList(listSpecialBlockCell);
        
        foreach (BoardCell bc in listSpecialBlockCell)
        {
            if (bc.IsUserSwappable())
            {                
                bSpecialAble = true;

                // A special next to another special forms a combination, as does a rainbow next to
                // a NORMAL block. Each adjacent special pair is added once from each side.
                foreach (BoardCell bc2 in bc.listNearBoardCell)
                {
                    if(listSpecialBlockCell.IndexOf(bc2) != -1)
                    {
                        HintSet hintsetTemp = new HintSet();
                        hintsetTemp.SetCombinationSet(bc.block as SpecialBlockBase, bc2.block);
                        _listHintSets.Add(hintsetTemp);
                    }
                    else
                    {
                        if (bc.block.type == E_Blocktype.RAINBOW && listNormalBlockCell.IndexOf(bc2) != -1 && bc2.block.type == E_Blocktype.NORMAL)
                        {
                            HintSet hintsetTemp = new HintSet();
                            hintsetTemp.SetCombinationSet(bc.block as SpecialBlockBase, bc2.block);
                            _listHintSets.Add(hintsetTemp);
                        }
                    }                    
                }
            }
        }

        if (bSpecialAble && _listHintSets.Count != 0)
        {
            SetCurrentHint();
            return true;
        }

        //일반블록 스킬 확인.
        bool bNormalAble = false;
        
        List<HintInfo> listHintInfos = new List<HintInfo>();
        Utility.ShuffleList(listNormalBlockCell);

        // A first cell is marked as passed after its neighbors are checked, so later cells skip it
        // and each adjacent pair is tested once.
        List<BoardCell> listPassedCell = new List<BoardCell>();

        for (int i = 0, j = listNormalBlockCell.Count; i < j; i++)
        {
            BoardCell bcFirst = listNormalBlockCell[i];

            foreach (BoardCell bc in bcFirst.listNearBoardCell)
            {                                                
                if (listPassedCell.IndexOf(bc) != -1)
                    continue;

                if (!bc.IsTileOccupiable())
                    continue;

                if (bc.block == null || bc.IsUserSwappable())
                {
                    listHintInfos.AddRange(BoardUtil.FindPossibleHintInfo(board_, bcFirst, bc));

                    if (listHintInfos.Count > 0)
                        bNormalAble = true;
                }
            }
            listPassedCell.Add(bcFirst);
        }

        for (int i = 0; i < listHintInfos.Count; i++)
        {
            HintInfo info = listHintInfos[i];

            // Groups of three or more blocks become hint sets.
            if (info.hintBlocks.Count > 2)
            {                
                HintSet hintsetTemp = new HintSet();
                hintsetTemp.SetBlocks(info.hintBlocks, info.matchType);
                _listHintSets.Add(hintsetTemp);
            }


        }

        if (bNormalAble && listHintInfos.Count != 0)
        {
            SetCurrentHint();
            return true;
        }

        // Fallback: each swappable special block is offered alone as a NORMAL hint.
        _listHintSets.Clear();

        foreach (BoardCell bc in listSpecialBlockCell)
        {
            HintSet hintsetTemp = new HintSet();
            hintsetTemp.SetBlocks(new List<BlockBase>() { bc.block }, E_MATCHTYPE.NORMAL);
            _listHintSets.Add(hintsetTemp);
        }

        if(_listHintSets.Count != 0)
        {
            SetCurrentHint();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the set with the smallest match-type value, keeping the earliest one on ties. For
    /// example, with values 3,1,1 the second set wins. An empty list leaves the current set
    /// unchanged. The starting minimum of 1000 assumes enum values below that.
    /// </summary>
    public void SetCurrentHint()
    {
        int nMin = 1000;
        int nTmp = 0;
        for (int i = 0; i < _listHintSets.Count; i++ )
        {
            nTmp = (int)(_listHintSets[i].matchType);
            if (nTmp < nMin)
            {
                _currentHintSet = _listHintSets[i];
                nMin = nTmp;
            }
        }
    }
}

public class HintSet
{
    private List<BlockBase> _listBlocks;
    public E_MATCHTYPE matchType = E_MATCHTYPE.NORMAL;
    public bool isCombinationSet = false;

    public HintSet()
    {
        _listBlocks = new List<BlockBase>();
    }

    public void SetBlocks(List<BlockBase> blocks_, E_MATCHTYPE matchtype_)
    {
        // The caller's list itself is stored, not a copy.
        _listBlocks = blocks_;
        matchType = matchtype_;
    }

    /// <summary>
    /// The match type depends on the pair. Rainbow with rainbow gives DOUBLEWILD. Rainbow with a
    /// line, bomb or boomerang block, in either order, gives WILD_BOMB. Rainbow with a normal block
    /// gives WILD_NORMAL. Two line, bomb or boomerang blocks give DOUBLEBOMB. Any other pair keeps
    /// NORMAL.
    /// </summary>
    public void SetCombinationSet(SpecialBlockBase first_, BlockBase second_)
    {
        isCombinationSet = true;

        _listBlocks.Add(first_);
        _listBlocks.Add(second_);

        if (first_.type == E_Blocktype.RAINBOW)
        {            
            if (second_.type == E_Blocktype.RAINBOW)
            {
                matchType = E_MATCHTYPE.COMBINATION_DOUBLEWILD;
            }
            else if (second_.type == E_Blocktype.VERTICAL || second_.type == E_Blocktype.HORIZONTAL || second_.type == E_Blocktype.BOMB || second_.type == E_Blocktype.BOOMERANG)
            {
                matchType = E_MATCHTYPE.COMBINATION_WILD_BOMB;
            }
            else if (second_.type == E_Blocktype.NORMAL)
            {
                matchType = E_MATCHTYPE.COMBINATION_WILD_NORMAL;
            }
        }
        else if (first_.type == E_Blocktype.VERTICAL || first_.type == E_Blocktype.HORIZONTAL || first_.type == E_Blocktype.BOMB || first_.type == E_Blocktype.BOOMERANG)
        {
            if (second_.type == E_Blocktype.RAINBOW)
            {
                matchType = E_MATCHTYPE.COMBINATION_WILD_BOMB;
            }
            else if (second_.type == E_Blocktype.VERTICAL || second_.type == E_Blocktype.HORIZONTAL || second_.type == E_Blocktype.BOMB || second_.type == E_Blocktype.BOOMERANG)
            {
                matchType = E_MATCHTYPE.COMBINATION_DOUBLEBOMB;
            }
        }
    }

    public void HintOff()
    {
        foreach (BlockBase bb in _listBlocks)
        {
            bb.PlayIdleAnimation();
        }
    }

    public void HintOn()
    {
        foreach (BlockBase bb in _listBlocks)
        {
            bb.PlayHintAnimation();
        }
    }
}
