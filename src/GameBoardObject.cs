/*
 * Base state for board objects. Position, scale and visibility are kept in fields and copied onto
 * the skin GameObject when one exists, so values set before the skin is created are stored but not
 * applied by these setters. Subclasses supply destruction, parameters, skin creation and per-frame
 * updates. AbstractBlockObject adds block data such as type, color, direction and health.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public abstract class AbstractGameBoardObject {
	public	BoardCell					boardcell;
	public	BoardCell					lastboardcell;

	protected PoolItemContainer			_poolItem;
	protected GameObject				_goSkin;
	protected Spine.Unity.SkeletonAnimation _skeletonSkin;
	protected Animator					_aniSkin;
	protected bool						_bIsAnimationControlledBySpine;

	protected float						_fScale = 1.0f;
	protected float						_fx;
	protected float						_fy;
	protected float						_fz;
	protected float						_fAlpha = 1.0f;
	protected bool						_bVisible = true;

	protected	AbstractGameBoardObject() {
	}

	public abstract void Destroy();
	public abstract void SetParam( GameBoardObjectParameter param_ );
	public abstract void SetSkin();
	public virtual GameObject Skin {
		get {return _goSkin;}
	}
	public abstract string GetSkinName();
	public abstract void UpdateMe( float delta );

	/// <summary>
	/// Only x and y of localScale change; z keeps its current value.
	/// </summary>
	public virtual float Scale {
		get {	return _fScale;	}
		set {
			_fScale = value;
			if ( _goSkin == null ) return;

			Vector3	scale = _goSkin.transform.localScale;
			scale.x = scale.y = _fScale;
			_goSkin.transform.localScale = scale;
		}
	}

	public void SetScale( float value ) {
		this.Scale = value;
	}

	public float GetScale() {
		return this.Scale;
	}

	/// <summary>
	/// Only stores the value; nothing here applies it to the skin.
	/// </summary>
	public virtual float Alpha {
		get {	return _fAlpha;		}
		set {	_fAlpha = value;	}
	}

	/// <summary>
	/// Stores the flag even without a skin, then turns the skin GameObject on or off to match.
	/// </summary>
	public virtual bool visible {
		set {
			_bVisible = value;
			if ( _goSkin == null ) return;

			_goSkin.SetActive( value );
		}
		get {	return _bVisible;	}
	}

	public void SetX( float value ) {
		this.x = value;
	}

	public float GetX() {
		return this.x;
	}

	public void SetY( float value ) {
		this.y = value;
	}

	public float GetY() {
		return this.y;
	}

	public virtual float x {
		get {	return _fx;		}
		set {
			_fx = value;
			if ( _goSkin == null ) return;

			Vector3	position = _goSkin.transform.localPosition;
			position.x = _fx;
			_goSkin.transform.localPosition = position;
		}
	}

	public virtual float y {
		get {	return _fy;		}
		set {
			_fy = value;
			if ( _goSkin == null ) return;

			Vector3 position = _goSkin.transform.localPosition;
			position.y = _fy;
			_goSkin.transform.localPosition = position;
		}
	}

	/// <summary>
	/// The stored value is the result of CalculateZOrder, so the getter returns the adjusted depth
	/// rather than the value passed in.
	/// </summary>
	public virtual float z {
		get {	return _fz;		}
		set {
			_fz = CalculateZOrder( value );
			if ( _goSkin == null ) return;

			Vector3 position = _goSkin.transform.localPosition;
			position.z = _fz;
			_goSkin.transform.localPosition = position;
		}
	}

	/// <summary>
	/// Identity by default, so setting z to 3 stores 3; subclasses may override it to map depth.
	/// </summary>
	public virtual float CalculateZOrder( float value_ ) {
		return value_;
	}

	/// <summary>
	/// Reads the skin's transform, so it needs a skin created by SetSkin.
	/// </summary>
	public UnityEngine.Vector3 GetWorldPosition() {
		return _goSkin.transform.position;
	}
}

public abstract class AbstractBlockObject : AbstractGameBoardObject
{
	public	E_Blocktype			type;
	public	int					color;
	public	int					direction;
	public	int					distance;
	public	int					health = 1;
	protected BlockPropertyBase	_property;

	protected	AbstractBlockObject() {
	}
}
