using UnityEngine;

namespace DorteRia {
	// sprites shared by the scenes (placed in the Container scene)
	public class CommonResource : SingletonForGameObject<CommonResource> {
		public Sprite[] arrLobbyBackground;	// one per episode

		public Sprite GetLobbyBackground(int episodeID_) {
			return arrLobbyBackground[episodeID_ - 1];
		}
	}
}
