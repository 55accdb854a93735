/*
 * Runs the visual effects on the game board. Each Add method builds an effect, places it with Init
 * at a board-local position, starts it with Play and keeps it in a list that UpdateMe ticks.
 * UpdateMe first advances every effect and collects the finished ones, then removes and destroys
 * them, so no list changes while it is being indexed. Init must run once before any other call,
 * because the lists stay null until then. ShakeBoard shakes the board container with a DOTween
 * tween whose strength grows while shakes overlap, and returns the board to a fixed rest position
 * when a shake ends or is replaced.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class GameEffectManager : DorteRia.Singleton<GameEffectManager>
{
    /// <summary>
    /// Guards Init so a second call does not replace the lists and lose the effects already in
    /// them.
    /// </summary>
    bool _bInited = false;
    /// <summary>
    /// Effects counted by IsStable; UpdateMe ticks them and hands finished ones to
    /// _listEffectsToDispose.
    /// </summary>
    List<GameEffectBase> _listEffects = null;
    /// <summary>
    /// The two staging lists are filled only inside UpdateMe and emptied before it returns, so they
    /// are normally empty between calls.
    /// </summary>
    List<GameEffectBase> _listEffectsToDispose = null;
    /// <summary>
    /// Every Add method in this class puts its effect here, so these effects never affect IsStable.
    /// </summary>
    List<GameEffectBase> _listIndependentEffects = null;
    List<GameEffectBase> _listIndependentEffectsToDispose = null;

    /// <summary>
    /// The running board shake, or null when none is running; kept so a new shake can kill the old
    /// one.
    /// </summary>
    Tweener _tweener = null;

    /// <summary>
    /// Number of shakes started since the board last came to rest; it multiplies the shake
    /// strength.
    /// </summary>
    int _tweenerCount = 0;

    public void Init()
    {
        // Repeat calls return at once and keep the existing effects.
        if(_bInited == true)
        {
            return;
        }

        _bInited = true;

        _listEffects = new List<GameEffectBase>();
        _listEffectsToDispose = new List<GameEffectBase>();

        _listIndependentEffects = new List<GameEffectBase>();
        _listIndependentEffectsToDispose = new List<GameEffectBase>();
    }

    public void Clear()
    {
        // Before Init the lists are null, so there is nothing to destroy.
        if(_bInited == false)
        {
            return;
        }

        // Destroys every effect, finished or not, which for the effect types here returns their
        // pooled objects; the board shake tween is left running.
        foreach(GameEffectBase item in _listEffects)
        {
            item.Destroy();
        }
        _listEffects.Clear();

        // The staging lists are cleared too, so no entry survives to be destroyed again by the
        // next UpdateMe.
        foreach(GameEffectBase item in _listEffectsToDispose)
        {
            item.Destroy();
        }
        _listEffectsToDispose.Clear();

        foreach(GameEffectBase item in _listIndependentEffects)
        {
            item.Destroy();
        }
        _listIndependentEffects.Clear();

        foreach(GameEffectBase item in _listIndependentEffectsToDispose)
        {
            item.Destroy();
        }
        _listIndependentEffectsToDispose.Clear();
    }

    /// <summary>
    /// Has no Init guard: the lists must exist before the first call.
    /// </summary>
    public void UpdateMe(float delta_)
    {
        int i = 0;
        // Count is read once before the loop. Each effect is updated once per call and, if done,
        // staged exactly once, because the staging list is emptied at the end of the same call.
        int iLen = _listEffects.Count;

        GameEffectBase item;

        for(i = 0; i < iLen; i++)
        {
            item = _listEffects[i];
            item.UpdateMe(delta_);

            // A finished effect is not removed here: removing at index i would shift later items
            // down, and the loop would skip one and run past the shortened list.
            if(item.isDone == true)
            {
                _listEffectsToDispose.Add(item);
            }
        }

        i = 0;
        iLen = _listIndependentEffects.Count;
        for(i = 0; i < iLen; i++)
        {
            item = _listIndependentEffects[i];
            item.UpdateMe(delta_);

            if(item.isDone == true)
            {
                _listIndependentEffectsToDispose.Add(item);
            }
        }

        // Second phase. Example: with 3 effects where the middle one finishes, the tick loop
        // visits all 3, then this loop removes and destroys the middle one, leaving 2 for the next
        // frame.
        i = 0;
        iLen = _listEffectsToDispose.Count;
        for(i = 0; i < iLen; i++)
        {
            item = _listEffectsToDispose[i];
            _listEffects.Remove(item);
            item.Destroy();
        }
        // Emptied so the same effects are not destroyed again on the next call.
        _listEffectsToDispose.Clear();

        i = 0;
        iLen = _listIndependentEffectsToDispose.Count;
        for(i = 0; i < iLen; i++)
        {
            item = _listIndependentEffectsToDispose[i];
            _listIndependentEffects.Remove(item);
            item.Destroy();
        }
        _listIndependentEffectsToDispose.Clear();
    }

    /// <summary>
    /// Add Normal Pop effect
    /// </summary>
    public void AddNormalPopEffect(float localx_, float localy_, int color_)
    {
        // Init must come before Play, because Play uses the object that Init fetched; the effect
        // joins the list only after it has started.
        NormalPopEffect item = new NormalPopEffect(color_);
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add Vertical bomb effect
    /// </summary>
    public void AddVerticalEffect(float localx_, float localy_)
    {
        VerticalEffect item = new VerticalEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);

        // Line effects also shake the board at the default strength, and this stacks with any
        // shake still running.
        ShakeBoard();
    }

    /// <summary>
    /// Add Horizontal bomb effect
    /// </summary>
    public void AddHorizontalEffect(float localx_, float localy_)
    {
        HorizontalEffect item = new HorizontalEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);

        ShakeBoard();
    }

    public void AddPlaneFinalPopEffect(float localx_, float localy_)
    {
        PlanePopEffect item = new PlanePopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    public void AddPlaneTakeOffEffect(float localx_, float localy_, bool isbig = false)
    {
        // isbig selects the larger take-off animation in Play.
        PlaneTakeOffEffect item = new PlaneTakeOffEffect(isbig);
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    public void AddSpecialBlockMergeEffect(float localx_, float localy_)
    {
        SpecialBlockMergeEffect item = new SpecialBlockMergeEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add wild target disapper
    /// </summary>
    public void AddWildTargetPopEffect(float localx_, float localy_)
    {
        WildTargetPopEffect item = new WildTargetPopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add wild origin disapper
    /// </summary>
    public void AddWildOriginPopEffect(float localx_, float localy_)
    {
        WildOriginPopEffect item = new WildOriginPopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add wild and wild merge effect
    /// </summary>
    public void AddWildWildBGEffect(float localx_, float localy_)
    {
        WildWildBGEffect item = new WildWildBGEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add HiddenTile Pop effect
    /// </summary>
    public void AddHiddenTilePopEffect(float localx_, float localy_)
    {
        HiddenTilePopEffect item = new HiddenTilePopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add Rope Layered Pop effect
    /// </summary>
    public void AddRopeLayeredPopEffect(float localx_, float localy_)
    {
        RopeLayeredPopEffect item = new RopeLayeredPopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add Jelly Pop effect
    /// </summary>
    public void AddJellyPopEffect(float localx_, float localy_)
    {
        JellyPopEffect item = new JellyPopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add Cushion Pop effect
    /// </summary>
    public void AddShieldPopEffect(float localx_, float localy_)
    {
        ShieldPopEffect item = new ShieldPopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add ColorBomb Pop effect
    /// </summary>
    public void AddColorBombPopEffect(float localx_, float localy_)
    {
        ColorBombPopEffect item = new ColorBombPopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add WoodBox Pop effect
    /// </summary>
    public void AddWoodBoxPopEffect(float localx_, float localy_, int health_)
    {
        WoodBoxPopEffect item = new WoodBoxPopEffect(health_);
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add Ice pop effect
    /// </summary>
    public void AddIcePopEffect(float localx_, float localy_)
    {
        IcePopEffect item = new IcePopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    public void AddScissorStartEffect(float localx_, float localy_)
    {
        ScissorStartEffect item = new ScissorStartEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Add Scissor Pop effect
    /// </summary>
    public void AddScissorPopEffect(float localx_, float localy_)
    {
        ScissorPopEffect item = new ScissorPopEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    public void AddBombEffect(float localx_, float localy_, float scale_ = 1.0f)
    {
        BombEffect item = new BombEffect();
        item.Init(new Vector2(localx_, localy_));
        // Scale is applied between Init and Play; scale_ defaults to 1.
        item.SetScale(scale_);
        item.Play();
        _listIndependentEffects.Add(item);

        ShakeBoard();
    }

    /// <summary>
    /// Add Bonus Bomb effect
    /// </summary>
    public void AddBonusBombEffect(float localx_, float localy_)
    {
        BonusBombEffect item = new BonusBombEffect();
        item.Init(new Vector2(localx_, localy_));
        item.Play();
        _listIndependentEffects.Add(item);
    }

    /// <summary>
    /// Returns true only when _listEffects is empty. Effects from the Add methods here are kept in
    /// the independent list and are not counted.
    /// </summary>
    public bool IsStable()
    {
        if(_listEffects.Count == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// shake board
    /// </summary>
    public void ShakeBoard(bool resetshake = false, float strenth_ = 5.0f)
    {
        // A new shake replaces a running one. DOTween's Kill does not fire onComplete by default,
        // so the board is reset here by hand; otherwise it would stay wherever the killed shake
        // left it.
        if(_tweener != null)
        {
            _tweener.Kill();
            _tweener = null;
            ResetShakedBoard();
        }

        // resetshake starts the count over, so the next strength equals strenth_ alone.
        if (resetshake)
        {
            _tweenerCount = 0;
        }
        _tweenerCount++;

        // Strength grows with each overlapping shake and is capped at 30. Example with the default
        // 5: the first shake is 5, a second before the first ends is 10, then 15, and the sixth
        // and later stay at 30.
        float strenth = strenth_ * _tweenerCount;
        strenth = Mathf.Min(strenth, 30.0f);

        GameObject item = GameEngine.BOARD_CONTAINER;
        // One-second shake of the container's position with vibrato 30 and randomness 90.
        _tweener = item.transform.DOShakePosition(1f, strenth, 30, 90);
        _tweener.onComplete = OnShakeComplete;
    }

    /// <summary>
    /// A shake that runs to its end sets the count back to zero, so the next shake starts at base
    /// strength.
    /// </summary>
    private void OnShakeComplete()
    {
        _tweenerCount = 0;
        _tweener = null;
        ResetShakedBoard();
    }

    void ResetShakedBoard()
    {
        // Rest position: each axis is the sum of the two configured offsets, and z is 0. The kill
        // path and the completion path both return the board here.
        GameEngine.BOARD_CONTAINER.transform.localPosition = new Vector3(GameEngineConfig.BOARD_POSITION_OFFSET_X + GameEngineConfig.GAMEBOARD_POSITION_OFFSET_X, GameEngineConfig.BOARD_POSITION_OFFSET_Y + GameEngineConfig.GAMEBOARD_POSITION_OFFSET_Y, 0f);
    }

}
