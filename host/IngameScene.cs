// The IngameScene scene: its root carries IngameScene and Game; the board under GameEngine, the UI under UICanvas.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Placeholders;

namespace Host
{
	public static partial class Scenes
	{
		static void Ingame()
		{
			Root("IngameScene", go => {
				var scene = go.GetComponent<IngameScene>();
				// GameEngine: child(0) the board container, child(0).child(0) the touch layer.
				Make(Make(scene.GameEngine.gameObject, "Board"), "TouchLayer");
				// placed in the scene: its lists are made in Start, before the engine asks whether it is stable
				Make(go, "GameSceneEffectManager", T("GameSceneEffectManager"));
				var canvas = Make(go, "UICanvas", typeof(Canvas));
				scene.UIIngame.transform.SetParent(canvas.transform, false);
				IngameSetting(scene.UIIngame.UIIngameSetting);
				var items = scene.UIIngame.UIItems;
				items.arrSlots = new[] { "slot0", "slot1" }.Select(n => ItemSlot<DorteRia.IngameItemSlot>(Make(items.gameObject, n))).ToArray();
			}, "Game");
		}

		// An item slot: goInfo holds the count, the "add" icon and the "selected" icon; one pack per item kind.
		internal static S ItemSlot<S>(GameObject go) where S : DorteRia.BaseItemSlot
		{
			var slot = Add<S>(go);
			Make(slot.goInfo, "count", T("LocalizationText"));
			Make(slot.goInfo, "add");
			Make(slot.goInfo, "selected");
			slot.arrItemPack = Enumerable.Range(0, 6).Select(i => Make(go, "pack_" + i)).ToArray();
			return slot;
		}
	}
}
