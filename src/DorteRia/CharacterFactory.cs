/*
 * Caches one instantiated character object per resource name, creating it through ResourceManager
 * on the first request and returning that same object afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using DorteRia;

namespace DorteRia
{
    public class CharacterFactory : SingletonForGameObject<CharacterFactory>
    {

        private Dictionary<string, GameObject> _characterDic = new Dictionary<string, GameObject>();
        private List<string> _keyList = new List<string>();

        public static string MAIN_CHARACTER_NAME = "Jennifer";
        public static int POPUP_LAYER = 11;

        public GameObject GetCharacter(string resourcename_)
        {
            GameObject targetObject7imposible;

            // Later requests for the same name get the cached instance, including one released
            // earlier, which stays inactive because nothing here reactivates it.
            if (_characterDic.ContainsKey(resourcename_))
                targetObject7imposible = _characterDic[resourcename_];
            else
            {
                E_Resource resourceName;
                Utility.TryConvertEnumToEnum<E_Resource>(resourcename_, out resourceName);

                targetObject7imposible = GameObject.Instantiate(ResourceManager.Instance.Get(resourceName), Utils.v3Zero, Utils.defaultRotation);
                _characterDic[resourcename_] = targetObject7imposible;
                _keyList.Add(resourcename_);
            }

            return targetObject7imposible;
        }

        public void ReleaseItem(GameObject gameobject_)
        {
            // Released objects stay in the cache; they are hidden and moved under the factory with
            // their local values kept, not destroyed.
            if (null != gameobject_)
            {
                gameobject_.SetActive(false);
                gameobject_.transform.SetParent(this.transform, false);
            }
        }
    }
}
