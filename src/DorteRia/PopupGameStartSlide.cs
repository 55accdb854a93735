/*
 * Shows the level-start banner: a panel enters from above, rests at the centre for a while, then
 * moves out and the popup hides itself.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupGameStartSlide : AbstractPopup
    {
        public GameObject slidePanel;
        public Transform trfmLayoutGroup;
        public ClearCondition prefabClearCondition;

        ///////////////////////////////////////////////////////////////////////
        //
        // Monobehaviour Function
        //
        ///////////////////////////////////////////////////////////////////////
        private void Start()
        {
            // The clear-condition prefab is switched on and immediately off again, so it ends
            // inactive.
            prefabClearCondition.gameObject.SetActive(true);
            prefabClearCondition.gameObject.SetActive(false);

            StartCoroutine(ProcessSlide());
        }

        private IEnumerator ProcessSlide()
        {
            // The panel starts Screen.height units above the centre, drops to 0 after 0.5 s, and
            // leaves toward y = Screen.width 1.2 s later. The popup hides after another 0.9 s.
            slidePanel.transform.localPosition = new Vector3(0f, Screen.height, 0f);

            yield return new WaitForSeconds(0.5f);

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_level_start);

            slidePanel.transform.DOLocalMoveY(0f, 0.4f).SetEase(Ease.OutBack);

            yield return new WaitForSeconds(1.2f);

            slidePanel.transform.DOLocalMoveY(Screen.width, 0.4f).SetEase(Ease.InBack);

            yield return new WaitForSeconds(0.9f);

            Hide();
        }

    }
}
