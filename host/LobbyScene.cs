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
		// The trailer room of each episode the tables hold (2), with a position for each piece of furniture (3), side by side.
		static void Lobby()
		{
			Root("Lobby", go => {
				var trailers = go.GetComponent<DorteRia.Lobby>().trailerHandler;
				trailers.arrTrailer = Enumerable.Range(1, 2).Select(ep => {
					var trailer = Add<DorteRia.Trailer>(Prefab("Trailer_" + ep));
					for (int i = 1; i <= 3; i++) {
						trailer.iconPosList.Add(Make(trailer.gameObject, "icon_" + i));
						trailer.furniturePosList.Add(Make(trailer.gameObject, "pos_" + i));
						trailer.furniturePosList[i - 1].transform.localPosition = new Vector3((i - 2) * 300, -200);	// apart, to be pressed
					}
					Add<Animator>(trailer.prefabIcon.gameObject);
					return trailer;
				}).ToArray();
			});
		}

		// The posters' row: the swipe handler and the list on one object, the poster prefab with the parts MovieSelectItem reads.
		static void Roadmap()
		{
			Root("Roadmap", go => {
				var list = (DorteRia.ScrollList)Add(go.GetComponent<DorteRia.Roadmap>().goSwipehandler, T("ScrollList"));
				Add(list.gameObject, T("SwipeHandler"));
				Add<SpriteRenderer>(go.GetComponent<DorteRia.Roadmap>().goDarkBlocker);
				var item = list.prefabItem;
				Add<SpriteRenderer>(item.actressContainer);
				Add<SpriteRenderer>(item.partnerContainer);
				Add<CanvasGroup>(item.btnWatch.gameObject);
				Add<CanvasGroup>(item.goAward);
				Add<Image>(item.goLock);
				var ui = (DorteRia.RoadmapUIManager)Add(go, T("RoadmapUIManager"));
				Add<Button>(ui.btnQuit);
				Add<Button>(ui.btnHome);
			});
		}
	}
}
