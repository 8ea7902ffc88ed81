/*
 * xUnit checks of the generated dungeon and of what lives in it. Each test starts a game through
 * Play, most with a fixed seed, moves the player or drives input, and lets frames pass with
 * Game.Run. It then reads the generator, cells and mobs, often through fields fetched by name with
 * Play.Get. The helpers turn world positions into cell coordinates by dividing by CellSize,
 * rebuild each room as a set of cells, test whether the walls between two cells are gone, and
 * flood the grid from cell (0, 0). Most tests assume the 10 by 10 grid, hence the bounds of 9 and
 * 10.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class DungeonTests
{
    const int CellSize = 4;

    /// <summary>
    /// Looked up again on every use, so after a test builds a new dungeon the helpers read that
    /// dungeon's generator.
    /// </summary>
    static MazeGenerator Generator => Object.FindObjectOfType<MazeGenerator>();
    static MazeCell[,] Grid => Play.Get<MazeCell[,]>(Generator, "_mazeGrid");

    /// <summary>
    /// Each world position is divided by CellSize, so (8, 0, 12) becomes cell (2, 3); the int casts
    /// truncate toward zero.
    /// </summary>
    static List<HashSet<(int x, int z)>> Rooms() => Play.Get<List<List<Vector3>>>(Generator, "_roomCellPositions")
        .Select(room => room.Select(p => ((int)p.x / CellSize, (int)p.z / CellSize)).ToHashSet()).ToList();

    /// <summary>
    /// A wall counts as open when the cell's wall field, read by name, is null.
    /// </summary>
    static bool Open(MazeCell cell, string wall) => Play.Get<GameObject>(cell, wall) == null;

    // Whether the walls between two neighbouring cells are gone on both sides.
    static bool Passage(MazeCell[,] grid, (int x, int z) a, (int x, int z) b)
    {
        // Both sides must be open, e.g. a step to +x needs a's right wall and b's left wall gone.
        // The last return assumes b lies at z − 1, so callers pass only axis neighbours.
        if (b.x == a.x + 1) return Open(grid[a.x, a.z], "_rightWall") && Open(grid[b.x, b.z], "_leftWall");
        if (b.x == a.x - 1) return Open(grid[a.x, a.z], "_leftWall") && Open(grid[b.x, b.z], "_rightWall");
        if (b.z == a.z + 1) return Open(grid[a.x, a.z], "_frontWall") && Open(grid[b.x, b.z], "_backWall");
        return Open(grid[a.x, a.z], "_backWall") && Open(grid[b.x, b.z], "_frontWall");
    }

    /// <summary>
    /// Yields the up to four axis neighbours inside the grid, so corner (0, 0) of a 10 by 10 grid
    /// gets only (1, 0) and (0, 1).
    /// </summary>
    static IEnumerable<(int x, int z)> Neighbours(MazeCell[,] grid, (int x, int z) c) =>
        new[] { (c.x + 1, c.z), (c.x - 1, c.z), (c.x, c.z + 1), (c.x, c.z - 1) }
            .Where(n => n.Item1 >= 0 && n.Item2 >= 0 && n.Item1 < grid.GetLength(0) && n.Item2 < grid.GetLength(1));

    /// <summary>
    /// Breadth-first flood through passages. A cell goes into seen when it is queued, so no cell is
    /// queued twice, and seen is also the result.
    /// </summary>
    static HashSet<(int, int)> ReachableFromOrigin(MazeCell[,] grid)
    {
        var seen = new HashSet<(int, int)> { (0, 0) };
        var open = new Queue<(int x, int z)>(seen);
        while (open.Count > 0)
        {
            var cell = open.Dequeue();
            foreach (var next in Neighbours(grid, cell))
                if (!seen.Contains(next) && Passage(grid, cell, next)) { seen.Add(next); open.Enqueue(next); }
        }
        return seen;
    }

    /// <summary>
    /// Mobs()[0] is the first object in EngineHost.Objects that carries a Mob_EntityClass.
    /// </summary>
    static Mob_EntityClass[] Mobs() => EngineHost.Objects.Select(go => go.GetComponent<Mob_EntityClass>()).Where(m => m != null).ToArray();

    static void PutPlayerBy(Mob_EntityClass mob, float distance)
    {
        // The player ends up 2 units above the mob and `distance` units from it along +z.
        Play.Player.transform.position = mob.transform.position + new Vector3(0, 2, distance);
        // A 180 degree turn about y maps forward (0, 0, 1) to (0, 0, −1), so the player faces back
        // toward the mob.
        Play.Player.transform.rotation = Quaternion.Euler(0, 180, 0);
    }

    [Fact]
    public void Generation_BuildsTheDungeonBehindTheLoadingScreen_AndHandsOverToItsMobs()
    {
        Game game = Play.InOverworld(seed: 3);
        game.Run("press F", "hold W 130");
        var phases = new List<string>();
        var phaseText = Play.Find("LoadingPhase_Info").GetComponent<TMPro.TextMeshProUGUI>();
        // The phase text is sampled once per frame while the loading screen is up, and each
        // distinct text is kept in first-seen order. The cap of 5000 texts bounds the loop.
        while (Play.Find("DungeonLoadingScreen").activeSelf && phases.Count < 5000)
        {
            if (!phases.Contains(phaseText.text)) phases.Add(phaseText.text);
            game.Run("wait 1");
        }
        // Empty texts are dropped and the prefix is stripped, so the exact order of the eleven
        // phases is compared.
        Assert.Equal(new[] { "Generating cells", "Placing roof and floor tiles", "Generating rooms", "Placing room trigger",
                "Generating maze", "Placing doors", "Setting up lights", "Generating objects in rooms", "Setting up banners",
                "Generating mobs", "Setting player spawn" },
            phases.Where(p => p.Length > 0).Select(p => p.Replace("Current Phase: ", "")));
        Assert.True(Play.Logged("Maze Generation Information"));

        MazeCell[,] grid = Grid;
        // 100 cells is the 10 by 10 grid that the later bounds assume.
        Assert.Equal(100, grid.Length);
        Assert.True(Object.FindObjectOfType<NavMeshSurface>().HasData);
        Mob_EntityClass[] mobs = Mobs();
        Assert.NotEmpty(mobs);
        Assert.All(mobs, mob => Assert.True(Play.Get<bool>(mob, "_genNavMeshCompleted")));
        Assert.All(mobs, mob => Assert.NotSame(mob.GetComponent<NavMeshAgent>(), Play.Get<NavMeshAgent>(mob, "_mobNavAgent")));
        Assert.DoesNotContain(EngineHost.Lines, line => line.StartsWith("[exception]"));
        // Each mob's cell comes from its position divided by CellSize and must be of type Maze.
        Assert.All(mobs, mob => Assert.Equal(CellType.Maze,
            grid[(int)mob.transform.position.x / CellSize, (int)mob.transform.position.z / CellSize].ThisCellType));

        // In cells with even x and even z that are not doors, each light must be absent or active.
        for (int x = 0; x < 10; x += 2)
            for (int z = 0; z < 10; z += 2)
                if (grid[x, z].ThisCellType != CellType.Door)
                    Assert.All(Play.Get<GameObject[]>(grid[x, z], "_lights"), l => Assert.True(l == null || l.activeSelf));
        // Cast walks the grid x-major, so index i is x * 10 + z. An odd i means z is odd, and i /
        // 10 is x, so grid[1, 3] has i = 13. Cells with odd x and odd z must show no active light.
        Assert.DoesNotContain(grid.Cast<MazeCell>().Where((c, i) => i % 2 == 1 && (i / 10) % 2 == 1),
            c => Play.Get<GameObject[]>(c, "_lights").Any(l => l != null && l.activeSelf));

        // The texture check runs over banner cells inside rooms. NotEmpty comes first so that the
        // check below cannot pass on an empty list.
        var themed = Rooms().SelectMany(r => r).Select(c => grid[c.x, c.z]).Where(c => c.IsBannerCell())
            .SelectMany(c => c.GetCellsBanners()).Where(b => b != null).ToList();
        Assert.NotEmpty(themed);
        Assert.All(themed, banner => Assert.StartsWith("Banner_", banner.GetComponent<Renderer>().material.mainTexture.name));
        Assert.NotEmpty(EngineHost.Objects.Where(go => go.name.Contains("_ObjectSet_")));
    }

    [Fact]
    public void Rooms_KeepAMazeCellBetweenThem_LoseTheirInnerWalls_AndMarkTheirEdges()
    {
        Play.InDungeon(seed: 5);
        MazeCell[,] grid = Grid;
        var rooms = Rooms();
        Assert.True(rooms.Count >= 2);
        // Cells of different rooms may not be within one step in both x and z, diagonals included,
        // so at least one cell lies between rooms.
        for (int a = 0; a < rooms.Count; a++)
            for (int b = a + 1; b < rooms.Count; b++)
                Assert.DoesNotContain(rooms[a], c => rooms[b].Any(d => System.Math.Abs(c.x - d.x) <= 1 && System.Math.Abs(c.z - d.z) <= 1));

        foreach (var room in rooms)
        {
            // The room's bounding box tells corners and edge rows apart.
            int minX = room.Min(c => c.x), maxX = room.Max(c => c.x), minZ = room.Min(c => c.z), maxZ = room.Max(c => c.z);
            foreach (var cell in room)
            {
                foreach (var next in Neighbours(grid, cell).Where(room.Contains))
                    Assert.True(Passage(grid, cell, next), $"wall left inside a room between {cell} and {next}");
                bool corner = (cell.x == minX || cell.x == maxX) && (cell.z == minZ || cell.z == maxZ);
                // Corners expect none. Otherwise top, right, bottom and left are tried in that
                // order, skipping any side on the grid border (0 or 9). For a room over x 2..4, z
                // 5..7, cell (3, 7) expects top, (2, 7) none as a corner, and (3, 6) none as an
                // inner cell.
                CellRoomEdge expected = corner ? CellRoomEdge.none
                    : cell.z == maxZ && cell.z < 9 ? CellRoomEdge.top : cell.x == maxX && cell.x < 9 ? CellRoomEdge.right
                    : cell.z == minZ && cell.z > 0 ? CellRoomEdge.bottom : cell.x == minX && cell.x > 0 ? CellRoomEdge.left
                    : CellRoomEdge.none;
                Assert.Equal(expected, grid[cell.x, cell.z].DoorDirection);
            }
        }
    }

    [Fact]
    public void TheMaze_IsCarvedFromTheFirstCellOutsideTheRooms_SoEveryCellOutsideTheRoomsIsReached()
    {
        // With seed 14 a room covers the origin.
        foreach (int seed in new[] { 6, 14 })
        {
            Play.InDungeon(seed: seed);
            MazeCell[,] grid = Grid;
            var roomCells = Rooms().SelectMany(r => r).ToHashSet();
            // Asserts that seed 6 leaves (0, 0) outside every room and that seed 14 puts it inside
            // one, so both cases are covered.
            Assert.Equal(seed == 14, roomCells.Contains((0, 0)));
            // For seed 14 the flood starts in a room and has to leave it through the room's open
            // walls to reach the maze.
            HashSet<(int, int)> reached = ReachableFromOrigin(grid);
            for (int x = 0; x < 10; x++)
                for (int z = 0; z < 10; z++)
                    if (!roomCells.Contains((x, z)))
                    {
                        Assert.True(grid[x, z].IsVisited);
                        Assert.Contains((x, z), reached);
                    }
        }
    }

    [Fact]
    public void EachRoom_GetsOneOrTwoDoorsIntoTheMaze_AndNoDoorBesideAnother()
    {
        Play.InDungeon(seed: 7);
        MazeCell[,] grid = Grid;
        // Only rooms whose edge list is not empty are checked.
        foreach (List<MazeCell> edges in Play.Get<List<List<MazeCell>>>(Generator, "_RoomsEdgesArray").Where(e => e.Count > 0))
        {
            var doors = edges.Where(c => c.ThisCellType == CellType.Door).ToList();
            Assert.InRange(doors.Count, 1, 2);
            foreach (MazeCell door in doors)
            {
                var at = ((int)door.transform.position.x / CellSize, (int)door.transform.position.z / CellSize);
                // The cell just beyond the door in its edge direction. Anything other than top,
                // bottom or left is taken as right.
                var outside = door.DoorDirection switch
                {
                    CellRoomEdge.top => (at.Item1, at.Item2 + 1),
                    CellRoomEdge.bottom => (at.Item1, at.Item2 - 1),
                    CellRoomEdge.left => (at.Item1 - 1, at.Item2),
                    _ => (at.Item1 + 1, at.Item2),
                };
                Assert.True(Passage(grid, at, outside));
            }
        }

        // CanPlaceDoor is not public, so it is called through reflection with a candidate cell and
        // the list of doors placed so far.
        var canPlaceDoor = typeof(MazeGenerator).GetMethod("CanPlaceDoor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        bool CanPlace(int x, int z, params MazeCell[] doors) => (bool)canPlaceDoor.Invoke(Generator, new object[] { grid[x, z], doors.ToList() });
        // A door beside (4, 4) or just below it blocks that cell. A diagonal one or one two cells
        // away does not.
        Assert.False(CanPlace(4, 4, grid[5, 4]));
        Assert.False(CanPlace(4, 4, grid[4, 3]));
        Assert.True(CanPlace(4, 4, grid[5, 5]));
        Assert.True(CanPlace(4, 4, grid[6, 4]));
    }

    [Fact]
    public void Exits_AreOnTheBorder_BetweenTheMinimumAndTheMaximumCount()
    {
        Play.InDungeon(seed: 8);
        // The chosen count must lie within the generator's minimum and maximum, and there must be
        // from 1 up to that many exit objects, found by name.
        int count = Play.Get<int>(Generator, "_currentExitCount");
        Assert.InRange(count, Play.Get<int>(Generator, "_minExitCount"), Play.Get<int>(Generator, "_maxExitsCount"));
        var exits = EngineHost.Objects.Where(go => go.name.StartsWith("Exit_(")).ToList();
        Assert.InRange(exits.Count, 1, count);
        Assert.All(exits, exit =>
        {
            Vector3 p = exit.transform.position;
            // 36 is (10 − 1) * CellSize, the last cell's position, so each exit sits in row or
            // column 0 or 9.
            Assert.True(p.x == 0 || p.z == 0 || p.x == 36 || p.z == 36, $"exit inside the maze at {p}");
        });
    }

    [Fact]
    public void ThePlayer_IsDroppedInsideTheMazeWalls()
    {
        Play.InDungeon(seed: 34);
        Vector3 drop = Play.Player.transform.position;
        // Cells are centred on multiples of CellSize, so the maze spans from −2 (outer face of
        // cell 0) to 9.5 * 4 = 38 (outer face of cell 9).
        float farEdge = 9.5f * CellSize;
        Assert.InRange(drop.x, -CellSize / 2f, farEdge);
        Assert.InRange(drop.z, -CellSize / 2f, farEdge);
    }

    [Fact]
    public void Generation_WorksWithTheRoofOff_AndAnotherMazeSize()
    {
        // The callback sets generator fields before generation: no roof and a 14 by 8 grid.
        Play.InDungeon(seed: 9, inspector: g => g.Set("_disableRoofCreation_DebugOn", true).Set("_mazeWidth", 14).Set("_mazeDepth", 8));
        MazeCell[,] grid = Grid;
        Assert.Equal(14, grid.GetLength(0));
        Assert.Equal(8, grid.GetLength(1));
        Assert.Equal(0, Play.Find("_mazeRoof_Holder").transform.childCount);
        // 160 is (14 + 2) * (8 + 2), the grid grown by one cell on every side.
        Assert.Equal(16 * 10, Play.Find("_mazeFloorHolder").transform.childCount);
        var roomCells = Rooms().SelectMany(r => r).ToHashSet();
        // Here room cells must be visited too, not only the cells outside rooms.
        Assert.All(grid.Cast<MazeCell>(), cell => Assert.True(cell.IsVisited));
        Assert.Equal(14 * 8 - roomCells.Count, ReachableFromOrigin(grid).Count(c => !roomCells.Contains(c)));
    }

    [Fact]
    public void RoomFog_ClosesInToTheRoomsAreaPlus2_AndClearsOnLeaving()
    {
        Game game = Play.InDungeon(seed: 10);
        var rooms = Rooms();
        var roomCells = rooms.SelectMany(r => r).ToHashSet();
        // Cells are scanned x-major, with i giving (i / 10, i % 10), and the first one outside
        // every room is taken.
        var mazeCell = Enumerable.Range(0, 100).Select(i => (x: i / 10, z: i % 10)).First(c => !roomCells.Contains(c));
        Play.Player.transform.position = new Vector3(mazeCell.x * CellSize, 32, mazeCell.z * CellSize);
        game.Run("wait 400");
        // 300 is the fog end with no room fog.
        Assert.Equal(300f, RenderSettings.fogEndDistance);

        var room = rooms[0];
        var corner = (x: room.Min(c => c.x), z: room.Min(c => c.z));
        Play.Player.transform.position = new Vector3(corner.x * CellSize, 32, corner.z * CellSize);
        game.Run("wait 200");
        int width = room.Max(c => c.x) - corner.x + 1, depth = room.Max(c => c.z) - corner.z + 1;
        // In a room the fog end closes in to its bounding-box area plus 2, e.g. 8 for a 3 by 2
        // room.
        Assert.Equal(width * depth + 2, RenderSettings.fogEndDistance);

        // Another character walks in and out while the player stays.
        var walker = new GameObject("Walker", typeof(CharacterController));
        walker.transform.position = Play.Player.transform.position;
        game.Run("wait 2");
        // (−40, −40) lies outside the grid, so the walker has left every room.
        walker.transform.position = new Vector3(-40, 32, -40);
        game.Run("wait 2");

        Play.Player.transform.position = new Vector3(mazeCell.x * CellSize, 32, mazeCell.z * CellSize);
        game.Run("wait 400");
        // After leaving the room the fog end is back to 300 within 400 frames, whatever the walker
        // did.
        Assert.Equal(300f, RenderSettings.fogEndDistance);

        // Into a second room while the first one's fog is still clearing.
        Play.Player.transform.position = new Vector3(corner.x * CellSize, 32, corner.z * CellSize);
        game.Run("wait 200");
        Play.Player.transform.position = new Vector3(mazeCell.x * CellSize, 32, mazeCell.z * CellSize);
        // 60 frames is far short of the 400 used above, so the first room's fog has not cleared
        // yet.
        game.Run("wait 60");
        var second = rooms[1];
        Play.Player.transform.position = new Vector3(second.Min(c => c.x) * CellSize, 32, second.Min(c => c.z) * CellSize);
        game.Run("wait 400");
        // The second room sets the fog: its cell count plus 2.
        Assert.Equal(second.Count + 2, RenderSettings.fogEndDistance);
    }

    [Fact]
    public void AMob_SleepsFarAway_ChasesNear_AndHitsThePlayerOnceASwing()
    {
        Game game = Play.InDungeon(seed: 11);
        Mob_EntityClass mob = Mobs()[0];
        Vector3 start = mob.transform.position;
        string State() => Play.Get<object>(mob, "_thisMobsState").ToString();

        // At 20 units the mob stays disabled. At 12 it wakes up but idles where it stands.
        PutPlayerBy(mob, 20);
        game.Run("wait 2");
        Assert.False(Play.Get<bool>(mob, "_entityIsEnabled"));
        PutPlayerBy(mob, 12);
        game.Run("wait 2");
        Assert.True(Play.Get<bool>(mob, "_entityIsEnabled"));
        Assert.Equal("IDLE", State());
        Assert.Equal(start, mob.transform.position);

        // At 6 units it starts moving, and since the player is on its +z side, its z grows.
        PutPlayerBy(mob, 6);
        game.Run("wait 2");
        Assert.Equal("MOVING", State());
        game.Run("wait 60");
        Assert.True(mob.transform.position.z > start.z + 1f);

        var animator = mob.GetComponent<Animator>();
        // Waits up to 300 frames for the swing to begin, then up to 120 frames for it to end. The
        // cooldown must still be running after that.
        for (int i = 0; i < 300 && !animator.GetCurrentAnimatorStateInfo(0).IsName("AttackAnimation"); i++) game.Run("wait 1");
        Assert.Equal("ATTACKING", State());
        for (int i = 0; i < 120 && animator.GetCurrentAnimatorStateInfo(0).IsName("AttackAnimation"); i++) game.Run("wait 1");
        Assert.False(Play.Get<bool>(mob, "_cooldownOver"));
        Play.Player.GetComponent<PlayerScr_HealthController>().GetPlayerHealthStats(out _, out float health);
        // 100 minus one hit of 10 leaves 90, so the swing landed once, and the health bar shows
        // the same value.
        Assert.Equal(90f, health);
        Assert.Equal("slider HealthBar: 90", Play.ScreenLine("slider HealthBar"));
    }

    [Fact]
    public void AMobWithNoAttackCooldown_SwingsAgainAsSoonAsItsSwingEnds()
    {
        Game game = Play.InDungeon(seed: 11);
        // Set returns the mob, so the cooldown is zero before the mob is used.
        Mob_EntityClass mob = Mobs()[0].Set("_attackCooldown", 0f);
        var health = Play.Player.GetComponent<PlayerScr_HealthController>();
        float current = 100;
        PutPlayerBy(mob, 6);
        // Stops once health reaches 80 or less. Ending at exactly 80 means two separate hits of 10
        // landed, not more in one frame.
        for (int i = 0; i < 600 && current > 80; i++)
        {
            game.Run("wait 1");
            health.GetPlayerHealthStats(out _, out current);
        }
        Assert.Equal(80f, current);
    }

    [Fact]
    public void AMobThatIsHit_FlashesAndReacts_TakesNoSecondHitMeanwhile_AndDiesIntoItsDeadVersion()
    {
        Game game = Play.InDungeon(seed: 12);
        Mob_EntityClass mob = Mobs()[0];
        Vector3 at = mob.transform.position;
        PutPlayerBy(mob, 6);
        // Two hits in the same frame: only one counts, leaving health at 1.
        mob.ChangeHealth(1);
        mob.ChangeHealth(1);
        game.Run("wait 1");
        Assert.True(mob.GetComponent<Outline>().enabled);
        Assert.True(mob.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("TakeDamage"));
        Assert.Equal(1f, Play.Get<float>(mob, "_currentHealth"));

        // The player in sight does not cut the hit reaction short.
        game.Run("wait 20");
        Assert.Equal("TAKING_DAMAGE", Play.Get<object>(mob, "_thisMobsState").ToString());
        Assert.Equal(at, mob.transform.position);
        Play.Player.transform.position = new Vector3(-40, 32, -40);

        game.Run("wait 40");
        // After 40 more frames the flash is over, and the next hit kills the mob.
        Assert.False(mob.GetComponent<Outline>().enabled);
        mob.ChangeHealth(1);
        game.Run("wait 1");
        // The destroyed mob compares equal to null, and a dead version appears where the mob
        // stood.
        Assert.True(mob == null);
        Assert.Contains(EngineHost.Objects, go => go.name == "Skeleton_Dead(Clone)" && go.transform.position.Equals(at));
    }

    [Fact]
    public void ThePlayersAttack_HurtsTheMobInReach_PlaysTheHitSound_AndShakesTheCamera_ButHitsNothingElse()
    {
        Game game = Play.InDungeon(seed: 13);
        Mob_EntityClass mob = Mobs()[0];
        Transform rig = Play.Find("CameraRig").transform;
        // Far outside the maze the attack reaches nothing, so no hit sound is logged.
        Play.Player.transform.position = new Vector3(-40, 32, -40);
        game.Run("press Mouse0");
        Assert.False(Play.Logged("[sound] PlayerSFX: AttackHit"));

        // At 1.5 units the attack lands: health drops to 1, the hit sound is logged and the camera
        // rig moves off its rest position. It is back at rest within 30 frames.
        PutPlayerBy(mob, 1.5f);
        Vector3 rest = rig.localPosition;
        game.Run("press Mouse0");
        Assert.Equal(1f, Play.Get<float>(mob, "_currentHealth"));
        Assert.True(Play.Logged("[sound] PlayerSFX: AttackHit"));
        Assert.NotEqual(rest, rig.localPosition);
        game.Run("wait 30");
        Assert.Equal(rest, rig.localPosition);
    }

    [Fact]
    public void ThePlayersDeath_ReturnsThemToTheOverworldSpawnWithFullHealth()
    {
        Game game = Play.InDungeon(seed: 14);
        var health = Play.Player.GetComponent<PlayerScr_HealthController>();
        // With 5 of 100 health, the mob's hits end the player quickly.
        health.SetHealth(5, 100);
        PutPlayerBy(Mobs()[0], 4);
        // Waits up to 600 frames for the overworld scene to load, then 5 frames more.
        for (int i = 0; i < 600 && !SceneManager_Scr.Instance.IsSceneLoaded("Overworld"); i++) game.Run("wait 1");
        game.Run("wait 5");

        // The dungeon scene is gone and the overworld is the active scene again.
        Assert.Equal("scenes: Const Managers, Player Mechanics, Overworld (active)", Play.ScreenLine("scenes:"));
        // The player stands at the PlayerSpawn-tagged position, with health and health bar back at
        // 100 of 100.
        Assert.Equal(GameObject.FindGameObjectWithTag("PlayerSpawn").transform.position, Play.Player.transform.position);
        health.GetPlayerHealthStats(out float max, out float current);
        Assert.Equal((100f, 100f), (max, current));
        Assert.Equal("slider HealthBar: 100", Play.ScreenLine("slider HealthBar"));
    }

    [Fact]
    public void TheSkybox_TurnsInTheDungeonOnly()
    {
        Game game = Play.InOverworld();
        float inOverworld = RenderSettings.skybox.GetFloat("_Rotation");
        game.Run("wait 60");
        Assert.Equal(inOverworld, RenderSettings.skybox.GetFloat("_Rotation"));

        game.Run("press F", "hold W 130", "wait 60");
        float before = RenderSettings.skybox.GetFloat("_Rotation");
        game.Run("wait 60");
        // In the dungeon, 60 frames add 1 to the rotation. The 2 sets the number of decimal places
        // compared.
        Assert.Equal(before + 1f, RenderSettings.skybox.GetFloat("_Rotation"), 2);
    }
}
