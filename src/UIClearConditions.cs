/*
 * Builds the clear-condition panel, with one ClearCondition element for each collect target in the
 * game state and a reward-coin counter shown in reward mode. Init instantiates and binds each
 * element, stores it on the target's targetUI, and subscribes to reward-coin changes. Clear
 * unbinds and destroys the elements and unsubscribes, so the two should be called in pairs.
 * SetRewardMode and SetNormalMode switch which of the two containers is visible.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DorteRia;

public class UIClearConditions : MonoBehaviour
{
    public Transform ConditionsContainer;
    public GameObject rewardContainer;
    public Text rewardCount;
    public Text maxInfoTxt;
    public Canvas canvas;

    List<GameObject> _listClearConditions = new List<GameObject>();

    public void Init()
    {
        rewardContainer.SetActive(false);

        ConditionsContainer.gameObject.SetActive(true);
        maxInfoTxt.gameObject.SetActive(false);

        GameObject goElem;
        foreach (CollectData c in SingletonForGameObject<GameState>.Instance.collectTargets)
        {
            goElem = Instantiate(SingletonForGameObject<ResourceManager>.Instance.GetByStr("ClearCondition")) as GameObject;
            goElem.transform.SetParent(ConditionsContainer, false);
            
            goElem.GetComponent<ClearCondition>().Init(c);
            _listClearConditions.Add(goElem);
            
            c.targetUI = goElem;
        }

        SingletonForGameObject<GameState>.Instance.REWARDCOIN_CHANGED += RewardChanged;
    }

    public void Clear()
    {
        foreach (GameObject goElem in _listClearConditions)
        {
            goElem.GetComponent<ClearCondition>().Clear();
            // Detaching first takes the element out of the container at once, because Destroy only
            // takes effect at the end of the frame.
            goElem.transform.SetParent(null);
            GameObject.Destroy(goElem);

        }
        _listClearConditions.Clear();
        SingletonForGameObject<GameState>.Instance.REWARDCOIN_CHANGED -= RewardChanged;
    }

    public void SetEnable(bool enable)
    {
    }

    public void SetEnableItemMode(bool enable)
    {
    }

    public void SetRewardMode()
    {
        ConditionsContainer.gameObject.SetActive(false);
        rewardContainer.SetActive(true);
    }

    public void SetNormalMode()
    {
        ConditionsContainer.gameObject.SetActive(true);
        rewardContainer.SetActive(false);
    }

    private void RewardChanged()
    {
        rewardCount.text = SingletonForGameObject<GameState>.Instance.CurrentRewardCoin.ToString();
        if(SingletonForGameObject<GameState>.Instance.CurrentRewardCoin > 0)
        {
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_coin_earn);

            // When the coin total equals the spec's max clear reward exactly, the max-info text is
            // shown. It stays on until the next Init hides it.
            if (SingletonForGameObject < GameState>.Instance.CurrentRewardCoin == SingletonForGameObject<DorteRia.DataManager>.Instance.GetSpecData().optionSpecData.max_level_clear_reward)
            {
                maxInfoTxt.gameObject.SetActive(true);
            }

        }
    }
}
