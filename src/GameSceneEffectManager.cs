/*
 * Runs every scene effect in the game screen, kept in two lists. Each Add method constructs an
 * effect, parents it under this object, calls Play, and files it as tracked or independent.
 * IsStable looks only at the tracked list, so only tracked effects make callers wait. Each frame,
 * Update ticks both lists and collects finished effects, then removes and destroys them after the
 * loops. The lists are created in Start, so Update and the Add methods need Start to have run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSceneEffectManager : DorteRia.SingletonForGameObject<GameSceneEffectManager>
{
    /// <summary>
    /// Tracked effects; while any remain, IsStable returns false.
    /// </summary>
    List<GameSceneEffectBase> _listEffects;
    List<GameSceneEffectBase> _listEffectsToDispose;
    /// <summary>
    /// Independent effects are updated and disposed the same way but never hold up IsStable.
    /// </summary>
    List<GameSceneEffectBase> _listIndependentEffects;
    List<GameSceneEffectBase> _listIndependentEffectsToDispose;

    // Use this for initialization
    void Start()
    {
        _listEffects = new List<GameSceneEffectBase>();
        _listIndependentEffects = new List<GameSceneEffectBase>();
        _listEffectsToDispose = new List<GameSceneEffectBase>();
        _listIndependentEffectsToDispose = new List<GameSceneEffectBase>();
    }

    // Update is called once per frame
    void Update()
    {
        // Finished effects are only gathered here, not removed, so the list keeps its indices
        // while the loop walks it.
        int _nLoopCount = 0;
        int _nCount = _listEffects.Count;

        while (_nLoopCount < _nCount)
        {
            GameSceneEffectBase _eff = _listEffects[_nLoopCount];
            _eff.UpdateMe(Time.deltaTime);

            if (_eff.isDone)
            {
                _listEffectsToDispose.Add(_eff);
            }

            _nLoopCount++;
        }

        _nLoopCount = 0;
        _nCount = _listIndependentEffects.Count;

        while (_nLoopCount < _nCount)
        {
            GameSceneEffectBase _eff = _listIndependentEffects[_nLoopCount];
            _eff.UpdateMe(Time.deltaTime);

            if (_eff.isDone)
            {
                _listIndependentEffectsToDispose.Add(_eff);
            }

            _nLoopCount++;
        }

        // Removal happens after both update loops; each effect leaves its list before Destroy
        // releases its pooled skin and container.
        _nLoopCount = 0;
        _nCount = _listEffectsToDispose.Count;

        while (_nLoopCount < _nCount)
        {
            GameSceneEffectBase _eff = _listEffectsToDispose[_nLoopCount];
            _listEffects.Remove(_eff);
            _eff.Destroy();
            _nLoopCount++;
        }

        _listEffectsToDispose.Clear();

        _nLoopCount = 0;
        _nCount = _listIndependentEffectsToDispose.Count;

        while (_nLoopCount < _nCount)
        {
            GameSceneEffectBase _eff = _listIndependentEffectsToDispose[_nLoopCount];
            _listIndependentEffects.Remove(_eff);
            _eff.Destroy();
            _nLoopCount++;
        }

        _listIndependentEffectsToDispose.Clear();
    }

    public void AddDefaultCollectThrow(CollectData data_, Vector3 startpos_, float rotation_ = 0.0f, float startscale_ = 1, float finishscale_ = 1)
    {
        GameSceneEffectBase _skill;
        _skill = new CollectThrowEffect(data_, startpos_, rotation_, startscale_, finishscale_);
        _skill.SetParent(this.transform);
        _skill.Play();

        // The real count drops as soon as the throw starts, while the throw effects shown here
        // lower currentcount only when their flight lands.
        data_.currentRealCount--;

        // Once the level is cleared, throws become tracked so IsStable waits for them to land;
        // before that they run without blocking.
        if (DorteRia.SingletonForGameObject<GameState>.Instance.IsCleared())
        {
            _listEffects.Add(_skill);
        }
        else
        {
            _listIndependentEffects.Add(_skill);
        }
    }

    public void AddHiddenObjectCollectThrow(CollectData data_, Vector3 startpos_, Vector2Int size_)
    {
        GameSceneEffectBase _skill;
        _skill = new HiddenObjectThrowEffect(data_, startpos_, size_);
        _skill.SetParent(this.transform);
        _skill.Play();

        data_.currentRealCount--;

        // Same tracked or independent choice as the other collect throws, based on
        // GameState.IsCleared.
        if (DorteRia.SingletonForGameObject<GameState>.Instance.IsCleared())
        {
            _listEffects.Add(_skill);
        }
        else
        {
            _listIndependentEffects.Add(_skill);
        }
    }

    public void AddSlimeBearCollectThrow(CollectData data_, Vector3 startpos_)
    {
        GameSceneEffectBase _skill;
        _skill = new SlimeBearCollectThrowEffect(data_, startpos_);
        _skill.SetParent(this.transform);
        _skill.Play();

        data_.currentRealCount--;

        if (DorteRia.SingletonForGameObject<GameState>.Instance.IsCleared())
        {
            _listEffects.Add(_skill);
        }
        else
        {
            _listIndependentEffects.Add(_skill);
        }
    }

    public void AddBringdownCollectThrow(CollectData data_, Vector3 startpos_, int color_)
    {
        GameSceneEffectBase _skill;
        _skill = new BringdownCollectThrowEffect(data_, startpos_, color_);
        _skill.SetParent(this.transform);
        _skill.Play();

        data_.currentRealCount--;

        if (DorteRia.SingletonForGameObject<GameState>.Instance.IsCleared())
        {
            _listEffects.Add(_skill);
        }
        else
        {
            _listIndependentEffects.Add(_skill);
        }
    }

    public void AddLipstickCollectThrow(CollectData data_, Vector3 startpos_, int health)
    {
        GameSceneEffectBase _skill;
        _skill = new LipstickThrowEffect(data_, startpos_, health);
        _skill.SetParent(this.transform);
        _skill.Play();

        // The lipstick throw follows the same launch-count and list rules as the other collect
        // throws.
        data_.currentRealCount--;

        if (DorteRia.SingletonForGameObject<GameState>.Instance.IsCleared())
        {
            _listEffects.Add(_skill);
        }
        else
        {
            _listIndependentEffects.Add(_skill);
        }
    }

    public void AddIceCreamCollectThrow(CollectData data_, Vector3 startpos_)
    {
        GameSceneEffectBase _skill;
        _skill = new IceCreamCollectThrowEffect(data_, startpos_);
        _skill.SetParent(this.transform);
        _skill.Play();

        data_.currentRealCount--;

        if (DorteRia.SingletonForGameObject<GameState>.Instance.IsCleared())
        {
            _listEffects.Add(_skill);
        } else
        {
            _listIndependentEffects.Add(_skill);
        }
    }

    public void AddComboToastEffect(int combocount_, bool isenginewaitforit = false)
    {
        GameSceneEffectBase _skill;
        _skill = new ComboToastEffect(combocount_);
        _skill.SetParent(this.transform);
        _skill.Play();

        // The caller decides whether the engine waits for the toast; by default it does not.
        if (isenginewaitforit)
        {
            _listEffects.Add(_skill);
        } else
        {
            _listIndependentEffects.Add(_skill);
        }
    }

    public void AddShuffleEffect()
    {
        GameSceneEffectBase _skill;
        _skill = new ShuffleEffect();
        _skill.SetParent(this.transform);
        _skill.Play();
        // A shuffle is always tracked, so IsStable stays false until its animation ends.
        _listEffects.Add(_skill);
    }

    public bool IsStable()
    {
        // Only tracked effects count here; any number of independent effects may still be playing.
        if (_listEffects.Count == 0) return true;

        return false;
    }

    public void AddRewardSpinThrow(Vector3 startpos_, float delay_, int amount_)
    {
        GameSceneEffectBase _skill;
        _skill = new RewardThrowSpinEffect(startpos_, delay_, amount_);
        _skill.SetParent(this.transform);
        _skill.Play();
        // Reward spin throws are always tracked and so delay stability.
        _listEffects.Add(_skill);
    }

    public void AddFiveMovesLeftSlateEffect()
    {
        GameSceneEffectBase _skill;
        _skill = new FiveMovesLeftSlateEffect();
        _skill.SetParent(this.transform);
        _skill.Play();
        // The five-moves slate is always independent and never delays stability.
        _listIndependentEffects.Add(_skill);
    }
}
