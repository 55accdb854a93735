/*
 * Generic singleton that loads, caches and controls popups keyed by E_Resource. Get instantiates a
 * popup from ResourceManager the first time a key is requested, parents it under the singleton's
 * GameObject and stores it in dicPopups. The other methods look the popup up there to show, hide,
 * reorder or query it. Popups that destroy themselves after use call Remove, so the next Get loads
 * them again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
	public class PopupSingletonForGameObject<T, POPUP_TYPE_BASE> : SingletonForGameObject<T>
		where T : SingletonForGameObject<T>
		where POPUP_TYPE_BASE : AbstractPopup, new()
	{
		public delegate void DelegatePopup(POPUP_TYPE_BASE popup_);

		private Dictionary<E_Resource, POPUP_TYPE_BASE> dicPopups = new Dictionary<E_Resource, POPUP_TYPE_BASE>();

		new public static T Instance
		{
			get
			{
				if (singletonInstance == null)
				{
					// The lazily created host goes on the UI layer, under a Canvas on the same
					// layer; when several canvases match, the last one in the array wins, and when
					// none match it stays at the scene root.
					var go = new GameObject();
					go.layer = LayerMask.NameToLayer("UI");

					Canvas[] canvasArray = FindObjectsOfType<Canvas>();

					for (int i = 0, iMax = canvasArray.Length; i < iMax; ++i)
					{
						if (canvasArray[i].gameObject.layer == go.layer)
						{
							go.transform.parent = canvasArray[i].transform;
						}
					}

					go.transform.localPosition = Vector3.zero;
					singletonInstance = go.AddComponent<T>();
				}
				return singletonInstance;
			}
            private set { }
		}

		public Dictionary<E_Resource, POPUP_TYPE_BASE> popups { get { return dicPopups; } }

		public POPUP_TYPE_BASE currentPopup
		{
			// Picks the active popup with the highest sibling index, which is the one drawn last;
			// ties keep the first popup found, and null means none is active. The indices are
			// comparable because Get parents every popup under the same transform.
			get
			{
				var enumerator = dicPopups.GetEnumerator();
				POPUP_TYPE_BASE popup = null;

				while (enumerator.MoveNext())
				{
					if (popup == null)
					{
						if (enumerator.Current.Value.gameObject.activeSelf)
						{
							popup = enumerator.Current.Value;
						}
					}
					else if (enumerator.Current.Value.gameObject.activeSelf)
					{
						if (enumerator.Current.Value.transform.GetSiblingIndex() > popup.transform.GetSiblingIndex())
						{
							popup = enumerator.Current.Value;
						}
					}
				}

				return popup;
			}
		}

		public void Create<POPUP_TYPE>(E_Resource eResource_)
			where POPUP_TYPE : POPUP_TYPE_BASE, new()
		{
			Get<POPUP_TYPE>(eResource_);
		}

		public void PreloadAsync<POPUP_TYPE>(E_Resource eResource_)
												where POPUP_TYPE		: POPUP_TYPE_BASE, new()
		{
			Get<POPUP_TYPE>(eResource_).HideImmediately();
		}

		public POPUP_TYPE Show<POPUP_TYPE>(E_Resource eResource_)
												where POPUP_TYPE		: POPUP_TYPE_BASE, new()
		{
			POPUP_TYPE popup = Get<POPUP_TYPE>(eResource_);
			popup.transform.SetAsLastSibling();
			popup.Show();

			return popup;
		}

		public void SetAsLastSibling<POPUP_TYPE>(E_Resource eResource_)
												where POPUP_TYPE		: POPUP_TYPE_BASE, new()
		{
			POPUP_TYPE_BASE popup = Get<POPUP_TYPE>(eResource_);

			if (popup != null)
			{
				popup.SetAsLastSibling();
			}
		}

		public void Hide(E_Resource eResource_)
		{
			POPUP_TYPE_BASE popup;
			if (dicPopups.TryGetValue(eResource_, out popup))
			{
				// Only a popup active in the hierarchy is hidden; Hide lets an AnimatorPopup
				// animate, unlike HideImmediately below.
				if (popup.gameObject.activeInHierarchy)
				{
					popup.Hide();
				}
			}
		}

		public void HideImmediately(E_Resource eResource_)
		{
			POPUP_TYPE_BASE popup;
			if (dicPopups.TryGetValue(eResource_, out popup))
			{
				if (popup.gameObject.activeInHierarchy)
				{
					popup.HideImmediately();
				}
			}
		}

		public bool IsShow(E_Resource eResource_)
		{
			POPUP_TYPE_BASE popup;
			if (dicPopups.TryGetValue(eResource_, out popup))
			{
				// An unknown key counts as not shown.
				return popup.gameObject.activeInHierarchy;
			}
			return false;
		}

		public POPUP_TYPE Get<POPUP_TYPE>(E_Resource eResource_)
												where POPUP_TYPE		: POPUP_TYPE_BASE, new()
		{
			POPUP_TYPE_BASE popup;
			if (dicPopups.TryGetValue(eResource_, out popup) == false)
			{
				if (dicPopups.ContainsKey(eResource_) == false)
				{
					// After parenting, the prefab's local position is kept with z set to 0, and
					// the scale is reset to one.
					GameObject		loadedObject			= ResourceManager.Instance.Get(eResource_);
					Vector3			originalLocalPosition	= loadedObject.transform.localPosition;

					GameObject go									= Instantiate(loadedObject);
					// The stored component is the base type, and the returned value is cast with
					// as, so asking for a type it is not yields null.
					popup											= go.GetComponent<POPUP_TYPE_BASE>();
					popup.eResource									= eResource_;
					go.transform.SetParent(transform);

					originalLocalPosition.z							= 0f;
					go.transform.localPosition						= originalLocalPosition;
					go.transform.localScale							= Vector3.one;

					dicPopups.Add(eResource_, popup);
				}
				else
				{
					popup = dicPopups[eResource_];
				}
			}

			return popup as POPUP_TYPE;
		}

		public void HideAll()
		{
			// Active popups are collected first because hiding one can disable and destroy it and
			// reach Remove, which would change dicPopups during enumeration.
			var enumerator = dicPopups.GetEnumerator();
			List<POPUP_TYPE_BASE> popupList = new List<POPUP_TYPE_BASE>();

			while (enumerator.MoveNext())
			{
				if (enumerator.Current.Value.gameObject.activeSelf)
				{
					popupList.Add(enumerator.Current.Value);
				}
			}

			for (int i = 0; i < popupList.Count; ++i)
			{
				popupList[i].HideImmediately();
			}

			popupList.Clear();
			popupList = null;
		}

		public void Remove(E_Resource eResource_)
		{
			if (dicPopups.ContainsKey(eResource_))
			{
				dicPopups.Remove(eResource_);
			}
		}
	}
}
