using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class MazeGenerator : MonoBehaviour
{
    #region MANAGERS AND DATABASES
    /// <summary>
    /// Singletons fetched in Start; _sceneLoader also receives the phase text for the loading
    /// screen and the final call that hides it.
    /// </summary>
    private SceneManager_Scr _sceneLoader;
    private EditorManager _debug_Settings;
    /// <summary>
    /// Resolved from the scene loader in Start and made the active scene, so every Instantiate and
    /// new GameObject in this class lands in it; object and mob collections are also instantiated
    /// into it explicitly.
    /// </summary>
    private Scene _dungeonScene;
    private ItemDatabaseManager _itemDatabase;
    #endregion

    #region MAZE SET-UP
    /// <summary>
    /// Y coordinate of every cell, floor tile, room cell position and mob position; the roof sits
    /// _mazeRoofHeight above it and the player is placed two units above it.
    /// </summary>
    [Header("Dungeon Height Level")]
    [SerializeField] private int _dungeonHeight = 30;

    //PREFAB ARRAYS FOR WALL AND FLOOR PIECE
    [Header("Maze Creation Prefabs")]
    [SerializeField]
    private MazeCell[] _mazeCellPrefabs; //array for cell prefabs used for the map

    /// <summary>
    /// One prefab is picked at random per tile, and that same prefab is used for both the floor
    /// tile and the roof tile above it.
    /// </summary>
    [SerializeField] private GameObject[] _mazeFloorPrefabs;
    /// <summary>
    /// Room door prefabs, picked at random per door in CreateDoor.
    /// </summary>
    [SerializeField] private GameObject[] _dungeonDoorPrefabs;
    /// <summary>
    /// Mob collection prefabs, one picked at random for each maze cell that passes the monster
    /// spawn roll.
    /// </summary>
    [SerializeField] private GameObject[] _dungeonMobCollectionsPrefabs;
    /// <summary>
    /// A single exit prefab used for every border exit in PlaceExitDoor.
    /// </summary>
    [SerializeField] private GameObject _dungeonExitPrefab;

    //MAZE GENERATION SETTINGS
    [Header("Maze Creation Settings")]
    [SerializeField] private int _mazeWidth; //horizontal length 
    /// <summary>
    /// The grid is _mazeWidth by _mazeDepth cells, indexed [x, z], with x running along world X and
    /// z along world Z.
    /// </summary>
    [SerializeField] private int _mazeDepth; //vertical length
    /// <summary>
    /// World distance between cell centres. The grid-index maths casts positions to int and divides
    /// by this, so it has to be a positive integer and the grid has to start at the world origin.
    /// </summary>
    [SerializeField] private int _cellSize;
    [SerializeField] private float _mazeRoofHeight = 5.5f;

    //MAZE EDGE CELLS STORED IN LIST
    private List<MazeCell> _mazeEdgeCells = new List<MazeCell>();
    #endregion
    #region ROOM ATTRIBUTES
    [Header("Room Creation Settings")]
    [SerializeField] private int _maxRoomSize;

    /// <summary>
    /// One theme is chosen at random per room in GenerateRoomObjects; its collections fill the room
    /// and its theme name picks the banner texture.
    /// </summary>
    [SerializeField] private CollectionThemesData[] _collectionThemes;

    [Header("Room Settings")]
    [SerializeField] private int _maxRoomWidth = 10;

    /// <summary>
    /// Room sizes are drawn inclusively between the min and max values, because the int
    /// Random.Range upper bound is exclusive and GenerateRooms adds 1.
    /// </summary>
    [SerializeField] private int _maxRoomDepth = 10;
    [SerializeField] private int _minRoomWidth = 3;
    [SerializeField] private int _minRoomDepth = 3;
    /// <summary>
    /// GenerateRooms aims for width * depth / _roomSizeFactor rooms using integer division: a 30 by
    /// 30 maze with factor 10 aims for 90 rooms, although the failure and attempt limits usually
    /// stop it sooner.
    /// </summary>
    [SerializeField][Tooltip("Number of rooms based on maze size.")] private int _roomSizeFactor = 10; //The higher the number the smaller the rooms
    /// <summary>
    /// Counts consecutive failures only, because a successful placement resets the counter to zero.
    /// </summary>
    [SerializeField][Tooltip("Maximum number of failed room placement attempts.")] private int _maxFailures = 100; //Max number of failed attempts to place a room before the loop stops
    /// <summary>
    /// Counts every placement try, success or failure, so it bounds the total number of loop passes
    /// in GenerateRooms.
    /// </summary>
    [SerializeField][Tooltip("Maximum number of attempts for when maze is densly packed and failier count cant break loop")] private int _maxRoomPlacementAttempts = 150;

    [Header("Dungeon Exit Settings")]
    [SerializeField] private int _minExitCount = 5; //min number of doors from the generated maze to the rest of the dungeon
    [SerializeField] private int _maxExitsCount = 10; //max number of doors from the generated maze to the rest of the dungeon
    /// <summary>
    /// Reset to zero in Start, then raised by PlaceExitDoor and by the public increment methods;
    /// CreateExits stops at _maxExitsCount and GenerateExits tops up to _minExitCount.
    /// </summary>
    [SerializeField] private int _currentExitCount;
    /// <summary>
    /// Each border cell is an exit when Random.Range(1, 101), a value from 1 to 100, is at most
    /// this. At 20, values 1 to 20 pass, which is a 20 percent chance.
    /// </summary>
    [SerializeField, Range(0, 100)] private int _percentChanceOfExit = 20;

    /// <summary>
    /// Adds one to the exit count that the exit phase compares with its minimum and maximum.
    /// </summary>
    public void IncrimentExitCount()
    {
        _currentExitCount++;
    }

    /// <summary>
    /// Adds num to the same exit count, so exits counted from outside shrink the number this class
    /// places.
    /// </summary>
    public void IncrimentExitCount(int num)
    {
        _currentExitCount += num;
    }

    /// <summary>
    /// Passed to each room's OnRoomEntered component when its trigger is created.
    /// </summary>
    [Header("Room Fog Setting")]
    [SerializeField] private float _fogChangeSpeed = 5;
    #endregion

    #region FEATURE IMPLIMENTATIONS

    #region Room Door Implementation
    /// <summary>
    /// A room edge cell becomes a door candidate when Random.Range(0, _doorChance) returns 0. At 2
    /// that is values 0 or 1, so half the edge cells qualify; at 1 every edge cell qualifies.
    /// </summary>
    [Header("Door Implimentation Settings")]
    [SerializeField, Tooltip("Chance  of door is 1/_doorChance.")]
    private int _doorChance = 2;

    /// <summary>
    /// Upper limit on doors per room in GenerateDoors. With zero or less, GenerateDoors leaves
    /// before placing any door.
    /// </summary>
    [SerializeField] private int _doorCountMax = 2;
    /// <summary>
    /// Not serialized; StartDoorGeneration raises it to 1 if it is lower, and GenerateDoors tops up
    /// each room to this many doors when enough edge cells allow it.
    /// </summary>
    private int _doorCountMin = 1;
    #endregion

    #region Room Objects/Collections Spawner
    /// <summary>
    /// Compared against Random.Range(0, 100), which gives 0 to 99, so 50 places an object set on
    /// half the eligible room cells. At 0, GenerateRoomObjects stops before placing objects or
    /// banners.
    /// </summary>
    [Header("Room Object And Mob Spawn Settings")]
    [SerializeField, Range(0, 100)]
    private int _objectSpawnChangePercent = 50;

    /// <summary>
    /// Same test as the object chance but per corridor cell: at 20, rolls 0 to 19 place a mob
    /// collection.
    /// </summary>
    [SerializeField, Range(0, 100)] private int _monsterSpawnChangePercent = 20;
    /// <summary>
    /// Parent objects of every spawned mob collection; ClearAreaOfMobs removes entries near the
    /// player spawn from it and destroys them.
    /// </summary>
    private List<GameObject> _maze_Mobs = new List<GameObject>();
    #endregion

    #region NavMesh
    /// <summary>
    /// Layer mask copied onto the NavMeshSurface in Start, which limits what the nav mesh builds
    /// are collected from.
    /// </summary>
    [SerializeField] private LayerMask _navMeshLayers;

    /// <summary>
    /// Added to the floor holder in Start, built once before room objects are placed and rebuilt
    /// from scratch by BuildNavMesh at the end.
    /// </summary>
    private NavMeshSurface NavMesh;
    #endregion

    #region Player Start Point
    /// <summary>
    /// Overwritten in SpawnPlayer by a lookup of the object tagged "Player", so an inspector value
    /// is replaced.
    /// </summary>
    [Header("Player Start Point Settings")]
    [SerializeField] private GameObject _player;

    /// <summary>
    /// Measured in cells; ClearAreaOfMobs multiplies it by _cellSize, so 4 cells of size 4 clear
    /// every mob within 16 world units.
    /// </summary>
    [SerializeField] private int _player_SafeSpawn_Radius = 4;
    #endregion

    #endregion

    #region MAZE VARIABLES

    //DECLARE HOLDER GAMEOBJECTS
    private GameObject _mazeHolder;
    /// <summary>
    /// Empty parent objects created in Start to group each kind of generated object; all are
    /// created at the origin, and children are attached with world positions kept.
    /// </summary>
    private GameObject _mazeFloorHolder;
    private GameObject _mazeRoofHolder;
    private GameObject _mazeDoorHolder;
    private GameObject _mazeRoomTriggerHolder;
    private GameObject _mazeRoomItemCollectionsHolder;
    private GameObject _MazeMonstersHolder;
    private GameObject _mazeExitHolder;

    /// <summary>
    /// One list per placed room with the cells on its edges that may hold a door, excluding corners
    /// and any edge lying on the maze border. Added in the same order as _roomCellPositions, so
    /// index i in both refers to the same room.
    /// </summary>
    private List<List<MazeCell>> _RoomsEdgesArray = new List<List<MazeCell>>();

    /// <summary>
    /// One list per placed room with the world position of every room cell, filled by
    /// CreateRoomTrigger and read by GenerateRoomObjects.
    /// </summary>
    private List<List<Vector3>> _roomCellPositions = new List<List<Vector3>>();

    //MAZE GRID USED FOR MAZE GENERATION
    private MazeCell[,] _mazeGrid;
    #endregion

    #region DEBUG ATTRIBUTES

    [Header("Debug Options")]
    private StringBuilder _mazeGeneration_InfoLog = new StringBuilder(100);
    /// <summary>
    /// The first stopwatch runs for the whole generation; the second is restarted after each phase
    /// so every logged time covers one phase.
    /// </summary>
    private Stopwatch _mazeGen_Stopwatch = new Stopwatch();
    private Stopwatch _mazeGen_Stopwatch_indervidualTimes = new Stopwatch();

    /// <summary>
    /// Copied from EditorManager by CheckDebugOptions; _exitGeneration_DebugOn is not among the
    /// copied flags.
    /// </summary>
    private bool _maze_Generation_Flags_DebugOn;
    private bool _roomItem_Pos_DebugOn;
    private bool _roomItem_SpawnChance_DebugOn;
    private bool _timeAsLocalTime;
    private bool _exitGeneration_DebugOn;


    /// <summary>
    /// When set, SetRoofAndFloor skips every roof tile and places only the floor.
    /// </summary>
    [SerializeField] private bool _disableRoofCreation_DebugOn = false;

    #endregion

    #region MISC PRIVATE FIELDS
    /// <summary>
    /// Grid coordinates of cells already taken by rooms. It holds room cells only, not the one-cell
    /// border around them.
    /// </summary>
    private HashSet<Vector2Int> _occupiedCells = new HashSet<Vector2Int>();
    /// <summary>
    /// Border cells turned into exits during CreateExits, removed from _mazeEdgeCells only after
    /// its loop, because removing from a List while a foreach enumerates it throws.
    /// </summary>
    private List<MazeCell> _cellsToRemoveFromEdgeCellList = new List<MazeCell>();

    /// <summary>
    /// Loading screen text for each phase; UpdateLoadingScreen_Info shows "---" for any phase
    /// missing from this table.
    /// </summary>
    private readonly Dictionary<CurrentDungeonGenerationPhase, string> _phaseMessages
    = new Dictionary<CurrentDungeonGenerationPhase, string>
    {
    { CurrentDungeonGenerationPhase.None , "Beginning dungeon generation..." },
    { CurrentDungeonGenerationPhase.CellGeneration , "Generating cells" },
    { CurrentDungeonGenerationPhase.RoofAndFloorTiles , "Placing roof and floor tiles" },
    { CurrentDungeonGenerationPhase.GenerateRooms , "Generating rooms" },
    { CurrentDungeonGenerationPhase.CreateRoomTrigger , "Placing room trigger" },
    { CurrentDungeonGenerationPhase.GenerateMaze , "Generating maze" },
    { CurrentDungeonGenerationPhase.PlaceDoors , "Placing doors" },
    { CurrentDungeonGenerationPhase.SetUpLights , "Setting up lights" },
    { CurrentDungeonGenerationPhase.GenerateRoomItems , "Generating objects in rooms" },
    { CurrentDungeonGenerationPhase.SetUpBanners , "Setting up banners" },
    { CurrentDungeonGenerationPhase.GenerateMazeMobs , "Generating mobs" },
    { CurrentDungeonGenerationPhase.SetUpPlayerSpawn , "Setting player spawn" }
};

    /// <summary>
    /// Set by each phase before it calls UpdateLoadingScreen_Info, so the table lookup shows that
    /// phase's text.
    /// </summary>
    private CurrentDungeonGenerationPhase _currentDunGenPhase;
    private enum CurrentDungeonGenerationPhase
    {
        None,
        CellGeneration,
        RoofAndFloorTiles,
        GenerateRooms,
        CreateRoomTrigger,
        GenerateMaze,
        PlaceDoors,
        SetUpLights,
        GenerateRoomItems,
        SetUpBanners,
        GenerateMazeMobs,
        SetUpPlayerSpawn
    }

    #endregion

    /// <summary>
    /// Raised at the end of BuildNavMesh once the final nav mesh exists, for anything that needs a
    /// walkable mesh before it acts.
    /// </summary>
    public delegate void NavMeshSetupCompletedEventHandler();
    public event NavMeshSetupCompletedEventHandler OnMazeNavMeshSetupCompleted;

    /// <summary>
    /// Drives the whole generation. Unity runs an IEnumerator Start as a coroutine, and each yield
    /// return StartCoroutine waits for that phase to finish before the next begins.
    /// </summary>
    IEnumerator Start()
    {
        // Needed before CheckDebugOptions, which reads its flags.
        _debug_Settings = EditorManager.Instance;

        CheckDebugOptions();

        if (_maze_Generation_Flags_DebugOn) { Debug.LogWarning("Maze Gen Start called"); }

        _mazeGeneration_InfoLog.Append("Maze Generation Information:\n");

        //Set Dungeon Scene as active for GameObject.instantiate
        _sceneLoader = SceneManager_Scr.Instance;
        _itemDatabase = ItemDatabaseManager.Instance;
        // Making the dungeon scene active is what makes the plain Instantiate and new GameObject
        // calls below create their objects in it.
        _dungeonScene = _sceneLoader.SceneNameToScene(SceneName.DungeonGenV2);
        SceneManager.SetActiveScene(_dungeonScene);

        //Check that door counts are possible in the maze else recalcualte a number
        if (_maxExitsCount <= 0)
        {
            Debug.LogError($"_maxMazeEdgeExits is {_maxExitsCount}, _maxMazeEdgeExits cannot be assigned a variable less than 1");
            //Default value
            _maxExitsCount = 2;
        }
        // Also reached after the fallback above sets 2. Worked example: a 20 by 20 maze gives (2 *
        // 20 + 18 * 2) / 7.89 = 76 / 7.89 = 9.63, which becomes 9 exits.
        if (_maxExitsCount <= 2)
        {
            Debug.LogWarning($"_maxMazeEdgeExits will be recalculated based on maze height and width.");
            //Generate figure that is half the circumference of an ellipse to acount for cells at the dungeon corners have 2 edge cells
            // formula is (2 * dungeon height + (dungeon width - 2) * 2) / 7.89
            int newMaxNumDoors = (int)((2 * _mazeDepth + (_mazeWidth - 2) * 2) / 7.89f);
            Debug.Log($"New Max Doors: {newMaxNumDoors}");
            _maxExitsCount = newMaxNumDoors;
        }

        // The minimum is forced to 1 when it is not positive or not below the maximum, so later
        // top-ups aim for at least one exit.
        if (_minExitCount <= 0)
        {
            Debug.LogError($"_minExitCount is {_minExitCount}, _minExitCount cannot be assigned a variable less than 1!" +
                                        $"\n_minExitCount set to 1");
            _minExitCount = 1;
        }
        else if (_minExitCount >= _maxExitsCount)
        {
            Debug.LogError($"_minExitCount is {_minExitCount}, _minExitCount cannot be assigned a variable greater or equal to _maxMazeEdgeExits" +
                                            $"\n_minExitCount set to 1");
            _minExitCount = 1;
        }

        // Reset so exits counted before generation don't count against the maximum.
        _currentExitCount = 0;
        _mazeEdgeCells.Clear();

        //Allow for fog effects in dungeon
        RenderSettings.fog = true;

        //SET UP HOLDER GAMEOBJECTS
        _mazeHolder = new GameObject("_mazeHolder");
        _mazeFloorHolder = new GameObject("_mazeFloorHolder");
        _mazeRoofHolder = new GameObject("_mazeRoof_Holder");
        _mazeDoorHolder = new GameObject("_mazeDoor_Holder");
        _mazeRoomTriggerHolder = new GameObject("_mazeRoomTrigger_Holder");
        _mazeRoomItemCollectionsHolder = new GameObject("_mazeRoomItemCollections_Holder");
        _MazeMonstersHolder = new GameObject("_MazeMonsters_Holder");
        _mazeExitHolder = new GameObject("_mazeExit_Holder");

        #region SETUP MAZE ELEMENTS

        //Declare NavMeshSurface
        NavMesh = _mazeFloorHolder.AddComponent<NavMeshSurface>();
        NavMesh.layerMask = _navMeshLayers;

        //INSTANTIATE MAZE GRID WITH GIVEN SIZE
        _mazeGrid = new MazeCell[_mazeWidth, _mazeDepth];
        #endregion

        // Gives the holders and grid one frame before the first phase begins.
        yield return null;

        #region MAZE GENERATION
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("Maze Generation Started...");
        }

        _mazeGeneration_InfoLog.Append($"Maze Generation started at {GetCurrentTime()}.\n\n");
        _mazeGen_Stopwatch.Start();
        _mazeGen_Stopwatch_indervidualTimes.Start();
        yield return StartCoroutine(SetUpCells()); 
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- maze Cells Generated -");
        }

        // Elapsed.TotalSeconds formatted to two decimals; each phase log below reads the per-phase
        // stopwatch before restarting it.
        _mazeGeneration_InfoLog.Append($"MazeCell set-up took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");

        _mazeGen_Stopwatch_indervidualTimes.Restart();
        yield return StartCoroutine(SetRoofAndFloor()); 
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Roof and Floor tiles placed -");
        }

        _mazeGeneration_InfoLog.Append($"Roof and Floor tile generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(GenerateRooms()); 
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Room shaped placed -");
        }

        _mazeGeneration_InfoLog.Append($"Room placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateMaze;
        // The maze phase sets its own loading text here, because GenerateMaze is recursive and
        // cannot set it once per run.
        yield return StartCoroutine(UpdateLoadingScreen_Info());
        // Carving starts at the first cell that is not a room, [0,0] unless a room covers it, and
        // must run after GenerateRooms, because room cells are already marked visited and so the
        // maze routes around them rather than through them.
        yield return StartCoroutine(GenerateMaze(null, _mazeGrid.Cast<MazeCell>().First(cell => !cell.IsVisited))); 
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Maze Created -");
        }

        _mazeGeneration_InfoLog.Append($"Maze generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // Runs after carving so door walls are opened on top of the finished maze, and before
        // lights so SetUpMazeLights can skip the cells now typed Door.
        yield return StartCoroutine(StartDoorGeneration()); 
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Doors Placed -");
        }

        _mazeGeneration_InfoLog.Append($"Door placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(SetUpMazeLights());
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Lights placed -");
        }

        _mazeGeneration_InfoLog.Append($"Lights placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // This first build comes before objects, exits and mobs; BuildNavMesh at the end clears it
        // with RemoveData and builds again with everything in place.
        NavMesh.BuildNavMesh();
        yield return StartCoroutine(GenerateRoomObjects());
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Room objects generated -");
        }

        _mazeGeneration_InfoLog.Append($"Room object collection generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // Exits are placed after room objects and before mobs, so GenerateMobs sees the exit
        // cells' types already changed.
        yield return StartCoroutine(GenerateExits()); 
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Exits Checked & Placed -");
        }

        _mazeGeneration_InfoLog.Append($"Exit placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(GenerateMobs());
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Maze mobs placed -");
        }

        _mazeGeneration_InfoLog.Append($"Mob placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // Runs after mobs exist, because it removes the mobs around the chosen spawn point.
        yield return StartCoroutine(SpawnPlayer());
        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Player moved to start position -");
        }

        _mazeGeneration_InfoLog.Append($"Spawning player happened at {GetCurrentTime()}," +
                                        $"\n and took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(BuildNavMesh());


        // Fog is already switched on earlier in Start; this sets it again after every phase has
        // run.
        RenderSettings.fog = true;

        _mazeGeneration_InfoLog.Append($"NavMesh generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}\n\n");
        
        _mazeGeneration_InfoLog.Append($"Maze Generation Took {_mazeGen_Stopwatch.Elapsed.TotalSeconds:F2}," +
                                        $"\n Generation Finished at {GetCurrentTime()}.");
        _mazeGen_Stopwatch.Stop();
        _mazeGen_Stopwatch_indervidualTimes.Stop();
        #endregion

        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- NavMesh built -"); }

        Debug.Log(_mazeGeneration_InfoLog);

        // Waits for the frame to finish rendering before asking the scene loader to hide the
        // loading screen.
        yield return new WaitForEndOfFrame();

        _sceneLoader.SetDungeonLoadingScreen(false);
    }

    // GENERATION INITIALISER
    IEnumerator SetUpCells()
    {
        // Instantiates one random cell prefab per grid slot. Cells on any border are typed
        // MazeEdge and given exit directions, and the rest stay typed Maze.
        _currentDunGenPhase = CurrentDungeonGenerationPhase.CellGeneration;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        //LOOP THROUGH THE GRID CREATING EACH CELL
        #region CellGeneration
        //Loop used to create the width of the maze ex: 100 cells wide
        for (int x = 0; x < _mazeWidth; x++)
        {
            //X POSITION OF CELLS TO BE INSTANTIATED
            float xPos = x * _cellSize;

            //Loop used to create the height of the maze ex: 100 cells deep
            for (int z = 0; z < _mazeDepth; z++)
            {
                //RANDOM SELECTION FROM CELL PREFABS
                MazeCell randomMazeCellPrefab = _mazeCellPrefabs[UnityEngine.Random.Range(0, _mazeCellPrefabs.Length)];

                // Cells are centred on multiples of _cellSize starting at the origin, which is
                // what every later (int)position / _cellSize index calculation relies on.
                Vector3 pos = new Vector3(xPos, _dungeonHeight, z * _cellSize);

                //INSTANTIATE CELL AT POSITION INCREASING IN SIZE BASED ON THE _cellSize SIZE VARIABLE
                MazeCell cell = Instantiate(randomMazeCellPrefab, pos, randomMazeCellPrefab.transform.rotation);

                //SETUP CELL AS MAZE CELL TYPE
                cell.SetCellType(CellType.Maze);

                //SET CELL PARENT FOR TIDYINESS
                cell.transform.SetParent(_mazeHolder.transform, true);

                //INSERT THIS CELL INTO THE CORISPONDING GRID POSITION
                _mazeGrid[x, z] = cell;


                //SETUP CELL WITH POSSIBLE EDGE PIECES
                if (x == 0 || x == _mazeWidth - 1 || z == 0 || z == _mazeDepth - 1)
                {
                    yield return StartCoroutine(SetupCellsEdges(cell, x, z));
                }

                // Yields every tenth row and after every column to spread instantiation over
                // frames: a 30 by 30 grid yields three times per column plus once more, so it
                // takes at least 120 frames.
                if (z % 10 == 0)
                {
                    yield return null;
                }
            }

            yield return null;
        }

        yield return null;
        #endregion
    }

    /// <summary>
    /// Records a border cell in _mazeEdgeCells once, whether it is a corner or not, and adds one
    /// exit direction for each border it lies on, so a corner cell gets two.
    /// </summary>
    IEnumerator SetupCellsEdges(MazeCell cell, int x, int z)
    {
        //EDGE CELL SETUP AND ASSIGNMENT
        if (x == 0 || x == _mazeWidth - 1 || z == 0 || z == _mazeDepth - 1)
        {
            SetCellAsEdge(cell);
            _mazeEdgeCells.Add(cell);
        }

        // x = 0 is Left, x = width - 1 is Right, z = 0 is Top and z = depth - 1 is Bottom;
        // PlaceExitDoor opens the wall facing outward for each of these.
        if (x == 0)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Left);
        }
        if (x == _mazeWidth - 1)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Right);
        }
        if (z == 0)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Top);
        }
        if (z == _mazeDepth - 1)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Bottom);
        }

        // Each border cell costs one frame here on top of the yields in SetUpCells.
        yield return null;
    }

    //SETUP CELL AS MAZE EDGE CELL
    private void SetCellAsEdge(MazeCell cell)
    {
        cell.SetCellType(CellType.MazeEdge);
    }

    /// <summary>
    /// Covers indices -1 through width and -1 through depth, one tile ring beyond the grid: a 10 by
    /// 10 grid gets 12 by 12 = 144 floor tiles and, unless disabled, 144 roof tiles.
    /// </summary>
    IEnumerator SetRoofAndFloor()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.RoofAndFloorTiles;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        //ONLY NEED THE WIDTH AND DEPTH FOR THIS
        for (int x = -1; x <= _mazeWidth; x++)
        {
            float xPos = x * _cellSize;

            for (int z = -1; z <= _mazeDepth; z++)
            {
                //RANDOM FLOOR PREFAB SELECTION
                GameObject randMazeFloorPrefab = _mazeFloorPrefabs[UnityEngine.Random.Range(0, _mazeFloorPrefabs.Length)];

                //FLOOR POSITION
                Vector3 floorPos = new Vector3(xPos, _dungeonHeight, z * _cellSize);
                // The roof tile uses the floor tile's position raised by _mazeRoofHeight; both are
                // then lowered by half a unit.
                Vector3 roofPos = new Vector3(floorPos.x, _dungeonHeight + _mazeRoofHeight, floorPos.z);

                //INSTANTIATE A FLOOR TILE POS DOWN A HALF TILE
                GameObject floor_Piece = Instantiate(
                    randMazeFloorPrefab, floorPos + Vector3.down / 2, Quaternion.identity);

                //FLOOR GOES IN FLOOR HOLDER
                floor_Piece.transform.SetParent(_mazeFloorHolder.transform, true);

                //IF A ROOF SHOULD BE SHOWN
                if (!_disableRoofCreation_DebugOn)
                {
                    //INSTANTIATE A ROOF TILE POS DOWN A HALF TILE
                    GameObject roof_piece = Instantiate(
                        randMazeFloorPrefab,
                        roofPos + Vector3.down / 2,
                        Quaternion.identity);

                    roof_piece.transform.SetParent(_mazeRoofHolder.transform, true);

                    // The roof tile is a copy of a floor prefab, so its collider is removed,
                    // leaving only the floor tiles with colliders.
                    Destroy(roof_piece.GetComponent<Collider>());
                }

                if (z % 10 == 0)
                {
                    yield return null;
                }
            }

            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Recursive backtracking: marks the cell visited, opens the wall to the cell it came from,
    /// then keeps descending into random unvisited neighbours until none remain. Each nested
    /// coroutine must finish before the while loop asks again, which gives the backtracking.
    /// </summary>
    IEnumerator GenerateMaze(MazeCell previousCell, MazeCell currentCell)
    {
        currentCell.Visit();

        // The first call passes no previous cell, so the starting cell keeps all its walls toward
        // cells that were not reached from it.
        if (previousCell != null)
        {
            ClearWalls(previousCell, currentCell);
        }

        MazeCell nextCell;
        // Recomputed after every return from a child, because the child's subtree may have visited
        // the neighbours that were free before.
        while ((nextCell = GetNextUnvisitedCell(currentCell)) != null)
        {
            yield return StartCoroutine(GenerateMaze(currentCell, nextCell));
        }

        // Every cell ends with a one-frame wait, so carving takes at least one frame per maze
        // cell.
        yield return null;
    }

    //RETREIVE AN UNVISITED CELL
    private MazeCell GetNextUnvisitedCell(MazeCell currentCell)
    {
        List<MazeCell> neighbourCells = new List<MazeCell>();

        int x = (int)currentCell.transform.position.x / _cellSize;
        int z = (int)currentCell.transform.position.z / _cellSize;

        //LOOP THROUGH NEIGHBOURING CELLS
        if (x + 1 < _mazeWidth && !_mazeGrid[x + 1, z].IsVisited)
        {
            neighbourCells.Add(_mazeGrid[x + 1, z]);
        }
        if (x - 1 >= 0 && !_mazeGrid[x - 1, z].IsVisited)
        {
            neighbourCells.Add(_mazeGrid[x - 1, z]);
        }
        if (z + 1 < _mazeDepth && !_mazeGrid[x, z + 1].IsVisited)
        {
            neighbourCells.Add(_mazeGrid[x, z + 1]);
        }
        if (z - 1 >= 0 && !_mazeGrid[x, z - 1].IsVisited)
        {
            neighbourCells.Add(_mazeGrid[x, z - 1]);
        }

        //RETURN A RANDOM NEIGHBOUR CELL
        if (neighbourCells.Count > 0)
        {
            // Uniform pick among one to four candidates, which decides the direction of each
            // corridor.
            return neighbourCells[UnityEngine.Random.Range(0, neighbourCells.Count)];
        }
        else
        {
            return null;
        }
    }

    //METHOD TO CLEAR THE WALLS BETWEEN CELLS
    private void ClearWalls(MazeCell previousCell, MazeCell currentCell)
    {
        if (previousCell.transform.position.x < currentCell.transform.position.x)
        {
            previousCell.ClearRightWall();
            currentCell.ClearLeftWall();
        }
        else if (previousCell.transform.position.x > currentCell.transform.position.x)
        {
            previousCell.ClearLeftWall();
            currentCell.ClearRightWall();
        }
        else if (previousCell.transform.position.z < currentCell.transform.position.z)
        {
            previousCell.ClearFrontWall();
            currentCell.ClearBackWall();
        }
        else if (previousCell.transform.position.z > currentCell.transform.position.z)
        {
            previousCell.ClearBackWall();
            currentCell.ClearFrontWall();
        }
    }

    /// <summary>
    /// Tries random rectangles until the target count is reached, _maxFailures consecutive
    /// rejections happen, or _maxRoomPlacementAttempts tries have been used. Accepted rooms are
    /// marked visited and typed, their inner walls opened, their door-capable edges recorded, and a
    /// trigger and position list created.
    /// </summary>
    IEnumerator GenerateRooms()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateRooms;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        //GET THE MAX NUMBER OF CELLS IN THE MAZE
        int mazeCellCount = _mazeWidth * _mazeDepth;

        //TARGET NUMBER OF ROOMS CALCULATED BY MAX NUMBER OF CELLS DIVIDED BY THE ROOM VALUE 
        int targetRoomCount = mazeCellCount / _roomSizeFactor;

        //FAILURE COUNT TO KEEP TRACK OF WHEN THE GENERATION STOPS
        int failureCount = 0;
        // attemptCount rises on every try, while failureCount returns to zero after each success.
        int attemptCount = 0;
        int roomsPlaced = 0;

        //OPERATIONS WILL STOP WHEN FAILURE COUNT IS MET OR ROOM COUNT IS MET OR WHEN ATTEMPT COUNT IS MET
        while (roomsPlaced < targetRoomCount && failureCount < _maxFailures && attemptCount < _maxRoomPlacementAttempts)
        {
            //GENERATE RANDOM NUMBERS FOR THE STARTING POSITION AND THE ROOM WIDTH AND DEPTH BUT KEEP IT WITHIN THE MAZE
            int startX = UnityEngine.Random.Range(0, _mazeWidth);
            int startZ = UnityEngine.Random.Range(0, _mazeDepth);
            // The int Random.Range excludes its upper bound, so the +1 lets the maximum size
            // occur: min 3 and max 10 give widths 3 to 10.
            int roomWidth = UnityEngine.Random.Range(_minRoomWidth, _maxRoomWidth + 1);
            int roomDepth = UnityEngine.Random.Range(_minRoomDepth, _maxRoomDepth + 1);

            //ADJUST OVERFLOW POSITIONS BASED OFF OF POSSIBLE ROOM SIZE AND STARTING POINT
            if (startX + roomWidth > _mazeWidth)
            {
                // Moves a room that would run past the far edge back so that it ends on the last
                // column; startX 25 with width 8 in a 30-wide maze becomes 22, covering 22 to 29.
                startX = _mazeWidth - roomWidth;
            }
            if (startZ + roomDepth > _mazeDepth)
            {
                startZ = _mazeDepth - roomDepth;
            }

            //LIST KEEP TRACK PF THE EDGE CELLS AS LINE COLLIDERS ARE BEING PLACED
            List<MazeCell> roomEdges = new List<MazeCell>();

            //CHECK IF ROOM PLACEMENT IS VALID OR INVALID
            //MAKE SURE THAT THE ROOM FITS A MINIMUM CELL BORDER AROUND ITSELF
            bool isPlacementValid = true;
            // The check spans one cell beyond the room on every side, so an accepted room never
            // touches an existing one. A room on columns 0 to 3 rejects a new room whose border
            // reaches column 3, but accepts one starting at column 5, leaving column 4 free for
            // corridors.
            for (int x = -1; x <= roomWidth; x++)
            {
                for (int z = -1; z <= roomDepth; z++)
                {
                    int cellX = startX + x;
                    int cellZ = startZ + z;

                    // Border cells that fall outside the grid are ignored, so rooms may lie
                    // against the maze edge.
                    if (cellX >= 0 && cellZ >= 0 && cellX < _mazeWidth && cellZ < _mazeDepth)
                    {
                        Vector2Int cellPos = new Vector2Int(cellX, cellZ);

                        //VALIDATION IS NOT POSSIBLE IF NO CELL EXISTS OR IF A CELL ALREADY EXITS IN GIVEN COORDINATES
                        if (_mazeGrid[cellX, cellZ] == null || _occupiedCells.Contains(cellPos))
                        {
                            isPlacementValid = false;
                            break;
                        }
                    }
                }

                if (!isPlacementValid)
                {
                    break;
                }
            }

            //IF NOT VALID
            if (!isPlacementValid)
            {
                // A rejected try still waits one frame.
                failureCount++;
                attemptCount++;
                yield return null;
            }
            else
            //IF VALID
            {
                //CYCLE THROUGH CELLS TO SETUP THE ROOMS CELLS WALLS
                for (int x = 0; x < roomWidth; x++)
                {
                    //LOOP THROUGH ROOM DEPTHS
                    for (int z = 0; z < roomDepth; z++)
                    {
                        int cellX = startX + x;
                        int cellZ = startZ + z;
                        MazeCell cell = _mazeGrid[cellX, cellZ];
                        // Marked visited so GenerateMaze treats the room as already carved and
                        // runs its corridors around it.
                        cell.Visit();
                        cell.SetCellType(CellType.Room);
                        _occupiedCells.Add(new Vector2Int(cellX, cellZ));

                        /// THIS LINE IS A LITTLE AMBIGUOUS AS THE ROOM CELLS ARE SET VISITED BUT THIS ACTION TAKES PLACE IN THE START COROUTINE WITHOUT MOVEMENT,
                        ///THEREFORE MAINTAINING THAT THEY ARE NON-TRUE "VISTED" CELLS BUT STILL NEED TO BE ACCESSABLE TO THE MAZE GENERATION ALGO

                        //REMOVING THE WALLS OF THE ROOM CELLS
                        #region TACKELING WALL REMOVAL
                        if (x == 0 && z == 0)
                        {
                            // Corners are tested before straight edges; this else-if order is what
                            // keeps corner cells from being recorded as door-capable edges. Each
                            // corner clears only its two walls facing the room interior.
                            cell.ClearFrontWall();
                            cell.ClearRightWall();
                        }
                        else if (x == 0 && z == roomDepth - 1)
                        {
                            cell.ClearRightWall();
                            cell.ClearBackWall();
                        }
                        else if (x == roomWidth - 1 && z == roomDepth - 1)
                        {
                            cell.ClearBackWall();
                            cell.ClearLeftWall();
                        }
                        else if (x == roomWidth - 1 && z == 0)
                        {
                            cell.ClearFrontWall();
                            cell.ClearLeftWall();
                        }
                        else if (z == roomDepth - 1)
                        {
                            cell.ClearBackWall();
                            cell.ClearLeftWall();
                            cell.ClearRightWall();

                            // An edge on the maze border is not recorded, because CreateDoor would
                            // open a wall into the grid neighbour beyond it, which does not exist
                            // there.
                            if (cellZ == _mazeDepth - 1)
                            {
                                continue;
                            }
                            else
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.top);
                            }
                        }
                        else if (x == roomWidth - 1)
                        {
                            cell.ClearLeftWall();
                            cell.ClearFrontWall();
                            cell.ClearBackWall();

                            if (cellX == _mazeWidth - 1)
                            {
                                continue;
                            }
                            else
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.right);
                            }
                        }
                        else if (z == 0)
                        {
                            cell.ClearFrontWall();
                            cell.ClearLeftWall();
                            cell.ClearRightWall();

                            if (cellZ == 0)
                            {
                                continue;
                            }
                            else
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.bottom);
                            }
                        }
                        else if (x == 0)
                        {
                            cell.ClearRightWall();
                            cell.ClearFrontWall();
                            cell.ClearBackWall();

                            if (cellX == 0)
                            {
                                continue;
                            }
                            else
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.left);
                            }
                        }
                        else
                        {
                            // Interior cells lose all four walls and are retyped RoomEmptyCell.
                            cell.ClearAllWalls();
                            cell.SetCellType(CellType.RoomEmptyCell);
                        }
                        #endregion
                    }

                    //SKIP EVERY OTHER SPAWNING CYCLE
                    //THIS IS USED FOR PERFORMANCE ENHANCEMENT
                    if (x % 2 == 0) { yield return null; }
                }

                // The trigger coroutine also records the room's cell positions; it runs before
                // roomEdges is added so that both per-room lists grow together.
                yield return StartCoroutine(CreateRoomTrigger(startX, startZ, roomWidth, roomDepth));

                //ADD THE ROOM TO THE EDGES OF THE ARRAY EDGE
                _RoomsEdgesArray.Add(roomEdges);

                //INCRIMENTAL VALUES USED AFTER GENERATION TO ENSURE GENERATION WORKED AS INTENDED
                roomsPlaced++;
                // A success resets the consecutive failure count but still uses up one attempt.
                failureCount = 0;
                attemptCount++;
                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Creates a trigger box covering the room with an OnRoomEntered component, then stores each
    /// room cell's world position for the object phase.
    /// </summary>
    IEnumerator CreateRoomTrigger(int startX, int startZ, int roomWidth, int roomDepth)
    {
        // Switches the loading text for every room, so during the room phase it alternates between
        // the rooms and trigger messages.
        _currentDunGenPhase = CurrentDungeonGenerationPhase.CreateRoomTrigger;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        //RECENTRING THE TRIGGER BOX NOT N THE MIDDLE
        float triggerCentering = _cellSize / 2f;

        //ADDING TRIGGER GAMEOBJECT AND ATTRIBUTING BOXCOLLIDER OF SIZE ROOM
        BoxCollider roomTrigger;
        GameObject newRoomTriggerGameObj = new GameObject($"RoomTrigger_{startX * _cellSize}_{startZ * _cellSize}");
        // Cells are centred on multiples of _cellSize, so the room's world extent starts half a
        // cell before its first centre. With startX 2, width 4 and size 4: 8 + 16 / 2 - 2 = 14,
        // which is the mean of the centres 8, 12, 16 and 20.
        float triggerXpos = ((startX * _cellSize) + (roomWidth * _cellSize) / 2f) - triggerCentering;
        float triggerZpos = ((startZ * _cellSize) + (roomDepth * _cellSize) / 2f) - triggerCentering;
        newRoomTriggerGameObj.transform.position = new Vector3(triggerXpos, _dungeonHeight + 1, triggerZpos);
        roomTrigger = newRoomTriggerGameObj.AddComponent<BoxCollider>();
        // The box's X and Z sizes match the room's full cell extent; its height and its centre Y
        // both use _dungeonHeight + 1.
        roomTrigger.size = new Vector3(_cellSize * roomWidth, _dungeonHeight + 1, _cellSize * roomDepth);
        roomTrigger.isTrigger = true;

        newRoomTriggerGameObj.transform.SetParent(_mazeRoomTriggerHolder.transform, true);

        //HANDLING LIGHTING AND ENEMIES IN ROOM        
        OnRoomEntered newRoomTriggerScript
            = newRoomTriggerGameObj.AddComponent<OnRoomEntered>();

        //SET NEW OnRoomEntered SCRIPT ROOM DIMENTIONS
        newRoomTriggerScript.SetRoomDimensions(
            new Vector3(startX, _dungeonHeight, startZ),
            roomWidth, roomDepth, _cellSize, _mazeWidth, _mazeDepth, _fogChangeSpeed);

        //Enclosing room loop to store positions

        //LIST TO STORE THE NEW ROOM CELL POSITIONS
        List<Vector3> RoomCellPositions = new List<Vector3>();

        //LOOP TO STORE THE PREEXISTING CELL POSITIONS
        for (int x = 0; x < roomWidth; x++)
        {
            for (int z = 0; z < roomDepth; z++)
            {
                if (_roomItem_Pos_DebugOn)
                {
                    //DEBUG HELP
                    GameObject newCell = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    newCell.GetComponent<Renderer>().material.color = Color.red;
                    newCell.transform.position = new Vector3(startX * _cellSize + x * _cellSize, _dungeonHeight,
                                                                startZ * _cellSize + z * _cellSize);
                }

                // World position of the cell centre at floor height; GenerateRoomObjects divides
                // these by _cellSize to find the grid cell again.
                RoomCellPositions.Add(new Vector3(startX * _cellSize + x * _cellSize, _dungeonHeight,
                    startZ * _cellSize + z * _cellSize));

                // Waits a frame per cell plus one per column, so a 10 by 10 room adds at least 110
                // frames.
                yield return null;
            }

            yield return null;
        }

        _roomCellPositions.Add(RoomCellPositions);

        yield return null;
    }

    /// <summary>
    /// Runs GenerateDoors on each room's edge list in the order the rooms were placed.
    /// </summary>
    IEnumerator StartDoorGeneration()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.PlaceDoors;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        //ENSURE AT LEAST ONE DOOR PER ROOM
        if (_doorCountMin < 1)
        {
            _doorCountMin = 1;
        }

        //ITERATE THROUGH ROOM EDGES OF CELLS LIST
        foreach (List<MazeCell> cellArray in _RoomsEdgesArray)
        {
            yield return StartCoroutine(GenerateDoors(cellArray));
        }

        yield return null;
    }

    /// <summary>
    /// Places doors on one room's edges in three steps: a random pass choosing candidates, a
    /// shuffled pass placing candidates that are not beside an earlier door up to _doorCountMax,
    /// and a top-up that picks random edge cells until _doorCountMin is reached.
    /// </summary>
    IEnumerator GenerateDoors(List<MazeCell> cellArray)
    {
        //DEFINE DOOR COUNT
        int doorCellCount = 0;

        //DEFINE LIST TO KEEP TRACK OF MAZECELLS THAT CONTAIN DOORS
        List<MazeCell> doorCells = new List<MazeCell>();

        //STORE ROOM CELLS THAT WILL BE DOORS
        List<MazeCell> validDoorCells = new List<MazeCell>();

        foreach (MazeCell cell in cellArray)
        {
            //SWITCH TO EXIT LOOP WHEN CONDITIONS ARE MET
            if (doorCellCount >= _doorCountMax)
            {
                yield break;
            }

            // A candidate passes with a 1 in _doorChance chance. CanPlaceDoor is checked here
            // against doorCells, which is still empty, so adjacency is tested when doors are placed.
            if (UnityEngine.Random.Range(0, _doorChance) == 0 && CanPlaceDoor(cell, doorCells))
            {
                validDoorCells.Add(cell);
            }

            yield return null;
        }

        //SHUFFLE THE COLLECTION
        //IF COLLECTION HAS LESS THEN MIN ALLOWED THEN ADD MORE
        validDoorCells = validDoorCells.OrderBy(x => UnityEngine.Random.Range(0, validDoorCells.Count)).ToList();

        foreach (MazeCell cell in validDoorCells)
        {
            if (doorCellCount >= _doorCountMax)
            {
                break;
            }
            // Re-checked against the doors placed so far, so two candidates that were chosen side
            // by side cannot both become doors.
            if (!CanPlaceDoor(cell, doorCells))
            {
                continue;
            }

            cell.SetCellType(CellType.Door);
            CreateDoor(cell);
            doorCells.Add(cell);
            doorCellCount++;
            yield return null;
        }

        // The top-up runs only when the room has edge cells and the shuffled pass fell short of
        // the minimum.
        if (doorCellCount < _doorCountMin && cellArray.Count > 0)
        {
            while (doorCellCount < _doorCountMin)
            {
                // Any edge cell may be picked here, including cells that failed the random roll
                // earlier.
                var cell = cellArray[UnityEngine.Random.Range(0, cellArray.Count)];

                if (!doorCells.Contains(cell) && CanPlaceDoor(cell, doorCells))
                {
                    cell.SetCellType(CellType.Door);
                    doorCells.Add(cell);
                    CreateDoor(cell);
                    doorCellCount++;
                }

                // Stops once every edge cell of the room holds a door.
                if (doorCells.Count >= cellArray.Count)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rejects a cell only when an existing door is one step away along x or z. A diagonal door (dx
    /// 1, dz 1) is allowed, and so is the same cell (dx 0, dz 0), which the top-up loop excludes
    /// with its own Contains check.
    /// </summary>
    private bool CanPlaceDoor(MazeCell cell, List<MazeCell> doorCells)
    {
        int x = (int)cell.transform.position.x / _cellSize;
        int z = (int)cell.transform.position.z / _cellSize;

        foreach (MazeCell door in doorCells)
        {
            int dx = Mathf.Abs((int)door.transform.position.x / _cellSize - x);
            int dz = Mathf.Abs((int)door.transform.position.z / _cellSize - z);

            //IF CELLS ARE DIRECTLY ADJACENT, DON'T PLACE A DOOR
            if ((dx == 1 && dz == 0) || (dx == 0 && dz == 1))
            {
                return false;
            }
        }

        return true;
    }

    //INSTANTIATE DOORS AND SET THE CLOSEST WALL TO INACTIVE
    private void CreateDoor(MazeCell DoorCell)
    {
        int x = (int)(DoorCell.transform.position.x / _cellSize);
        int z = (int)(DoorCell.transform.position.z / _cellSize);
        Vector3 doorRotation = Vector3.zero;

        // Door rotation by edge: top 90, right 180, bottom 270, and left keeps zero rotation.
        switch (DoorCell.DoorDirection)
        {
            case CellRoomEdge.top:
                doorRotation = new Vector3(0, 90, 0);
                DoorCell.ClearFrontWall();
                _mazeGrid[x, z + 1].ClearBackWall();
                break;

            case CellRoomEdge.bottom:
                doorRotation = new Vector3(0, 270, 0);
                DoorCell.ClearBackWall();
                _mazeGrid[x, z - 1].ClearFrontWall();
                break;

            case CellRoomEdge.left:
                DoorCell.ClearLeftWall();
                _mazeGrid[x - 1, z].ClearRightWall();
                break;

            case CellRoomEdge.right:
                doorRotation = new Vector3(0, 180, 0);
                DoorCell.ClearRightWall();
                _mazeGrid[x + 1, z].ClearLeftWall();
                break;

            // A cell without an edge only logs a warning; a door is still instantiated on it with
            // zero rotation.
            default:
                Debug.LogWarning($"Cell with no CellRoomEdge assigned was passed as argument in CreateDoor(MazeCell DoorCell)" +
                    $"\nCell Name: {DoorCell.name}" +
                    $"\nCell Possition: {DoorCell.transform.position.x}, {DoorCell.transform.position.z}");
                break;
        }

        //INSTANTIATE THE DOOR ON THE GIVEN CELL POSITION
        GameObject doorInstance = Instantiate(_dungeonDoorPrefabs
            [UnityEngine.Random.Range(0, _dungeonDoorPrefabs.Length)],
            DoorCell.transform.position, Quaternion.Euler(doorRotation));
        doorInstance.transform.SetParent(_mazeDoorHolder.transform, true);
    }

    /// <summary>
    /// For every room, picks one random theme. Then, for each room cell, it sets banners on cells
    /// that have them, skips door cells, and rolls the spawn chance to place a themed object
    /// collection.
    /// </summary>
    IEnumerator GenerateRoomObjects()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateRoomItems;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        if (_objectSpawnChangePercent == 0)
        {
            Debug.LogError($"Spawn Chance Is 0,\nEnding Item Spawning...");
            yield break;
        }

        // Only rooms with a chance from 1 to 100 get objects; a negative chance skips every room,
        // including its banners.
        foreach (var cellArray in _roomCellPositions)
        {
            if (_objectSpawnChangePercent <= 100 && _objectSpawnChangePercent > 0)
            {
                var thisRooms_Theme = _collectionThemes[UnityEngine.Random.Range(0, _collectionThemes.Length)];
                foreach (var cellPosition in cellArray)
                {
                    // Converts the stored world position back to the grid index the cell came
                    // from.
                    int gridX = (int)cellPosition.x / _cellSize;
                    int gridZ = (int)cellPosition.z / _cellSize;

                    // Check if the cell is a valid MazeCell and has banners
                    var _mazeCellRef = _mazeGrid[gridX, gridZ];
                    if (_mazeCellRef != null)
                    {
                        if (_mazeCellRef.IsBannerCell())
                        {
                            //CALL METHOD TO SETUP THE PREDEFINED BANNER LOCATIONS BASED ON THE ROOM TYPE
                            yield return StartCoroutine(SetBanners(_mazeCellRef, thisRooms_Theme));
                        }
                    }
                    else
                    {
                        if (_debug_Settings.Maze_CellGen_DebugOn) { Debug.LogWarning($"{_mazeCellRef} is null"); }
                        continue;
                    }

                    // Door cells are checked after banners, so a door cell can still have banners
                    // but never gets an object collection.
                    if (IsCellTypeDoor(gridX, gridZ)) { continue; }
                    if (UnityEngine.Random.Range(0, 100) < _objectSpawnChangePercent)
                    {
                        if (_roomItem_SpawnChance_DebugOn)
                        {
                            Debug.Log($"Item created at {cellPosition}");
                            GameObject cells = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            cells.GetComponent<Renderer>().material.color = Color.red;
                            cells.transform.position = cellPosition + Vector3.up;
                        }

                        //making a parent to allow for custom positions of the gameobjects inside whilst keeping cell position fixed
                        GameObject parentCellArray = new GameObject($"{thisRooms_Theme.name}_ObjectSet_{cellPosition}");
                        parentCellArray.transform.position = cellPosition;

                        //INSTANTIATE THE ITEM SPAWN PATTERN
                        var instance = (GameObject)Instantiate(thisRooms_Theme.GetRandomThemedCollection(),
                                                                _dungeonScene);

                        instance.transform.position = cellPosition;
                        instance.transform.SetParent(parentCellArray.transform, true);

                        parentCellArray.transform.SetParent(_mazeRoomItemCollectionsHolder.transform, true);
                    }

                    // One frame per room cell, plus one more per room.
                    yield return null;
                }

                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Chooses a texture index from the room theme and applies it to the ItemClass of each banner
    /// on the cell: PRISON 0, SORCERERS_STUDY 1, STORAGE_ROOM 2, GOBLIN_DEN 0 with an error log.
    /// Unassigned or unknown themes only log.
    /// </summary>
    IEnumerator SetBanners(MazeCell cell, CollectionThemesData roomTheme)
    {
        // Changes the loading text to the banner message, which stays shown until the next phase
        // sets its own.
        _currentDunGenPhase = CurrentDungeonGenerationPhase.SetUpBanners;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        if (cell == null || roomTheme == null)
        {
            Debug.LogError($"Cell has no theme or no cell");
            yield break;
        }

        var bannerGameObjectList = cell.GetCellsBanners();
        var themeName = roomTheme.GetThemeName();

        switch (themeName)
        {
            case RoomThemeName.PRISON:
                foreach (var banner in bannerGameObjectList)
                {
                    // Banners whose objects were destroyed compare equal to null under Unity's
                    // object equality and are skipped with an optional warning.
                    if (banner == null)
                    {
                        if (_debug_Settings.BannerGen_DebugOn) { Debug.LogWarning($"A banner has been destroyed and is being skipped."); }
                        continue;
                    }
                    // Banners without an ItemClass component are left unchanged.
                    banner.TryGetComponent(out ItemClass thisItemClassComponent);
                    if (thisItemClassComponent != null)
                    {
                        thisItemClassComponent.SetTexture(0);
                        continue;
                    }
                }
                break;

            case RoomThemeName.STORAGE_ROOM:
                foreach (var banner in bannerGameObjectList)
                {
                    if (banner == null)
                    {
                        if (_debug_Settings.BannerGen_DebugOn) { Debug.LogWarning($"A banner has been destroyed and is being skipped."); }
                        continue;
                    }
                    banner.TryGetComponent(out ItemClass thisItemClassComponent);
                    if (thisItemClassComponent != null)
                    {
                        thisItemClassComponent.SetTexture(2);
                        continue;
                    }
                }
                break;

            case RoomThemeName.SORCERERS_STUDY:
                foreach (var banner in bannerGameObjectList)
                {
                    if (banner == null)
                    {
                        if (_debug_Settings.BannerGen_DebugOn) { Debug.LogWarning($"A banner has been destroyed and is being skipped."); }
                        continue;
                    }
                    banner.TryGetComponent(out ItemClass thisItemClassComponent);
                    if (thisItemClassComponent != null)
                    {
                        thisItemClassComponent.SetTexture(1);
                        continue;
                    }
                }
                break;

            case RoomThemeName.GOBLIN_DEN:
                foreach (var banner in bannerGameObjectList)
                {
                    if (banner == null)
                    {
                        if (_debug_Settings.BannerGen_DebugOn) { Debug.LogWarning($"A banner has been destroyed and is being skipped."); }
                        continue;
                    }
                    banner.TryGetComponent(out ItemClass thisItemClassComponent);
                    if (thisItemClassComponent != null)
                    {
                        thisItemClassComponent.SetTexture(0);
                        Debug.LogError($"GOBLIN DEN banner not yet implimented.");
                        continue;
                    }
                }
                break;

            case RoomThemeName.UNASSIGNED:
                Debug.LogError($"Room Theme Unassigned");
                break;

            default:
                Debug.LogError($"Invalid RoomThemeName given to the '.SetBanner()' method in MazeGenerator");
                break;
        }

        yield return null;
    }

    /// <summary>
    /// Places random exits first, then, if the count is below _minExitCount, turns random remaining
    /// border cells into exits until the minimum is met.
    /// </summary>
    IEnumerator GenerateExits()
    {
        //RUN THIS COROUTINE
        yield return StartCoroutine(CreateExits());

        //GENERATE NEW DOOR CELL IF MIN EXIT COUNT IS NOT MET
        _cellsToRemoveFromEdgeCellList.Clear();
        if (_currentExitCount < _minExitCount)
        {
            // With a minimum of 5 and 3 exits already placed, two more exits are added.
            int doorsLeftToReachMinimum = _minExitCount - _currentExitCount;

            for (int i = 0; i < doorsLeftToReachMinimum; i++)
            {
                var cell = _mazeEdgeCells[UnityEngine.Random.Range(0, _mazeEdgeCells.Count)];
                yield return StartCoroutine(PlaceExitDoor(cell));
                // Removed after each placement so the next random pick cannot choose the same
                // border cell.
                _mazeEdgeCells.Remove(cell);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Walks the border cells in the order SetUpCells added them, giving each non-exit cell a
    /// _percentChanceOfExit roll, until the exit count reaches _maxExitsCount.
    /// </summary>
    IEnumerator CreateExits()
    {
        if (_mazeEdgeCells.Count < 1)
        {
            Debug.LogError($"NO MAZE EDGES STORED IN _mazeEdgeCells LIST");
        }
        else
        {
            //DEFINE DOOR COUNT AND LOOP COUNT TO OUTPUT ON STOPWATCH
            int exitCount = 0;
            int loopCount = 0;


            foreach (var cell in _mazeEdgeCells)
            {
                //RUN CHECKS TO SEE IF MAX CELL CAP HAS BEEN MET OR IF MAX NUMBER OF EXITS HAVE BEEN GENERATED
                //TO LEAVE METHOD EARLY
                if (_currentExitCount >= _maxExitsCount)
                {
                    yield break;
                }

                //SAVE TO DEBUG IF TURNED ON (YOU SHOULD LEAVE IT OFF UNLESS YOU NEED IT
                if (_exitGeneration_DebugOn)
                {
                    loopCount++;//debug attribute
                }

                //CELLS THAT ARE ALREADY EXITS SHOULD BE SKIPPED
                if (cell.ThisCellType == CellType.MazeExit)
                    continue;

                //Percentage chance of a cell to become an exit if it isn't one already
                if (UnityEngine.Random.Range(1, 101) <= _percentChanceOfExit)
                {
                    if (_exitGeneration_DebugOn)
                    {
                        exitCount++; //debug attribute
                    }
                    yield return StartCoroutine(PlaceExitDoor(cell));
                    // Only noted here, because removing from _mazeEdgeCells inside the foreach
                    // would make the enumeration throw.
                    _cellsToRemoveFromEdgeCellList.Add(cell);
                }
            }

            if (_exitGeneration_DebugOn)
            {
                Debug.Log($"Out of {_mazeEdgeCells.Count}" +
                    $"\n{exitCount} exits were created." +
                    $"\nLooped {loopCount} times.");
            }

            foreach (var edgeCell in _cellsToRemoveFromEdgeCellList)
            {
                _mazeEdgeCells.Remove(edgeCell);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Counts the exit, opens the outward wall matching the cell's exit direction and instantiates
    /// the exit prefab there, named by its grid coordinates, then types the cell MazeExit.
    /// </summary>
    IEnumerator PlaceExitDoor(MazeCell cell)
    {
        if (_exitGeneration_DebugOn)
        {
            Debug.Log("DOOR PLACED");
            GameObject doorCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            doorCube.GetComponent<Renderer>().material.color = Color.red;
            doorCube.name = $"DebugCube-{cell.transform.position}";
            doorCube.transform.position = cell.transform.position;
            doorCube.transform.localScale = new Vector3(1, 10, 1);
            doorCube.transform.SetParent(_mazeExitHolder.transform, true);
        }

        // The count goes up before the direction is checked.
        _currentExitCount++;

        Vector3 doorDirection = Vector3.zero;
        //switch for direction
        switch (cell.ThisMazeExitDirection)
        {
            // Bottom is the z = depth - 1 border, opened through the Front wall (+z) with rotation
            // 90. Top is z = 0, opened through the Back wall (-z) with rotation 270. Left keeps
            // zero rotation and Right uses 180.
            case MazeExitDirection.Bottom:
                doorDirection = new Vector3(0, 90, 0);
                cell.ClearFrontWall();
                break;
            case MazeExitDirection.Top:
                doorDirection = new Vector3(0, 270, 0);
                cell.ClearBackWall();
                break;
            case MazeExitDirection.Left:
                cell.ClearLeftWall();
                break;
            case MazeExitDirection.Right:
                doorDirection = new Vector3(0, 180, 0);
                cell.ClearRightWall();
                break;
            default:
                Debug.LogWarning($"Cell with no MazeExitDirections passed into exit creation method." +
                                    $"\nMazeExitDirection given: {cell.ThisMazeExitDirection}", gameObject);
                yield break;
        }

        //INSTANTIATE THE EXIT GAMEOBJECT
        GameObject doorInstance = Instantiate(_dungeonExitPrefab, cell.transform.position,
                                                                            Quaternion.Euler(doorDirection));
        // Dividing the world position by _cellSize turns the name back into grid coordinates, such
        // as Exit_(0, 0, 7) for the cell at x 0 and z 7.
        doorInstance.name = $"Exit_({cell.transform.position.x / _cellSize}, 0, {cell.transform.position.z / _cellSize})";
        doorInstance.transform.SetParent(_mazeExitHolder.transform, true);
        // This type is what CreateExits checks to skip cells that are already exits.
        cell.SetCellType(CellType.MazeExit);

        yield return null;
    }

    /// <summary>
    /// Rolls _monsterSpawnChangePercent on every grid cell still typed Maze, so border cells
    /// (MazeEdge), room cells, doors and exits get no mobs. Each hit gets a random mob collection
    /// under a parent placed on the cell, and the parent is recorded in _maze_Mobs.
    /// </summary>
    IEnumerator GenerateMobs()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateMazeMobs;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        if (_mazeGrid == null)
        {
            Debug.LogError("Maze Cell Grid _mazeGrid is null in MazeGenerator Script");
            yield break;
        }

        // foreach over a two-dimensional array visits every element, here all width * depth cells.
        foreach (var cell in _mazeGrid)
        {
            var pos = cell.transform.position;
            if (cell.ThisCellType == CellType.Maze && UnityEngine.Random.Range(0, 100) < _monsterSpawnChangePercent)
            {
                //MAKING A GAMEOBJECT FOR THE MOBS TO KEEP THIS CENTERED
                GameObject monsterCollectionParent = new GameObject($"MobCollection_{pos}");
                monsterCollectionParent.transform.position = pos;

                //LIST OF MONSTERS - GRABBIN' A COLLECTION
                var monsterCollectionInstance = (GameObject)Instantiate(_dungeonMobCollectionsPrefabs[
                    UnityEngine.Random.Range(0, _dungeonMobCollectionsPrefabs.Length)],
                    _dungeonScene);

                //SETTING THIS RELATIVE POSITION TO THE PARENT POSITION
                monsterCollectionInstance.transform.position = pos;
                monsterCollectionInstance.transform.SetParent(monsterCollectionParent.transform, true);

                //SET PARENT GAMEOBJECT
                monsterCollectionParent.transform.SetParent(_MazeMonstersHolder.transform, true);

                // The parent, not the collection itself, is recorded, so ClearAreaOfMobs measures
                // from the cell centre and destroying the parent removes the whole collection.
                _maze_Mobs.Add(monsterCollectionParent);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Calls SetUpLights on every second cell along both axes, skipping doors: a 10 by 10 grid
    /// lights cells at 0, 2, 4, 6 and 8 on each axis, 25 cells in all.
    /// </summary>
    IEnumerator SetUpMazeLights()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.SetUpLights;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        for (int x = 0; x < _mazeWidth; x += 2)
        {
            for (int z = 0; z < _mazeDepth; z += 2)
            {
                if (x < _mazeWidth && z < _mazeDepth)
                {
                    MazeCell currentCell = _mazeGrid[x, z];
                    if (currentCell != null && currentCell.ThisCellType != CellType.Door)
                    {
                        currentCell.SetUpLights();
                    }
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Moves the object tagged "Player" to a random point inside the maze at floor height plus two,
    /// then destroys mobs within the safe radius of that point.
    /// </summary>
    IEnumerator SpawnPlayer()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.SetUpPlayerSpawn;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        _player = GameObject.FindGameObjectWithTag("Player");

        if (_player != null)
        {
            //The dungeon spawn is a random location in the maze, but the player must not spawn in a wall thus to spawn at 1.5 into the grid
            // The last cell ends half a cell past its centre, so the far bound is 1.5 inside that edge.
            float xPos = UnityEngine.Random.Range(1.5f, (_mazeWidth - 0.5f) * _cellSize - 1.5f);
            float zPos = UnityEngine.Random.Range(1.5f, (_mazeDepth - 0.5f) * _cellSize - 1.5f);

            var characterController = _player.GetComponent<CharacterController>();

            bool charControllerEnabledState = characterController.enabled;
            // An enabled CharacterController can overwrite a direct transform change, so it is
            // disabled for the move and then put back to its earlier enabled state.
            characterController.enabled = false;

            _player.transform.position = new Vector3(xPos, _dungeonHeight + 2, zPos);

            characterController.enabled = charControllerEnabledState;

            yield return StartCoroutine(ClearAreaOfMobs(xPos, zPos, _player_SafeSpawn_Radius));
        }
        else
        {
            Debug.LogError("Maze Generator Could Not Locate Player.");
        }

        yield return null;
    }

    /// <summary>
    /// Collects every mob parent within radius cells of the spawn point, then removes and destroys
    /// them, one frame each.
    /// </summary>
    IEnumerator ClearAreaOfMobs(float xPos, float zPos, int radius_InNumberOfCells)
    {
        List<GameObject> enemiesToRemove = new List<GameObject>();
        // The radius is converted from cells to world units: 4 cells of size 4 is 16.
        float worldSpaceRadius = radius_InNumberOfCells * _cellSize;

        foreach (var mob in _maze_Mobs)
        {
            // The distance is measured at _dungeonHeight, where the mobs stand.
            if (!((mob.transform.position - new Vector3(xPos, _dungeonHeight, zPos)).magnitude > worldSpaceRadius))
            {
                enemiesToRemove.Add(mob);
            }
        }

        // Removal happens in a second loop because changing _maze_Mobs while enumerating it would
        // throw.
        foreach (var mob in enemiesToRemove)
        {
            _maze_Mobs.Remove(mob);
            Destroy(mob);
            yield return null;
        }

        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Mobs Around Player Spawn Have Been Cleared -"); }
        yield return null;
    }

    /// <summary>
    /// Waits until the frame has finished, so objects destroyed earlier in the frame are gone, then
    /// discards the earlier nav mesh and builds a new one before notifying subscribers.
    /// </summary>
    IEnumerator BuildNavMesh()
    {
        yield return new WaitForEndOfFrame();
        NavMesh.RemoveData();
        NavMesh.BuildNavMesh();

        // The null-conditional invoke skips the call when nothing is subscribed.
        OnMazeNavMeshSetupCompleted?.Invoke();
        yield return null;
    }

    #region MISC METHODS
    /// <summary>
    /// Timestamps in the generation log are local time or UTC, depending on the copied debug flag.
    /// </summary>
    private DateTime GetCurrentTime()
    {
        if (_timeAsLocalTime) { return DateTime.Now; }
        else { return DateTime.UtcNow; }
    }

    /// <summary>
    /// Sends the current phase's text to the loading screen and then waits a frame so the change
    /// can show before the phase does its work.
    /// </summary>
    IEnumerator UpdateLoadingScreen_Info()
    {
        string phaseMessage = _phaseMessages.TryGetValue(_currentDunGenPhase, out string tableMessage) ? tableMessage : "---";

        _sceneLoader.ChangeDungeonLoadingScreen_CurrentPhaseInfo(phaseMessage);


        yield return null;
    }

    #endregion


    #region DEBUG METHODS
    /// <summary>
    /// Reports whether any of the four orthogonal neighbours inside the grid is typed Door; null
    /// cells count as not doors. GetLength(0) is the width along x and GetLength(1) the depth along
    /// z.
    /// </summary>
    private bool AdjacentCellIsDoor(int x, int z)
    {
        //Get the dimensions of the maze grid
        int rows = _mazeGrid.GetLength(0);
        int cols = _mazeGrid.GetLength(1);

        // Check each neighbouring cell within the grid bounds
        if (x + 1 < rows)
        {
            if (_mazeGrid[x + 1, z]?.ThisCellType == CellType.Door)
                return true;
        }
        if (x - 1 >= 0)
        {
            if (_mazeGrid[x - 1, z]?.ThisCellType == CellType.Door)
                return true;
        }

        if (z + 1 < cols)
        {
            if (_mazeGrid[x, z + 1]?.ThisCellType == CellType.Door)
                return true;
        }
        if (z - 1 >= 0)
        {
            if (_mazeGrid[x, z - 1]?.ThisCellType == CellType.Door)
                return true;
        }

        return false;// If none of the above conditions are met, the cell is not adjacent to a door type cell
    }

    /// <summary>
    /// A null cell gives a null type through the null-conditional, which is not equal to Door, so
    /// the result is false.
    /// </summary>
    private bool IsCellTypeDoor(int x, int z)
    {
        if (_mazeGrid[x, z]?.ThisCellType == CellType.Door) { return true; }
        else { return false; }
    }

    /// <summary>
    /// Copies four flags once at Start, so later changes in EditorManager don't affect this run.
    /// The cell-generation and banner warnings instead read _debug_Settings directly each time.
    /// </summary>
    private void CheckDebugOptions()
    {
        _maze_Generation_Flags_DebugOn = _debug_Settings.Maze_Generation_Flags_DebugOn;
        _timeAsLocalTime = _debug_Settings.TimeAsLocalTime;
        _roomItem_Pos_DebugOn = _debug_Settings.Room_Pos_DebugOn;
        _roomItem_SpawnChance_DebugOn = _debug_Settings.Room_Item_SpawnChance_DebugOn;
    }
    #endregion
}
