/*
 * Runs a one-time boot. It keeps itself and the TableManager alive across scene loads and starts
 * the table load and the scene loads together. It then polls once per frame until the tables
 * report done and both the Lobby and IngameScene scenes are loaded, and only then calls the
 * callback. There is no timeout.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DorteRia
{
	public class DorteRiaDK : SingletonForGameObject<DorteRiaDK>
	{
		protected override void DorteRiaAwake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void Initialize(Action onInitialize_)
		{
			StartCoroutine(InitializeCoroutine(onInitialize_));
		}

		IEnumerator InitializeCoroutine(Action onInitialize_)
		{
			bool isTableLoaded = false;
			DontDestroyOnLoad(SingletonForGameObject<TableManager>.Instance.gameObject);
			SingletonForGameObject<TableManager>.Instance.LoadAllData(() => isTableLoaded = true);

			new SceneLoader().LoadAll();

			while (!isTableLoaded || !SceneManager.GetSceneByName("Lobby").isLoaded || !SceneManager.GetSceneByName("IngameScene").isLoaded)
			{
				yield return null;
			}

			onInitialize_();
		}
	}
}
