/*
 * Defines the ordinary coloured block. SetParam replaces colour 0 with a colour from the game
 * state's drop table, and with Spine the colour selects the skeleton's skin. RefreshSkin swaps in
 * a fresh pooled display object, moves the completion callback from the old object to the new one
 * and places the block at its cell. When a pop leaves no health, an extra pop effect in the
 * block's colour is added at its position.
 */
using DorteRia;
using UnityEngine;

public class NormalBlock : BlockBase
{
    public NormalBlock()
    {
        type = E_Blocktype.NORMAL;
        _property = Properties.NORMAL_BLOCK;

        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetParam(GameBoardObjectParameter param_)
    {
        base.SetParam(param_);

        if (color == 0)
        {
            // NOTE
            // change block color
            color = SingletonForGameObject<GameState>.Instance.PickColorFromDropTable();
        }
    }

    public override void SetSkin()
    {
        base.SetSkin();

        if (_bIsAnimationControlledBySpine == true && _skeletonSkin != null)
        {
            // With Spine, the colour picks the skeleton skin by name; e.g. colour 4 selects
            // block_magenta.
            _skeletonSkin.skeleton.SetSkin(GetSubSkinName());

            PlayIdleAnimation();
        }
    }

    private string GetSubSkinName()
    {
        switch (color)
        {
            case 1: return "block_red";
            case 2: return "block_yellow";
            case 3: return "block_green";
            case 4: return "block_magenta";
            case 5: return "block_navy";
            case 6: return "block_blue";
            // Colours outside 1 to 6 fall back to the red skin.
            default: return "block_red";
        }
    }

    public override void RefreshSkin()
    {
        // The old object is unhooked from its completion callback before it goes back to the pool,
        // so a returned object no longer calls into this block.
        if (_goSkin != null)
        {
            if (_bIsAnimationControlledBySpine == true)
            {
                if (_skeletonSkin != null)
                {
                    _skeletonSkin.enabled = true;
                    _skeletonSkin.AnimationState.Complete -= OnAnimationCompleteForSpine;
                    _skeletonSkin = null;
                }
            }
            else
            {
                if (_aniSkin != null)
                {
                    DorteRiaAnimationManager.RemovePersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
                    _aniSkin = null;
                }
            }

            if (_poolItem != null)
            {
                SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
                _poolItem = null;
                _goSkin = null;
            }
        }

        // The skin name is the property's base name whatever the colour, so with Spine the colour
        // is applied afterwards through the skeleton skin.
        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem(GetSkinName());

        _goSkin = _poolItem.GetItem();

        Singleton<GameBoardDisplayManager>.Instance.AddBlockObject(_goSkin);

        if (_bIsAnimationControlledBySpine == true)
        {
            _skeletonSkin = _goSkin.GetComponent<Spine.Unity.SkeletonAnimation>();
            _skeletonSkin.AnimationState.Complete += OnAnimationCompleteForSpine;

            _skeletonSkin.skeleton.SetSkin(GetSubSkinName());
        }
        else
        {
            _aniSkin = _goSkin.GetComponent<Animator>();
            DorteRiaAnimationManager.AddPersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
        }

        PlayIdleAnimation();

        x = boardcell.displayX;
        y = boardcell.displayY;
        // Depth is the row times OFFSET_ROW_Z, so blocks are layered by row.
        z = boardcell.Row * GameEngineConfig.OFFSET_ROW_Z;
    }

    public override string GetSkinName()
    {
        return _property.skinnamebase;
    }

    protected override void PlayExternalPopAnimation()
    {
        // The extra effect is shown only when the pop leaves no health.
        if (health == 0)
        {
            Singleton<GameEffectManager>.Instance.AddNormalPopEffect(x, y, color);
        }
    }
}
