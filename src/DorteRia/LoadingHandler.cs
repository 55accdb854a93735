/*
 * Shows and hides a loading overlay CanvasGroup, either at once or with a half-second alpha fade
 * run as a coroutine on this component.
 */
using UnityEngine;
using System.Collections;

namespace DorteRia
{
	public class LoadingHandler : MonoBehaviour
	{
		public CanvasGroup canvasLoading;

		public void ShowLoading(bool bUseFadeEffect_ = true)
		{
			if(true == bUseFadeEffect_)
			{
				canvasLoading.gameObject.SetActive(true);
				StartCoroutine(FadeIn(canvasLoading));
			}
			else
			{
				canvasLoading.gameObject.SetActive(true);
				canvasLoading.alpha = 1;
			}
		}

		public void HideLoading(bool bUseFadeEffect_ = true)
		{
			if(true == bUseFadeEffect_)
			{
				// The overlay is made active first so the fade-out can be seen; FadeOut
				// deactivates it when the fade ends.
				canvasLoading.gameObject.SetActive(true);
				StartCoroutine(FadeOut(canvasLoading));
			}
			else
			{
                canvasLoading.gameObject.SetActive(false);
            }
		}

		IEnumerator FadeIn(CanvasGroup targetCanvas_)
		{
			targetCanvas_.gameObject.SetActive(true);
			targetCanvas_.alpha = 0;
			float t = 0;
			float fadeInTime = 0.5f;
			while (t < fadeInTime)
			{
				t += Time.deltaTime;
				// Lerp clamps t / fadeInTime to 1, so the last frame lands on full alpha: with 0.2
				// s frames alpha goes 0.4, 0.8, 1.
				targetCanvas_.alpha = Mathf.Lerp(0, 1, t / fadeInTime);
				yield return null;
			}
		}

		IEnumerator FadeOut(CanvasGroup targetCanvas_)
		{
			targetCanvas_.alpha = 1;
			float t = 0;
			float fadeOutTime = 0.5f;
			while (t < fadeOutTime)
			{
				t += Time.deltaTime;
				targetCanvas_.alpha = 1 - Mathf.Lerp(0, 1, t / fadeOutTime);
				yield return null;
			}

			targetCanvas_.gameObject.SetActive(false);
		}
	}
}
