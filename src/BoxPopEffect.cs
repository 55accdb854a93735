/*
 * Shows a box-pop animation from a fresh copy of the "eff_boxpop" resource instead of a pooled
 * object, so Destroy detaches and destroys that copy before the base destroys the container. Play
 * runs the clip with no sound, and the clip's finish callback sets isDone and hides the skin. Init
 * must run before Play or Destroy.
 */
using UnityEngine;

using DorteRia;
using UnityEngine.Events;

//박스 폭발 효과
public class BoxPopEffect : GameEffectBase
{
	GameObject _goSkin;

    public override void  Destroy(){
		_goSkin.transform.SetParent( null );
		Object.Destroy( _goSkin );
		_goSkin = null;
        base.Destroy();
	}

	public override void Init( Vector2 pos_ )
    {
        base.Init( pos_ );
		_goSkin = (GameObject)GameObject.Instantiate( SingletonForGameObject<ResourceManager>.Instance.GetByStr("eff_boxpop") );
		_goSkin.transform.SetParent( _goContainer.transform,false );
		SetDisplayLayer();
	}

    public override void SetDisplayLayer()
    {
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(this._goContainer);
    }

    public override void Play()
    {
        var animator = _goSkin.GetComponent<Animator>();
        DorteRiaAnimationManager.PlayMecanim(animator, "eff_boxpop", OnEffectComplete);
    }

    public override void UpdateMe(float delta_)
    {
        
    }

    void OnEffectComplete()
    {
        this.isDone = true;
		_goSkin.SetActive( false );
    }
}
