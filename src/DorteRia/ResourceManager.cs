/*
 * Hands out prefabs from the inspector-filled arrResouce array, indexed by the ordinal of an
 * E_Resource value, so the array order must match the enum order. GetByStr converts a name to
 * E_Resource first. The string and parameterless overloads are obsolete and only log an error.
 */
using UnityEngine;

namespace DorteRia
{
	public class ResourceManager : SingletonForGameObject<ResourceManager>
    {
		public GameObject[] arrResouce; 


		//최상위 폴더로 잡을 경로
		public const string RESOURCE_PATH = "Assets/DorteRiaProject/WorkAssets/Resource";

		public T Get<T>(E_Resource eResource_) where T : new()
		{
			GameObject goClass = Get(eResource_);

			return goClass.GetComponent<T>();
		}

		public GameObject Get(E_Resource eResource_)
        {
			return arrResouce[(int)eResource_];
        }

		[System.Obsolete("Get<T>(eResource_) 함수를 사용해주세요")]
		public T Get<T>() where T : new()
		{
			Debug.LogError("Get<T>(eResource_) 함수를 사용해주세요");
			return default(T);
		}

		[System.Obsolete("Get(eResource_) 함수를 사용해주세요")]
		public GameObject Get(string strClass_)
		{
			Debug.LogError("Get(eResource_) 함수를 사용해주세요");
			return null;
		}

		//str로 파일을 가져옴
		public GameObject GetByStr(string strClass_)
		{
			E_Resource eResource;
			Utility.TryConvertEnumToEnum<E_Resource>(strClass_, out eResource);

			return Get(eResource);
		}
	}
}
