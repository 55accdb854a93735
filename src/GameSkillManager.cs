/*
 * Singleton that owns every running board skill. Each Add method builds one skill type, configures
 * it through its SetSkill, appends it to the active list and ignites it at once; some also trigger
 * board effects and a shake. UpdateMe advances all active skills once per frame and removes and
 * destroys those that report done. IsStable and IsLastSkill let other systems wait on the list's
 * size. Init must run before any Add or UpdateMe call, because only Init creates the two lists.
 */
using System.Collections.Generic;
using DorteRia;
using UnityEngine;

public class GameSkillManager : Singleton<GameSkillManager>
{
	/// <summary>
	/// Guards Init against running twice and Clear against running before the lists exist.
	/// </summary>
	private bool _bInited;
    private List<GameSkillBase> _listSkills;
    /// <summary>
    /// Holds skills found done during one UpdateMe pass, so they are removed after the update loop
    /// rather than while indexing the active list.
    /// </summary>
    private List<GameSkillBase> _listSkillsToDispose;

    public GameSkillManager() { }
	public void Init()
	{
		if (_bInited) return;
		_bInited = true;
        _listSkills = new List<GameSkillBase>();
        _listSkillsToDispose = new List<GameSkillBase>();
    }

	/// <summary>
	/// Destroys every active skill and empties the active list; does nothing before Init.
	/// </summary>
	public void Clear()
	{
		if (!_bInited) return;
		foreach (GameSkillBase skill in _listSkills)
		{
			skill.Destroy();
		}
		_listSkills.Clear();
	}

	/// <summary>
	/// Every Add method follows the same order: construct with the board, SetSkill, append to the
	/// active list, then Ignite. A skill added from inside another skill's update is not updated
	/// until the next frame.
	/// </summary>
	public void AddWildCombinationSkill(Board board_, BlockBase master_, BlockBase slave_)
	{
		SkillWildCombination skill = new SkillWildCombination(board_);
		skill.SetSkill(master_, slave_);
		_listSkills.Add(skill);
		skill.Ignite();
	}
    public void AddDoubleWildCombinationSkill(Board board_, BlockBase master_, BlockBase slave_)
    {
        SkillDoubleWildCombination skill = new SkillDoubleWildCombination(board_);
        skill.SetSkill(master_, slave_);
        _listSkills.Add(skill);
        skill.Ignite();
    }
    public void AddWildCombinationProjectileSkill(Board board_, Vector2 origin_, BlockBase target_, E_Blocktype specialtype, bool iscarpet_)
    {
        SkillWildCombinationProjectile skill = new SkillWildCombinationProjectile(board_);
        skill.SetSkill(origin_, target_, specialtype, iscarpet_);
        _listSkills.Add(skill);
        skill.Ignite();
    }

	/// <summary>
	/// Returns the skill so the caller can keep a reference to the running projectile.
	/// </summary>
	public ColorBombProjectile AddColorBombProjectileSkill(Board board_, Vector2 origin_, BlockBase target_, E_Blocktype type_, int color_)
	{
        ColorBombProjectile skill = new ColorBombProjectile(board_);
		skill.SetSkill(origin_, target_, type_, color_);
		_listSkills.Add(skill);
        skill.Ignite();
		return skill;
	}


    public void AddThreeByThreePlusFourByOneCombinationSkill(Board board_, BlockBase master_, BlockBase slave_)
    {
        SkillThreeByThreePlusFourByOne skill = new SkillThreeByThreePlusFourByOne(board_);
        skill.SetSkill(master_, slave_);
        _listSkills.Add(skill);
        skill.Ignite();
    }
    public void AddDoubleThreeByThreeCombinationSkill(Board board_, BlockBase master_, BlockBase slave_)
    {
        SkillDoubleThreeByThreeCombination skill = new SkillDoubleThreeByThreeCombination(board_);
        skill.SetSkill(master_, slave_);
        _listSkills.Add(skill);
        skill.Ignite();
    }
    public void AddDoubleThreeByThreeCombination2Skill(Board board_, BlockBase master_, BlockBase slave_)
    {
        SkillDoubleThreeByThreeCombination2 skill = new SkillDoubleThreeByThreeCombination2(board_);
        skill.SetSkill(master_, slave_);
        _listSkills.Add(skill);
        skill.Ignite();
    }
    public void AddDoubleFourByOneCOmbinationSkill(Board board_, BlockBase master_, BlockBase slave_)
    {
        SkillDoubleFourByOne skill = new SkillDoubleFourByOne(board_);
        skill.SetSkill(master_, slave_);
        _listSkills.Add(skill);
        skill.Ignite();
    }

    public void AddDoubleTwoByTwoCombinationSkill(Board board_, BlockBase master_, BlockBase slave_)
    {
        SkillTwoByTwoCombination skill = new SkillTwoByTwoCombination(board_);
        skill.SetSkill(master_, slave_);
        _listSkills.Add(skill);
        skill.Ignite();
    }
    public void AddTwoByTwoCombinationSkill(Board board_, BlockBase master_, BlockBase slave_)
    {
        SkillTwoByTwoOtherCombination skill = new SkillTwoByTwoOtherCombination(board_);
        skill.SetSkill(master_, slave_);
        _listSkills.Add(skill);
        skill.Ignite();
    }
    public void AddTwoByTwoCombinationProjectileSkill(Board board_, BoardCell origin_, E_Blocktype combinedtype_, bool iscarpet_)
    {
        SkillTwoByTwoCombinationProjectile2 skill = new SkillTwoByTwoCombinationProjectile2(board_);
        skill.SetSkill(origin_, combinedtype_, iscarpet_);
        _listSkills.Add(skill);
        skill.Ignite();
    }

    public void AddTwoByTwoProjectileSkill(Board board_, BoardCell origin_, bool afterblow, bool iscarpet_)
    {
        SkillTwoByTwoProjectile skill = new SkillTwoByTwoProjectile(board_);
        skill.SetSkill(origin_, afterblow, iscarpet_);
        _listSkills.Add(skill);
        skill.Ignite();
    }

    public void AddNormalPlaneSkill(Board board_, BoardCell origin_, bool iscarpet_, bool noeffect_)
    {
        SkillNormalPlane skill = new SkillNormalPlane(board_);
        skill.SetSkill(origin_, iscarpet_, noeffect_);
        _listSkills.Add(skill);
        skill.Ignite();
    }


    /// <summary>
    /// Speed comes before delay here, but SetSkill takes it after ignoreShield, so keep the
    /// argument order in step when changing either signature.
    /// </summary>
    public void AddLineRemoveSkill(Board board_, BoardCell origin_, E_SkillLDirection dir_, bool iscarpet_, float speed_, float delay_ = 0f, bool ignoreOrigin_ = false, bool ignoreShield_ = false, bool isscissor = false)
	{
		SkillLineRemove skill = new SkillLineRemove(board_);
        skill.SetSkill(origin_, dir_, iscarpet_, delay_, ignoreOrigin_, ignoreShield_, speed_, isscissor);
		_listSkills.Add(skill);
		skill.Ignite();
	}

	public void AddRainbowSkill(Board board_, BoardCell origin_, RainbowBlock block_, bool iscarpet_)
	{
		SkillRainbow3 skill = new SkillRainbow3(board_);
        skill.SetSkill(origin_, block_, iscarpet_);
        _listSkills.Add(skill);
		skill.Ignite();
	}

	public void AddBringDownColorBombSkill(Board board_, BoardCell origin_, BringdownBlock block_)
	{
		BringDownColorBombSkill skill = new BringDownColorBombSkill(board_);
		skill.SetSkill(origin_, block_);
        _listSkills.Add(skill);
		skill.Ignite();
	}

    /// <summary>
    /// The bomb effect is skipped when noeffect_ is true, but the board shake always happens.
    /// </summary>
    public void AddBombSkill(Board board_, BoardCell origin_, bool noeffect_, bool iscarpet_)
    {
        SkillBomb skill = new SkillBomb(board_);
        skill.SetSkill(origin_, iscarpet_);
        _listSkills.Add(skill);
        skill.Ignite();
        if (!noeffect_)
        {
            Singleton<GameEffectManager>.instance.AddBombEffect(origin_.displayX, origin_.displayY, 1f);
        }
        Singleton<GameEffectManager>.instance.ShakeBoard(false, 5f);
    }
    /// <summary>
    /// Unlike AddBombSkill, this always plays both the bomb effect and the shake.
    /// </summary>
    public void AddBombSkill2(Board board_, BoardCell origin_, bool iscarpet_)
    {
        SkillBomb2 skill = new SkillBomb2(board_);
        skill.SetSkill(origin_, iscarpet_);
        _listSkills.Add(skill);
        skill.Ignite();
        Singleton<GameEffectManager>.instance.AddBombEffect(origin_.displayX, origin_.displayY, 1f);
        Singleton<GameEffectManager>.instance.ShakeBoard(false, 5f);
    }
    /// <summary>
    /// The bonus bomb effect is added before Ignite, the reverse of the effect order in the other
    /// Add methods.
    /// </summary>
    public void AddBonusBombSkill(Board board_, BoardCell origin_)
    {
        SkillBonusBomb skill = new SkillBonusBomb(board_);
        skill.SetSkill(origin_);
        _listSkills.Add(skill);
        Singleton<GameEffectManager>.instance.AddBonusBombEffect(origin_.displayX, origin_.displayY);
        skill.Ignite();
    }

	/// <summary>
	/// Clears a column by starting two line-remove skills from the same origin, one NORTH and one
	/// SOUTH, sharing all other settings; speed_ defaults to 0 and is passed through unchanged.
	/// </summary>
	public void AddVerticalRemoveSkill(Board board_, BoardCell origin_, bool noeffect_, bool iscarpet_, float speed_ = 0, float delay_ = 0f, bool ignoreOrigin_ = false, bool ignoreShield_ = false, bool isscissor = false)
	{
		AddLineRemoveSkill(board_, origin_, E_SkillLDirection.NORTH, iscarpet_, speed_, delay_, ignoreOrigin_, ignoreShield_, isscissor);
        AddLineRemoveSkill(board_, origin_, E_SkillLDirection.SOUTH, iscarpet_, speed_, delay_, ignoreOrigin_, ignoreShield_, isscissor);
        if (!noeffect_)
        {
			Singleton<GameEffectManager>.instance.AddVerticalEffect(origin_.displayX, origin_.displayY);        
        }
        Singleton<GameEffectManager>.instance.ShakeBoard(false, 5f);
    }

	/// <summary>
	/// Same as AddVerticalRemoveSkill but with WEST and EAST line removes and the horizontal
	/// effect.
	/// </summary>
	public void AddHorizontalRemoveSkill(Board board_, BoardCell origin_, bool noeffect_, bool iscarpet_, float speed_ = 0, float delay_ = 0f, bool ignoreOrigin_ = false, bool ignoreShield_ = false, bool isscissor = false)
	{
		AddLineRemoveSkill(board_, origin_, E_SkillLDirection.WEST, iscarpet_, speed_, delay_, ignoreOrigin_, ignoreShield_, isscissor);
        AddLineRemoveSkill(board_, origin_, E_SkillLDirection.EAST, iscarpet_, speed_, delay_, ignoreOrigin_, ignoreShield_, isscissor);
		if (!noeffect_)
        {
			Singleton<GameEffectManager>.instance.AddHorizontalEffect(origin_.displayX, origin_.displayY);        
        }
        Singleton<GameEffectManager>.instance.ShakeBoard(false, 5f);
    }


	/// <summary>
	/// Skills built here take no SetSkill call and start from the board alone.
	/// </summary>
	public void AddFinaleSkill(Board board_)
	{
		SkillFinale skill = new SkillFinale(board_);
		_listSkills.Add(skill);
		skill.Ignite();
	}

    public void AddApplyBoosterSkill(Board board_)
    {
        SkillApplyBooster skill = new SkillApplyBooster(board_);
        _listSkills.Add(skill);
        skill.Ignite();
    }

    public void AddShowingGravitySkill(Board board_)
    {
        SkillShowGravity skill = new SkillShowGravity(board_);
        _listSkills.Add(skill);
        skill.Ignite();
    }
    /// <summary>
    /// cnt is read before the loop, so skills appended during this pass, such as projectiles a
    /// running skill spawns, first update next frame. Done skills are collected first and removed
    /// in a second pass, because removing during the indexed loop would shift later entries and
    /// skip one. Each removed skill gets Destroy so it can return pooled objects.
    /// </summary>
    public void UpdateMe(float delta_)
	{
        int i = 0, cnt = _listSkills.Count;
        GameSkillBase skill;
        for (; i<cnt; i++)
        {
            skill = _listSkills[i];
            skill.UpdateMe(delta_);
            if (skill.isDone)
            {
                _listSkillsToDispose.Add(skill);
            }
        }
        
        i = 0;
        cnt = _listSkillsToDispose.Count;
        for (; i<cnt; i++)
        {
            skill = _listSkillsToDispose[i];
            _listSkills.Remove(skill);
            skill.Destroy();
        }
        _listSkillsToDispose.Clear();
    }

    /// <summary>
    /// True only when no skill is running at all.
    /// </summary>
    public bool IsStable()
    {
        if (_listSkills.Count == 0) return true;
        return false;
    }

    /// <summary>
    /// True when exactly one skill remains; a skill that waits for the board, such as the finale,
    /// uses this to treat itself as the only one left.
    /// </summary>
    public bool IsLastSkill()
    {
        if (_listSkills.Count == 1) return true;
        return false;
    }
}
