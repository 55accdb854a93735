/*
 * Holds the cameras, UI roots and backgrounds shared across scenes as a singleton, and drives app
 * start, the choice of first scene, reconnect and the back key. On awake it keeps the screen on,
 * hides the game and lobby views, sets the letterbox from the screen ratio and additively loads
 * the Loader scene. Loading code later calls OnAppLoadingComplete, which picks Prologue or Lobby.
 * Reconnect tears down the shared managers and hands off to the Reconnect scene, which reloads
 * Container.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace DorteRia {
	// Container singleton
	public class Container : SingletonForGameObject<Container> {
		[Header("[Common]")]
		public GameObject goLetterBox;
		public GameObject goContainerBindingList;

		[Header("[Camera]")]
		public Camera uiCamera;
		public Camera lobbyCamera;
		public Camera gameCamera;

		[Header("[UI]")]
		public GameObject lobbyUI;
		public GameObject gameUI;
		public GameObject loadingUI;

		[Header("[BG]")]
		public GameObject lobbyBGImg;
		public GameObject ingameBGImg;

        protected override void DorteRiaAwake() {
			
            
			
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
            gameCamera.gameObject.SetActive(false);
            lobbyCamera.gameObject.SetActive(false);
            lobbyUI.gameObject.SetActive(false);

            // The letterbox is shown only when IsDesiredRadio is false, that is when the
            // height-to-width ratio is at or above the threshold.
            goLetterBox.SetActive(!IsDesiredRadio());
            StartCoroutine(LoadLoaderSceneCoroutine());
        }
		
		System.Collections.IEnumerator LoadLoaderSceneCoroutine(){

            // Additive mode keeps this Container scene loaded alongside Loader.
            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync("Loader", LoadSceneMode.Additive);
            yield return asyncOperation;
            // Loader becomes the active scene, so later GetActiveScene calls and newly created
            // objects refer to it.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Loader"));
		}
		
		public bool IsDesiredRadio()
		{
			// Example: a 1920x1080 landscape screen gives 1080/1920 = 0.5625, which is below the
			// threshold, so it returns true and no letterbox is shown. A 1080x1920 portrait screen
			// gives about 1.78, so it returns false and the letterbox is shown.
			const float desiredRatio = 0.568125f;
			float radio = (float)Screen.height/Screen.width;
			if( radio < desiredRatio )
			{
				return true;
			}
			
			return false;
		}

		public void OnAppLoadingComplete() {
			
			SingletonForGameObject<Lobby>.Instance.gameObject.SetActive(false);
			SingletonForGameObject<Game>.Instance.gameObject.SetActive(false);
            
			SceneParamData _prm = new SceneParamData();
			_prm.state = SceneParamData.State.VISIT;
			// Users without a set name go to the prologue, and the other users go to the lobby.
			// The Lobby and Game roots are hidden first. afterRemove_ true makes
			// SceneTransitionManager unload the scene being left when it switches.
			if(	!SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.hasSetName ) {
				if(SingletonForGameObject<AppEventManager>.Instance.isNewMember){
					SingletonForGameObject<AppEventManager>.Instance.InitialLoadingTime();
				}
				SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_PROLOGUE, _prm, afterRemove_:true);
				lobbyUI.SetActive(false);
			}
			else {
				SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_LOBBY, _prm, afterRemove_:true);
			}
			
		}
		
		private void OnApplicationPause(bool pauseStatus) {
			// This applies only to new members: the OnTick invoke stops on pause, and resuming
			// does not restart it in this class.
			if(pauseStatus && SingletonForGameObject<AppEventManager>.Instance.isNewMember){
				CancelInvoke("OnTick");
			}
		}


        public void OnInitLobby() {
			
            Singleton<SequenceNotice>.Instance.SetOnComplete(OnSequenceNotice);
            Singleton<SequenceNotice>.Instance.ShowBySequence();
        }

        private void OnSequenceNotice() {
            SingletonForGameObject<SceneTransitionManager>.Instance.OnFadeOutComplete();
        }

        public void Reconnect() {
			StartCoroutine(ReconnectCoroutine());
		}

		private System.Collections.IEnumerator ReconnectCoroutine() {
			int n = 0;

			while(true) {
				yield return null;

				// n reaches 3 on the third yield, so the teardown starts three frames after
				// Reconnect is called.
				if( ++n == 3 ) {
					break;
				}
			}

			// The teardown turns off the UI camera, clears popups and highlights, stops music,
			// unloads bundles and clears purchases before the Single-mode load replaces every open
			// scene.
			uiCamera.enabled = false;

			PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.HideAll();
			SingletonForGameObject<HighlightManager>.Instance.UnregistAll();
			SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
			SingletonForGameObject<AssetBundleManager>.Instance.UnloadAll();
			InAppPurchaser.Clear();

			if( goContainerBindingList != null ) {
				UnityEngine.Object.Destroy(goContainerBindingList);
			}

			SceneManager.LoadScene("Reconnect", LoadSceneMode.Single);
		}

		void Update(){
			
            // Unity reports the Android back button as Escape. Only the current popup reacts, and
            // only when it is active in the hierarchy and flagged for the back button.
            if( !Input.GetKeyDown(KeyCode.Escape) ) {
				return;
			}
			
            var currentPopup = PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.currentPopup;
           
            if( currentPopup != null && currentPopup.gameObject.activeInHierarchy && currentPopup.isApplyAndroidBackButton ) {
				currentPopup.Hide();
                
				return;
			}
            
        }
		
		public void StartScene() {}
		public void EndScene() {}



    }	// class Container
}	// namespace DorteRia
