// The scene builders: what the missing scene files held, as blank placeholders around the real components.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Placeholders;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Each scene name maps to the method that builds it when the scene loads; Prologue and
		/// Reconnect get only their root. The foreach variable is fresh on each pass in C#, so each
		/// lambda keeps its own name.
		/// </summary>
		public static void Register()
		{
			SceneManager.RegisterSceneBuilder("Container", Container);
			SceneManager.RegisterSceneBuilder("Loader", Loader);
			SceneManager.RegisterSceneBuilder("Lobby", Lobby);
			SceneManager.RegisterSceneBuilder("Roadmap", Roadmap);
			foreach (var name in new[] { "Prologue", "Reconnect" })
				SceneManager.RegisterSceneBuilder(name, () => Root(name, null));
			SceneManager.RegisterSceneBuilder("IngameScene", Ingame);
		}

		// The scene's root object [0] carrying the component named like the scene.
		internal static GameObject Root(string name, Action<GameObject> wire, params string[] more)
		{
			var go = new GameObject(name);
			// The root stays inactive while it is built and wired. The game components' Awake and
			// OnEnable therefore run only at SetActive(true), after every reference is set.
			go.SetActive(false);
			go.AddComponent(T(name));
			// Extra types join the root's own component, e.g. "Game" beside IngameScene.
			foreach (var m in more) go.AddComponent(T(m));
			// Fill runs before wire, so the callback can reach objects that Fill created, such as
			// Container's loadingUI.
			Fill(go);
			wire?.Invoke(go);
			go.SetActive(true);
			return go;
		}

		// A child with the given components, each filled.
		internal static GameObject Make(GameObject parent, string name, params Type[] components)
		{
			var go = Child(parent, name);
			// Each given type goes through Add, so an existing component is reused and then
			// filled.
			foreach (var t in components) Add(go, t);
			return go;
		}

		static void Container()
		{
			Root("Container", go => {
				var c = go.GetComponent<DorteRia.Container>();
				Add(c.loadingUI, T("CoverManager"));
				Add<CanvasGroup>(c.lobbyUI);
				var lobbyUI = (DorteRia.LobbyUIManager)Add(c.lobbyUI, T("LobbyUIManager"));
				Add<RectTransform>(lobbyUI.uiBottomTrailerProgress.goGauge).sizeDelta = new Vector2(300, 40);
				lobbyUI.uiBoardSelect.btnTypes = new[] { "A", "B", "C" }.Select(n => Make(lobbyUI.uiBoardSelect.panel, "btnType" + n, typeof(Button)).GetComponent<Button>()).ToArray();
				Add<CanvasGroup>(lobbyUI.uiBottomPlayBtn.playGuide);
				Add<ParticleSystem>(go.GetComponent<DorteRia.CommonEffectManager>().prefabAppear.goParticle);
				// Each of the three UI roots gets a Canvas and is put on the "UI" layer.
				foreach (var ui in new[] { c.lobbyUI, c.gameUI, c.loadingUI }) {
					Add<Canvas>(ui);
					ui.layer = LayerMask.NameToLayer("UI");
				}
				Add<Image>(c.lobbyBGImg);
				Add<Image>(c.ingameBGImg);
				// Two lobby backgrounds, lobby_bg_1 and lobby_bg_2, one per episode, matching the
				// two trailers that Lobby builds.
				go.GetComponent<DorteRia.CommonResource>().arrLobbyBackground = Enumerable.Range(1, 2).Select(ep => new Sprite { name = "lobby_bg_" + ep }).ToArray();
				var sound = go.GetComponent<DorteRia.SoundManager>();
				sound.arrBGM = Clips<DorteRia.E_BGM>();
				sound.arrSFX = Clips<DorteRia.E_SFX>();
				go.GetComponent<DorteRia.ResourceManager>().arrResouce = Enum.GetNames(typeof(DorteRia.E_Resource)).Select(Resource).ToArray();
			}, "ResourceManager", "SoundManager", "IconBinder", "CommonEffectManager", "CommonResource", "TimerManager", "LifeManager");
		}

		static void Loader()
		{
			Root("Loader", go => {
				var l = go.GetComponent<DorteRia.Loader>();
				Add<RectTransform>(l.bar);
				Add<Button>(l.goPlay);
				Add<Button>(l.goFacebook);
				Make(l.goFacebook, "icon");
				Make(l.goFacebook, "label", T("LocalizationText"));
				var menu = Make(l.goSetting, "ExtendedMenu");
				// Background is made first so it is child 0 of ExtendedMenu, the child the last
				// step takes as goBackground. BGM and SFX follow, each a button with On and Off
				// children.
				Make(menu, "Background", typeof(Image));
				foreach (var name in new[] { "BGM", "SFX" }) {
					var b = Make(menu, name, typeof(Button), typeof(CanvasGroup));
					Make(b, "On");
					Make(b, "Off");
				}
				Make(l.goSetting, "ClosedMenu", typeof(Button));
				Add<CanvasGroup>(l.goSetting);
				// its buttons are its children (read in Awake); goBackground is the open menu's background
				l.goSetting.AddComponent<DorteRia.UILoaderSetting>().goBackground = menu.transform.GetChild(0).gameObject;
			});
		}
	}
}
