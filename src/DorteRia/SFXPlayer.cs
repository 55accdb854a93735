/*
 * Plays one-shot and repeating sound effects on a non-looping AudioSource, with clips picked by
 * E_SFX index. The mute state lives in a static flag as well as on the AudioSource. Repeating
 * effects run as coroutines stored per E_SFX, so each effect loops at most once and can be stopped
 * by its key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
	public class SFXPlayer : SoundPlayerBase
	{
		//SoundPlayerBase에서 _dummy판을 쓰기위해 항상 static 프로퍼티를 유지 했어야 했다.
		static bool _sfxMute;
		Dictionary<E_SFX, Coroutine> _dicLoop;

		public override bool mute
		{
			get
			{
				return _sfxMute;
			}
			set
			{
				base.mute = value;
				_sfxMute = value;
			}
		}

		protected override void CookAppksAwake()
		{
			SetAudioSource(false, 1.0f);
			_strSoundPath = SoundManager.SFX_PATH;
			_dicLoop = new Dictionary<E_SFX, Coroutine>();
		}

		public void Play(E_SFX eSFX_)
		{
			if (_sfxMute)
			{
				return;
			}

			var tempAC = _arrAudioClip[(int)eSFX_];

			if (tempAC == null)
			{
				return;
			}

			if (_nowAudioClip == tempAC)
			{
				return;
			}

			// The clip is recorded here and cleared one frame later in PlaySoundCoroutine, so a
			// second request for the same clip within that frame does nothing and stacked triggers
			// play once.
			_nowAudioClip = tempAC;

			StartCoroutine(PlaySoundCoroutine());
			audioSource.PlayOneShot(tempAC);
		}

		public void PlayLoop(E_SFX eSFX_)
		{
			// There is no mute check here; a muted player still runs the loop, but base.mute has
			// already muted the AudioSource itself.
			var tempAC = _arrAudioClip[(int)eSFX_];

			if (tempAC == null)
			{
				return;
			}

			if (_dicLoop.ContainsKey(eSFX_) == false)
			{
				_dicLoop.Add(eSFX_, StartCoroutine(PlayLoopCoroutine(tempAC)));
			}
		}

		public void StopLoop(E_SFX eSFX_)
		{
			if (_dicLoop.ContainsKey(eSFX_))
			{
				StopCoroutine(_dicLoop[eSFX_]);
				_dicLoop.Remove(eSFX_);
			}
		}

		IEnumerator PlayLoopCoroutine(AudioClip clip)
		{
			// Each pass fires a one-shot and waits the clip's length, so a 2-second clip restarts
			// every 2 seconds; stopping the coroutine lets the last one-shot finish.
			float nSeconds = clip.length;
			while (true)
			{
				audioSource.PlayOneShot(clip);
				yield return (YieldInstructionCache.WaitForSeconds(nSeconds));
			}
		}

		IEnumerator PlaySoundCoroutine()
		{
			yield return null;
			_nowAudioClip = null;
		}

		/// <summary>
		/// 일단 테스트용
		/// </summary>
		public void Play(string strSFX_, bool test)
		{
			E_SFX eSFX;
			Utility.TryConvertEnumToEnum<E_SFX>(strSFX_, out eSFX);
			Play(eSFX);
		}

		public void PlayLoop(string strSFX_, bool test)
		{
			E_SFX eSFX;
			Utility.TryConvertEnumToEnum<E_SFX>(strSFX_, out eSFX);
			PlayLoop(eSFX);
		}

		public void StopLoop(string strSFX_, bool test)
		{
			E_SFX eSFX;
			Utility.TryConvertEnumToEnum<E_SFX>(strSFX_, out eSFX);
			StopLoop(eSFX);
		}
	}
}
