/*
 * Registry of prefabs keyed by PrefabStorageType, filled in Awake from the serialized list and
 * reached through the static inst. Each GetItem overload instantiates a new copy and can also
 * place it, rotate it or return one of its components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
    public class PrefabStorage : MonoBehaviour
    {
        [Serializable]
        public struct PrefabStorageItem
        {
            public GameObject item;
            public PrefabStorageType type;
            public string category;
        }

        public static PrefabStorage inst;

        public List<PrefabStorageItem> cItems;

        readonly Dictionary<PrefabStorageType, GameObject> content = new Dictionary<PrefabStorageType, GameObject>();

        void Awake()
        {
            // inst points to the most recently awakened instance.
            inst = this;
            content.Clear();

            foreach (PrefabStorageItem item in cItems)
            {
                // Dictionary.Add throws on a repeated type, so each type may appear only once in
                // cItems.
                content.Add(item.type, item.item);
            }
        }

        public T GetItem<T>(PrefabStorageType type) where T : Component
        {
            // Indexing throws KeyNotFoundException for a type that is not listed in cItems.
            var sample = UnityEngine.Object.Instantiate(content[type]);
            return sample.GetComponent<T>();
        }

        public GameObject GetItem(PrefabStorageType type)
        {
            var sample = UnityEngine.Object.Instantiate(content[type]);
            return sample;
        }

        /// <summary>
        /// Scratch reference shared by the positioned overloads; it holds the last object they
        /// created.
        /// </summary>
        GameObject zObj;

        public T GetItem<T>(PrefabStorageType type, Vector3 position) where T : Component
        {
            zObj = GetItem(type);
            zObj.transform.position = position;
            return zObj.GetComponent<T>();
        }

        public GameObject GetItem(PrefabStorageType type, Vector3 position)
        {
            zObj = GetItem(type);
            zObj.transform.position = position;
            return zObj;
        }

        public GameObject GetItem(PrefabStorageType type, Vector3 position, Quaternion rotation)
        {
            zObj = GetItem(type, position);
            zObj.transform.rotation = rotation;
            return zObj;
        }
    }
}
