/*
 * StartScene sets the same downward slide of 400, hides the board and wires style button i to type
 * i + 1. SetSelectMode hides the last piece's thumbnails, reads the furniture row, builds one
 * thumbnail per button and selects the current style, which Lobby previews. Confirm and cancel
 * slide the board out through LobbyUIManager and call Lobby's handler for a new piece or for a
 * change. ClearSelectButton destroys the thumbnails and resets the state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia {
	// the board where a piece of furniture's style (A, B, C) is picked, previewed in the trailer and confirmed
	public class UIBoardSelect : SlidableUIBase {
		public Button[] btnTypes;	// style A, B, C
		public Button btnConfirm;
		public Button btnCancel;
		public Text tfName;
		public Text tfPrice;
		public ThumbnailFactory thumbnailFactory;

		private int _episodeID;
		private int _furnitureID;
		private int _selectedType;
		private bool _isNewFurniture;

		public override void SliderAwake() {
			base.SliderAwake();

			_slideType = SlideType.DOWN;
			_gap = 400;
			_homePosition = panel.transform.localPosition;
		}

		public void StartScene() {
			SliderAwake();
			Show(false);

			for (int i = 0; i < btnTypes.Length; i++) {
				// A copy is needed on each pass: a for loop shares i, so lambdas that captured it
				// would all pass btnTypes.Length + 1.
				int type = i + 1;
				btnTypes[i].onClick.AddListener(() => OnBtnType(type));
			}
			btnConfirm.onClick.AddListener(OnBtnConfirm);
			btnCancel.onClick.AddListener(OnBtnCancel);
		}

		public override void OnSlideComplete() {
			isMoving = false;
			if (!isVisible) {
				Show(false);
			}
		}

		public void SetSelectMode(int furnitureID_, int currentType_, bool isNewFurniture_) {
			// Runs before _furnitureID is replaced, so it acts on the previous piece's thumbnails.
			// On the first call _furnitureID is 0 and nothing happens.
			HideThumbnails(false);

			_episodeID = UserData.FOCUSED_EPISODE;
			_furnitureID = furnitureID_;
			_isNewFurniture = isNewFurniture_;

			// The row key is episode * 100 + furniture; for example, episode 2 and furniture 7
			// give 207.
			Table_furnitureRow row = SingletonForGameObject<TableManager>.Instance.GetfurnitureRow(_episodeID * 100 + _furnitureID);
			tfName.text = row.name;
			// A price is shown only when isNewFurniture_ is true; a change shows an empty price.
			tfPrice.text = _isNewFurniture ? row.price.ToString() : string.Empty;

			for (int i = 0; i < btnTypes.Length; i++) {
				thumbnailFactory.SetFurnitureThumbnail(_episodeID, _furnitureID, i + 1, btnTypes[i].transform);
			}

			SelectType(currentType_);
		}

		public void ClearSelectButton() {
			// Must run before _furnitureID is reset below, or its zero guard would skip the
			// destroy.
			HideThumbnails(true);
			thumbnailFactory.ClearDic();

			_selectedType = 0;
			_furnitureID = 0;
			for (int i = 0; i < btnTypes.Length; i++) {
				btnTypes[i].interactable = true;
			}
		}

		private void HideThumbnails(bool destroy_) {
			if (_furnitureID == 0) {
				return;
			}

			for (int i = 0; i < btnTypes.Length; i++) {
				thumbnailFactory.DisableFurniture(_episodeID, _furnitureID, i + 1, destroy_);
			}
		}

		// the chosen style is shown in the trailer at once
		private void SelectType(int type_) {
			_selectedType = type_;
			for (int i = 0; i < btnTypes.Length; i++) {
				// The chosen style's button is disabled: type 2 leaves buttons 1 and 3 usable.
				btnTypes[i].interactable = i + 1 != _selectedType;
			}

			SingletonForGameObject<Lobby>.Instance.OnSelectFurniture(_furnitureID, _selectedType);
		}

		private void OnBtnType(int type_) {
			if (isMoving || !isVisible) {
				return;
			}

			SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
			SelectType(type_);
		}

		private void OnBtnConfirm() {
			if (isMoving || !isVisible) {
				return;
			}

			SingletonForGameObject<LobbyUIManager>.Instance.SetTweenVisible(false, this);
			if (_isNewFurniture) {
				SingletonForGameObject<Lobby>.Instance.OnConfirmFurniture(_furnitureID);
			}
			else {
				SingletonForGameObject<Lobby>.Instance.OnChangeFurniture(_furnitureID);
			}
		}

		private void OnBtnCancel() {
			if (isMoving || !isVisible) {
				return;
			}

			SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
			SingletonForGameObject<LobbyUIManager>.Instance.SetTweenVisible(false, this);
			if (_isNewFurniture) {
				SingletonForGameObject<Lobby>.Instance.OnCancleFurniture();
			}
			else {
				SingletonForGameObject<Lobby>.Instance.OnChangeCancleFurniture();
			}
		}
	}
}
