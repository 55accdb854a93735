/*
 * Shows one collect target's remaining count and icon and updates them whenever that count
 * changes. Init binds a CollectData and subscribes to its VALUE_CHANGED event. Clear unsubscribes
 * and drops the data, so it should follow Init before the element is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using DorteRia;

public class ClearCondition : MonoBehaviour
{
    public Text textCount;
    public GameObject iconCheck;
    public Image imageCondition;
    public ParticleSystem effectCollect;

    private CollectData _data;
    private GameObject _goSkin;

    public void Init(CollectData data_)
    {
        _data = data_;
        // A null data leaves the view untouched and subscribes to nothing.
        if (_data == null) return;

        textCount.text = data_.currentcount.ToString();
        Sprite sp = data_.GetTargetIcon();
        if (sp != null)
        {
            imageCondition.sprite = data_.GetTargetIcon();
        }

        _data.VALUE_CHANGED += OnValueChanged;
    }

    public void Clear()
    {
        _data.VALUE_CHANGED -= OnValueChanged;
        imageCondition.sprite = null;
        _data = null;
    }

    private void OnValueChanged()
    {
        textCount.text = _data.currentcount.ToString();
        // At zero or below, the count text is hidden and the check icon is shown with the clear
        // sound. Any other change plays the collect sound, and every change plays the particle
        // burst.
        if (_data.currentcount <= 0)
        {
            textCount.gameObject.SetActive(false);
            iconCheck.SetActive(true);
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_level_mission_clear);

        }
        else
        {
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_level_mission_collect);

        }
        effectCollect.Play();
    }
}
