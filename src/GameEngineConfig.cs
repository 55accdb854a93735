/*
 * Holds the engine's tuning values as one set of statics: single-letter codes for board systems,
 * board size and cell size, Z-layer offsets, scale factors, and timing and speed figures for
 * drops, swaps, merges, belts and moves. The const codes are fixed at compile time. The static
 * floats and ints can be reassigned at run time, and every reader then sees the new value.
 */
using UnityEngine;

public class GameEngineConfig
{
	public const string BOARD_SYSTEM_BELT = "B";
	public const string BOARD_SYSTEM_ROTATION = "R";
	public const string BOARD_SYSTEM_MOVE = "M";
	public const string BOARD_SYSTEM_GENERATOR = "G";
	public const string BOARD_SYSTEM_BIGPLATE = "P";

	public static float BOARD_POSITION_OFFSET_X = 30.0f;
	public static float BOARD_POSITION_OFFSET_Y = 0.0f;

	public static float OFFSET_ROW_Z = 1.0f;
	public static float OFFSET_CATEGORY_Z = 500.0f;
	public static float OFFSET_TYPE_Z = 20.0f;

	/// <summary>
	/// At these defaults, 12 columns and 9 rows of 100-unit cells span 1200 by 900 units before any
	/// scale factor is applied.
	/// </summary>
	public static int MAX_BOARD_COLUMN = 12;
	public static int MAX_BOARD_ROW = 9;

	public static float BOARDCELL_WIDTH = 100.0f;
	public static float BOARDCELL_HEIGHT = 100.0f;

	public static float GAMEBOARD_SCALE_FACTOR_X = 1.0f;
	public static float GAMEBOARD_SCALE_FACTOR_Y = 1.0f;
	public static float TEST_SCALE = 0.7f;

	public static float GAMEBOARD_POSITION_OFFSET_X = 30.0f;
	public static float GAMEBOARD_POSITION_OFFSET_Y = 0.0f;

	public static int DROP_LOOKAHEAD_DEPTH = 9;

	// 대각선으로 떨어지는 것을 체크 할때는 피타고라스의 정리에 의해 싱거우 루트2(1x1정사각형의 대각선의 길이)를 곱해 계산해준다.
	// 그 것을 보정해주기 위한 상수
	public static float DROP_DIAGNAL_CORRECTION_FACTOR = Mathf.Sqrt(2.0f);

	public static float DROP_MAXVELOCITY = 6000.0f;
	public static float DROP_ACCELERATION = 6000.0f;

	public static float BOUNCING_VELOCITY_CORRECTION_FACTOR = 0.1f;

	public static float POP_DELAY_TIME = 0.2f;

	public static float GAMCHO_RELEASE_DELAY_TIME = 0.1f;

	public static float SWAP_INITIAL_VELOCITY = 250f;
	public static float MERGE_VELOCITY = 1000f;
	public static float INVINCIBLE_TIME = 0.2f;
	public static float BELT_VELOCITY = 500f;
	public static float MARBLE_MOVE_VELOCITY = 2500f;
	public static float MARBLE_MOVE_SPARKLING_FREQUENCE = 5;
	public static int MARBLE_ROLLING_COUNT = 99;

	public static float PLANE_MOVE_VELOCITY = 1000f;
	public static float PLANE_ROTATE_VELOCITY = 560f;
}
