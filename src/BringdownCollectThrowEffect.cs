/*
 * Flies a pooled Spine skin from a start point toward a collect target's UI element, then lowers
 * that target's remaining count. The constructor takes a pooled "BRINGDOWN" object, parents it to
 * the effect container and records the start and destination positions. Play picks a
 * color-specific animation and starts the tweens. When the horizontal tween finishes,
 * OnThrowComplete sets isDone and decrements currentcount. Destroy returns the pooled object once.
 */
using DorteRia;
using DG.Tweening;
using UnityEngine;

public class BringdownCollectThrowEffect : GameSceneEffectBase
{
    protected PoolItemContainer _poolItem;
    protected GameObject _goSkin;
    protected Spine.Unity.SkeletonAnimation _skeletonSkin;

    private CollectData _data;
    private Vector3 _v3Start;
    private Vector3 _v3Dest;

    private int _intColor;
    private string _strColor;

    /// <summary>
    /// The destination is read from targetUI here, so the tween later aims at where the UI was at
    /// construction, not where it is when Play runs.
    /// </summary>
    public BringdownCollectThrowEffect(CollectData data_, Vector3 start_, int color_)
    {
        _data = data_;
        _v3Start = start_;
        _intColor = color_;

        _poolItem = IngameObjectPoolManager.Instance.GetItem("BRINGDOWN");
        _goSkin = _poolItem.GetItem();

        _goSkin.transform.SetParent(_goContainer.transform);

        //#. Position
        start_.z = -70;
        _goContainer.transform.localScale = new Vector3(GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE);
        _goContainer.transform.position = start_;

        _v3Dest = data_.targetUI.transform.position;
    }

    public override void Destroy()
    {
        // Clearing the reference after release makes a second Destroy skip the release.
        if (_poolItem != null)
        {
            IngameObjectPoolManager.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }
        base.Destroy();
    }

    public override void Play()
    {
        isDone = false;
        
        // Color values 1 to 6 append a suffix; any other value leaves the bare prefix. For
        // example, color 3 gives the animation name "BRINGDOWN_GREENGOAL", and color 0 gives
        // "BRINGDOWNGOAL".
        _strColor = "BRINGDOWN";
        switch (_intColor)
        {
            case 1:
                _strColor += "_RED";
                break;
            case 2:
                _strColor += "_YELLOW";
                break;
            case 3:
                _strColor += "_GREEN";
                break;
            case 4:
                _strColor += "_MAGENTA";
                break;
            case 5:
                _strColor += "_NAVY";
                break;
            case 6:
                _strColor += "_BLUE";
                break;
        }
        _skeletonSkin = _goSkin.GetComponent<Spine.Unity.SkeletonAnimation>();

        // play base animation
        _skeletonSkin.AnimationState.SetAnimation(0, _strColor+"GOAL", false);

        // The skin first rises 30 units over 0.4s. After a 0.6s delay it moves to the destination
        // over 1s while scaling to 0.2. Only the X tween carries the completion callback, so
        // isDone turns true about 1.6s after Play.
        _goContainer.transform.DOMoveY(_v3Start.y + 30f, 0.4f, false).SetEase(Ease.OutExpo);
        _goContainer.transform.DOMoveX(_v3Dest.x, 1f, false).SetEase(Ease.InBack).SetDelay(0.6f).onComplete = OnThrowComplete;
        _goContainer.transform.DOMoveY(_v3Dest.y, 1f, false).SetEase(Ease.InExpo).SetDelay(0.6f);
        _goContainer.transform.DOScale(0.2f, 1f).SetEase(Ease.InExpo).SetDelay(0.6f);
    }

    private void OnThrowComplete()
    {
        isDone = true;

        _data.currentcount--;
    }

    public override void UpdateMe(float delta_)
    {
    }
}
