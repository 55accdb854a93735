/*
 * Base component that caches its own transform in _trans at Awake and shows or hides its
 * GameObject.
 */
using UnityEngine;

namespace DorteRia
{
	public class TransformMonoBehaviour : MonoBehaviour
	{
		protected Transform _trans;

		private void Awake()
		{
			_trans = transform;
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
