/*
 * Works like the bomb effect, but borrows the "BONUSBOMBEFFECT" pool object and has no scaling.
 * Init must run before Play, which uses the skin. The clip's finish callback sets isDone and hides
 * the skin, and Destroy hands the object back to the pool before the base destroys the container.
 */
using DorteRia;
using UnityEngine;
using UnityEngine.Events;

public class BonusBombEffect : GameEffectBase
{
    PoolItemContainer _poolItem;
    GameObject _goSkin;

    public override void Destroy()
    {
        // When Init never ran, or Destroy already ran, there is nothing to release and only the
        // base cleanup happens.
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

        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("BONUSBOMBEFFECT");
        _goSkin = _poolItem.GetItem();
        _goSkin.transform.SetParent(_goContainer.transform, false);

        SetDisplayLayer();
    }

    public override void SetDisplayLayer()
    {
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(this._goContainer);
    }

    public override void Play()
    {
        var animator = _goSkin.GetComponent<Animator>();
        DorteRiaAnimationManager.PlayMecanim(animator, "ANI_BombPopEff", OnEffectComplete);

        Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_BOMB_POP);
    }

    public override void UpdateMe(float delta_)
    {

    }

    void OnEffectComplete()
    {
        this.isDone = true;
        _goSkin.SetActive(false);
    }

}
