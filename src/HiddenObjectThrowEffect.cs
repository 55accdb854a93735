/*
 * Flies a pooled hidden-object skin from the board to its goal UI element, sized by the object's
 * footprint. The constructor places the container at the start point and reads the target position
 * and final scale. Play chains DOTween tweens: a 0.2s pop to 1.2 scale and a 0.6s rise of 30
 * units, then a 1s flight to the target while shrinking. When the flight ends, isDone is set and
 * the goal's currentcount drops. Destroy returns the skin to the pool.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HiddenObjectThrowEffect : GameSceneEffectBase
{
    protected PoolItemContainer _poolItem = null;
    protected GameObject _goSkin;
    protected SkeletonAnimation _skeletonSkin;

    CollectData _data;
    Vector3 _v3Start;
    Vector2Int _v2Size;
    Vector3 _v3Dest;
    float _fScale;

    public HiddenObjectThrowEffect(CollectData data_, Vector3 start_, Vector2Int size_)
    {
        _data = data_;
        _v3Start = start_;
        _v2Size = size_;

        _poolItem = (DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance as IngameObjectPoolManager).GetItem("HIDDEN");
        _goSkin = _poolItem.GetItem();
        _goSkin.transform.SetParent(_goContainer.transform);

        // start_ is a value-type copy, so z = -70 affects only the position set here; _v3Start
        // keeps the caller's z.
        start_.z = -70;
        _goContainer.transform.localScale = new Vector3(GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE);
        _goContainer.transform.position = start_;
        _v3Dest = data_.targetUI.transform.position;
        // The final scale shrinks with the smaller side; for example, size 2x3 gives 1/2 ×
        // TEST_SCALE.
        _fScale = 1.0f / Mathf.Min(_v2Size.x, _v2Size.y) * GameEngineConfig.TEST_SCALE;
    }

    public override void Destroy()
    {
        if (_poolItem != null)
        {
            DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }

        base.Destroy();
    }

    public override void Play()
    {
        isDone = false;

        _skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();
        // The clip name is built from the footprint; for example, size 2x3 plays "HIDDENPOP_2X3"
        // once.
        _skeletonSkin.AnimationState.SetAnimation(0, "HIDDENPOP_" + _v2Size.x + "X" + _v2Size.y, false);

        _goContainer.transform.DORotate(Vector3.zero, 0.2f, RotateMode.Fast);
        _goContainer.transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutBack);
        _goContainer.transform.DOMoveY(_v3Start.y + 30, 0.6f).SetEase(Ease.OutSine);
        // The 0.6s delay starts the flight as the rise ends, and X, Y and scale all last 1.0s and
        // finish together. Only the X tween carries the completion callback.
        _goContainer.transform.DOMoveX(_v3Dest.x, 1.0f).SetDelay(0.6f).SetEase(Ease.InSine).onComplete += OnThrowComplete;
        _goContainer.transform.DOMoveY(_v3Dest.y, 1.0f).SetDelay(0.6f).SetEase(Ease.InCubic);
        _goContainer.transform.DOScale(_fScale, 1.0f).SetDelay(0.6f).SetEase(Ease.InCubic);
        DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.OBSTACLE_HIDDEN_COLLECT);
    }

    /// <summary>
    /// Runs when the X flight lands; it marks the effect done and counts the item as collected.
    /// </summary>
    void OnThrowComplete()
    {
        isDone = true;

        _data.currentcount--;
    }

    public override void UpdateMe(float delta_)
    {

    }
}
