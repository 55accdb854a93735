using DorteRia;
using UnityEngine;

/// <summary>
/// Plays a colour-specific particle object on the outer display layer for one second of game time.
/// The colour passed to the constructor chooses the pool entry in Init. Play starts the particles
/// and the timer, UpdateMe marks the effect done and hides the object when the timer runs out, and
/// Destroy returns the object to the pool.
/// </summary>
public class NormalPopEffect : GameEffectBase
{
    PoolItemContainer _poolItem = null;
    GameObject _goSkin = null;

    int _intColor = 0;

    float _fTimer = 0f;

    public NormalPopEffect(int color_)
    {
        _intColor = color_;
    }

    public override void Destroy()
    {
        SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);

        base.Destroy();
    }

    public override void Init(Vector2 pos_)
    {
        base.Init(pos_);

        // The pool key is built from the colour, e.g. colour 3 gives "NEWPOP_3".
        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("NEWPOP_" + _intColor);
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
        ParticleSystem particlesystem = _goSkin.GetComponent<ParticleSystem>();

        // The one-second lifetime is fixed here and does not depend on how long the particle
        // system runs.
        _fTimer = 1f;

        particlesystem.Play();
    }

    public override void UpdateMe(float delta_)
    {
        _fTimer -= delta_;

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
