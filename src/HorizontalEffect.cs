/*
 * Plays the "ANI_SBBomb2Horizontal" animation on a pooled object in the outer display layer,
 * together with the line-pop sound. The effect ends when the animation's callback fires rather
 * than on a timer, so UpdateMe has nothing to do.
 */
using DorteRia;
using UnityEngine;
using UnityEngine.Events;

public class HorizontalEffect : GameEffectBase
{
    protected PoolItemContainer _poolItem = null;
    GameObject _goSkin = null;

    public override void Destroy()
    {
        // The fields are nulled after release, so a second Destroy does not release the same
        // object twice.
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

        // Uses the same pool key as VerticalEffect; only the animation state chosen in Play
        // differs.
        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("LINEEFFECT");
        _goSkin = _poolItem.GetItem();
        _goSkin.transform.SetParent(_goContainer.transform, false);

        SetDisplayLayer();
    }

    public override void SetDisplayLayer()
    {
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goContainer);
    }

    public override void Play()
    {
        Animator animator = _goSkin.GetComponent<Animator>();
        DorteRiaAnimationManager.PlayMecanim(animator, "ANI_SBBomb2Horizontal",
            new UnityAction(OnEffectComplete));

        Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_LINE_POP);
    }

    public override void UpdateMe(float delta_)
    {

    }

    void OnEffectComplete()
    {
        // The object is hidden here, while the release back to the pool waits for Destroy.
        isDone = true;
        _goSkin.SetActive(false);
    }

}
