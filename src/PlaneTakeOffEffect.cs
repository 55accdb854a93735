/*
 * Plays a non-looping Spine animation on the "WILD_SPINE" pooled object in the inner display
 * layer, with the plane-launch sound. The effect is marked done by the skeleton's Complete event
 * rather than on a timer, so UpdateMe has nothing to do.
 */
using DorteRia;
using UnityEngine;

public class PlaneTakeOffEffect : GameEffectBase
{
    protected PoolItemContainer _poolItem = null;
    GameObject _goSkin = null;

    protected Spine.Unity.SkeletonAnimation _skeletonSkin = null;

    bool _bBig = false;
        
    public PlaneTakeOffEffect(bool isbig)
    {
        _bBig = isbig;
    }

    public override void Destroy()
    {
        if(_skeletonSkin != null)
        {
            // Unsubscribing is needed because the pooled skeleton is reused; without it, a later
            // animation on the same object would call back into this finished effect.
            _skeletonSkin.AnimationState.Complete -= OnEffectComplete;
            _skeletonSkin = null;
        }

        if (_poolItem != null)
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
            _goSkin = null;
        }

        base.Destroy();
    }

    public override void Init(Vector2 pos_)
    {
        base.Init(pos_);

        // The skeleton component is taken after the object has been parented and layered; Play
        // depends on it being set.
        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILD_SPINE");
        _goSkin = _poolItem.GetItem();
        _goSkin.transform.SetParent(_goContainer.transform, false);

        SetDisplayLayer();

        _skeletonSkin = _goSkin.GetComponent<Spine.Unity.SkeletonAnimation>();
    }

    public override void SetDisplayLayer()
    {
        Singleton<GameBoardDisplayManager>.Instance.AddInnerEffect(_goContainer);
    }

    public override void Play()
    {
        // The name gets "2" appended for the big variant, giving "PLANESTARTEFF2".
        string animationname = "PLANESTARTEFF";

        if(_bBig == true)
        {
            animationname += "2";
        }

        _skeletonSkin.AnimationState.Complete += OnEffectComplete;
        // Track 0 with loop false, so Complete fires once when the animation ends.
        _skeletonSkin.AnimationState.SetAnimation(0,  animationname, false);


        Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_PLANE_LAUNCH);
    }

    public override void UpdateMe(float delta_)
    {

    }

    /// <summary>
    /// Unlike the other effects here, this does not hide the object; it leaves the object as it is
    /// until Destroy releases it.
    /// </summary>
    void OnEffectComplete(Spine.TrackEntry trackEntry)
    {
        isDone = true;
    }
}
