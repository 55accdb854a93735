// Stand-in for Path-o-logical PoolManager's PathologicalGames.SpawnPool: instances of prefabs, reused after despawn.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		// Prefabs by name; a name without a prefab spawns a blank object so named (the art is missing).
		public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
		readonly Dictionary<Transform, string> _spawned = new Dictionary<Transform, string>();
		readonly List<KeyValuePair<string, Transform>> _despawned = new List<KeyValuePair<string, Transform>>();

		public Transform Spawn(string prefabName) {
			Transform instance = null;
			int i = _despawned.FindIndex(p => p.Key == prefabName && p.Value != null);
			if (i >= 0) {
				instance = _despawned[i].Value;
				_despawned.RemoveAt(i);
			}
			else if (prefabs.TryGetValue(prefabName, out Transform prefab)) {
				instance = Instantiate(prefab, transform);
			}
			else {
				instance = new GameObject(prefabName).transform;
				instance.SetParent(transform, false);
			}
			_spawned[instance] = prefabName;
			instance.gameObject.SetActive(true);
			return instance;
		}

		public void Despawn(Transform instance) {
			if (!_spawned.TryGetValue(instance, out string prefabName)) return;
			_spawned.Remove(instance);
			instance.gameObject.SetActive(false);
			_despawned.Add(new KeyValuePair<string, Transform>(prefabName, instance));
		}

		public void Despawn(Transform instance, float seconds) {
			StartCoroutine(DespawnLater(instance, seconds));
		}

		public void DespawnAll() {
			foreach (Transform instance in new List<Transform>(_spawned.Keys)) {
				Despawn(instance);
			}
		}

		IEnumerator DespawnLater(Transform instance, float seconds) {
			yield return new WaitForSeconds(seconds);
			Despawn(instance);
		}
	}
}
