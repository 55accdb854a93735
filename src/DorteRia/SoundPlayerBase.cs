/*
 * Shared base for sound players: Awake calls the CookAppksAwake hook, where subclasses create
 * their AudioSource before mute or playback touch it. SetAudioSource adds a new AudioSource on
 * each call, so several players on one GameObject each own one. The base Stop only logs an error.
 */
using UnityEngine;

namespace DorteRia
{
	public class SoundPlayerBase : MonoBehaviour
	{
		protected AudioSource audioSource;
		protected string strPath;
		protected string _strSoundPath; //에셋번들에 지정된 이름 그대로 사용
		protected AudioClip[] _arrAudioClip;
		protected AudioClip _nowAudioClip;

		public virtual bool mute
		{
			get
			{
				return audioSource.mute;
			}
			set
			{
				audioSource.mute = value;
			}
		}

		private void Awake()
		{
			CookAppksAwake();
		}

		protected virtual void CookAppksAwake()
		{ }

 
		public void SetAudioClipList(AudioClip[] arrAudioClip_)
		{
			_arrAudioClip = arrAudioClip_;
		}

		public void SetAudioSource(bool bLoop_, float nVol_)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.loop = bLoop_;
			audioSource.playOnAwake = false;
			audioSource.volume = nVol_;
		}

		public virtual void Stop()
		{
			Debug.LogError("Stop()을 _dummy에서 호출했습니다.");
		}
	}
}
