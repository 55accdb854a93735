/*
 * Owns one BGMPlayer and one SFXPlayer, added as components on the manager's own GameObject and
 * given the inspector clip arrays. The music and effects on/off flags are applied as mute on the
 * players and saved together as one PlayerPrefs value. SetUserInitialSoundStat reads that value
 * back and applies it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
	public sealed class SoundManager : SingletonForGameObject<SoundManager>
	{
		public AudioClip[] arrBGM;
		public AudioClip[] arrSFX;

		public const string BGM_PATH = "Assets/DorteRiaProject/WorkAssets/Resource/Sound/BGM";
		public const string SFX_PATH = "Assets/DorteRiaProject/WorkAssets/Resource/Sound/SFX";

		SFXPlayer _sfx;
		BGMPlayer _bgm;

		Dictionary<string, SFXPlayer> _dicSFX;

		bool _isBGMOn;
		bool _isSFXOn;

		public BGMPlayer bgm
		{
			get
			{
				if (_bgm == null)
				{
					CreateBGM();
				}

				return _bgm;
			}
		}

		public SFXPlayer sfx
		{
			get
			{
				if (_sfx == null)
				{
					CreateSFX();
				}

				return _sfx;
			}
		}

		protected override void DorteRiaAwake()
		{
			base.DorteRiaAwake();

			CreateBGM();
			CreateSFX();
		}

		void CreateBGM()
		{
			_bgm = gameObject.AddComponent<BGMPlayer>();
			_bgm.SetAudioClipList(arrBGM);
		}

		void CreateSFX()
		{
			_sfx = gameObject.AddComponent<SFXPlayer>();
			_sfx.SetAudioClipList(arrSFX);
		}

		public bool isBGMOn
		{
			get
			{
				return _isBGMOn;
			}
			set
			{
				_isBGMOn = value;
				SetUserBGMOption();
				SaveUserSoundOption();
			}
		}

		public bool isSFXOn
		{
			get
			{
				return _isSFXOn;
			}
			set
			{
				_isSFXOn = value;
				SetUserSFXOption();
				SaveUserSoundOption();
			}
		}

		void SaveUserSoundOption()
		{
			// BGM is bit 0 and SFX is bit 1: both on saves 3, only SFX saves 2, and both off saves
			// 0.
			int cipherValue = (isBGMOn ? 1 : 0) + (isSFXOn ? 2 : 0);
			PlayerPrefsManager.SetInt("sop", cipherValue);
			PlayerPrefs.Save();
		}

		public void SetUserInitialSoundStat()
		{
			int cipherValue = PlayerPrefsManager.GetInt("sop", 3); //디폴트 모든 사운드 ON
			_isBGMOn = (cipherValue % 2) == 1;
			// Decoding 2 gives 2 % 2 = 0, so BGM is off, and (2 >> 1) % 2 = 1, so SFX is on; the
			// default of 3 turns both on.
			_isSFXOn = ((cipherValue >> 1) % 2) == 1;

			SetUserBGMOption();
			SetUserSFXOption();
		}

		void SetUserBGMOption()
		{
			SingletonForGameObject<SoundManager>.Instance.bgm.mute = !_isBGMOn;
		}

		void SetUserSFXOption()
		{
			SingletonForGameObject<SoundManager>.Instance.sfx.mute = !_isSFXOn;
		}
	}
}
