namespace TallaVio.AUSM
{
	/* 音声種別 */
	internal enum eSoundKind : int
	{
		/* BGM */
		BGM = 0,

		/* ジングル */
		JINGLE,

		/* SE */
		SE,

		/* その他 */
		OTHER,
	};

	/* BGM ID */
	public enum eBgmId : int
	{
		/// <summary>
		/// None is 0, the default of an unset field, so it means no BGM.
		/// </summary>
		None = 0,

		/* ダミー */
		Dummy,

		/* 玉座 */
		Throne,

		/* 戦闘 */
		Battle,

		/* ボス */
		Boss,

		/* エンディング */
		Ending,

		/* エピローグ */
		Epilogue,
	}

	/* ジングル ID */
	public enum eJingleId : int
	{
		None = 0,

		/* ダミー */
		Dummy,

		/* 出撃 */
		Departure,

		/* 勇者叙任 */
		Levelup,

		/* 敗北 */
		Lose,

		/* 戦闘勝利 */
		Victory,

		/* すべての研究が終了した */
		Sobad,

		/// <summary>
		/// Max is 7, one past Sobad, counting None and Dummy.
		/// </summary>
		Max,
	}

	/* SE ID */
	public enum eSeId : int
	{
		None = 0,

		/* ダミー */
		Dummy = 100,

		/* ダミーよ */
		Dummy_dummy,

		/* 共通 */
		PUB = 200,
		/// <summary>
		/// SE IDs are grouped by hundreds, so PUB_ui_accept is 201 and PUB_ui_text 231. Inserting
		/// mid-list shifts every later value.
		/// </summary>
		PUB_ui_accept,
		PUB_ui_back,
		PUB_ui_cancel,
		PUB_ui_close,
		PUB_ui_text_loop,
		PUB_ui_gamestart,
		PUB_ui_window,
		PUB_home_link,
		PUB_home_stamp,
		PUB_btl_beam,
		PUB_btl_death,
		PUB_btl_heal_rank1,
		PUB_btl_heal_rank2,
		PUB_btl_heal_rank3,
		PUB_btl_hit,
		PUB_btl_meteo_rank1,
		PUB_btl_meteo_rank2,
		PUB_btl_meteo_rank3,
		PUB_btl_panishment,
		PUB_btl_slash_rank1,
		PUB_btl_slash_rank2,
		PUB_btl_slash_rank3,
		PUB_btl_meteo_hit,
		PUB_btl_panishment_hit,
		PUB_home_money,
		PUB_home_build,
		PUB_home_rebirth,
		PUB_home_dismissal,
		PUB_btl_boss_death_shrink,
		PUB_btl_boss_death_burst,
		PUB_ui_text,
	};
}
