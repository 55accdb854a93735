/*
 * Flies one colour-bomb effect from a start point to a target block. On landing it swaps the
 * target for a newly allocated block of the given type and colour in the same cell. Ignite starts
 * the tween at once and UpdateMe does nothing; the tween's completion callback does the swap and
 * marks the skill done. The replacement is exposed through newblock so the launching skill can run
 * its drop check.
 */
using UnityEngine;
using DorteRia;
using DG.Tweening;

public class ColorBombProjectile : GameSkillBase
{
	Vector2 _origin;
	BlockBase _target;
	E_Blocktype _combinedtype;
	int _intColor;
	PoolItemContainer _poolItem;
	GameObject _effect;
	BlockBase _newblock;

	public BlockBase newblock
	{
		get{ return _newblock;}
	}

	public ColorBombProjectile(Board board_) : base(board_)
	{
	}

	public void SetSkill(Vector2 origin_, BlockBase target_, E_Blocktype combinedtype_, int color_)
	{
		_origin = origin_;
		_target = target_;
		_combinedtype = combinedtype_;
		_intColor = color_;
	}

	public override void Destroy()
	{
		if (_poolItem == null)
			return;
		SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
		_poolItem = null;
		_effect = null; 
	}

	public override void Ignite()
	{
		isIgnited = true;
		ThrowColorBomb();
	}

	public override void UpdateMe(float delta_)
	{
	}

	void ThrowColorBomb()
	{
		// The animation name is the base name plus a colour suffix for colour values 1 to 6, and
		// any other value leaves the base name alone. GOAL2 is appended when the animation is
		// played.
		string _ani = "BRINGDOWN";
		switch (_intColor) {
		case 1:
			_ani += "_RED";
			break;
		case 2:
			_ani += "_YELLOW";
			break;
		case 3:
			_ani += "_GREEN";
			break;
		case 4:
			_ani += "_MAGENTA";
			break;
		case 5:
			_ani += "_NAVY";
			break;
		case 6:
			_ani += "_BLUE";
			break;
		}



		// Holds a reservation on the target for the whole flight. ChangeTarget gives it back on
		// landing.
		_target.countTargeted ++;

		_poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("BRINGDOWN");
		_effect = _poolItem.GetItem();
		Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_effect);
		_effect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, _ani + "GOAL2", true);
		_effect.transform.localPosition = _origin;
		// Both axes tween over the same second with the same ease, so the callback on the X tween
		// alone marks arrival.
		_effect.transform.DOLocalMoveX(_target.x, 1.0f).SetEase(Ease.OutCirc).onComplete = OnThrowComplete;
		_effect.transform.DOLocalMoveY(_target.y, 1.0f).SetEase(Ease.OutCirc);
	}

	void OnThrowComplete()
	{
		// If Destroy has already released the effect, the swap is skipped and the skill is not
		// marked done.
		if (_poolItem == null)
			return;
		SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
		_poolItem = null;
		_effect = null;

		ChangeTarget ();
		isDone = true;
	}

	void ChangeTarget()
	{
		_target.countTargeted--;

		BlockLayeredBase _layer = null;
		// The layer overlay is lifted off the old block before it is detached and put back on the
		// new block, so the overlay carries over.
		if (_target.IsLayered()) {
			_layer = _target.layered;
			_target.layered = null;
			_layer.DetachFromBlock();
		}


		BoardCell _bc = _target.boardcell;
		_bc.DetachBlock();
		_target.DetachFromBoardCell();
		_target.SetReadyToDispose();

		GameBoardObjectParameter _param = new GameBoardObjectParameter(null);
		_param.C = _intColor;

		_newblock = Singleton<GameBoardManager>.Instance.AllocBlock(_combinedtype, _param);
		_bc.AttachBlock(_newblock);
		_newblock.AssignBoardCell(_bc);
		_newblock.x = _target.x;
		_newblock.y = _target.y;

		if (_layer != null) {
			_newblock.AttachBlockLayered(_layer);
		}

		Singleton<GameEffectManager>.Instance.AddColorBombPopEffect(_target.x, _target.y);


	}








}
