/*
 * Flies a sprite of the collect target's icon from a start point to the target's UI element, then
 * decrements that target's count. The constructor sets the sprite, position, start scale and
 * rotation. Play undoes the rotation and tweens position and scale. The X tween's completion marks
 * the effect done.
 */
using UnityEngine;
using DG.Tweening;

public class CollectThrowEffect : GameSceneEffectBase
{      
    private SpriteRenderer _srSkin;
    private CollectData _data;
    private Vector3 _v3Dest;
    private float _fScale;
    
    private GameObject aaa;
    /// <summary>
    /// Only the finish scale is multiplied by TEST_SCALE; the start scale is applied as given.
    /// </summary>
    public CollectThrowEffect(CollectData data_, Vector3 start_, float rotation_ = 0f, float startscale_ = 1f, float finishscale_ = 1f)
    {
        finishscale_ *= GameEngineConfig.TEST_SCALE;

        _data = data_;

        _srSkin = _goContainer.AddComponent<SpriteRenderer>();
        _srSkin.sprite = _data.GetTargetIcon();

        start_.z = -70;
        _goContainer.transform.position = start_;
        _goContainer.transform.localScale = new Vector3(startscale_, startscale_, startscale_);
        _goContainer.transform.Rotate(Vector3.forward * rotation_);

        _v3Dest = data_.targetUI.transform.position;
        _fScale = finishscale_;
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    public override void Play()
    {
        isDone = false;

        _goContainer.transform.DORotate(Vector3.zero, 0.2f);
        // The movement lasts 1s. The scale tween waits 0.2s and runs 0.8s, so both end together
        // when OnThrowComplete fires.
        _goContainer.transform.DOMoveX(_v3Dest.x, 1f, false).SetEase(Ease.InBack).onComplete = OnThrowComplete;
        _goContainer.transform.DOMoveY(_v3Dest.y, 1f, false).SetEase(Ease.InExpo);
        _goContainer.transform.DOScale(_fScale, 0.8f).SetEase(Ease.InExpo).SetDelay(0.2f);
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
