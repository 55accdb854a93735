namespace DorteRia
{
	// one value per clip of SoundManager.arrBGM; normal_1 and normal_2 are also played as (E_BGM)1 and (E_BGM)2
	public enum E_BGM
	{
		st_bgm_ingame_finale = 0,
		st_bgm_normal_1 = 1,
		st_bgm_normal_2 = 2,
		st_bgm_ingame_playing_1,
		st_bgm_lobby_default,
		st_bgm_prologue,
	}
}
