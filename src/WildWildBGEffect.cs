/*
 * Plays a pooled "WILDWILDBG" Animator as an outer board effect. Init attaches the pooled object
 * to the container, registers the container with the display manager and pushes the skin back in
 * z. Play runs the "PLAY" mecanim state; when it finishes, the effect is marked done and hidden.
 * Destroy then returns the pooled object.
 */
using UnityEngine;
using DorteRia;
using UnityEngine.Events;

public class WildWildBGEffect : GameEffectBase
{
    protected PoolItemContainer _poolItem;
    private GameObject _goSkin;

    public WildWildBGEffect()
    {
    }

    public override void Destroy()
    {
        if(_poolItem != null)
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
            _goSkin = null;
        }
        base.Destroy();
    }

    //#. Setting
    public override void Init(Vector2 pos_)
    {
        base.Init(pos_);

        _poolItem = IngameObjectPoolManager.Instance.GetItem("WILDWILDBG");

        _goSkin = _poolItem.GetItem();
        // Passing false keeps the pooled object's local transform relative to the container
        // instead of its world position.
        _goSkin.transform.SetParent(_goContainer.transform, false);

        SetDisplayLayer();

        Vector3 lpos = _goSkin.transform.localPosition;
        // The offset is relative to the pooled object's own local z, shifting it 900 units back.
        lpos.z = lpos.z - 900.0f;
        _goSkin.transform.localPosition = lpos;
    }
    public override void SetDisplayLayer()
    {
        GameBoardDisplayManager.Instance.AddOuterEffect(_goContainer);
    }
    public override void Play()
    {
        Animator anim = _goSkin.GetComponent<Animator>();
        DorteRiaAnimationManager.PlayMecanim(anim, "PLAY", OnEffectComplete);
    }

    public override void UpdateMe(float delta_)
    {
    }

    private void OnEffectComplete()
    {
        isDone = true;

        // The object is only hidden here; it goes back to the pool in Destroy.
        _goSkin.SetActive(false);
    }
}
