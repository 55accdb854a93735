/*
 * Pools instantiated prefabs by prefab name. The manager maps each name to a PoolGroup. A group
 * owns a holder object under the manager and a free list of PoolItemContainer, and each container
 * wraps one instantiated GameObject along with its starting local transform. Taking an item
 * removes the front of the free list, and the list grows by the group's expand unit whenever it is
 * empty. Releasing deactivates the object, puts it back under the holder and adds it at the end of
 * the free list. Init must run before GetItem because it creates the dictionary.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DorteRia;

public class IngameObjectPoolManager : SingletonForGameObject<IngameObjectPoolManager>
{
    Dictionary<string, PoolGroup> _dictPool;

    public readonly int DEFAULT_POOLSIZE = 1;
    public readonly int DEFAULT_EXPANDUNIT = 1;

    public int expandsizethisframe = 0;
    public string expandstr = string.Empty;


    public void Init()
    {
        Debug.Log("asgasdasfgasd init");
        _dictPool = new Dictionary<string, PoolGroup>();
        // Groups are made ahead of time at these sizes, so their first uses need no instantiation;
        // InitGroup ignores a name already present.
        InitGroup("NEWPOP_1", 20, 1);
        InitGroup("NEWPOP_2", 20, 1);
        InitGroup("NEWPOP_3", 20, 1);
        InitGroup("NEWPOP_4", 20, 1);
        InitGroup("NEWPOP_5", 20, 1);
        InitGroup("NEWPOP_6", 20, 1);

        InitGroup("NORMAL_SPINE", 120, 1);
        InitGroup("BOMB_SPINE", 5, 1);
        InitGroup("WILD_SPINE", 5, 1);
        InitGroup("POP_SAND", 10, 1);
        InitGroup("POP_SHIELD", 4, 4);
    }

    private void InitGroup(string prefabname_, int poolsize_, int expandunit_)
    {
        PoolGroup group;

        if (_dictPool.TryGetValue(prefabname_, out group))
        {
            return;
        }

        group = new PoolGroup(this);
        group.SetItem(prefabname_, poolsize_, expandunit_);
        _dictPool.Add(prefabname_, group);
    }

    /// <summary>
    /// A name not in the dictionary gets a new group of one item that grows by one each time.
    /// </summary>
    public PoolItemContainer GetItem(string prefabname)
    {
        PoolGroup group;

        if (!_dictPool.TryGetValue(prefabname, out group))
        {
            group = new PoolGroup(this);
            group.SetItem(prefabname, DEFAULT_POOLSIZE, DEFAULT_EXPANDUNIT);
            _dictPool.Add(prefabname, group);
        }

        // Growth happens inside group.GetItem after this check, so a group that grows on this call
        // is counted on its next request. Example: an empty "POP_SHIELD" group grows by 4 now, and
        // that 4 is added here next time.
        if (group.expandsize != 0)
        {
            this.expandsizethisframe += group.expandsize;
            this.expandstr += group.ToString();

            group.expandsize = 0;
        }

        return group.GetItem();
    }

    public void ReleaseItem(PoolItemContainer item)
    {
        item.Release();
    }
    
    /// <summary>
    /// Clearing the tallies each frame keeps them to a single frame's growth.
    /// </summary>
    void LateUpdate()
    {
        if (expandsizethisframe != 0)
        {
            this.expandsizethisframe = 0;
            this.expandstr = string.Empty;
        }
    }

    void Update()
    {
    }
}

/// <summary>
/// A PoolGroup holds one prefab's free items under a holder object named after the prefab.
/// </summary>
public class PoolGroup
{
    IngameObjectPoolManager _manager;
    List<PoolItemContainer>  _listItems;
    string _strPrefabname = string.Empty;
    GameObject _container = null;
	int _intPoolsize;
    int _intExpandUnit = 1;

    public int expandsize = 0;

    #region Constructer
    public PoolGroup(IngameObjectPoolManager manager)
    {
        this._manager = manager;

        _container = new GameObject();
        // The holder is parented to the manager without keeping its world position, so pooled
        // objects live under the manager.
        _container.transform.SetParent(_manager.transform, false);
    }
    #endregion



    public GameObject container
    {
        get
        {
            return _container;
        }
    }

    public void SetItem(string prefabname_, int poolsize_, int expendunit_)
    {
        this._strPrefabname = prefabname_;
        this._intPoolsize = poolsize_;
        this._intExpandUnit = expendunit_;

        InitializeGroup();
    }

    private void InitializeGroup()
    {
        _container.name = this._strPrefabname;
        _listItems = new List<PoolItemContainer>();

        PoolItemContainer newItem;
        for(int i = 0; i < _intPoolsize; ++i)
        {
            newItem = new PoolItemContainer(this, _strPrefabname);
            _listItems.Add(newItem);
        }
    }

    /// <summary>
    /// Items come out first-in, first-out: the front is removed and released items go to the end.
    /// The object is not activated until the caller calls the container's GetItem.
    /// </summary>
    public PoolItemContainer GetItem()
    {
        if(_listItems.Count <= 0)
        {
            ExpandSize();
        }

        PoolItemContainer item = _listItems[0];
        _listItems.RemoveAt(0);
        return item;
    }

    public void ReleaseItem(PoolItemContainer item_)
    {
        _listItems.Add(item_);
    }


    /// <summary>
    /// Adds _intExpandUnit new items and overwrites expandsize instead of adding to it.
    /// </summary>
    void ExpandSize()
    {
        PoolItemContainer newItem;
        for(int i = 0; i < _intExpandUnit; ++i)
        {
            newItem = new PoolItemContainer(this, _strPrefabname);
            _listItems.Add(newItem);
        }
        this.expandsize = _intExpandUnit;
     }

    /// <summary>
    /// Example: a group named POP_SHIELD that grew by 4 gives "+POP_SHIELD:4+".
    /// </summary>
    public override string ToString()
    {
        return "+" + _strPrefabname + ":" + expandsize + "+";
    }
}


/// <summary>
/// A component with empty Start and Update methods.
/// </summary>
public class PoolingProperties : MonoBehaviour
{
    void Start()
    {
        
    }


    void Update()
    {
        
    }
}




/// <summary>
/// Wraps one pooled GameObject and the local transform it had when created, so each reuse starts
/// from the same pose.
/// </summary>
public class PoolItemContainer
{
    PoolGroup _group;
    Vector3 _originalPosition;
    Vector3 _originalScale;
    Quaternion _originalRotation;

    GameObject _gameobject;


    public PoolItemContainer(PoolGroup group_, string prefabname_)
	{
        _group = group_;

        // The resource found by name is cast to GameObject, so the name must refer to a GameObject
        // asset.
        _gameobject = UnityEngine.Object.Instantiate((GameObject)SingletonForGameObject<ResourceManager>.Instance.GetByStr(prefabname_));

        // The transform is saved before reparenting; because the parent is set without keeping
        // world position, these local values also stay as they are under the holder.
        _originalPosition = _gameobject.transform.localPosition;
        _originalScale = _gameobject.transform.localScale;
        _originalRotation = _gameobject.transform.localRotation;
        _gameobject.SetActive(false);
        _gameobject.transform.SetParent(_group.container.transform, false);
	}

    /// <summary>
    /// Restores the saved pose and activates the object but leaves it under the holder, so the
    /// caller must reparent it where it is needed.
    /// </summary>
    public GameObject GetItem()
    {
        _gameobject.transform.localPosition = _originalPosition;
        _gameobject.transform.localScale = _originalScale;
        _gameobject.transform.localRotation = _originalRotation;
        _gameobject.SetActive(true);
        return _gameobject;
    }

    /// <summary>
    /// Deactivates the object, puts it back under its holder and returns it to the group's free
    /// list.
    /// </summary>
    public void Release()
    {
        _gameobject.SetActive(false);
        _gameobject.transform.SetParent(_group.container.transform, false);
        _group.ReleaseItem(this);
    }
}
