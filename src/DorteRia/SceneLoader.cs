/*
 * Loads the listed scenes additively, one per recursive call, in array order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DorteRia
{
	public class SceneLoader
	{
		public const string CONTAINER = "Container";
		public const string CONATINER_PATH = "Assets/DorteRiaProject/Scenes/" + CONTAINER + ".unity";

		string[] _arrScene = new[] { "Lobby", "IngameScene" };
		int _nLoadIndex;

		public void LoadAll()
		{
			if (_arrScene.Length <= 0)
			{
				return;
			}

			_nLoadIndex = 0;
			LoadRecursive();
		}

		void LoadRecursive()
		{
			SceneManager.LoadScene(_arrScene[_nLoadIndex], LoadSceneMode.Additive);

			// With two scenes, the first call loads Lobby and moves the index to 1; the second
			// loads IngameScene and reaches 2, and then the array is cleared.
			if (++_nLoadIndex < _arrScene.Length)
			{
				LoadRecursive();
				return;
			}
			else
			{
				_arrScene = null;
				return;
			}
		}
	}
}
