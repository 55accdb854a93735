/*
 * Plays a combo toast, chosen from an object pool by the combo count, and reports when its
 * animator clip ends. The constructor picks the pool key from the count, takes the skin and its
 * Animator, and centres the container. Play starts the "PLAY" clip and a combo sound. The
 * completion callback sets isDone, and the manager then calls Destroy, which returns the pooled
 * item.
 */
using UnityEngine;
using DG.Tweening;
using DorteRia;
using TMPro;

public class ComboToastEffect : GameSceneEffectBase
{

    protected PoolItemContainer _poolItem = null;
    protected GameObject _goSkin;
    protected Animator _aniSkin;

    int _intCombo;

    public ComboToastEffect(int combocount_)
    {
        _intCombo = combocount_;
        string _str = string.Empty;

        // Thresholds are tested from highest to lowest, so the first match wins; for example,
        // combo 9 fails the 12 test and matches 8, giving TOAST_FANTASTIC.
        if (combocount_ >= 12) _str = "TOAST_SUPERSTAR";
        else if (combocount_ >= 8) _str = "TOAST_FANTASTIC";
        else if (combocount_ >= 5) _str = "TOAST_BRAVO";
        else if (combocount_ >= 3) _str = "TOAST_GREATACTION";

        _poolItem = (DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance as IngameObjectPoolManager).GetItem(_str);
        _goSkin = _poolItem.GetItem();
        _aniSkin = _goSkin.GetComponent<Animator>();
        _goContainer.transform.position = new Vector3(0, 0);
    }

    public override void Destroy()
    {
        if (_poolItem != null)
        {
            DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }
        _goSkin = null;
        _aniSkin = null;

        base.Destroy();
    }

    public override void Play()
    {
        // Counts below 3 match no threshold, so nothing is animated and the effect finishes at
        // once.
        if (_intCombo < 3)
        {
            isDone = true;
        }
        else
        {
            DorteRiaAnimationManager.PlayMecanim(_aniSkin, "PLAY", OnAnimationComplete);
            (DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance as DorteRia.SoundManager).sfx.Play(E_SFX.st_sfx_level_combo_text_in);
        }
    }

    /// <summary>
    /// PlayMecanim calls this when the clip ends; the manager disposes of the effect on its next
    /// Update.
    /// </summary>
    void OnAnimationComplete()
    {
        isDone = true;
    }

    public override void UpdateMe(float delta_)
    {

    }
}
