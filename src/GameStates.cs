/// <summary>
/// Declares named states and modes as plain enums with no behavior. No member has an explicit
/// value, so each takes the default int, counting up from 0 in declaration order; inserting or
/// reordering members renumbers every later one.
/// </summary>
public enum ALICE_CROQUET_STATE
{
    NONE,
    IDLE,
    ANGLE,
    POWER,
    SWING,
    HIT
};

/// <summary>
/// There is no NONE member, so an unassigned or default value reads as TARGET.
/// </summary>
public enum CAMERA_MODE
{
    TARGET,
    LOOK,
    FIXED
};

public enum CAMERA_STATE
{
    NONE,
    IDLE,
    MOVE,
    ROTATE,
    ZOOM,
    FOLLOW,
    FOLLOW_SUB,
    INTERPOLATE,
    INTERPOLATE_SKETCH,
    INTERPOLATE_TRANSFORM,
    INTERPOLATE_TARGET_CHANGE,
    INTERPOLATE_WITH_TARGETTING,
    INTERPOLATE_THROUGH,
    FPS,
    CHANGE,
    BACK_TO_ORIGIN,
    ZOOM_IN,
    ZOOM_OUT
};

/// <summary>
/// The default value is ALICE (0), the same as an unset field.
/// </summary>
public enum CAUCAS_CHA_STATE
{
    ALICE,
    RAT,
    EAGLE,
    DUCK,
    PARROT
};

public enum CAUCAS_POS_STATE
{
	LEFT,
	MIDDLE,
	RIGHT,
	CHANGE_TO_LEFT,
	CHANGE_TO_RIGHT,
	CHANGE_TO_MIDDLE,
	JUMP
};

public enum CHESHIRE_CAT_STATE
{
    NONE,
    IDLE,
    MOVE
}

public enum CHESHIRE_GAME_STATE
{
    NONE,
    IDLE,
    GESTURE,
    GESTURE_ANIMATE,
    ALICE_DANCING,
    CHESHIRE_DANCEING,
    DISPLAY_NOTICE,
    GAME_RESULT_PREVIEW,
    REPLAY_FADE_IN,
    REPLAY_FADE_OUT,
    REPLAY,
    GAME_RESULT
}

/// <summary>
/// ALL_OK is 0, so an unset value reads as ALL_OK rather than OVER or UNDER.
/// </summary>
public enum CROQUET_HIT_STATE
{
    ALL_OK,
    OVER,
    UNDER
};

public enum CROQUET_NPC_STATE
{
    LOOK,
    QUEEN_WIN,
    ALICE_WIN
};

public enum CROQUET_STATE_NEW
{
    NONE,
    IDLE,
    ANGLE_VIEW,
    POWER_VIEW,
    SWING_VIEW,
    HIT_VIEW,
    FIELD_VIEW,
    HEDGEHOG_WALK,
    SWING_RESULT_VIEW,
    GAME_RESULT_VIEW,
    DISPLAY_NOTICE
};

public enum ILLUST_BUBBLE_POS
{
    CENTER_UPPER,
    LEFT_UPPER,
    RIGHT_UPPER,
    MIDDLE_LEFT,
    MIDDLE_RIGHT
}

public enum ILLUST_EFFECT
{
    NONE,
    SHAKE,
    FADEIN,
    FADEOUT,
    BUTTERFLY,
    SIGH,
    DROPS,
    BLINK,
    APPEAR,
    CHAINED_LIGHT,
    STOP,
    DISAPPEAR,
    CHANGE_COLOR_RAND,
    SUN_LIGHT,
    SUN_LIGHT_2
}

public enum PAGE_PROPERTY
{
    STORY_PAGE,
    SINGLE_EVENT_PAGE
}

/// <summary>
/// Unlike CAUCAS_POS_STATE, NONE is 0 here, so an unassigned value is NONE; MIDDLE is 1, LEFT 2,
/// RIGHT 3.
/// </summary>
public enum PLAYER_POSITION
{
	NONE,
	MIDDLE,
	LEFT,
	RIGHT,
	CHANGE_TO_LEFT,
	CHANGE_TO_RIGHT,
	CHANGE_TO_MIDDLE
};

/// <summary>
/// Has no access modifier, so it is internal to its assembly.
/// </summary>
enum SMIL_FORMAT
{
    TIME,
    TEXT
}

public enum TBBOOK_STATE
{
    TBS_NONE,
    TBS_INITIAL,
    TBS_PAGING,
    TBS_DRAWING,
    TBS_GAME,
    TBS_MOVE,
    TBS_CLOSE
};

public enum TBSKETCH_STATE
{
    TSS_NONE,
    TSS_INITIAL,
    TSS_IDLE,
    TSS_PATH,
    TSS_GESTURE
};

public enum TBWORLD_STATE
{
    TWS_NONE,
    TWS_INITIAL,
    TWS_INTRO,
    TWS_TITLE,
    TWS_INTERACTIVE_MODE,
    TWS_PLAY_MODE,
    TW_PAUSE,
    TWS_END
};

/// <summary>
/// Internal like SMIL_FORMAT. NONE comes last with value 3, so default(TIMING_SCORE) is PERFECT
/// (0), not NONE.
/// </summary>
enum TIMING_SCORE
{
    PERFECT,
    GOOD,
    BAD,
    NONE
};

public enum TUTORIAL_STATE
{
    IDLE,
    GESTURE,
    EXPLAIN,
    ANI_PLAY,
    MOVE,
    STEPPING
};
