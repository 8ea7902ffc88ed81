using System;
using UnityEngine;

// Sound Effects
public enum SoundEffect
{
    PlayerAttackLanded,
    PickUpItem,
    LevelUp,
}

public enum ManagerType
{
    CoinManager,
    UIManager,
    SceneManager,
    EditorManager,
    LevelManager
}

public enum SceneName
{
    /// <summary>
    /// Values start at 1, so default(SceneName) matches no named scene.
    /// </summary>
    ManagerMaster = 1,
    DungeonGenV2 = 2,
    TheOverworld = 3,
    PlayerScene = 4,
    MainMenu_UI = 5,
}

public enum LoadState
{
    LOAD,
    UNLOAD
}

public enum SceneMusic
{
    GentleStroll,
    IntoTheDepths,
}

public enum ItemInteractionType
{
    PICKUP,   //Player can pick up
    OPEN,     //Player opens and can see whats inside
    AESTHETIC //Player can see and can break for decoration only
}

public enum LootGrade
{
    common,
    uncommon,
    rare
}

public enum RoomThemeName
{
    /// <summary>
    /// Zero is kept for UNASSIGNED, so an unset theme reads as unassigned by default.
    /// </summary>
    UNASSIGNED = 0,

    SORCERERS_STUDY = 1,
    PRISON = 2,
    STORAGE_ROOM = 3,
    GOBLIN_DEN = 4,
}

[Flags]
public enum MazeExitDirection
{
    /// <summary>
    /// None is zero, so a cell with no exits reads as None and HasFlag(None) is always true.
    /// </summary>
    None = 0,
    Top = 1,
    Right = 2,
    Bottom = 4,
    /// <summary>
    /// Power-of-two values so exits combine with bitwise OR, e.g. Top | Left = 9; test with HasFlag
    /// or a mask.
    /// </summary>
    Left = 8,
}

public enum CellType
{
    Maze,
    MazeEdge,
    MazeExit,
    Room,
    RoomEmptyCell,
    Door
}

public enum CellRoomEdge
{
    /// <summary>
    /// Zero is kept for a cell that is not on a room's edge, so CreateDoor's default branch catches it.
    /// </summary>
    none = 0,
    top,
    bottom,
    left,
    right
}
