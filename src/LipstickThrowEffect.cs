/*
 * Flies a pooled plate skin toward its goal UI element. Its start is offset by the health value
 * passed in, so each piece leaves from its own slot. The constructor shifts the start, places the
 * container at z -70, and records the target. Play starts the "GOAL" clip, the pop, rise and
 * flight tweens, and a pop sound. On landing, isDone is set and the goal's currentcount drops.
 * Destroy returns the skin to the pool.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class LipstickThrowEffect : GameSceneEffectBase
{
    protected PoolItemContainer _poolItem = null;
    protected GameObject _goSkin;
    protected SkeletonAnimation _skeletonSkin;

    CollectData _data;
    Vector3 _v3Start;
    Vector3 _v3Dest;

    public LipstickThrowEffect(CollectData data_, Vector3 start_, int health)
    {
        _data = data_;
        _v3Start = start_;

        _poolItem = (DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance as IngameObjectPoolManager).GetItem("BIGPLATE");
        _goSkin = _poolItem.GetItem();
        _goSkin.transform.SetParent(_goContainer.transform);

        // Health 0–3 sit in an upper row 25 units up at x +60, +20, -20, -60; health 4–6 sit in a
        // lower row 35 units down at x +48, 0, -48. For example, health 6 starts from (start.x -
        // 48, start.y - 35). Any other value keeps the start unchanged.
        switch (health)
        {
            case 6:
                _v3Start.x += -48.0f;
                _v3Start.y += -35.0f;
                break;
            case 5:
                _v3Start.y += -35.0f;
                break;
            case 4:
                _v3Start.x += 48.0f;
                _v3Start.y += -35.0f;
                break;
            case 0:
                _v3Start.x += 60.0f;
                _v3Start.y += 25.0f;
                break;
            case 1:
                _v3Start.x += 20.0f;
                _v3Start.y += 25.0f;
                break;
            case 2:
                _v3Start.x += -20.0f;
                _v3Start.y += 25.0f;
                break;
            case 3:
                _v3Start.x += -60.0f;
                _v3Start.y += 25.0f;
                break;
        }

        // z is set after the offsets, which change only x and y.
        _v3Start.z = -70;
        _goContainer.transform.localScale = new Vector3(GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE);
        _goContainer.transform.position = _v3Start;
        _v3Dest = data_.targetUI.transform.position;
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
        _skeletonSkin.AnimationState.SetAnimation(0, "GOAL", false);

        _goContainer.transform.DORotate(Vector3.zero, 0.2f, RotateMode.Fast);
        // Pops to 1.2 over 0.2s while rising 30 units over 0.6s above the offset start.
        _goContainer.transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutBack);
        _goContainer.transform.DOMoveY(_v3Start.y + 30, 0.6f).SetEase(Ease.OutSine);
        // After the 0.6s rise, X, Y and scale tween for 1.0s to the target and 0.5 scale; the X
        // tween ends the effect.
        _goContainer.transform.DOMoveX(_v3Dest.x, 1.0f).SetDelay(0.6f).SetEase(Ease.InSine).onComplete += OnThrowComplete;
        _goContainer.transform.DOMoveY(_v3Dest.y, 1.0f).SetDelay(0.6f).SetEase(Ease.InCubic);
        _goContainer.transform.DOScale(0.5f, 1.0f).SetDelay(0.6f).SetEase(Ease.InCubic);
        DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.OBSTACLE_LIPSTICKCASE_POP);
    }

    /// <summary>
    /// Marks the effect done and counts one collected item on the goal.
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
