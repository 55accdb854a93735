/*
 * Base for usable board items. It holds the pooled effect and the IsRunning/IsDone flags that
 * subclasses set as their animations progress. Destroy releases the pooled object at most once,
 * and Cancel simply destroys. By default TryExecute succeeds without checking, while
 * ValidateTarget rejects every target.
 */
using UnityEngine;
using DorteRia;

public class GameItemBase
{
    protected E_ItemsType _type;

    protected PoolItemContainer _poolItem;
    protected GameObject _actionEffect;

    public bool IsDone = false;
    public bool IsRunning = false;

    public GameItemBase()
    {
    }

    public virtual void Destroy()
    {
        if (_poolItem != null)
        {
            IngameObjectPoolManager.Instance.ReleaseItem(_poolItem);
            _poolItem = null;

            _actionEffect = null;
        }
    }

    public virtual void Cancel()
    {
        Destroy();
    }

    public virtual bool TryExecute(Board board_, BoardCell target_)
    {
        return true;
    }

    protected virtual bool ValidateTarget(BoardCell target_)
    {
        return false;
    }
}
