using UnityEngine;

namespace DorteRia {
	// an item of a ScrollList; idx is its place in the list
	public class ScrollListItem : MonoBehaviour {
		[HideInInspector] public int idx;
		[HideInInspector] public bool hasSetData;

		public virtual void SetData(int idx_) {
			idx = idx_;
			hasSetData = true;
		}

		// told to every item when one of them is chosen
		public void OnSelect(int selectedIdx_) {
			if (selectedIdx_ == idx) {
				OnItemSelected();
			}
			else {
				OnOtherItemSelected(selectedIdx_);
			}
		}

		protected virtual void OnItemSelected() {
		}

		protected virtual void OnOtherItemSelected(int centerItemIdx_) {
		}
	}
}
