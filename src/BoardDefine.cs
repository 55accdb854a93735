/*
 * Holds the constants for the board: short state codes for blocks and for their movement, drop,
 * bounce, swap, merge and belt speeds with their timings, and the four gravity directions. None of
 * it has logic, so a change here takes effect at every place that reads these fields.
 */
using UnityEngine;

public class BoardDefine
{

    /// <summary>
    /// Every block state code in this group differs from the others, so a new state needs a code
    /// not already used here.
    /// </summary>
    public const string BLOCK_STATE_STABLE = "BSS";
    public const string BLOCK_STATE_POPPING = "BSP";
    public const string BLOCK_STATE_READYTODISPOSE = "BSRD";
    public const string BLOCK_STATE_SWAP = "BSSW";
    public const string BLOCK_STATE_MERGING = "BSM";
    public const string BLOCK_STATE_INVINCIBLE = "BSI";
    public const string BLOCK_STATE_ROLLING = "BS_ROLLING";
    public const string BLOCK_STATE_RESERVED = "BS_RESERVED";
    public const string BLOCK_STATE_FAKESWAP = "BS_FAKESWAP";

    /// <summary>
    /// Movement states are kept apart from the block states above, so a block can have one value
    /// from each group.
    /// </summary>
    public const string BLOCK_MSTATE_IDLE = "BM_IDLE";
    public const string BLOCK_MSTATE_DROPPING = "BM_DROPPING";
    public const string BLOCK_MSTATE_BOUNCING = "BM_BOUNCING";
    public const string BLOCK_MSTATE_CUSTOMTARGET = "BM_CUSTOMTARGET";

    public const float DROP_LOOKAHEAD_DEPTH = 9f;
    // Diagnal-Perpendiclular
    public const float DROP_DIAGNAL_CORRECTION_FACTOR = 1.4142f;

    public const float DROP_MAXVELOCITY = 3000.0f;
    public const float DROP_ACCELERATION = 1500.0f;

    public const float BOUNCING_VELOCITY_CORRECTION_FACTOR = 0.1f;

    public const float POP_DELAY_TIME = 0.2f;
    public const float SWAP_INITIAL_VELOCITY = 250.0f;
    public const float MERGE_VELOCITY = 1000f;

    public const float INVINCIBLE_TIME = 0.2f;

    public const float BELT_VELOCITY = 500f;
    public const float MARBLE_MOVE_VELOCITY = 350f;

    public const float MARBLE_MOVE_SPARKLING_FREQUENCE = 5f;

    public const float MARBLE_ROLLING_COUNT = 99f;

    /// <summary>
    /// Gravity directions are one-letter compass codes.
    /// </summary>
    public const string GRAVITY_NORTH = "N";
    public const string GRAVITY_SOUTH = "S";
    public const string GRAVITY_EAST = "E";
    public const string GRAVITY_WEST = "W";
}
