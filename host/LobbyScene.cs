// The Lobby and Roadmap scenes.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Placeholders;

namespace Host
{
	public static partial class Scenes
	{
		// The trailer room of each episode the tables hold (2), with a position for each piece of furniture (3).
		static void Lobby()
		{
			Root("Lobby", go => {
				var trailers = go.GetComponent<DorteRia.Lobby>().trailerHandler;
				trailers.arrTrailer = Enumerable.Range(1, 2).Select(ep => {
					var trailer = Add<DorteRia.Trailer>(Prefab("Trailer_" + ep));
					for (int i = 1; i <= 3; i++) {
						trailer.iconPosList.Add(Make(trailer.gameObject, "icon_" + i));
						trailer.furniturePosList.Add(Make(trailer.gameObject, "pos_" + i));
					}
					Add<Animator>(trailer.prefabIcon.gameObject);
					return trailer;
				}).ToArray();
			});
		}
	}
}
