/*
 * Shows the "CUSIONPOP" pooled object on the outer display layer for one second of game time and
 * plays its sound when it starts. UpdateMe counts the timer down, then marks the effect done and
 * hides the object, and Destroy returns the object to the pool.
 */
using DorteRia;
using UnityEngine;

public class ShieldPopEffect : GameEffectBase
{
    PoolItemContainer _poolItem = null;
    GameObject _goSkin = null;

    float _fTimer = 0f;

    public override void Destroy()
    {
        SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);

        base.Destroy();
    }

    public override void Init(Vector2 pos_)
    {
        base.Init(pos_);

        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("CUSIONPOP");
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
        _fTimer = 1f;

        Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.OBSTACLE_CUSION_POP);
    }

    public override void UpdateMe(float delta_)
    {
        _fTimer -= delta_;

        // When GameEffectManager runs this effect, it destroys it in the same UpdateMe pass that
        // set isDone, so this branch runs only once.
        if(_fTimer <= 0f)
        {
            OnEffectComplete();
        }
    }

    void OnEffectComplete()
    {
        isDone = true;
        _goSkin.SetActive(false);
    }
}
