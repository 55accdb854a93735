/*
 * Runs the two in-game item buttons, single hammer and cross hammer, through the game state's
 * CurrentItem. Init binds each slot to its level setting, reads the level's permission for each
 * button and subscribes to ITEM_COMPLETED, and Clear undoes these steps. A press toggles the
 * slot's item. When the game state reports an item used, currentIDX decides which hammer use is
 * recorded and which slot is refreshed.
 */
using UnityEngine;
using UnityEngine.UI;
using DorteRia;

public class UIItems : MonoBehaviour
{
    public IngameItemSlot[] arrSlots;

    public Button button0;
    public Button button1;

    public GameObject button0Effect;
    public GameObject button1Effect;

    bool bEnable0;
    bool bEnable1;

    public void Init()
    {
        SetIngameItems();

        bEnable0 = SingletonForGameObject<GameState>.Instance.leveldata.hasIngameItemPermission(0);
        bEnable1 = SingletonForGameObject<GameState>.Instance.leveldata.hasIngameItemPermission(1);

        if (button0Effect != null)
        {
            button0Effect.SetActive(false);
        }
        if (button1Effect != null)
        {
            button1Effect.SetActive(false);
        }

        // These values are overridden at once by SetEnable(false) below.
        button0.interactable = bEnable0;
        button1.interactable = bEnable1;

        SingletonForGameObject<GameState>.Instance.CurrentItem = E_ItemsType.NONE;
        SingletonForGameObject<GameState>.Instance.ITEM_COMPLETED += OnItemCompleted;

        // The buttons start non-interactive. A later SetEnable(true) combines each level
        // permission with the enable flag.
        SetEnable(false);
    }

    public void Clear()
    {
        button0.onClick.RemoveListener(OnItem0);
        button1.onClick.RemoveListener(OnItem1);

        SingletonForGameObject<GameState>.Instance.CurrentItem = E_ItemsType.NONE;
        SingletonForGameObject<GameState>.Instance.ITEM_COMPLETED -= OnItemCompleted;

        for (int i = 0, max = arrSlots.Length; i < max; i++)
        {
            if (i == 0)
            {
                arrSlots[i].OnItemBtn -= OnItem0;
            }
            else
            {
                arrSlots[i].OnItemBtn -= OnItem1;
            }
        }

    }

    public void SetEnable(bool enable)
    {
        // A button is usable only when the level permits it and the UI is enabled.
        button0.interactable = (bEnable0 && enable);
        button1.interactable = (bEnable1 && enable);

        if (enable)
        {
            for (int i = 0, max = arrSlots.Length; i < max; i++)
            {
                arrSlots[i].RefreshSlot();
            }
        }
    }

    public void SetEnableItemMode(bool enable)
    {

    }

    void SetIngameItems()
    {
        GameLevelData leveldata_ = SingletonForGameObject<GameState>.Instance.leveldata;

        for (int i = 0, max = arrSlots.Length; i < max; i++)
        {
            if (leveldata_ != null)
            {
                // Bit i of the level's items mask enables slot i. For items = 2 (binary 10), slot
                // 0 gets 0 and slot 1 gets 1.
                arrSlots[i].GetComponent<IngameItemSlot>().SetIndex(i, (leveldata_.items >> i) % 2);

                if (i == 0)
                {
                    // Slot 0 raises OnItem0, and every later slot raises OnItem1.
                    arrSlots[i].OnItemBtn += OnItem0;
                }
                else
                {
                    arrSlots[i].OnItemBtn += OnItem1;
                }
            }
        }
    }

    /// <summary>
    /// Holds 1 while the single hammer is chosen, 2 for the cross hammer, and 0 after a cancel.
    /// OnItemCompleted indexes arrSlots with currentIDX - 1.
    /// </summary>
    int currentIDX = 0;

    void OnItem0()
    {
        E_ItemsType cur = SingletonForGameObject<GameState>.Instance.CurrentItem;

        // Any active selection is cleared first and the cross-hammer slot is cancelled, even when
        // the single hammer was the active one.
        if (cur != DorteRia.E_ItemsType.NONE)
        {
            SingletonForGameObject<GameState>.Instance.CurrentItem = DorteRia.E_ItemsType.NONE;
            ItemSelectCancle(1);
        }

        // A second press on the chosen item leaves nothing selected. Otherwise the single hammer
        // becomes current.
        if (cur == DorteRia.E_ItemsType.SINGLEHAMMER)
        {
            if (button0Effect != null)
            {
                button0Effect.SetActive(false);
            }
        }
        else
        {
            SingletonForGameObject<GameState>.Instance.CurrentItem = DorteRia.E_ItemsType.SINGLEHAMMER;
            currentIDX = 1;
            if (button0Effect != null)
            {
                button0Effect.SetActive(true);
            }
        }
    }

    void OnItem1()
    {
        E_ItemsType cur = SingletonForGameObject<GameState>.Instance.CurrentItem;

        if (cur != DorteRia.E_ItemsType.NONE)
        {
            SingletonForGameObject<GameState>.Instance.CurrentItem = DorteRia.E_ItemsType.NONE;
            ItemSelectCancle(0);
        }

        // Mirrors OnItem0: a second press on the cross hammer leaves nothing selected.
        if (cur == DorteRia.E_ItemsType.CROSSHAMMER)
        {
            if (button1Effect != null)
            {
                button1Effect.SetActive(false);
            }
        }
        else
        {
            SingletonForGameObject<GameState>.Instance.CurrentItem = DorteRia.E_ItemsType.CROSSHAMMER;
            currentIDX = 2;
            if (button1Effect != null)
            {
                button1Effect.SetActive(true);
            }
        }
    }

    void OnItemCompleted()
    {
        // Counts each completed item use in the shared game config.
        GameConfig.NUMBER_OF_INGAMEITEM_USE++;

        if(button0Effect != null)
        {
            button0Effect.SetActive(false);
        }
        if(button1Effect != null)
        {
            button1Effect.SetActive(false);
        }

        for(int i = 0, max = arrSlots.Length; i < max; i++)
        {
            arrSlots[i].ItemTurnComplete();
        }

        int actionIdx_;

        // Any value other than 1 is recorded as a cross-hammer use.
        if(currentIDX == 1)
        {
            actionIdx_ = (int)E_SvrAction.IN_ITEM_SINGLEHAMMER_USE;
        }
        else
        { 
            actionIdx_ = (int)E_SvrAction.IN_ITEM_CROSSHAMMER_USE;
        }

        SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.OnIngameItemConsume(actionIdx_);
        arrSlots[currentIDX - 1].GetComponent<IngameItemSlot>().RefreshSlot();

        SingletonForGameObject<DorteRia.AppEventManager>.Instance.IngameItemUsed(actionIdx_);
    }

    private void ItemSelectCancle(int idx_)
    {
        if (idx_ == 0)
        {
            if (button0Effect != null)
            {
                button0Effect.SetActive(false);
            }
        }
        else
        {
            if (button1Effect != null)
            {
                button1Effect.SetActive(false);
            }
        }
        currentIDX = 0;
        arrSlots[idx_].ItemTurnComplete();
    }

}
