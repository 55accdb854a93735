/*
 * Two pools: ObjectPool recycles plain objects built with new T(), and ObjectPoolGameObject
 * recycles MonoBehaviour components, cloning a template or creating an empty GameObject when no
 * item is free. Each pool keeps an available list and an in-use list. Get moves an item from the
 * front of available (or a new one) into in-use, and Release moves it back. The lists are static,
 * so every instance of the same closed generic type shares them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
	public sealed class ObjectPool<T>
		: Singleton<ObjectPool<T>> where T : new()
    {
        static private List<T> _available = new List<T>();
        static private List<T> _inUse = new List<T>();

        public List<T> available { get { return _available; } }
        public List<T> use { get { return _inUse; } }

        public T Get()
        {
            T item;

            if (_available.Count > 0)
            {
                item = _available[0];
                _available.RemoveAt(0);

                // A null entry is dropped and the next one is tried; the recursion ends once the
                // list runs out and a new T is made.
                if (item == null)
                {
                    return Get();
                }
            }
            else
            {
                item = new T();
            }

            _inUse.Add(item);
            return item;
        }

        public void Release(T item_)
        {
            lock (_available)
            {
                // Releasing an item that is already in available is ignored, so no item is ever
                // listed twice.
                if (!_available.Contains(item_))
                {
                    _available.Add(item_);

                    if (_inUse.Count > 0)
                    {
                        bool bResult = _inUse.Remove(item_);
                    }
                }
            }
        }

        public void ReleaseAll()
        {
            // Each Release removes the front of _inUse, so index 0 walks the list; with 3 items in
            // use, three calls empty it.
            for (int i = 0, iMax = _inUse.Count; i < iMax; ++i)
            {
                Release(_inUse[0]);
            }

            _inUse.Clear();
        }

        public void Clear()
        {
            _inUse.Clear();
            _available.Clear();
        }

        /// <summary>
        /// Drops the item from whichever list holds it, checking available first; after that the
        /// pool no longer tracks it.
        /// </summary>
        public void Remove(T item_)
        {
            if (_available.Contains(item_))
            {
                _available.Remove(item_);
            }
            else if (_inUse.Contains(item_))
            {
                _inUse.Remove(item_);
            }
        }
    }

	public class ObjectPoolGameObject<T>
		: Singleton<ObjectPoolGameObject<T>> where T : MonoBehaviour
    {
        /// <summary>
        /// These lists are protected so that subclasses can reach the shared lists.
        /// </summary>
        protected static List<T> _available = new List<T>();
        protected static List<T> _inUse = new List<T>();

        public List<T> available { get { return _available; } }
        public List<T> use { get { return _inUse; } }

        public T Get()
        {
            return Get(default(T));
        }

        /// <summary>
        /// item_ is a template that is used only when the pool is empty, where it is cloned with
        /// Instantiate; with no template, a new empty GameObject gets a T component.
        /// </summary>
        public T Get(T item_)
        {
            T item = default(T);

            if (_available.Count > 0)
            {
                item = _available[0];
                _available.RemoveAt(0);

                if (item == null)
                {
                    // After skipping a null entry, retries with the same template.
                    return Get(item_);
                }
            }
            else
            {
                if (item_ == null)
                {
                    GameObject gameObject = new GameObject();
                    item = gameObject.AddComponent<T>();
                }
                else
                {
                    item = GameObject.Instantiate<T>(item_);
                }
            }

            _inUse.Add(item);
            return item;
        }

        public void Release(T item_)
        {
            lock (_available)
            {
                if (!_available.Contains(item_))
                {
                    _available.Add(item_);

                    if (_inUse.Count > 0)
                    {
                        _inUse.Remove(item_);
                    }
                }
            }
        }

        public void ReleaseAll()
        {
            for (int i = 0, iMax = _inUse.Count; i < iMax; ++i)
            {
                Release(_inUse[0]);
            }

            _inUse.Clear();
        }

        public void Clear()
        {
            _inUse.Clear();
            _available.Clear();
        }

        public void Remove(T item_)
        {
            if (_available.Contains(item_))
            {
                _available.Remove(item_);
            }
            else if (_inUse.Contains(item_))
            {
                _inUse.Remove(item_);
            }
        }

        /// <summary>
        /// Destroys the GameObjects in both lists without removing the entries from either list.
        /// </summary>
        public void DestroyAll()
        {
            for (int i = 0, iMax = _inUse.Count; i < iMax; ++i)
            {
                if (_inUse[i].gameObject != null)
                {
                    GameObject.Destroy(_inUse[i].gameObject);
                }
            }

            for (int i = 0, iMax = _available.Count; i < iMax; ++i)
            {
                if (_available[i].gameObject != null)
                {
                    GameObject.Destroy(_available[i].gameObject);
                }
            }
        }
    }
}
