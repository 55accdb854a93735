/*
 * Tracks the single item currently in use. AllocHardCurrencyItem creates a cross or single hammer
 * for the given type. CompleteCurrentItem and CancelCurrentItem dispose of the item and forget it,
 * and Clear does the same once Init has run.
 */
using UnityEngine;
using DorteRia;

public class GameItemManager : Singleton<GameItemManager>
{
    private bool _bInited;

    private GameItemBase _itemCurrent;

    public GameItemManager()
    {

    }

    // 생성과 초기화 나누기
    public void Init()
    {
        if (_bInited)
            return;

        _bInited = true;
    }

    public void Clear()
    {
        // Before Init, Clear does nothing, even if an item is held.
        if (!_bInited)
            return;

        if(_itemCurrent != null)
        {
            _itemCurrent.Destroy();
            _itemCurrent = null;
        }
    }

    /// <summary>
    /// Only CROSSHAMMER and SINGLEHAMMER create an item. The new item replaces the stored reference
    /// without destroying the previous one.
    /// </summary>
    public GameItemBase AllocHardCurrencyItem(E_ItemsType type, bool isfree)
    {
        switch (type)
        {
            case E_ItemsType.CROSSHAMMER:
                _itemCurrent = new CrossHammerGameItem();
                break;
            case E_ItemsType.SINGLEHAMMER:
                _itemCurrent = new SingleHammerGameItem();
                break;
        }

        if(_itemCurrent == null)
            return null;
        
        return _itemCurrent;
    }

    public void CompleteCurrentItem()
    {
        if(_itemCurrent != null)
        {
            _itemCurrent.Destroy();
            _itemCurrent = null;
        }
    }

    /// <summary>
    /// This goes through the virtual Cancel, which by default just calls Destroy.
    /// </summary>
    public void CancelCurrentItem()
    {
        if(_itemCurrent != null)
        {
            _itemCurrent.Cancel();
            _itemCurrent = null;
        }
    }
}
