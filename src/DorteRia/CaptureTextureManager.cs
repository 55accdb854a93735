/*
 * Hands out one sprite per name, built on first request and cached in a dictionary for the life of
 * the process. The two public lookups form the name from a fixed prefix plus the formatted episode
 * number. GetCapture makes a blank 256 by 512 texture, wraps it in a sprite with a centered pivot
 * and names it. Every later call with that name returns the same sprite instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia {
	// snapshots of the episode's characters for the roadmap posters, taken once and kept
	public class CaptureTextureManager {
		public static CaptureTextureManager Instance = new CaptureTextureManager();

		private const int CAPTURE_WIDTH = 256;
		private const int CAPTURE_HEIGHT = 512;

		private Dictionary<string, Sprite> _captureDic = new Dictionary<string, Sprite>();

		public Sprite GetActressTextureByEpi(int episodeID_) {
			return GetCapture("char_jennifer_" + Utils.GetIntFormatToThreeDigitString(episodeID_));
		}

		public Sprite GetActorTextureByEpi(int episodeID_) {
			return GetCapture("Partner_" + Utils.GetIntFormatToThreeDigitString(episodeID_));
		}

		private Sprite GetCapture(string name_) {
			Sprite sprite;
			if (!_captureDic.TryGetValue(name_, out sprite)) {
				Texture2D texture = new Texture2D(CAPTURE_WIDTH, CAPTURE_HEIGHT);
				sprite = Sprite.Create(texture, new Rect(0f, 0f, CAPTURE_WIDTH, CAPTURE_HEIGHT), new Vector2(0.5f, 0.5f));
				sprite.name = name_;
				_captureDic[name_] = sprite;
			}
			return sprite;
		}
	}
}
