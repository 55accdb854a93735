/*
 * Plays one looping background clip at a time, picked by E_BGM index from the clip array, and
 * ignores a request for the clip already current. Muting stops playback; unmuting replays the last
 * recorded clip through the overridable PlaySound.
 */
using UnityEngine;

namespace DorteRia
{
	public class BGMPlayer : SoundPlayerBase
	{
		public override bool mute
		{
			get
			{
				return audioSource.mute;
			}
			set
			{
				audioSource.mute = value;

				if (value == false)
				{
					PlaySound(_nowAudioClip);
				}
				else
				{
					audioSource.Stop();
				}
			}
		}

		protected override void CookAppksAwake()
		{
			SetAudioSource(true, 1.0f);
			_strSoundPath = SoundManager.BGM_PATH;
		}

		public void Play(E_BGM eBGM_)
		{
			if (audioSource.mute)
			{
				return;
			}

			var tempAC = _arrAudioClip[(int)eBGM_];

			// Comparing with _nowAudioClip keeps a repeated request from restarting the current
			// track from its beginning.
			if (_nowAudioClip == tempAC)
			{
				return;
			}

			PlaySound(tempAC);
		}

		public override void Stop()
		{
			_nowAudioClip = null;
			audioSource.Stop();
		}

		protected virtual void PlaySound(AudioClip audioClip_)
		{
			if (audioClip_ == null)
			{
				return;
			}

			_nowAudioClip = audioClip_;

			audioSource.Stop();
			audioSource.clip = audioClip_;

			if (audioSource.mute)
			{
				return;
			}

			audioSource.Play();
		}
	}
}
