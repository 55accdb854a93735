/*
 * Lets the player remove a single target cell's contents. TryExecute validates the cell, places a
 * pooled "ERASER" Spine effect there and plays TARGETING. When that ends, OnEffectComplete chains
 * to CLEAN. CLEAN's completion sets IsDone and pops the cell's block, or its tile if there is no
 * block. Destroy detaches both handlers before the base class releases the pooled object.
 */
using UnityEngine;
using DorteRia;

public class SingleHammerGameItem : GameItemBase
{
    private BoardCell _bcTarget_;

    public SingleHammerGameItem()
    {
        _type = E_ItemsType.SINGLEHAMMER;    
    }    

    public override void Destroy()
    {
        // Destroy can run during either animation, so both handlers are removed.
        if(_actionEffect != null)
        {
            _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete -= OnEffectComplete;
            _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete -= OnEffectComplete2;
        }
        base.Destroy();
    }

    public override bool TryExecute(Board board_, BoardCell target_)
    {
        if(!ValidateTarget(target_))
            return false;

        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("ERASER");

        _actionEffect = _poolItem.GetItem();
        _actionEffect.transform.SetParent(SingletonForGameObject<GameSceneEffectManager>.Instance.transform);
        _actionEffect.transform.localScale = new Vector3(GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE);

        // The cell's world position is used as given, without changing z.
        _actionEffect.transform.localPosition = target_.GetWorldPosition();

        _bcTarget_ = target_;

        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete += OnEffectComplete;
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "TARGETING", false);

        SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_item_focus);

        IsRunning = true;

        return true;
    }

    //Target
    private void OnEffectComplete(Spine.TrackEntry trackEntry)
    {
        // The first handler is swapped for the second before CLEAN starts, so CLEAN's completion
        // reaches only OnEffectComplete2.
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete -= OnEffectComplete;
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete += OnEffectComplete2;
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "CLEAN", false);

        SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_item_eraser);
    }

    private void OnEffectComplete2(Spine.TrackEntry trackEntry)
    {
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete -= OnEffectComplete2;        
        IsDone = true;

        SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_block_normal_match_3);

        // A block takes priority over the tile, and only one of them is popped. If both are null,
        // nothing is popped.
        if (_bcTarget_.block != null)
        {
            _bcTarget_.block.SetPopByHammer();
        }
        else if (_bcTarget_.tile != null)
        {
            _bcTarget_.tile.SetPopByHammer();
        }
    }

    protected override bool ValidateTarget(BoardCell target_)
    {
        return target_.IsSingleHammerAble();
    }
}
