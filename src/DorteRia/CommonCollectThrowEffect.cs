/*
 * Flies a tail effect along a curved path from a start point to a target, then swaps in an arrival
 * particle, plays a sound and calls Hide two seconds later so the pool can reuse the instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DorteRia
{
	public class CommonCollectThrowEffect : CommonEffectBase<CommonCollectThrowEffect>
	{
		public GameObject goThrowTail;
		public GameObject goArriveParticle;

		Vector3[] _vecPath = null;

		public CommonCollectThrowEffect()
		{
		}

		public void ShowCollect( Vector2 vecPosi_, Vector2 vecTarget_ )
		{
			Show ();

			goThrowTail.SetActive (true);
			goArriveParticle.SetActive (false);

			_trans.position = vecPosi_;

			// The three-point path array is allocated on first use and reused by every later show
			// of this instance.
			if (null == _vecPath) {
				_vecPath = new Vector3[3];
			}

			// Example: start x 4 and target x 0 give 2, so the middle path point gets a random x
			// in [0, 2] at the start height.
			float centerPointX = ( vecPosi_.x - vecTarget_.x ) * 0.5f;
			float randomPoint1X = Random.Range ( vecTarget_.x, centerPointX );

			_vecPath[0] = new Vector3 (vecPosi_.x, vecPosi_.y, 1);
			_vecPath[1] = new Vector3 (randomPoint1X, vecPosi_.y, 1);
			_vecPath[2] = new Vector3 (vecTarget_.x, vecTarget_.y, 1);

			_trans.DOPath ( _vecPath, 1, PathType.CatmullRom, PathMode.Sidescroller2D, 10 ).SetEase( Ease.InQuad ).OnComplete( OnShowCollectTail );
		}

		private void OnShowCollectTail()
		{
			SoundManager.Instance.sfx.Play (E_SFX.st_sfx_item_focus);

			goThrowTail.SetActive (false);
			goArriveParticle.SetActive (true);

			StartCoroutine (HideCoroutine ());
		}

		IEnumerator HideCoroutine()
		{
			yield return YieldInstructionCache.WaitForSeconds (2f);
			Hide ();
		}
	}
}
