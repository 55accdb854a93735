/*
 * Flies a pooled laser effect from an origin point to one target block over 0.4 seconds, then hits
 * that block. It pops the block, and if the block's health reaches zero, replaces it with a new
 * block of the combined type; carpet spreads when enabled. UpdateMe does nothing: the tween's
 * completion callback does the work and marks the skill done, so the manager removes it on its
 * next update.
 */
using DorteRia;
using DG.Tweening;
using UnityEngine;

public class SkillWildCombinationProjectile : GameSkillBase
{
	private Vector2 _origin;
	private BlockBase _target;
	private E_Blocktype _combinedtype;
    public bool IsCarpet;
	// Effect
	private PoolItemContainer _itemLaser;
	private GameObject _effect;
    // Block
    private BlockBase _newblock;
    public SkillWildCombinationProjectile(Board board_) : base(board_)
    {
    }
	public void SetSkill(Vector2 origin_, BlockBase target_, E_Blocktype combinedtype_, bool iscarpet_)
	{
		_origin = origin_;
		_target = target_;
        _combinedtype = combinedtype_;
        IsCarpet = iscarpet_;
    }
    public override void Destroy()
    {
		if (_itemLaser != null)
		{
			SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_itemLaser);
			_itemLaser = null;
		}
		_effect = null;
	}

    public override void Ignite()
    {
		isIgnited = true;

		ThrowBoomerang();
    }

    public override void UpdateMe(float delta_)
    {
		
    }

	private void ThrowBoomerang()
	{
		_itemLaser = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILDTARGETLASER");
		_effect = _itemLaser.GetItem();
		Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_effect);
		_effect.transform.localPosition = new Vector2(_origin.x, _origin.y);

		// Only the X tween carries the completion callback; both tweens share duration and easing,
		// so they end together.
		_effect.transform.DOLocalMoveX(_target.x, 0.4f)
			.SetEase(Ease.OutCirc).onComplete = OnThrowComplete;
		_effect.transform.DOLocalMoveY(_target.y, 0.4f)
			.SetEase(Ease.OutCirc);

		Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_WILD_TARGETING, 0);
	}

	private void OnThrowComplete()
	{
		if (_itemLaser != null)
		{
			SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_itemLaser);
			_itemLaser = null;
		}
		_effect = null;

		HandleTarget();
		isDone = true;
	}

	private void HandleTarget()
	{
		BoardCell cell = _target.boardcell;
		// A target already removed from the board is skipped, and no carpet is applied.
		if (cell == null) return;
		if (cell.IsPoppable())
		{
			cell.block.SetPopByETC();
			// Checks the cell's current block after the pop; only a block with no health left is
			// replaced.
			if (cell.block.health == 0)
            {
                ChangeTarget();
            }
        }
        if (IsCarpet && cell.IsCarpetable())
        {
            cell.tile.SetCarpet();
        }
    }

    private void ChangeTarget()
    {
        BoardCell cell = _target.boardcell;
        cell.DetachBlock();
        _target.DetachFromBoardCell();
        _target.SetReadyToDispose();
        _newblock = Singleton<GameBoardManager>.Instance.AllocBlock(_combinedtype, null);
        cell.AttachBlock(_newblock);
        _newblock.AssignBoardCell(cell);
        // The new block takes the old block's position, so it appears where the target was.
        _newblock.x = _target.x;
        _newblock.y = _target.y;
        _newblock.PlayCountdownAnimaiton();
    }
}
