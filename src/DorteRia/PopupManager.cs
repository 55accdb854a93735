/*
 * Popup registry singleton specialised for AbstractPopup-based popups.
 */
using UnityEngine;

namespace DorteRia
{
	public class PopupManager
						: PopupSingletonForGameObject<PopupManager, AbstractPopup>
	{
	}
}
