using UnityEngine;

namespace DorteRia {
	// the lobby's trailer room: builds the Trailer of the focused episode and passes the lobby's calls on to it
	public class TrailerManager : SingletonForGameObject<TrailerManager> {
		public Trailer[] arrTrailer;	// trailer prefab per episode

		[System.NonSerialized] public Trailer currentTrailer;

		public void Initialize() {
			BringTrailer(UserData.FOCUSED_EPISODE);
		}

		public void BringPastTrailer(int episodeID_) {
			BringTrailer(episodeID_);
			SetTrailerPastScale();
		}

		public void UpgradeToNextEpisode() {
			BringTrailer(UserData.FOCUSED_EPISODE);
		}

		private void BringTrailer(int episodeID_) {
			if (currentTrailer != null) {
				currentTrailer.Destroy();
				Destroy(currentTrailer.gameObject);
			}

			Trailer prefab = arrTrailer[episodeID_ - 1];
			currentTrailer = Instantiate<Trailer>(prefab);
			currentTrailer.transform.SetParent(transform);
			currentTrailer.transform.localPosition = prefab.transform.localPosition;
			currentTrailer.transform.localScale = prefab.transform.localScale;
			currentTrailer.gameObject.SetActive(true);
			currentTrailer.Initialize(episodeID_);
		}

		// a past episode is shown finished: full size, no intro
		public void SetTrailerPastScale() {
			currentTrailer.transform.localScale = Utils.v3One - Utils.v3Depth;
			currentTrailer.contentCanvasGroup.alpha = 1f;
		}

		public void SetIconActive(bool isActive_) {
			TrailerUserEpisodeSpec tueSpec = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(UserData.FOCUSED_EPISODE);
			currentTrailer.SetIconActiveTemporary(isActive_ && tueSpec.hasPassedStart);
		}

		public void SetIconVisible(bool isVisible_) {
			currentTrailer.SetIconActiveTemporary(isVisible_);
		}

		public void OnSelectFurniture(int furnitureID_, int typeID_) {
			currentTrailer.ShowTempFurniture(furnitureID_, typeID_);
		}

		public void OnConfirmIcon() {
			currentTrailer.ConfirmSelect();
		}

		public void OnCancleIcon() {
			currentTrailer.CancelSelect();
		}

		public void OnChangeCancelIcon() {
			currentTrailer.CancelChange();
		}

		// a coin flies from the furniture just bought to the trailer progress bar
		public void ShowTrailerGaugeFillEffect() {
			SingletonForGameObject<CommonEffectManager>.Instance.AddCollectThrow(currentTrailer.GetLastFurnitureGlobalPosition(),
				SingletonForGameObject<LobbyUIManager>.Instance.uiBottomTrailerProgress.GetIconPos());
		}

		public void ShowCompleteEffect() {
			currentTrailer.ShowCompleteEffect(currentTrailer.OnResetPool);
		}

		// every episode is finished: the room of the last one sparkles
		public void MaxTrailerCompleteEffect() {
			for (int i = 0, count = currentTrailer.furniturePosList.Count; i < count; i++) {
				Transform furniturePos = currentTrailer.furniturePosList[i].transform;
				if (furniturePos.childCount > 0) {
					SingletonForGameObject<CommonEffectManager>.Instance.AddObjectAppear(furniturePos.position);
				}
			}
		}
	}
}
