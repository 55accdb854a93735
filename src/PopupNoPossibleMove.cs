/*
 * Slides a notice panel in from the right edge, holds it, and slides it off to the left, then
 * invokes the Set callback and hides the popup. The entry starts at 0.5 s, the exit at 2.1 s, and
 * the close at 3.2 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;

public class PopupNoPossibleMove : DorteRia.AbstractPopup
{
    public GameObject slidePanel;
    private System.Action _onClose;

    private List<GameObject> _listClearConditions = new List<GameObject>();

    public void Start() {
        StartCoroutine(ProcessSlide());
    }

    IEnumerator ProcessSlide()
    {
        slidePanel.transform.localPosition = new Vector3(Screen.width, 0, 0);

        yield return new WaitForSeconds(0.5f);

        slidePanel.transform.DOLocalMoveX(0, 0.6f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(1.6f);

        slidePanel.transform.DOLocalMoveX(-Screen.width, 0.6f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(1.1f);

        Close();
    }

    private void Close()
    {
        _onClose();

        Hide();
    }

    public void Set(System.Action onClose_)
    {
        _onClose = onClose_;
    }
}
