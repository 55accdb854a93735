/*
 * Plays a one-shot particle at a given position: ShowAppear calls Show, moves the object and
 * starts the particle, and the particle's completion callback turns it off and calls Hide two
 * seconds later, which returns the instance to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
	public class CommonAppearEffect : CommonEffectBase<CommonAppearEffect>
	{
		public GameObject goParticle;

		public CommonAppearEffect()
		{
		}

		public void ShowAppear( Vector2 vecPosi_ )
		{
			Show ();

			goParticle.SetActive (true);

			_trans.position = vecPosi_;

			AnimationPlayer.PlayParticleSystem ( goParticle.GetComponent<ParticleSystem>(), OnParticleComplete );
		}

		private void OnParticleComplete()
		{
			goParticle.SetActive (false);

			StartCoroutine (HideCoroutine ());
		}

		IEnumerator HideCoroutine()
		{
			yield return YieldInstructionCache.WaitForSeconds (2f);
			Hide ();
		}
	}
}
