/*
 * Base for board effects: the constructor creates the container each subclass parents its skin
 * under. Init positions the container, Destroy destroys it, and isDone reports completion.
 */
using UnityEngine;

//실제 게임 이펙트
public abstract class GameEffectBase
{
	protected GameObject _goContainer;

	public bool isDone;

    public GameEffectBase() {
		_goContainer = new GameObject();
	}

	public abstract void SetDisplayLayer();

	public virtual void Destroy(){
		_goContainer.transform.SetParent( null );
		Object.Destroy( _goContainer );
	}

	public abstract void Play();

	public virtual void Init( Vector2 pos_ ){
		_goContainer.transform.localPosition = pos_;
	}

	public abstract void UpdateMe( float delta_ );
}
