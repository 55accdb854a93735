/*
 * Plays a pooled bomb-pop animation and sound at a board position. Init borrows a "BOMBEFFECT"
 * object from the in-game pool, parents it under the base container and puts the container on the
 * outer-effect layer. Play then starts the clip with OnEffectComplete as its finish callback,
 * which sets isDone and hides the skin. Destroy returns the object to the pool before the base
 * destroys the container.
 */
using UnityEngine;

using DorteRia;
using UnityEngine.Events;

//폭발 효과
public class BombEffect : GameEffectBase
{
    PoolItemContainer _poolItem;
	GameObject _goSkin;

    public override void Destroy()
    {
        if ( _poolItem != null)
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

		_poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("BOMBEFFECT");
		_goSkin = _poolItem.GetItem();
		// Passing false keeps the skin's local transform, so it sits at the container's position
		// rather than keeping its world position.
		_goSkin.transform.SetParent( _goContainer.transform, false );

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
		_goSkin.SetActive( false );
    }

    public void SetScale(float scale_)
    {
        // Before Init, or after Destroy, there is no skin, so the call does nothing.
        if (_goSkin != null)
        {
            _goSkin.transform.localScale = new Vector3(scale_, scale_, scale_);
        }
    }

}
