/*
 * Shows a pooled "COLORBOMBPOP" object and ends it on a timer rather than an animation callback.
 * Play sets one second, and each UpdateMe subtracts the frame delta until the timer reaches zero,
 * then marks the effect done and hides it. If UpdateMe runs before Play, the timer starts at 0, so
 * the effect completes on the first update.
 */
using DorteRia;
using UnityEngine;
using UnityEngine.Events;
//컬러 블럭 폭발 효과
public class ColorBombPopEffect : GameEffectBase
{
	PoolItemContainer _poolItem;
	GameObject _goSkin;

	float _fTimer;

    public override void Destroy(){
		SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
        base.Destroy();
	}

	public override void Init( Vector2 pos_ )
    {
        base.Init( pos_ );
		_poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("COLORBOMBPOP");
		_goSkin = _poolItem.GetItem();
		_goSkin.transform.SetParent( _goContainer.transform,false );
		SetDisplayLayer();
	}

    public override void SetDisplayLayer()
    {
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(this._goContainer);
    }

    public override void Play()
    {
        _fTimer = 1f;
    }

    public override void UpdateMe(float delta_)
    {
		_fTimer -= delta_;

		if( _fTimer <= 0 ){
			OnEffectComplete();
		}
    }

    void OnEffectComplete()
    {
        this.isDone = true;
		_goSkin.SetActive( false );
    }
}
