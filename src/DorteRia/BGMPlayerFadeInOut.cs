/*
 * Replaces the instant clip switch of BGMPlayer with volume fades run as coroutines. When nothing
 * is playing, the new clip fades in at once. Otherwise the current clip fades out and the clip
 * held in _clipNextBgm fades in after it. _bAudioClipFading marks a running fade so that a new
 * request can cancel it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
	public class BGMPlayerFadeInOut : BGMPlayer
	{
		bool _bAudioClipFading;
		AudioClip _clipNextBgm;
		
		const float _FADE_TICK_TIME = 0.1f; 

		protected override void PlaySound(AudioClip audioClip_)
		{
			if (audioSource.mute)
			{
				return;
			}

			//볼륨 내리는 코루틴으로 교체
			if (_bAudioClipFading)
			{
				// Abandoning a fade midway leaves the volume where it stopped, and the next fade
				// starts from that value.
				StopAllCoroutines();
			}

			_nowAudioClip = audioClip_;

			//현재재생중인 BGM이 없으면
			if (audioSource.isPlaying == false)
			{
				_clipNextBgm = null;

				audioSource.clip = audioClip_;
				StartCoroutine(PlaySoundFadeIn());
			}
			else
			{
				//Fade Out 다하고 _BGM으로 Clip 대체
				_clipNextBgm = audioClip_;
				StartCoroutine(PlaySoundFadeOut());
			}
		}


		public override void Stop()
		{
			_nowAudioClip = null;
			_clipNextBgm = null;

			StopAllCoroutines();
			// _clipNextBgm was cleared first, so this fade-out ends with the source stopped and
			// starts no next clip.
			StartCoroutine(PlaySoundFadeOut());
		}
		 

		IEnumerator PlaySoundFadeOut()
		{
			_bAudioClipFading = true;

			while (audioSource.volume > 0.0f)
			{
				// Each tick lowers the volume by 0.1 every 0.1 seconds, so a fade from 1.0 to 0
				// takes about ten ticks, roughly one second.
				audioSource.volume -= _FADE_TICK_TIME;
				
				yield return YieldInstructionCache.WaitForSeconds(_FADE_TICK_TIME);
			}

			audioSource.volume = 0.0f;
			audioSource.Stop();

			_bAudioClipFading = false;

			//clip 교체
			if (_clipNextBgm != null)
			{
				//모든게 재생되면 Clip을 교체하고 Play()
				audioSource.clip = _clipNextBgm;
				_clipNextBgm = null;
				StartCoroutine(PlaySoundFadeIn());
			}
		}

		IEnumerator PlaySoundFadeIn()
		{
			_bAudioClipFading = true;
			audioSource.volume = 0.0f;
			audioSource.Play();

			while (audioSource.volume < 1.0f)
			{
				audioSource.volume += _FADE_TICK_TIME;
				
				yield return YieldInstructionCache.WaitForSeconds(_FADE_TICK_TIME);
			}

			audioSource.volume = 1.0f;
			_bAudioClipFading = false;
		}
	}
}
