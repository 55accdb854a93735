/*
 * A scene effect that takes a slate object from the pool when it is constructed and parents it
 * under the effect container. Play runs the slate's Spine animation once, and isDone turns true
 * when that animation completes. Destroy hands the pooled object back before the base teardown.
 */
using UnityEngine;
using DG.Tweening;
using DorteRia;
using Spine.Unity;

public class FiveMovesLeftSlateEffect : GameSceneEffectBase
{
    protected PoolItemContainer _poolItem;
    protected GameObject _goSkin;
    protected SkeletonAnimation _skeletonSkin;
    

    public FiveMovesLeftSlateEffect() : base()
    {
        _goContainer.transform.localScale = Utils.v3One;

        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("POPUP_SLATE");
        _goSkin = _poolItem.GetItem();

        _goSkin.layer = LayerMask.NameToLayer("Default");

        _goSkin.transform.SetParent(_goContainer.transform);
        _goSkin.transform.localScale = Utils.v3One;
    }
    public override void Destroy()
    {
        // The null check and the reset stop a second Destroy from releasing the same pooled item
        // twice.
        if (_poolItem != null)
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }
        base.Destroy();
    }

    public override void Play()
    {
        isDone = false;
        _skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();

        _skeletonSkin.AnimationState.SetAnimation(0, "5MOVE", false);

        AnimationPlayer.PlaySpine(_skeletonSkin, "5MOVE", OnThrowComplete);
    }

    void OnThrowComplete()
    {
        isDone = true;
    

    }

    public override void UpdateMe(float delta_)
    {

    }
}
