/*
 * Holds the per-level play state in one scene singleton: booster flags, board bounds, bringdown
 * and jack-in-the-box counters, the level's drop table and the list of collect targets. Move,
 * level, combo, reward coin and the selected item are properties whose setters raise a matching
 * event, so listeners hear of each change. The collect methods scan collectTargets with
 * CheckTarget, keyed by a category letter ('B' block, 'L' block layer, 'Y' tile layer) matching
 * the letters BoardCellData parses, plus 'M' for missions. A level counts as cleared once no
 * target's currentRealCount is above zero.
 */
using System.Collections.Generic;
using UnityEngine;
using DorteRia;

public class GameState : SingletonForGameObject<GameState>
{
    //boosters
    public bool booster_1;
    public bool booster_2;
    public bool booster_3;
    public bool boosterApplied;
    public bool isConsoleTestGame;

    //slot_bound;
    public int maxrow;
    /// <summary>
    /// These are the row and column bounds of the board. SkillTwoByTwoProjectile averages each pair
    /// with integer division and uses the midpoint to choose a projectile's launch direction.
    /// </summary>
    public int minrow;
    public int maxcol;
    public int mincol;

    // scene state
    public bool isQuitRequested;
    public bool isRetryRequested;


    // ingame logics
    public bool hasGetItemFromThisShop = false;
    public int bringdownCountOnBoard;//현재 보드 위에 있는 브링다운(코스튬 터지면 생기는 브링다운 처리 위해 존재)
    public int bringdownMax;//최대 브링다운 개수(드랍 2개, 콤보 2개)
    public int bringdownProb;//브링다운 생성 확률
    public int bringdownRemain;//남아 있는 브링다운 수량
    public bool bringdownCollectedAtThisTurn;//이번턴에 브링다운 수거 했는지(이번턴에 몇개를 수거 했든 한번으로 침)
    public bool isJackInTheBoxLevel;//잭인더박스 레벨인지(이 레벨에 잭인더박스가 있는지?)
    public int jackintheboxRemain;//남아있는 잭인더박스 수
    public GameLevelData leveldata;//게임 레벨 데이터
    public int bonusCoin; // 마지막에 얻는 코인에서 추가되는 양
    public int bonusCoinForMove; // move에 의해 얼는 coin량
    public int powerup; //powerup
    public int RewardedMoveCnt = 0; //시계광고 추가(중첩)
    public int boosterFlag = 0; //stage 시작할때 하트로 부스터를 확인했는지 보는 변수
    /// <summary>
    /// Every collect, check and refresh method below walks this list in order, so it has to be
    /// assigned before any of them runs.
    /// </summary>
    public List<CollectData> collectTargets;

    public List<E_Blocktype> boosters = new List<E_Blocktype>();
    public bool IsBoardFreeze = false;
    public int RemainMove = 0;


    [SerializeField]
    private int _intCurrentMove;
    public event System.Action MOVE_CHANGED;
    /// <summary>
    /// MOVE_CHANGED fires on every assignment, including one that leaves the value unchanged; the
    /// same holds for the level and reward coin properties.
    /// </summary>
    public int CurrentMove
    {
        get { return _intCurrentMove;
        }
        set
        {
            _intCurrentMove = value;

            if (MOVE_CHANGED != null)
            {
                MOVE_CHANGED();
            }
        }
    }

    [SerializeField]
    private int _intCurrentLevel;
    public event System.Action LEVEL_CHANGED;
    public int CurrentLevel
    {
        get { return _intCurrentLevel;
        }
        set
        {
            _intCurrentLevel = value;

            if (LEVEL_CHANGED != null)
            {
                LEVEL_CHANGED();
            }
        }
    }
    [SerializeField]
    public bool isCountingCombo = false;
    private int _intCurrentCombo;
    public event System.Action COMBO_CHANGED;
    /// <summary>
    /// While isCountingCombo is false, an assignment is dropped entirely: the stored combo keeps
    /// its value and COMBO_CHANGED does not fire, so even a reset to zero is ignored.
    /// </summary>
    public int CurrentCombo
    {
        get { return _intCurrentCombo;
        }
        set
        {
            if (!isCountingCombo) { return; }

            _intCurrentCombo = value;

            if (COMBO_CHANGED != null)
            {
                COMBO_CHANGED();
            }
        }
    }

    [SerializeField]
    private int _intCurrentRewardCoin;
    public event System.Action REWARDCOIN_CHANGED;
    public int CurrentRewardCoin
    {
        get { return _intCurrentRewardCoin; }
        set
        {
            _intCurrentRewardCoin = value;

            if (REWARDCOIN_CHANGED != null)
            {
                REWARDCOIN_CHANGED();
            }
        }
    }

    public float test_initial = -500f;
    public float test_accel = 9000f;

    [SerializeField]
    private E_ItemsType _enumSelectedItem;
    public bool IsLevelStarted = false;//실제로 시작했는지 보는 변수
    public bool isFirstUserturnStarted = false;
    public bool isFinaleStarted = false;

    public bool IsItemTurn = false;
    public event System.Action ITEM_SELECTED;
    public event System.Action ITEM_CANCELED;
    public event System.Action ITEM_COMPLETED;

    public bool isBringDownLevel = true;

    /// <summary>
    /// Assigning NONE raises ITEM_CANCELED, and assigning any other item raises ITEM_SELECTED.
    /// </summary>
    public E_ItemsType CurrentItem
    {
        get { return _enumSelectedItem; }
        set
        {
            _enumSelectedItem = value;

            if (_enumSelectedItem == E_ItemsType.NONE)
            {
                if (ITEM_CANCELED != null)
                {
                    ITEM_CANCELED();
                }
            }
            else
            {
                if (ITEM_SELECTED != null)
                {
                    ITEM_SELECTED();
                }
            }
        }
    }

    /// <summary>
    /// This writes the backing field directly, so finishing an item raises only ITEM_COMPLETED and
    /// not the ITEM_CANCELED that assigning NONE through CurrentItem would raise.
    /// </summary>
    public void ItemExecuteComplete()
    {
        _enumSelectedItem = E_ItemsType.NONE;
        if (ITEM_COMPLETED != null)
        {
            ITEM_COMPLETED();
        }
    }

    public event System.Action OPTION_OPENED;
    public event System.Action OPTION_CLOSED;
    public void OpenOptionPanel()
    {
        if (OPTION_OPENED != null)
        {
            OPTION_OPENED();
        }
    }

    public void CloseOptionPanel()
    {
        if (OPTION_CLOSED != null)
        {
            OPTION_CLOSED();
        }
    }








    /// <summary>
    /// Draws a value between 0 and leveldata.droptotal and returns the 1-based color of the first
    /// slot with a nonzero drop_data weight whose cumulative bound is at or above the draw; if no
    /// slot qualifies it returns 1. Example: drop_data {2, 0, 3}, drop_cumulative {2, 2, 5} and a
    /// draw of 3.5 give color 3. Slot 0 fails because 3.5 &gt; 2, slot 1 is skipped for its zero
    /// weight, and slot 2 passes.
    /// </summary>
    public int PickColorFromDropTable() // level 따라 블럭 확률 뽑기
    {
        float value = Random.Range(0, leveldata.droptotal);

        for (int i = 0; i < leveldata.drop_cumulative.Length; i++)
        {
            if (leveldata.drop_data[i] != 0)
            {
                if (value <= leveldata.drop_cumulative[i])
                {

                    return i + 1;
                }
            }
        }

        return 1;
    }

    /// <summary>
    /// Prefers a color that is still needed. It gathers the colors of normal-block targets whose
    /// currentcount is positive, shuffles them, and returns the first one whose drop_data weight at
    /// index color − 1 is nonzero. It returns 0 rather than a fallback color when no such color
    /// exists.
    /// </summary>
    public int PickColorFromDropTableCollectDataFirst()
    {
        List<int> _templist = new List<int>();

        foreach (var _data in collectTargets)
        {
            if (_data.IsNormalBlock() && _data.currentcount > 0)
            {
                _templist.Add(_data.targetcolor);
            }
        }

        DorteRia.Utility.ShuffleList(_templist);

        foreach (var _item in _templist)
        {
            if (leveldata.drop_data[_item - 1] != 0)
            {
                return _item;
            }
        }

        return 0;
    }
    public void TrueCollect()//콜랙터블 체크
    {
    }
    /// <summary>
    /// The first target matching the block's type and color decides the result: complete once its
    /// currentcount is at or below zero. A block that no target matches counts as complete.
    /// </summary>
    public bool CheckCompleteBlock(BlockBase block_)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('B', (int)block_.type, block_.color) == true)
            {
                if (_target.currentcount <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Every matching target is handled, not only the first. A block that needs a collect effect
    /// gets a thrown effect chosen by its type and leaves the counters alone here; any other block
    /// lowers both currentRealCount and currentcount at once.
    /// </summary>
    public void CollectBlock(BlockBase block_)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('B', (int)block_.type, block_.color) == true)
            {
                if (block_.IsCollectEffectNeeded())
                {
                    //스파인은 달라도 됨(시작 위치가 다름)
                    switch (block_.type)
                    {
                        case E_Blocktype.BOX://슬라임 곰
                            SingletonForGameObject<GameSceneEffectManager>.Instance.AddSlimeBearCollectThrow(_target, block_.GetWorldPosition());
                            break;
                        case E_Blocktype.BRINGDOWN://각 토들
                            SingletonForGameObject<GameSceneEffectManager>.Instance.AddBringdownCollectThrow(_target, block_.GetWorldPosition(), block_.color);
                            break;
                        case E_Blocktype.BIGPLATE://립스틱
                            SingletonForGameObject<GameSceneEffectManager>.Instance.AddLipstickCollectThrow(_target, block_.GetWorldPosition(), block_.health);
                            break;
                        case E_Blocktype.JACKINTHEBOX://아이스크림
                            SingletonForGameObject<GameSceneEffectManager>.Instance.AddIceCreamCollectThrow(_target, block_.GetWorldPosition());
                            break;
                        default://나머지 블록들
                            SingletonForGameObject<GameSceneEffectManager>.Instance.AddDefaultCollectThrow(_target, block_.GetWorldPosition());
                            break;
                    }
                }
                else
                {
                    _target.currentRealCount--;
                    _target.currentcount--;
                }
            }
        }
    }
    /// <summary>
    /// Adds count to both counters of every target matching the block type and color.
    /// </summary>
    public void IncreaseCollectBlockCount(E_Blocktype type_, int color_, int count)//수집 카운트 증가
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('B', (int)type_, color_) == true)
            {
                _target.currentRealCount += count;
                _target.currentcount += count;
            }
        }
    }
    /// <summary>
    /// Overwrites both counters of every matching target with count instead of adjusting them.
    /// </summary>
    public void RefreshCollectBlockCount(E_Blocktype type_, int color_, int count)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('B', (int)type_, color_) == true)
            {
                _target.currentRealCount = count;
                _target.currentcount = count;
            }
        }
    }
    /// <summary>
    /// Follows the same first-match rule as CheckCompleteBlock, applied to block layers under
    /// category 'L'.
    /// </summary>
    public bool CheckCompleteBlockLayered(BlockLayeredBase blocklayered_)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('L', (int)blocklayered_.type, blocklayered_.color) == true)
            {
                if (_target.currentcount <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }
    /// <summary>
    /// Works like CollectBlock for block layers, except that every layer needing an effect uses the
    /// default thrown effect.
    /// </summary>
    public void CollectBlockLayered(BlockLayeredBase blocklayered_)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('L', (int)blocklayered_.type, blocklayered_.color) == true)
            {
                if (blocklayered_.IsCollectEffectNeeded())
                {
                    SingletonForGameObject<GameSceneEffectManager>.Instance.AddDefaultCollectThrow(_target, blocklayered_.GetWorldPosition());
                }
                else
                {
                    _target.currentRealCount--;
                    _target.currentcount--;
                }
            }
        }

        
    }
    public void RefreshCollectBlockLayeredCount(E_BlockLayeredType type_, int color_, int count)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('L', (int)type_, color_) == true)
            {
                _target.currentRealCount = count;
                _target.currentcount = count;
            }
        }
    }

    /// <summary>
    /// Only starts the default thrown effect for each matching tile-layer target and leaves the
    /// counters unchanged; DecreaseCollectTileLayeredCount is the method here that lowers them, by
    /// count.
    /// </summary>
    public void CollectTileLayered(TileLayeredBase tilelayered_)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('Y', (int)tilelayered_.type, tilelayered_.color) == true)
            {
                SingletonForGameObject<GameSceneEffectManager>.Instance.AddDefaultCollectThrow(_target, tilelayered_.GetWorldPosition());
            }
        }
    }
    public void DecreaseCollectTileLayeredCount(E_TileLayeredType type_, int color_, int count)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('Y', (int)type_, color_) == true)
            {
                _target.currentRealCount -= count;
                _target.currentcount -= count;
            }
        }
    }
    public void RefreshCollectTileLayeredCount(E_TileLayeredType type_, int color_, int count)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('Y', (int)type_, color_) == true)
            {
                _target.currentRealCount = count;
                _target.currentcount = count;
            }
        }
    }

    /// <summary>
    /// color_ defaults to -1 and is passed to CheckTarget unchanged. The first match decides the
    /// result, and a type with no target counts as complete.
    /// </summary>
    public bool CheckCompleteTileLayered(E_TileLayeredType type_, int color_ = -1)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('Y', (int)type_, color_) == true)
            {
                if (_target.currentcount <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return true;//기타 이런 부분은 다 true 처리
    }
    /// <summary>
    /// Returns the currentcount of the first matching tile-layer target, or 0 when nothing matches,
    /// so 0 can mean either finished or not a target.
    /// </summary>
    public int GetCurrnetTileLayeredCount(E_TileLayeredType type_, int color_ = -1)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('Y', (int)type_, color_) == true)
            {
                return _target.currentcount;
            }
        }

        return 0;
    }

    /// <summary>
    /// This is the mission counterpart of CheckCompleteTileLayered, matched under category 'M' with
    /// the same first-match rule and the same default of true.
    /// </summary>
    public bool CheckCompleteCollectMission(E_MissionType type_, int color_ = -1)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('M', (int)type_, color_) == true)
            {
                if (_target.currentcount <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return true;//기타 이런 부분은 다 true 처리
    }

    public int GetCurrnetCollectMissionCount(E_MissionType type_, int color_ = -1)
    {
        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('M', (int)type_, color_) == true)
            {
                return _target.currentcount;
            }
        }

        return 0;
    }

    /// <summary>
    /// A null gold bar is ignored. Each matching mission target gets a thrown effect sized by
    /// GetSize, and the counters are not touched here.
    /// </summary>
    public void CollectMission(GoldBar goldbar_)
    {
        if(goldbar_ == null) { return; }

        foreach (var _target in collectTargets)
        {
            if (_target.CheckTarget('M', (int)goldbar_.type, goldbar_.color) == true)
            {
                SingletonForGameObject<GameSceneEffectManager>.Instance.AddHiddenObjectCollectThrow(_target, goldbar_.GetWorldPosition(), goldbar_.GetSize());
            }
        }
    }

    /// <summary>
    /// Reads currentRealCount rather than the currentcount that the Check methods use; an empty
    /// target list counts as cleared.
    /// </summary>
    public bool IsCleared()//현재 레벨 클리어 체크
    {
        foreach (var _target in collectTargets)
        {
            if (_target.currentRealCount > 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Levels 1 to 5 map to tutorial indices 0 to 4, and levels 21, 41 and 61 map to 5, 6 and 7;
    /// every other level returns -1.
    /// </summary>
    public int GetTutorialIndex()
    {
        switch (CurrentLevel)
        {
            case 1:
                return 0;
            case 2:
                return 1;
            case 3:
                return 2;
            case 4:
                return 3;
            case 5:
                return 4;
            case 21:
                return 5;
            case 41:
                return 6;
            case 61:
                return 7;
            default:
                return -1;
        }
    }
}
