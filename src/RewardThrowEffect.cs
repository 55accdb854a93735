/*
 * Flies a coin sprite from a given start point toward a spot offset from the clear-condition
 * reward container, using DOTween after a per-instance delay. When the horizontal move ends, it
 * marks itself done and adds its amount to the current reward coin total. Play starts the motion,
 * and UpdateMe does no per-frame work.
 */
using DG.Tweening;
using UnityEngine;

public class RewardThrowEffect : GameSceneEffectBase
{
    SpriteRenderer _srSkin;
    Vector3 _v3Dest;
    float _fScale;
    float _delay;
    int _intAmount;

    public RewardThrowEffect(Vector3 start_, float delay_, int amount_)
    {
        _delay = delay_;
        _intAmount = amount_;

        _srSkin = _goContainer.AddComponent<SpriteRenderer>();
        _srSkin.sprite = DorteRia.SingletonForGameObject<IconBinder>.Instance.GetIconSprite("ICON_COIN");
        // Depth is forced to -70 whatever z the caller passed.
        start_.z = -70;
        _goContainer.transform.position = start_;
        _goContainer.transform.localScale = new Vector3(1, 1, 1);
        isDone = false;
        _v3Dest = DorteRia.SingletonForGameObject<IngameScene>.Instance.UIIngame.UIClearCondition.rewardContainer.transform.position - 10.0f * DorteRia.Utils.v3Up;
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    public override void Play()
    {
        // Once the effect has finished, replaying does nothing, so its amount is not credited
        // twice.
        if (isDone) return;

        isDone = false;

        _goContainer.transform.DORotate(Vector3.zero, 0.2f, RotateMode.Fast).SetDelay(_delay);
        // Only the X tween carries the completion callback. Both moves share the duration and
        // delay, and their different eases curve the path.
        _goContainer.transform.DOMoveX(_v3Dest.x, 1.0f).SetDelay(_delay).SetEase(Ease.InSine).onComplete += OnThrowComplete;
        _goContainer.transform.DOMoveY(_v3Dest.y, 1.0f).SetDelay(_delay).SetEase(Ease.InCubic);
    }

    /// <summary>
    /// Runs when the X move ends and credits this coin's amount.
    /// </summary>
    void OnThrowComplete()
    {
        isDone = true;
        DorteRia.SingletonForGameObject<GameState>.Instance.CurrentRewardCoin += _intAmount;
    }

    public override void UpdateMe(float delta_)
    {

    }
}
