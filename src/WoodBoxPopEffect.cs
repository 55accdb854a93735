/*
 * Shows a wood box breaking. Init picks the chain-pop or wood-pop pooled visual, based on the
 * health given to the constructor, and registers it on the outer effect layer. Play starts a fixed
 * 1s timer and plays the pop sound. UpdateMe marks the effect done and hides it when the timer
 * runs out.
 */
using UnityEngine;
using DorteRia;

public class WoodBoxPopEffect : GameEffectBase
{
    private PoolItemContainer _poolItem;
    private GameObject _goSkin;

    private float _fTimer;
    private bool _bChainPop;

    public WoodBoxPopEffect(int health_)
    {
        // A health of 3 or more selects the chain-pop visual; for example, 2 selects the wood pop.
        if(health_ >= 3) _bChainPop = true;
    }

    public override void Destroy()
    {
        // The release has no null check, so Init must have run before Destroy.
        SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
        base.Destroy();
    }

    //#. Setting
    public override void Init(Vector2 pos_)
    {
        base.Init(pos_);

        if(_bChainPop)
        {
            _poolItem = IngameObjectPoolManager.Instance.GetItem("WOODBOX_CHAINPOP");
        }
        else
        {
            _poolItem = IngameObjectPoolManager.Instance.GetItem("WOODBOX_WOODPOP");
        }
        _goSkin = _poolItem.GetItem();
        _goSkin.transform.SetParent(_goContainer.transform, false);

        SetDisplayLayer();
    }
    public override void SetDisplayLayer()
    {
        GameBoardDisplayManager.Instance.AddOuterEffect(_goContainer);
    }
    public override void Play()
    {
        _fTimer = 1.0f;
        Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.OBSTACLE_WOODBOX_POP, 0);
    }

    public override void UpdateMe(float delta_)
    {
        _fTimer -= delta_;
        // The finish depends only on this timer, not on the visual's animation length.
        if(_fTimer <= 0.0f)
        {
            OnEffectComplete();
        }
    }

    private void OnEffectComplete()
    {
        isDone = true;

        _goSkin.SetActive(false);
    }
}
