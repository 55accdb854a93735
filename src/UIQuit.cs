/*
 * Wires a quit button that force-quits the current ingame scene and plays a tap sound. Init and
 * Clear add and remove the same listener, so calling Init twice without Clear attaches it twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuit : MonoBehaviour
{
    public Button buttonQuit;

    public void Init()
    {
        buttonQuit.onClick.AddListener(OnQuitButton);
    }
    
    public void Clear()
    {
        buttonQuit.onClick.RemoveListener(OnQuitButton);
    }

    /// <summary>
    /// This toggles only the Button component, so the button stays visible; SetEnableItemMode
    /// instead hides the whole object while item mode is on.
    /// </summary>
    public void SetEnable(bool enable)
    {
        buttonQuit.enabled = enable;
    }

    public void SetEnableItemMode(bool enable)
    {
        gameObject.SetActive(!enable);
    }

    void OnQuitButton()
    {
        DorteRia.SingletonForGameObject<IngameScene>.Instance.ForceToQuitGame();

        DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(DorteRia.E_SFX.st_sfx_common_button_tap);
    }
}
