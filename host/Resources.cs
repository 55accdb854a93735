// The prefabs of ResourceManager.arrResouce and the sound clips, as blank placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Placeholders;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// One blank clip per name of E, named after it; nothing else of a clip is set.
		/// </summary>
		static AudioClip[] Clips<E>() where E : Enum
		{
			return Enum.GetNames(typeof(E)).Select(n => new AudioClip { name = n }).ToArray();
		}

		// The prefab of an E_Resource entry, carrying the components the code gets from it.
		static GameObject Resource(string name)
		{
			var go = Prefab(name);
			// This one name is swapped for PopupNoPossibleMove before T is called; every other
			// name passes unchanged.
			var own = T(name == "PopupIngameNoPossibleMoves" ? "PopupNoPossibleMove" : name);
			// Only a Component type is added to the prefab; a null or non-component result adds
			// nothing.
			if (own != null && typeof(Component).IsAssignableFrom(own)) Add(go, own);
			if (name.StartsWith("Popup")) Add<CanvasGroup>(go);
			// Ingame, Lives and End read the popup's own component, so they must run after it is
			// added above.
			Ingame(name, go);
			Lives(name, go);
			End(name, go);
			if (name == "GameRetryBoard") Add<CanvasGroup>(go);
			if (name.StartsWith("NEWPOP_") || name.StartsWith("eff_")) Add<ParticleSystem>(go);
			if (name.StartsWith("Furniture_")) {
				Add(go, T("LongClickButton"));
				Add<Animator>(go);
				// Each of the styles A, B and C becomes a RectTransform child that holds an img
				// child.
				foreach (var style in new[] { "A", "B", "C" }) Add<RectTransform>(Make(Make(go, style, typeof(RectTransform)), "img"));
			}
			else if (name.StartsWith("Partner_") || name.StartsWith("POPUP_") || name == "Jennifer") {
				Add<MeshRenderer>(go);
				Add<Spine.Unity.SkeletonAnimation>(go);
			}
			else if (name.ToUpperInvariant() == name && !name.StartsWith("NEWPOP_")) {
				Add<MeshRenderer>(go);
				Add<Spine.Unity.SkeletonAnimation>(go);
				Add<Animator>(go);
			}
			return go;
		}

		// What the life shop and the lobby settings read by child index; the rename board starts hidden.
		static void Lives(string name, GameObject go)
		{
			if (name == "PopupLifeShop") {
				var shop = go.GetComponent<DorteRia.PopupLifeShop>();
				// The order of the names is the order of the children, which the shop reads by
				// index.
				foreach (var child in new[] { "buyType", "okType" }) Make(shop.btnLife.gameObject, child);
			}
			else if (name == "PopupSetting") {
				var setting = go.GetComponent<DorteRia.PopupSetting>();
				// Each sound button gets On, then Off, as its two children.
				foreach (var b in new[] { setting.btnBgm, setting.btnSfx }) { Make(b.gameObject, "On"); Make(b.gameObject, "Off"); }
				foreach (var child in new[] { "btnLogout", "btnLogin" }) Make(setting.goFacebook, child, typeof(Button));
				Add(setting.goRenamePopup, T("BoardUserName"));
				setting.goRenamePopup.SetActive(false);
			}
		}

		// The ingame settings: the panel holds its buttons, each sound button its on/off images.
		static void IngameSetting(UIIngameSetting setting)
		{
			// With false, SetParent keeps each local position, rotation and scale rather than the
			// world ones.
			foreach (var b in new[] { setting.btnBgm, setting.btnSFX, setting.btnHelp, setting.btnQuit }) b.transform.SetParent(setting.mainPanel.transform, false);
			foreach (var image in new[] { setting.imageBGMOn, setting.imageBGMOff }) image.transform.SetParent(setting.btnBgm.transform, false);
			foreach (var image in new[] { setting.imageSFXOn, setting.imageSFXOff }) image.transform.SetParent(setting.btnSFX.transform, false);
		}

		// The level-end popups: the backdrop image they fade as child(0), the panels they fade, the goals of the
		// out-of-moves popup, one picture per unlockable item, the booster slots of the retry board.
		static void End(string name, GameObject go)
		{
			// SetSiblingIndex(0) moves the backdrop to the front, so it is child(0) whatever
			// children were made before it.
			if (name == "PopupGameQuit" || name == "PopupGameFail" || name == "PopupItemUnlocked") Make(go, "bgBlack", typeof(Image)).transform.SetSiblingIndex(0);
			// A popup whose component matches none of these types, or that has no such component,
			// gets nothing from this switch.
			switch (go.GetComponent<DorteRia.AbstractPopup>()) {
			case DorteRia.PopupGameQuit quit: Add<CanvasGroup>(quit.slidePanel); break;
			case DorteRia.PopupLevelCompleteSlide slide: Add<CanvasGroup>(slide.coinContainer); break;
			case DorteRia.PopupItemUnlocked unlocked:
				Add<CanvasGroup>(unlocked.slidePanel);
				// One child per item id, in the order 11, 12, 21, 22, 23, and goList keeps that
				// order.
				unlocked.goList = new[] { 11, 12, 21, 22, 23 }.Select(i => Make(unlocked.slidePanel, "item" + i)).ToArray();
				break;
			case DorteRia.PopupIngameOutOfMoves moves:
				Add<CanvasGroup>(moves.slidePanel);
				// Four goal rows, each with icon, count and check; the four lists stay aligned by
				// index, so row i is entry i of each.
				for (int i = 0; i < 4; i++) {
					var condition = Make(moves.slidePanel, "condition" + i);
					moves._listClearConditionContainer.Add(condition);
					moves._listClearConditionImages.Add(Make(condition, "icon", typeof(Image)).GetComponent<Image>());
					moves._listClearConditionCounts.Add(Make(condition, "count", typeof(Text)).GetComponent<Text>());
					moves._listClearConditionChecks.Add(Make(condition, "check"));
				}
				break;
			}
			// Three booster slots, booster0 to booster2, in the order of goBoosterIcon.
			if (name == "GameRetryBoard")
				go.GetComponent<DorteRia.GameRetryBoard>().goBoosterIcon = Enumerable.Range(0, 3).Select(i => ItemSlot<DorteRia.BoosterItemSlot>(Make(go, "booster" + i)).gameObject).ToArray();
		}

		// What the ingame popups and prefabs read by structure.
		static void Ingame(string name, GameObject go)
		{
			switch (name) {
			case "PopupGamePlay": {
				var popup = go.GetComponent<DorteRia.PopupGamePlay>();
				Make(go, "bgBlack", typeof(Image)).transform.SetSiblingIndex(0);
				Add<CanvasGroup>(popup.slidePanel);
				popup.goBoosterIcon = Enumerable.Range(0, 3).Select(i => ItemSlot<DorteRia.BoosterItemSlot>(Make(popup.slidePanel, "booster" + i)).gameObject).ToArray();
				// These four goal rows have no check child, unlike the out-of-moves popup.
				for (int i = 0; i < 4; i++) {
					var condition = Make(popup.slidePanel, "condition" + i);
					popup._listClearConditionContainer.Add(condition);
					popup._listClearConditionImages.Add(Make(condition, "icon", typeof(Image)).GetComponent<Image>());
					popup._listClearConditionCounts.Add(Make(condition, "count", typeof(Text)).GetComponent<Text>());
				}
				break;
			}
			case "PopupTutorial": {
				// child(1): one child per tutorial (0-7), each with its pages, each page with a Button.
				Make(go, "bg", typeof(Image));
				var tutorials = Make(go, "tutorials");
				// 8 tutorials times 2 pages gives 16 pages, each with its own btnNext Button.
				for (int t = 0; t < 8; t++)
					for (int p = 0; p < 2; p++) Make(Make(Make(tutorials, "tutorial" + t), "page" + p), "btnNext", typeof(Button));
				break;
			}
			case "PopupNoticePositive": // goType: child(0) the Facebook picture, child(1) the update one
				Make(go.GetComponent<DorteRia.PopupNoticePositive>().goType, "facebook");
				Make(go.GetComponent<DorteRia.PopupNoticePositive>().goType, "update");
				break;
			case "PopupItemShop": { // child(0) the backdrop image; one picture per item 11, 12, 21, 22, 23
				var shop = go.GetComponent<DorteRia.PopupItemShop>();
				Make(go, "bgBlack", typeof(Image)).transform.SetSiblingIndex(0);
				Add<CanvasGroup>(shop.slidePanel);
				shop.goList = new[] { 11, 12, 21, 22, 23 }.Select(i => Make(shop.slidePanel, "item" + i)).ToArray();
				break;
			}
			case "PopupJewelShop": { // six product slots: jewels, sale, price, buy button
				var shop = go.GetComponent<DorteRia.PopupJewelShop>();
				// Six slots; the four arrays below are built from these in the same order, so
				// index i of each belongs to product i.
				shop.arrProductSlot = Enumerable.Range(0, 6).Select(i => Make(shop.slidePanel, "product" + i, typeof(CanvasGroup))).ToArray();
				shop.arrTextCoin = shop.arrProductSlot.Select(s => Make(s, "tfJewel", typeof(Text)).GetComponent<Text>()).ToArray();
				shop.arrTextSale = shop.arrProductSlot.Select(s => Make(s, "tfSale", typeof(Text)).GetComponent<Text>()).ToArray();
				shop.arrTextPrice = shop.arrProductSlot.Select(s => Make(s, "tfPrice", typeof(Text)).GetComponent<Text>()).ToArray();
				shop.arrButtonPurchase = shop.arrProductSlot.Select(s => Make(s, "btnBuy", typeof(Button)).GetComponent<Button>()).ToArray();
				break;
			}
			case "eff_boxpop":
				Add<Animator>(go);
				break;
			case "ClearCondition": // the check shows only when the goal is reached
				go.GetComponent<ClearCondition>().iconCheck.SetActive(false);
				break;
			}
		}
	}
}
