/*
 * Provides two singleton bases. The plain class builds its single instance when the type
 * initializes. The MonoBehaviour base uses either the first component to run Awake or a component
 * on a new GameObject created on first Instance access. Release runs Term, destroys the GameObject
 * and clears the static slot; OnDestroy calls it only for the registered instance.
 */
using UnityEngine;

namespace DorteRia
{
	/// <summary> Mono가 아닌 Class에서 Singleton이 필요하면 상속받으면 됨. </summary>
	/// <typeparam name="T"></typeparam>
	public class Singleton<T> where T : new()
	{
		protected static readonly T instance = new T();
		protected static readonly object padlock = new object();

		protected Singleton()
		{ }

		public static T Instance
		{
			get
			{
				lock (padlock)
				{
					return instance;
				}
			}
		}
	}

	/// <summary>
	/// 유니티 MonoBehaviour 상속받은 싱글톤
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class SingletonForGameObject<T> : MonoBehaviour where T : SingletonForGameObject<T>
	{
		public static T singletonInstance = null;
		public static T Instance
		{
			get
			{
				if (singletonInstance == null)
				{
					var goInstance = new GameObject();
					singletonInstance = goInstance.AddComponent<T>();
				}
				return singletonInstance;
			}
			private set { }
		}

		private void Awake()
		{
			// A later copy's Awake neither registers it nor runs DorteRiaAwake.
			if(singletonInstance == null)
			{
				singletonInstance = this as T;
				singletonInstance.DorteRiaAwake();
			}
		}

		protected virtual void DorteRiaAwake()
		{}
		
		protected virtual void Term()
		{

		}

		public void Release()
		{
			if(singletonInstance != null)
			{
				singletonInstance.Term();
				Destroy(singletonInstance.gameObject);
				singletonInstance = null;
			}
		}

		void OnDestroy()
		{
			if (singletonInstance == this)
				Release();
		}
	}
}
