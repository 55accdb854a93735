/*
 * Lets the player clear the row and column through a chosen cell. TryExecute validates the cell,
 * places a pooled "SCISSORS" Spine effect there at z -70 and plays TARGETING. When that ends,
 * OnEffectComplete pops the target's block, queues vertical and horizontal remove skills and plays
 * MOVE. MOVE's completion sets IsDone. Each handler unsubscribes itself before the next one is
 * attached, and Destroy removes both before the base class releases the pooled object.
 */
using UnityEngine;
using DorteRia;

public class CrossHammerGameItem : GameItemBase
{
    private Board _board;
    private BoardCell _bcTarget_;

    public CrossHammerGameItem()
    {
        _type = E_ItemsType.CROSSHAMMER;  
    }

    public override void Destroy()
    {
        // Destroy can run at either stage, so both handlers are removed. Removing a handler that
        // isn't subscribed does nothing.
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

        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("SCISSORS");

        _actionEffect = _poolItem.GetItem();
        _actionEffect.transform.SetParent(SingletonForGameObject<GameSceneEffectManager>.Instance.transform);
        _actionEffect.transform.localScale = new Vector3(GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE);

        Vector3 pos = target_.GetWorldPosition();
        pos.z = -70;
        _actionEffect.transform.localPosition = pos;

        _board = board_;
        _bcTarget_ = target_;

        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete += OnEffectComplete;
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "TARGETING", false);

        IsRunning = true;

        SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_item_focus);

        return true;
    }

    //Target
    private void OnEffectComplete(Spine.TrackEntry trackEntry)
    {
        // The handler detaches itself first; otherwise the MOVE animation's completion on the same
        // track would run this step again.
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete -= OnEffectComplete;
        
        // An empty target cell skips the pop, but the row and column skills are still queued.
        if(_bcTarget_.block != null)
        {
            _bcTarget_.block.SetPop(false, false);
        }

        Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(_board, _bcTarget_, true, _bcTarget_.IsCarpetSourceable(), 1000, 0, true, true, true);
        Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(_board, _bcTarget_, true, _bcTarget_.IsCarpetSourceable(), 1000, 0, true, true, true);

        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete += OnEffectComplete2;
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "MOVE", false);

        Singleton<GameEffectManager>.Instance.AddScissorStartEffect(_bcTarget_.displayX, _bcTarget_.displayY);

        SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_item_scissor);
    }

    private void OnEffectComplete2(Spine.TrackEntry trackEntry)
    {
        _actionEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Complete -= OnEffectComplete2;
        IsDone = true;
    }

    /// <summary>
    /// A cell that fails this check makes TryExecute return false before any pooled object is
    /// taken.
    /// </summary>
    protected override bool ValidateTarget(BoardCell target_)
    {
        return target_.IsCrossHammerAble();
    }
}
