/*
 * Turns the player's chosen pre-level boosters into special blocks on the board, one every 0.15s.
 * Ignite converts the GameState booster flags into types appended to GameState.boosters. It then
 * clears those flags, sets boosterApplied, and moves the list into a private queue. UpdateMe
 * counts the timer down, and each expiry places the next queued type on a random normal block that
 * has no obstacle. Types that cannot be placed go back into GameState.boosters. The skill is done
 * when the queue is empty.
 */
using DorteRia;
using System.Collections.Generic;

public class SkillApplyBooster : GameSkillBase
{
    float _fTimer;
    List<E_Blocktype> _listBooster;

    public SkillApplyBooster(Board board_) : base(board_)
    {
    }

    public override void Destroy()
    {

    }

    public override void Ignite()
    {
        // The first booster appears 0.15s after ignition, not in the same frame.
        _fTimer = 0.15f;
        isIgnited = true;

        SetBoosters();
    }

    public override void UpdateMe(float delta_)
    {
        // Nothing happens before Ignite or after completion.
        if (!isIgnited || isDone) return;

        _fTimer -= delta_;
        
        if (_fTimer <= 0.0f)
        {
            ApplyNextBooster();
        }
    }

    void SetBoosters()
    {
        // Appending order is booster_1 (VERTICAL, BOMB), then booster_3 (two BOOMERANG), then
        // booster_2 (RAINBOW), after any types already in the list.
        if(DorteRia.SingletonForGameObject<GameState>.Instance.booster_1)
        {
            DorteRia.SingletonForGameObject<GameState>.Instance.booster_1 = false;
            DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Add(E_Blocktype.VERTICAL);
            DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Add(E_Blocktype.BOMB);
        }

        if (DorteRia.SingletonForGameObject<GameState>.Instance.booster_3)
        {
            DorteRia.SingletonForGameObject<GameState>.Instance.booster_3 = false;

            DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Add(E_Blocktype.BOOMERANG);
            DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Add(E_Blocktype.BOOMERANG);
        }

        if (DorteRia.SingletonForGameObject<GameState>.Instance.booster_2)
        {
            DorteRia.SingletonForGameObject<GameState>.Instance.booster_2 = false;
            DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Add(E_Blocktype.RAINBOW);
        }


        DorteRia.SingletonForGameObject<GameState>.Instance.boosterApplied = true;

        // With nothing to place, the skill ends here, and UpdateMe returns early, so the empty
        // queue is never read.
        if (DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Count == 0)
        {
            isDone = true;
            return;
        }

        // The list is copied before clearing, so GameState.boosters is free to collect types that
        // fail to place.
        _listBooster = new List<E_Blocktype>(DorteRia.SingletonForGameObject<GameState>.Instance.boosters);
        DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Clear();
    }

    void ApplyNextBooster()
    {
        if(_listBooster.Count == 0)
        {
            isDone = true;
            return;
        }

        E_Blocktype _type = _listBooster[0];
        _listBooster.RemoveAt(0);

        // A failed type goes back to GameState and the next one is tried in the same frame. For
        // example, with no normal blocks, all five queued types return to GameState and isDone is
        // set in one call.
        if (TryApplyBooster(_type))
        {
            // The timer is reset only after a successful placement.
            _fTimer = 0.15f;
        } else
        {
            DorteRia.SingletonForGameObject<GameState>.Instance.boosters.Add(_type);
            ApplyNextBooster();
        }
    }

    bool TryApplyBooster(E_Blocktype booster)
    {
        var _listNormal = _board.GetNormalBlocksWithNoObstacle();

        if (_listNormal.Count == 0) return false;

        // Shuffling and taking the first element picks a random target block.
        DorteRia.Utility.ShuffleList(_listNormal);

        var _block = _listNormal[0];

        var _newBlock = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(booster);
        var _cell = _block.boardcell;
        // The old block is marked for disposal and unlinked from both sides before the new block
        // is attached and snapped into place.
        _cell.block.SetReadyToDispose();
        _cell.block.DetachFromBoardCell();
        _cell.DetachBlock();
        _cell.AttachBlock(_newBlock);
        _newBlock.AssignBoardCell(_cell);
        _cell.ResetPosition();
        Singleton<GameEffectManager>.Instance.AddSpecialBlockMergeEffect(_cell.displayX, _cell.displayY);

        return true;
    }

    void ValidateTarget(E_Blocktype booster)
    {
    }
}
