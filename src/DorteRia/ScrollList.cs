/*
 * Lays the posters out ITEM_GAP apart under content and keeps the focused one centred by moving
 * content to minus that poster's offset. SetReady builds the items once, and every call then
 * places them again and focuses one. Update rescales each poster every frame from its distance to
 * the centre, so the scale follows any running tween. Scroll and ClearEffectStep both move through
 * MoveTo, which kills any tween still running, and _centerIdx changes when a move starts, before
 * content arrives.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DorteRia {
	// the roadmap's row of movie posters, one per episode plus "coming soon", scrolled one poster at a time
	public class ScrollList : MonoBehaviour {
		public MovieSelectItem prefabItem;
		public Transform content;

		private const float ITEM_GAP = 400f;
		private const float MOVE_TIME = 0.4f;

		private List<MovieSelectItem> _itemList;
		private int _centerIdx;
		private Tweener _moveTween;

		public void SetReady(int focus_) {
			// Items are made only on the first call; later calls reuse them.
			if (_itemList == null) {
				_itemList = new List<MovieSelectItem>();
				int count = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode + 1;
				for (int i = 0; i < count; i++) {
					MovieSelectItem item = Instantiate<MovieSelectItem>(prefabItem);
					item.transform.SetParent(content);
					item.SetData(i);
					int selectedIdx = i;
					item.OnSelected = () => OnItemSelect(selectedIdx);
					_itemList.Add(item);
				}
			}

			// Example: focus 7 with 5 items clamps to 4, so content sits at x = -1600.
			_centerIdx = Mathf.Clamp(focus_, 0, _itemList.Count - 1);
			content.localPosition = -_centerIdx * ITEM_GAP * Utils.v3Right;

			for (int i = 0; i < _itemList.Count; i++) {
				MovieSelectItem item = _itemList[i];
				item.gameObject.SetActive(true);
				item.transform.localPosition = i * ITEM_GAP * Utils.v3Right;
				item.SetCharacter();
				item.SetDisplay();
			}
			UpdateScale();
		}

		private void Update() {
			if (_itemList != null) {
				UpdateScale();
			}
		}

		private void UpdateScale() {
			for (int i = 0; i < _itemList.Count; i++) {
				// Distance in item widths from the centre: item 2 at 800 with content at -400
				// gives 1, so scale 0.
				float distance = (_itemList[i].transform.localPosition.x + content.localPosition.x) / ITEM_GAP;
				_itemList[i].SetScale(1f - Mathf.Abs(distance));
			}
		}

		public void Scroll(int direction_) {
			int targetIdx = Mathf.Clamp(_centerIdx + direction_, 0, _itemList.Count - 1);
			// Already at either end: the button is not hidden and nothing moves.
			if (targetIdx == _centerIdx) {
				return;
			}

			HideCurrentButton();
			// The new centre's button is shown only once the move completes.
			MoveTo(targetIdx).OnComplete(ShowCurrentButton);
		}

		private Tweener MoveTo(int idx_) {
			_centerIdx = idx_;
			if (_moveTween != null) {
				_moveTween.Kill();
			}
			_moveTween = content.DOLocalMoveX(-_centerIdx * ITEM_GAP, MOVE_TIME).SetEase(Ease.OutCubic);
			return _moveTween;
		}

		private void OnItemSelect(int selectedIdx_) {
			for (int i = 0; i < _itemList.Count; i++) {
				_itemList[i].OnSelect(selectedIdx_);
			}
		}

		public void ShowCurrentButton() {
			_itemList[_centerIdx].SetButtonVisible(true);
		}

		public void HideCurrentButton() {
			_itemList[_centerIdx].SetButtonVisible(false);
		}

		// after an episode clear: the cleared poster gets its award, then the next episode opens
		public void ShowClearEffect() {
			StartCoroutine(ClearEffectStep());
		}

		private IEnumerator ClearEffectStep() {
			_itemList[_centerIdx].OnClearEpisode();
			yield return YieldInstructionCache.WaitForSeconds(2.5f);

			// The last poster has no next episode, so input is made ready without moving.
			if (_centerIdx + 1 < _itemList.Count) {
				MoveTo(_centerIdx + 1);
				yield return YieldInstructionCache.WaitForSeconds(MOVE_TIME);
				_itemList[_centerIdx].OnOpenEpisode();
				yield return YieldInstructionCache.WaitForSeconds(1f);
			}

			SingletonForGameObject<Roadmap>.Instance.OnInputReady();
		}

		public void OnEndScene() {
			if (_moveTween != null) {
				_moveTween.Kill();
				_moveTween = null;
			}
			// Snaps content to the position the killed tween was heading for.
			content.localPosition = -_centerIdx * ITEM_GAP * Utils.v3Right;
		}

		public void HideCenterThreeItem() {
			// Hides the centre poster and its two neighbours, skipping indices outside the list.
			for (int i = _centerIdx - 1; i <= _centerIdx + 1; i++) {
				if (i >= 0 && i < _itemList.Count) {
					_itemList[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
