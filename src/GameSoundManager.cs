/*
 * Maps the game's E_SoundType cues to E_SFX clips and plays, loops or stops them through the
 * SoundManager's sfx player. Init builds the lookup array once, and later calls return at once.
 * Every public play or stop call indexes that array with the cue's numeric value. Init must
 * therefore run first, and the cue must lie between 0 and NORMAL_MATCH_MIX. The aliases at the end
 * of the enum carry the same numbers as the older names, so both names reach the same slot and
 * clip.
 */
using DorteRia;


/// <summary>
/// Values run from 0 for CONSTANT up to 38 for NORMAL_MATCH_MIX. The aliases after it take their
/// values explicitly, so they do not shift this numbering.
/// </summary>
public enum E_SoundType
{
    CONSTANT,		//0;
    CONST_DROP,
    CONST_MISS,
    CONST_MOVE,
    NORMAL_MATCH3,
    NORMAL_MATCH_SPECIAL,
    SPECIAL_2X2_END,
    SPECIAL_2X2_START,
    SPECIA_3x3,
    SPECIAL_4x1,
    SPECIAL_5x1_START,
    SPECIAL_5x1_END,
    SPECIAL_5x1_PROCEED,
    SPECIAL_MATCH,			//13;
    SPECIAL_2X2_2X2,
    SPECIAL_3X3_3X3,
    SPECIAL_4X1_4X1,
    SPECIAL_5X1_5X1,
    SPECIAL_3X3_4X1,		//18;
    OBSTACLE_CARPET,
    OBSTACLE_CUSION_DESTROY,
    OBSTACLE_GLASS_POP,
    OBSTACLE_HIDDEN_TROPHY_POP,
    OBSTACLE_ICE_CREAM_TRUCK_MOVE,
    OBSTACLE_ICE_CREAM_TRUCK_ON,
    OBSTACLE_ICE_CREAM_TRUCK_OUT_1,
    OBSTACLE_ICE_CREAM_TRUCK_OUT_2,
    OBSTACLE_ICE_DESTROY,
    OBSTACLE_JELLY_DESTROY,
    OBSTACLE_LIPSTICK_DESTROY,
    OBSTACLE_LIPSTICK_POP,
    OBSTACLE_MENIKURE   ,
    OBSTACLE_PRODUCER,
    OBSTACLE_ROPE_CUT,
    OBSTACLE_SAND_DESTROY,
    OBSTACLE_SAND_FLOW,
    OBSTACLE_WOODEN_BOX_DESTROY,
    OBSTACLE_GRAVITY,
    NORMAL_MATCH_MIX,
    // names the callers use: NONE (callers skip it) and aliases playing the clip of the older name
    NONE = 0,
    /// <summary>
    /// Each alias takes the number of its older name. For example, BLOCK_PLANE_POP =
    /// SPECIAL_2X2_END = 6, so both index slot 6.
    /// </summary>
    BLOCK_DROP = CONST_DROP,
    BLOCK_MISS = CONST_MISS,
    BLOCK_MOVE = CONST_MOVE,
    BLOCK_MATCH_THREE = NORMAL_MATCH3,
    BLOCK_MATCH_SPECIAL = NORMAL_MATCH_SPECIAL,
    BLOCK_PLANE_POP = SPECIAL_2X2_END,
    BLOCK_PLANE_LAUNCH = SPECIAL_2X2_START,
    BLOCK_BOMB_POP = SPECIA_3x3,
    BLOCK_LINE_POP = SPECIAL_4x1,
    BLOCK_WILD_PLAY = SPECIAL_5x1_START,
    BLOCK_WILD_POP = SPECIAL_5x1_END,
    BLOCK_WILD_TARGETING = SPECIAL_5x1_PROCEED,
    BLOCK_COMBINATION_MATCH = SPECIAL_MATCH,
    BLOCK_COMBINATION_DOUBLE_2X2 = SPECIAL_2X2_2X2,
    BLOCK_COMBINATION_DOUBLE_3X3 = SPECIAL_3X3_3X3,
    BLOCK_COMBINATION_DOUBLE_4X1 = SPECIAL_4X1_4X1,
    BLOCK_COMBINATION_DOUBLE_5X1 = SPECIAL_5X1_5X1,
    BLOCK_COMBINATION_3X3_4X1 = SPECIAL_3X3_4X1,
    OBSTACLE_CARPET_MAKE = OBSTACLE_CARPET,
    OBSTACLE_CUSION_POP = OBSTACLE_CUSION_DESTROY,
    OBSTACLE_HIDDEN_COLLECT = OBSTACLE_HIDDEN_TROPHY_POP,
    /// <summary>
    /// OBSTACLE_HIDDEN_COLLECT and OBSTACLE_BRINGDOWN_POP both resolve to 22 and play the same
    /// clip.
    /// </summary>
    OBSTACLE_BRINGDOWN_POP = OBSTACLE_HIDDEN_TROPHY_POP,
    OBSTACLE_TRUCK_MOVE = OBSTACLE_ICE_CREAM_TRUCK_MOVE,
    OBSTACLE_TRUCK_ON = OBSTACLE_ICE_CREAM_TRUCK_ON,
    OBSTACLE_TRUCK_OUT = OBSTACLE_ICE_CREAM_TRUCK_OUT_1,
    OBSTACLE_TRUCK_OUT2 = OBSTACLE_ICE_CREAM_TRUCK_OUT_2,
    OBSTACLE_ICE_POP = OBSTACLE_ICE_DESTROY,
    OBSTACLE_JELLY_POP = OBSTACLE_JELLY_DESTROY,
    OBSTACLE_LIPSTICK_COLLECT = OBSTACLE_LIPSTICK_DESTROY,
    OBSTACLE_LIPSTICKCASE_POP = OBSTACLE_LIPSTICK_POP,
    OBSTACLE_GENERATOR_PLAY = OBSTACLE_PRODUCER,
    OBSTACLE_ROPE_POP = OBSTACLE_ROPE_CUT,
    OBSTACLE_SAND_POP = OBSTACLE_SAND_DESTROY,
    OBSTACLE_SAND_MAKE = OBSTACLE_SAND_FLOW,
    OBSTACLE_WOODBOX_POP = OBSTACLE_WOODEN_BOX_DESTROY,
    SHOW_GRAVITY = OBSTACLE_GRAVITY,
    SLIDE_SHUFFLE = NORMAL_MATCH_MIX,
}

public class GameSoundManager : Singleton<GameSoundManager>
{

    /// <summary>
    /// Guards Init so the lookup array is built only once per instance.
    /// </summary>
    protected bool _bInited;


    /// <summary>
    /// Indexed by the numeric value of an E_SoundType, and each cell holds the clip for that cue.
    /// </summary>
    protected E_SFX[] _listESFX;

    public void Init()
    {
        if (_bInited)
            return;

        _bInited = true;

        InitSoundLIst();
    }

    public GameSoundManager() : base()
    {
    }

    protected virtual void InitSoundLIst()
    {
        //array size here
        int listSize = (int)E_SoundType.NORMAL_MATCH_MIX+1;
        // With NORMAL_MATCH_MIX at 38, the array has 39 slots, one for each cue from 0 to 38. A
        // cue numbered past NORMAL_MATCH_MIX would need this bound raised, or using it would
        // throw.
        _listESFX = new E_SFX[listSize];
        
        // Slot 0 is left unassigned, and each line below fills one slot. The E_SFX name need not
        // match the cue name; for example, OBSTACLE_GLASS_POP plays the glass-tile clip.
        _listESFX[(int)E_SoundType.CONST_DROP] = E_SFX.st_sfx_block_common_drop;
        _listESFX[(int)E_SoundType.CONST_MISS] = E_SFX.st_sfx_block_common_miss;
        _listESFX[(int)E_SoundType.CONST_MOVE] = E_SFX.st_sfx_block_common_move;
        _listESFX[(int)E_SoundType.NORMAL_MATCH3] = E_SFX.st_sfx_block_normal_match_3;
        _listESFX[(int)E_SoundType.NORMAL_MATCH_SPECIAL] = E_SFX.st_sfx_block_normal_match_special;
        _listESFX[(int)E_SoundType.SPECIAL_2X2_END] = E_SFX.st_sfx_block_special_2x2_end;
        _listESFX[(int)E_SoundType.SPECIAL_2X2_START] = E_SFX.st_sfx_block_special_2x2_start;
        _listESFX[(int)E_SoundType.SPECIA_3x3] = E_SFX.st_sfx_block_special_3x3;
        _listESFX[(int)E_SoundType.SPECIAL_4x1] = E_SFX.st_sfx_block_special_4x1;
        _listESFX[(int)E_SoundType.SPECIAL_5x1_START] = E_SFX.st_sfx_block_special_5x1_start;
        _listESFX[(int)E_SoundType.SPECIAL_5x1_END] = E_SFX.st_sfx_block_special_5x1_end;
        _listESFX[(int)E_SoundType.SPECIAL_5x1_PROCEED] = E_SFX.st_sfx_block_special_5x1_proceed;
        _listESFX[(int)E_SoundType.SPECIAL_MATCH] = E_SFX.st_sfx_block_special_match;
        _listESFX[(int)E_SoundType.SPECIAL_2X2_2X2] = E_SFX.st_sfx_block_special_2x2_2x2;
        _listESFX[(int)E_SoundType.SPECIAL_3X3_3X3] = E_SFX.st_sfx_block_special_3x3_3x3;
        _listESFX[(int)E_SoundType.SPECIAL_4X1_4X1] = E_SFX.st_sfx_block_special_4x1_4x1;
        _listESFX[(int)E_SoundType.SPECIAL_5X1_5X1] = E_SFX.st_sfx_block_special_5x1_5x1;
        _listESFX[(int)E_SoundType.SPECIAL_3X3_4X1] = E_SFX.st_sfx_block_special_3x3_4x1;
        _listESFX[(int)E_SoundType.OBSTACLE_CARPET] = E_SFX.st_sfx_obstacle_carpet;
        _listESFX[(int)E_SoundType.OBSTACLE_CUSION_DESTROY] = E_SFX.st_sfx_obstacle_cusion_destroy;
        _listESFX[(int)E_SoundType.OBSTACLE_GLASS_POP] = E_SFX.st_sfx_obstacle_glass_tile_brake;
        _listESFX[(int)E_SoundType.OBSTACLE_HIDDEN_TROPHY_POP] = E_SFX.st_sfx_obstacle_hidden_trophy_pop;
        _listESFX[(int)E_SoundType.OBSTACLE_ICE_CREAM_TRUCK_MOVE] = E_SFX.st_sfx_obstacle_ice_cream_truck_move;
        _listESFX[(int)E_SoundType.OBSTACLE_ICE_CREAM_TRUCK_ON] = E_SFX.st_sfx_obstacle_ice_cream_truck_on;
        _listESFX[(int)E_SoundType.OBSTACLE_ICE_CREAM_TRUCK_OUT_1] = E_SFX.st_sfx_obstacle_ice_cream_truck_out_1;
        _listESFX[(int)E_SoundType.OBSTACLE_ICE_CREAM_TRUCK_OUT_2] = E_SFX.st_sfx_obstacle_ice_cream_truck_out_2;
        _listESFX[(int)E_SoundType.OBSTACLE_ICE_DESTROY] = E_SFX.st_sfx_obstacle_ice_destroy;
        _listESFX[(int)E_SoundType.OBSTACLE_JELLY_DESTROY] = E_SFX.st_sfx_obstacle_jelly_destroy;
        _listESFX[(int)E_SoundType.OBSTACLE_LIPSTICK_DESTROY] = E_SFX.st_sfx_obstacle_lipstick_destroy;
        _listESFX[(int)E_SoundType.OBSTACLE_LIPSTICK_POP] = E_SFX.st_sfx_obstacle_lipstick_pop;
        _listESFX[(int)E_SoundType.OBSTACLE_MENIKURE] = E_SFX.st_sfx_obstacle_manicure;
        _listESFX[(int)E_SoundType.OBSTACLE_PRODUCER] = E_SFX.st_sfx_obstacle_producer;
        _listESFX[(int)E_SoundType.OBSTACLE_ROPE_CUT] = E_SFX.st_sfx_obstacle_rope_cut;
        _listESFX[(int)E_SoundType.OBSTACLE_SAND_DESTROY] = E_SFX.st_sfx_obstacle_sand_destroy;
        _listESFX[(int)E_SoundType.OBSTACLE_SAND_FLOW] = E_SFX.st_sfx_obstacle_sand_flow;
        _listESFX[(int)E_SoundType.OBSTACLE_WOODEN_BOX_DESTROY] = E_SFX.st_sfx_obstacle_wooden_box_destroy;
        _listESFX[(int)E_SoundType.OBSTACLE_GRAVITY] = E_SFX.st_sfx_obstacle_gravity;
        // The last cue fills slot 38, the array's final cell.
        _listESFX[(int)E_SoundType.NORMAL_MATCH_MIX] = E_SFX.st_sfx_block_normal_shuffle;


    }

    /// <summary>
    /// A zero param_ looks up the clip directly, and any other value goes through ApplyParam. An
    /// out-of-range cue throws IndexOutOfRangeException, and a call before Init throws
    /// NullReferenceException because the array is still null.
    /// </summary>
    public void PlaySFX(E_SoundType type_, int param_ = 0)
    {

        if (param_ == 0)
        {
            PlaySFX(_listESFX[(int)type_]);
        }
        else
        {
            PlaySFX(ApplyParam(type_, param_));
        }

    }

    /// <summary>
    /// Starts the cue's clip looping. StopSFXLoop with the same cue ends it, because both resolve
    /// the cue to the same E_SFX.
    /// </summary>
    public void PlaySFXLoop(E_SoundType type_, int param_ = 0)
    {

        if (param_ == 0)
        {
            PlaySFXLoop(_listESFX[(int)type_]);
        }
        else
        {
            PlaySFXLoop(ApplyParam(type_, param_));
        }

    }

    public void StopSFXLoop(E_SoundType type_, int param_ = 0)
    {

        if (param_ == 0)
        {
            StopSFXLoop(_listESFX[(int)type_]);
        }
        else
        {

            StopSFXLoop(ApplyParam(type_, param_));
        }

    }

    protected E_SFX ApplyParam(E_SoundType type_, int param_)
    {

        return _listESFX[(int)type_];

    }



    /// <summary>
    /// These overloads take an already resolved clip and pass it to the sfx player of the
    /// SoundManager found through SingletonForGameObject.
    /// </summary>
    protected void PlaySFX(E_SFX type_)
    {

        SingletonForGameObject<SoundManager>.Instance.sfx.Play(type_);
    }

    protected void PlaySFXLoop(E_SFX type_)
    {
        SingletonForGameObject<SoundManager>.Instance.sfx.PlayLoop(type_);
    }

    protected void StopSFXLoop(E_SFX type_)
    {
        SingletonForGameObject<SoundManager>.Instance.sfx.StopLoop(type_);
    }

}
