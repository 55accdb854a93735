/*
 * Plays the pooled shuffle toast's "PLAY" animator clip at the origin and sets isDone when it
 * ends. Destroy returns the pooled item and drops the cached skin and animator references. The
 * manager always tracks this effect, so the board counts as unstable until the clip finishes.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using DorteRia;

public class ShuffleEffect : GameSceneEffectBase
{

    protected PoolItemContainer _poolItem = null;
    protected GameObject _goSkin;
    protected Animator _aniSkin;

    public ShuffleEffect()
    {
        _poolItem = (DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance as IngameObjectPoolManager).GetItem("TOAST_SHUFFLE");
        _goSkin = _poolItem.GetItem();
        _aniSkin = _goSkin.GetComponent<Animator>();
        _goContainer.transform.position = new Vector3(0, 0);
    }

    public override void Destroy()
    {
        if (_poolItem != null)
        {
            DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }
        _goSkin = null;
        _aniSkin = null;

        base.Destroy();
    }

    public override void Play()
    {
        DorteRiaAnimationManager.PlayMecanim(_aniSkin, "PLAY", OnAnimationComplete);
    }

    /// <summary>
    /// PlayMecanim calls this when the clip ends, which lets the manager release the effect.
    /// </summary>
    void OnAnimationComplete()
    {
        isDone = true;
    }

    public override void UpdateMe(float delta_)
    {

    }
}
