/*
 * A hub that passes initialisation, teardown, enable and item-mode changes on to each of its UI
 * parts, skipping any that are unassigned. Init and Clear both end in normal mode, so the
 * clear-condition panel shows its targets rather than the reward counter. Only the clear-condition
 * panel reacts to reward mode and normal mode. The Console methods touch only the clear-condition
 * panel and the move counter, and they do not null-check them.
 */
using UnityEngine;

public class UIIngame : MonoBehaviour
{
    public UIClearConditions UIClearCondition;
    public UILevelMoves UILevelMoves;
    public UIQuit UIQuit;
    public UIItems UIItems;
    public UIIngameSetting UIIngameSetting;

    public GameObject ItemCover;

    /// <summary>
    /// Parts are initialised in a fixed order: clear conditions, moves, quit, items, then settings.
    /// Clear follows the same order.
    /// </summary>
    public void Init()
    {
        if (UIClearCondition != null)
        {
            UIClearCondition.Init();
        }

        if (UILevelMoves != null)
        {
            UILevelMoves.Init();
        }

        if (UIQuit != null)
        {
            UIQuit.Init();
        }

        if (UIItems != null)
        {
            UIItems.Init();
        }

        if (UIIngameSetting != null)
        {
            UIIngameSetting.Init();
        }

        SetNormalMode();
    }

    public void Clear()
    {
        if (UIClearCondition != null)
        {
            UIClearCondition.Clear();
        }

        if (UILevelMoves != null)
        {
            UILevelMoves.Clear();
        }

        if (UIQuit != null)
        {
            UIQuit.Clear();
        }

        if (UIItems != null)
        {
            UIItems.Clear();
        }

        if (UIIngameSetting != null)
        {
            UIIngameSetting.Clear();
        }
        SetNormalMode();

    }

    public void SetEnable(bool enable)
    {
        if (UIClearCondition != null)
        {
            UIClearCondition.SetEnable(enable);
        }

        if (UILevelMoves != null)
        {
            UILevelMoves.SetEnable(enable);
        }

        if (UIQuit != null)
        {
            UIQuit.SetEnable(enable);
        }

        if (UIItems != null)
        {
            UIItems.SetEnable(enable);
        }

        if (UIIngameSetting != null)
        {
            UIIngameSetting.SetEnable(enable);
        }

    }

    public void SetEnableItemMode(bool enable)
    {
        if (UIClearCondition != null)
        {
            UIClearCondition.SetEnableItemMode(enable);
        }

        if (UILevelMoves != null)
        {
            UILevelMoves.SetEnableItemMode(enable);
        }

        if (UIQuit != null)
        {
            UIQuit.SetEnableItemMode(enable);
        }

        if (UIItems != null)
        {
            UIItems.SetEnableItemMode(enable);
        }

        if (UIIngameSetting != null)
        {
            UIIngameSetting.SetEnableItemMode(enable);
        }

        // The item cover is shown while item mode is on and hidden when it is off.
        if (ItemCover != null)
        {
            ItemCover.SetActive(enable);
        }
    }

    public void SetRewardMode()
    {
        if (UIClearCondition != null)
        {
            UIClearCondition.SetRewardMode();
        }
    }

    public void SetNormalMode()
    {
        if (UIClearCondition != null)
        {
            UIClearCondition.SetNormalMode();
        }
    }

    public void ConsoleInit()
    {
        UIClearCondition.Init();
        UILevelMoves.Init();
    }

    public void ConsoleClear()
    {
        UIClearCondition.Clear();
        UILevelMoves.Clear();
    }

    /// <summary>
    /// Does the same as SetRewardMode.
    /// </summary>
    public void ConsoleRewardMode()
    {
        if (UIClearCondition != null)
        {
            UIClearCondition.SetRewardMode();
        }
    }

}
