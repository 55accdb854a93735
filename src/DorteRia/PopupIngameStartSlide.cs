/*
 * Plays the level-start intro. Start creates a ClearCondition object for each collect target under
 * conditionsContainer, places both Spine characters 600 units below their homes, and runs
 * ProcessSlide. That coroutine brings the characters up, drops the panel from above the screen,
 * lets it drift, then sends everything off screen and calls Close. Close invokes the callback
 * given to Set and hides the popup; OnHide then starts the level music, and destroy returns the
 * characters and clears the condition objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;

namespace DorteRia
{
    public class PopupIngameStartSlide : AbstractPopup
    {
        public GameObject slidePanel;
        public Transform conditionsContainer;
		public GameObject actressContainer;
		public GameObject actorContainer;

		private System.Action _onClose;
		private GameObject _actressAni;
		private GameObject _actorAni;
		private Vector3 _actressHomePos;
		private Vector3 _actorHomePos;

        /// <summary>
        /// This keeps every instantiated ClearCondition so DorteRiaOnDestroy can call Clear on each
        /// one.
        /// </summary>
        private List<GameObject> _listClearConditions = new List<GameObject>();


        public void Start() {
            foreach (var clearData in GameState.Instance.collectTargets)
            {
                var go = GameObject.Instantiate(SingletonForGameObject<ResourceManager>.Instance.GetByStr("ClearCondition"));
                // Passing false keeps the prefab's local layout instead of its world position.
                go.transform.SetParent(conditionsContainer, false);
                go.GetComponent<ClearCondition>().Init(clearData);

                _listClearConditions.Add(go);
            }

			SetCharacters();

            StartCoroutine(ProcessSlide());
			SoundManager.Instance.sfx.Play(E_SFX.st_sfx_level_start);
        }

		void SetCharacters()
		{
			// Home positions are captured before the containers are moved down by 600.
			_actressHomePos = actressContainer.transform.localPosition;
			_actorHomePos = actorContainer.transform.localPosition;

			_actressAni = CharacterFactory.Instance.GetCharacter(CharacterFactory.MAIN_CHARACTER_NAME);
			_actressAni.SetActive(true);
			_actressAni.transform.SetParent(actressContainer.transform);
			_actressAni.transform.localPosition = Utils.v3Zero;
			_actressAni.transform.localScale = Utils.v3One;
			_actressAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;

			actressContainer.transform.localPosition = _actressHomePos - 600f*Utils.v3Up;
			Spine.Unity.SkeletonAnimation sk = _actressAni.GetComponent<Spine.Unity.SkeletonAnimation>();
            string strSkinName = Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));

            sk.skeleton.SetSkin(strSkinName);
            sk.skeleton.SetSlotsToSetupPose();
            sk.AnimationState.Apply(sk.skeleton);
			AnimationPlayer.PlaySpine(sk, "SURPRISE", true);


			// actor set
			_actorAni = CharacterFactory.Instance.GetCharacter("Partner_" + Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));
			_actorAni.SetActive(true);
			_actorAni.transform.SetParent(actorContainer.transform);
			_actorAni.transform.localPosition = Utils.v3Zero;
			_actorAni.transform.localScale = Utils.v3One;
			_actorAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;

			actorContainer.transform.localPosition = _actorHomePos - 600f*Utils.v3Up;
			Spine.Unity.SkeletonAnimation sk1 = _actorAni.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            sk1.skeleton.SetSlotsToSetupPose();
			sk1.AnimationState.Apply(sk1.skeleton);
			AnimationPlayer.PlaySpine(sk1, "POSITIVE", true);
		}

        /// <summary>
        /// The timeline runs as follows: at 0 s the panel sits at Y = Screen.height and the
        /// characters rise to -360 over 0.7 s; at 0.3 s the panel slides to -30; at 1.0 s it drifts
        /// to -60; at 1.7 s everything leaves; at 2.8 s Close runs.
        /// </summary>
        IEnumerator ProcessSlide()
        {
            slidePanel.transform.localPosition = new Vector3(0, Screen.height, 0);

			SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_pop_in);
			actressContainer.transform.DOLocalMoveY(-360, 0.7f).SetEase(Ease.OutSine);
			actorContainer.transform.DOLocalMoveY(-360, 0.7f).SetEase(Ease.OutSine);

            yield return YieldInstructionCache.WaitForSeconds(0.3f);

            slidePanel.transform.DOLocalMoveY(-30, 0.7f).SetEase(Ease.OutSine);

            yield return YieldInstructionCache.WaitForSeconds(0.7f);

            slidePanel.transform.DOLocalMoveY(-60, 0.8f);

            yield return YieldInstructionCache.WaitForSeconds(0.7f);

			SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);
            slidePanel.transform.DOLocalMoveY(Screen.height, 0.7f).SetEase(Ease.InSine);
            actressContainer.transform.DOLocalMoveX(-1000, 0.7f).SetEase(Ease.InBack);
            actorContainer.transform.DOLocalMoveX(1000, 0.7f).SetEase(Ease.InBack);

            yield return YieldInstructionCache.WaitForSeconds(1.1f);

            Close();
        }
        
        protected override void DorteRiaOnDestroy()
        {
			CharacterFactory.Instance.ReleaseItem(_actressAni);
			CharacterFactory.Instance.ReleaseItem(_actorAni);

            // share
            base.DorteRiaOnDestroy();

            // custom
            foreach (var go in _listClearConditions)
            {
                go.GetComponent<ClearCondition>().Clear();
            }
            _listClearConditions.Clear();
        }

        private void Close()
        {
            _onClose();
            Hide();
        }

        protected override void OnHide()
        {
            base.OnHide();

            // The music follows the level number: an even level plays track 1 and an odd level
            // plays track 2.
            SoundManager.Instance.bgm.Play((E_BGM)(SingletonForGameObject<GameState>.Instance.CurrentLevel%2 == 0 ? 1 : 2));
        }

        /// <summary>
        /// This must be set before ProcessSlide reaches Close, about 2.8 s after Start.
        /// </summary>
        public void Set(System.Action onClose_)
        {
            _onClose = onClose_;
		}
    }
}
