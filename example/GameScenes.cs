using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The five scenes the scripts name, built as the editor holds them, with the prefabs and assets
/// their serialized fields point at. Art is blank placeholders named for what they are.
/// </summary>
public static class GameScenes
{
    /// <summary>
    /// The player is put on this layer, and the skeleton's _playerLayer mask is built from it (1
    /// &lt;&lt; 3 = 8), so both follow a change here.
    /// </summary>
    public const int PlayerLayer = 3;

    /// <summary>
    /// These are filled by Register and read by the scene builders, so Register must run before any
    /// scene is loaded, as the Game constructor does.
    /// </summary>
    static bool _developerTools;
    static OutlineData _interactableOutline, _damageOutline;
    static GameObject[] _itemPrefabs;

    public static void Register(bool developerTools)
    {
        _developerTools = developerTools;
        // One outline asset per kind, shared by every item, chest, shop and portal that uses it.
        _interactableOutline = Data<OutlineData>("Default_Interactable_Data")
            .Set("_outlineColor", Color.white).Set("_outlineWidth", 5f);
        _damageOutline = Data<OutlineData>("Damage_Outline_Data")
            .Set("_outlineColor", Color.red).Set("_outlineWidth", 8f);
        // Each prefab's id equals its position in this array (0 to 4), which lets the loot tables
        // below name items by either. Aesthetic items carry the value -1.
        _itemPrefabs = new[]
        {
            ItemPrefab("Coin", 0, 5, ItemInteractionType.PICKUP),
            ItemPrefab("Coin Pouch", 1, 25, ItemInteractionType.PICKUP),
            ItemPrefab("Gem", 2, 100, ItemInteractionType.PICKUP),
            ItemPrefab("Banner", 3, -1, ItemInteractionType.AESTHETIC),
            ItemPrefab("Table", 4, -1, ItemInteractionType.AESTHETIC),
        };
        // Scripts look these assets up by these paths, so the strings must match theirs.
        EngineHost.RegisterResource("OutlineData/Default_Interactable_Data", _interactableOutline);
        EngineHost.RegisterResource("Scripts/Scriptable Objects/Debug/DefaultItemDatabaseArray",
            Data<DefaultItemDatabaseData>("DefaultItemDatabaseArray").Set("_itemDatabase", _itemPrefabs));

        // The names must match the ones the scripts and Game load. "MainMenu_UI_Scene" is the one
        // Game loads first.
        EngineHost.RegisterScene("MainMenu_UI_Scene", BuildMainMenu);
        EngineHost.RegisterScene("Const Managers", BuildConstManagers);
        EngineHost.RegisterScene("Player Mechanics", BuildPlayerMechanics);
        EngineHost.RegisterScene("Overworld", BuildOverworld);
        EngineHost.RegisterScene("DungeonGenV2", BuildDungeon);
    }

    #region Helpers
    static T Art<T>(string name) where T : UnityEngine.Object => EngineHost.Asset<T>(name);

    static T Data<T>(string name) where T : ScriptableObject
    {
        // Every call makes a new instance, so each prefab built with Data gets its own asset.
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition = default, params Type[] components)
    {
        // Under a prefab the child is made with EngineHost.Prefab like its parent, otherwise as a
        // plain object, so a child is always of the same kind as the object it hangs under.
        GameObject child = EngineHost.IsPrefab(parent) ? EngineHost.Prefab(name, components) : new GameObject(name, components);
        // With worldPositionStays false, localPosition is taken relative to the parent.
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    static GameObject At(string name, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.position = position;
        return go;
    }

    static TextMeshProUGUI Text(GameObject parent, string name, string tag = "Untagged")
    {
        GameObject go = Child(parent, name, default, typeof(RectTransform));
        go.tag = tag;
        return go.AddComponent<TextMeshProUGUI>();
    }

    static Image Picture(GameObject parent, string name, Sprite sprite)
    {
        Image image = Child(parent, name, default, typeof(RectTransform)).AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    static Button Button(GameObject parent, string name, Action onClick)
    {
        // The sprite is looked up by name plus "_Button", so "Play" uses "Play_Button".
        Image image = Picture(parent, name, Art<Sprite>(name + "_Button"));
        Button button = image.gameObject.AddComponent<Button>();
        // The lambda adapts the Action to the listener type that onClick takes.
        button.onClick.AddListener(() => onClick());
        return button;
    }

    static Canvas Screen(GameObject parent, string name, bool enabled, string tag = "Untagged")
    {
        GameObject go = Child(parent, name, default, typeof(RectTransform));
        go.tag = tag;
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.enabled = enabled;
        return canvas;
    }

    static Slider Bar(GameObject parent, string name)
    {
        Slider slider = Child(parent, name, default, typeof(RectTransform)).AddComponent<Slider>();
        // Bars start full: 100 out of 100.
        slider.maxValue = 100;
        slider.value = 100;
        return slider;
    }

    static GameObject Block(GameObject parent, string name, Vector3 localPosition, Vector3 scale)
    {
        GameObject block = Child(parent, name, localPosition);
        block.transform.localScale = scale;
        block.AddComponent<Renderer>();
        block.AddComponent<BoxCollider>();
        return block;
    }

    static ItemClass Item(GameObject go, string name, int id, int value, ItemInteractionType type, params Texture[] textures)
    {
        // Items get a 0.5 cube collider.
        go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        // The strings are the names of the component's serialized fields and must be kept in step
        // with them.
        return go.AddComponent<ItemClass>()
            .Set("_itemID", id).Set("_itemName", name).Set("_itemValue", value).Set("_itemType", type)
            .Set("_isInteractableItem", type == ItemInteractionType.PICKUP)
            .Set("_outlineData", _interactableOutline).Set("_itemTextures", textures);
    }

    static GameObject ItemPrefab(string name, int id, int value, ItemInteractionType type)
    {
        GameObject prefab = EngineHost.Prefab(name);
        Item(prefab, name, id, value, type);
        return prefab;
    }

    static CanLoot Chest(GameObject go)
    {
        go.AddComponent<BoxCollider>();
        go.AddComponent<Renderer>();
        return go.AddComponent<CanLoot>().Set("_outlineData", _interactableOutline).Set("_isRandomItem", true);
    }

    static void Music(string name, SceneMusic music) =>
        new GameObject(name).AddComponent<StartMusicOnAwake>().Set("_thisScenesMusic", music);
    #endregion

    #region Scenes
    static void BuildMainMenu()
    {
        // The MainCamera tag is what Camera.main looks for.
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        var eventSystem = new GameObject("EventSystem", typeof(EventSystem));
        eventSystem.AddComponent<PersistentEventSystem>();

        var menuMusic = new GameObject("MenuMusic").AddComponent<AudioSource>();
        menuMusic.clip = Art<AudioClip>("MainMenuMusic");
        menuMusic.playOnAwake = true;

        var menu = new GameObject("MainMenu_Canvas", typeof(RectTransform), typeof(Canvas));
        var buttonSound = menu.AddComponent<AudioSource>();
        GameObject splash = Picture(menu, "SplashScreen", Art<Sprite>("SplashScreen")).gameObject;
        splash.SetActive(false);
        GameObject mainScreen = Picture(menu, "MainMenuScreen", Art<Sprite>("MainMenuBackground")).gameObject;
        // This has no sprite of its own. The page sprites go to MainMenu_UI below.
        Image howToPlay = Picture(menu, "H2P_Menu_Holder", null);
        howToPlay.gameObject.SetActive(false);

        var mainMenu = menu.AddComponent<MainMenu_UI>();
        Text(mainScreen, "Title").text = "Dungeon";
        mainScreen.transform.Find("Title").gameObject.AddComponent<MenuTitle_Movement_Scr>();
        Button(mainScreen, "Play", mainMenu.PlayButtonPressed);
        Button(mainScreen, "HowToPlay", mainMenu.Move_MainMenu_To_H2P);
        Button next = Button(howToPlay.gameObject, "Next", mainMenu.Next_H2P_Page);

        // The button's own action is empty. The toggle's listener is added once the toggle exists.
        Button music = Button(mainScreen, "Music", () => { });
        Sprite musicOn = Art<Sprite>("Music_On"), musicOff = Art<Sprite>("Music_Off");
        // The button starts on the "on" picture because the menu music plays on awake.
        music.GetComponent<Image>().sprite = musicOn;
        var toggle = music.gameObject.AddComponent<AudioToggleButton_Scr>()
            .Set("_audioSource", menuMusic).Set("_playsOnAwake", true).Set("_hasSeperateImages", true)
            .Set("_imageComponent", music.GetComponent<Image>()).Set("_audio_On_Sprite", musicOn).Set("_audio_Off_Sprite", musicOff);
        music.onClick.AddListener(toggle.ToggleMusic);

        mainMenu.Set("_menuSplashLoadingScreen", splash).Set("_mainMenuScreen", mainScreen)
            .Set("_H2P_Menu_Holder", howToPlay.gameObject).Set("_next_H2P_Button", next)
            .Set("_H2P_Menu_Movement", Art<Sprite>("H2P_Movement")).Set("_H2P_Menu_Attack", Art<Sprite>("H2P_Attack"))
            .Set("_H2P_Menu_Interact", Art<Sprite>("H2P_Interact")).Set("_H2P_Menu_Goals", Art<Sprite>("H2P_Goals"))
            .Set("_audioSource", buttonSound).Set("_buttonPressSound", Art<AudioClip>("ButtonPress"));
    }

    static void BuildConstManagers()
    {
        var managers = new GameObject("ManagerObj") { tag = "ManagerObj" };
        var musicSource = Child(managers, "MusicSource").AddComponent<AudioSource>();

        // The HUD canvas starts disabled, so Click and Show skip it until it is enabled.
        Canvas hud = Screen(managers, "Player_UI_Canvas", false);
        Image coinIcon = Picture(hud.gameObject, "CoinIcon", Art<Sprite>("CoinIcon"));
        TextMeshProUGUI coinText = Text(hud.gameObject, "CoinCount", "CoinUI");
        TextMeshProUGUI levelText = Text(hud.gameObject, "PlayerLevel");
        Image notificationPanel = Picture(hud.gameObject, "NotificationPanel", Art<Sprite>("NotificationPanel"));
        TextMeshProUGUI notifications = Text(notificationPanel.gameObject, "Notifications", "NotifyUI");
        Sprite[] crosshairs = { Art<Sprite>("Crosshair_Default"), Art<Sprite>("Crosshair_PickUp"), Art<Sprite>("Crosshair_Open") };
        Image crosshair = Picture(hud.gameObject, "Crosshair", crosshairs[0]);
        GameObject statBars = Child(hud.gameObject, "StatBars", default, typeof(RectTransform));
        Slider healthBar = Bar(statBars, "HealthBar");
        Slider staminaBar = Bar(statBars, "StaminaBar");

        Canvas shop = Screen(managers, "LevelShop_TextBox", false);
        TextMeshProUGUI shopText = Text(shop.gameObject, "ShopText");

        // The loading screens keep an enabled canvas but start on an inactive object, so they are
        // hidden until the object is activated.
        GameObject dungeonLoading = Screen(managers, "DungeonLoadingScreen", true, "LoadingScreen").gameObject;
        TextMeshProUGUI dungeonPhase = Text(dungeonLoading, "LoadingPhase_Info");
        dungeonLoading.SetActive(false);
        GameObject overworldLoading = Screen(managers, "OverworldLoadingScreen", true, "OverworldLoadingScreen").gameObject;
        // Both loading screens have a child named LoadingPhase_Info. The fields are bound to the
        // objects directly, so the shared name does not matter.
        TextMeshProUGUI overworldPhase = Text(overworldLoading, "LoadingPhase_Info");
        overworldLoading.SetActive(false);

        var master = managers.AddComponent<MasterManager>();
        var ui = managers.AddComponent<UI_Manager>();
        var saves = managers.AddComponent<SaveDataManager>();
        var items = managers.AddComponent<ItemDatabaseManager>();
        var audio = managers.AddComponent<AudioManager>();
        var editor = managers.AddComponent<EditorManager>();
        var levels = managers.AddComponent<LevelManager>();
        var coins = managers.AddComponent<PlayerCoinManager>();
        var scenes = managers.AddComponent<SceneManager_Scr>();

        // The pause screen is built after the managers because its buttons bind to methods of ui
        // and saves.
        Canvas pause = Screen(managers, "PauseScreen", false);
        Button(pause.gameObject, "SaveAndExit", ui.ExitAndSaveGame);
        Button(pause.gameObject, "ExitWithoutSaving", ui.ExitWithoutSaving);
        Button(pause.gameObject, "ResetSave", saves.ResetSaveData);

        master.Set("_coinManager", coins).Set("_uiManager", ui).Set("_sceneManager", scenes)
            .Set("_editorManager", editor).Set("_playerLevelManager", levels);
        ui.Set("_pauseScreen", pause).Set("_LevelsShop_TextBox", shop).Set("_levelShop_MainText", shopText)
            .Set("_player_UI_Canvas", hud).Set("_coinUI", coinIcon).Set("_notificationPanel", notificationPanel)
            .Set("_crosshair", crosshair).Set("_playerLevel", levelText).Set("_statBarsPanel", statBars)
            .Set("_healthBar", healthBar).Set("_staminaBar", staminaBar).Set("_coinCountText", coinText)
            .Set("_playerNotification", notifications).Set("crosshairs", crosshairs).Set("_ShopTextbox_Obj", shop.gameObject);
        // Common draws from coin and pouch (0, 1), uncommon from pouch and gem (1, 2), rare from
        // gem only (2).
        items.Set("_ItemDatabase", _itemPrefabs).Set("_CommonLootTable", new[] { 0, 1 })
            .Set("_uncommonLootTable", new[] { 1, 2 }).Set("_rareLootTable", new[] { 2 });
        audio.Set("Master_MusicSource", musicSource)
            .Set("Music_GentleStroll_Clip", Art<AudioClip>("GentleStroll")).Set("Music_IntoTheDepths_Clip", Art<AudioClip>("IntoTheDepths"))
            .Set("sfx_playerAttackHit_Clip", Art<AudioClip>("AttackHit")).Set("sfx_playerPickUpItem_Clip", Art<AudioClip>("PickUpItem"))
            .Set("sfx_playerLevelUp_Clip", Art<AudioClip>("LevelUp"));
        editor.Set("_developerTools_Enabled", _developerTools);
        coins.Set("_player_UI_Canvas", hud).Set("_coin_UI", coinIcon.gameObject);
        scenes.Set("_dungeonLoadingScreen", dungeonLoading).Set("_loadingScreenPhase", dungeonPhase)
            .Set("_overworldLoadingScreen", overworldLoading).Set("_overworldLoadingScreenPhase", overworldPhase);
    }

    static void BuildPlayerMechanics()
    {
        // The player starts where PlayerSpawn stands, (0, 1, 0).
        var player = At("Player", new Vector3(0, 1, 0), typeof(CharacterController));
        player.tag = "Player";
        player.layer = PlayerLayer;
        Child(player, "CameraRig", new Vector3(0, 0.6f, 0));
        GameObject sfx = Child(player, "PlayerSFX");
        sfx.tag = "PlayerSFXSource";
        sfx.AddComponent<AudioSource>();
        player.AddComponent<FirstPersonPlayerMovement>();
        player.AddComponent<PlayerScr_HealthController>();
        player.AddComponent<CameraActions>();

        // Show prints its sky line only once this skybox is set.
        RenderSettings.skybox = Art<Material>("Skybox_Material");
        new GameObject("Skybox").AddComponent<RotateSkybox>();
    }

    // The player spawns at the origin facing -z: the coin ahead, the chest to the right (-x),
    // the shop further to the left (+x) and the portal ahead past the coin.
    static void BuildOverworld()
    {
        At("PlayerSpawn", new Vector3(0, 1, 0)).tag = "PlayerSpawn";

        // The coin is 2.5 ahead of the spawn at height 1.6.
        GameObject coin = At("Coin", new Vector3(0, 1.6f, -2.5f));
        Item(coin, "Coin", 0, 5, ItemInteractionType.PICKUP);

        Chest(At("LootChest", new Vector3(-2.5f, 1.6f, 0)));

        // The shop is 6 to the +x side.
        GameObject shop = At("LevelUpShop", new Vector3(6, 1.6f, 0), typeof(BoxCollider), typeof(Renderer));
        shop.AddComponent<PlayerLevelUp_Shop>().Set("_outlineData", _interactableOutline);
        GameObject goblin = Child(shop, "XPGoblin", new Vector3(0, -0.6f, 0));
        var animator = goblin.AddComponent<Animator>();
        animator.AddState("GoblinIdle_Anim", 1f, true);
        animator.AddState("tTie_AnimustTie_Anim", 2f, false, "alternateIdle");
        animator.AddState("PlayerEnterRange_Anim", 1f, false, "playerInRange");
        goblin.AddComponent<XPGoblin_Controller>().Set("_goblin_animController", animator);

        // The portal is 8 ahead. Its trigger box is 3 × 3 × 1, so walking into it sends
        // OnTriggerEnter.
        GameObject portal = At("DungeonPortal", new Vector3(0, 1, -8), typeof(Renderer));
        var trigger = portal.AddComponent<BoxCollider>();
        trigger.size = new Vector3(3, 3, 1);
        trigger.isTrigger = true;
        portal.AddComponent<DungeonTeleport>().Set("_dungeonGenName", "DungeonGenV2").Set("_overworldName", "Overworld")
            .Set("_outlineData", _interactableOutline);

        Music("OverworldMusic", SceneMusic.GentleStroll);
    }

    public static void BuildDungeon()
    {
        Texture[] bannerTextures = { Art<Texture>("Banner_Prison"), Art<Texture>("Banner_SorcerersStudy"), Art<Texture>("Banner_StorageRoom") };

        GameObject floor = EngineHost.Prefab("FloorTile");
        // The 4 × 4 scale matches _cellSize 4.
        floor.transform.localScale = new Vector3(4, 1, 4);
        floor.AddComponent<Renderer>();
        floor.AddComponent<BoxCollider>();

        GameObject door = EngineHost.Prefab("Door", typeof(Renderer));
        GameObject exit = EngineHost.Prefab("DungeonExit", typeof(Renderer));

        var generator = new GameObject("MazeGenerator") { tag = "MazeGenerator" }.AddComponent<MazeGenerator>();
        // With 10 × 10 cells of size 4, the maze spans 40 × 40 units. The navmesh mask 1 is layer
        // 0 only.
        generator.Set("_mazeCellPrefabs", new[] { CellPrefab("MazeCell", null), CellPrefab("MazeCell_Banners", bannerTextures) })
            .Set("_mazeFloorPrefabs", new[] { floor }).Set("_dungeonDoorPrefabs", new[] { door })
            .Set("_dungeonMobCollectionsPrefabs", new[] { MobCollectionPrefab() }).Set("_dungeonExitPrefab", exit)
            .Set("_mazeWidth", 10).Set("_mazeDepth", 10).Set("_cellSize", 4)
            .Set("_maxRoomWidth", 4).Set("_maxRoomDepth", 4).Set("_minExitCount", 2).Set("_maxExitsCount", 4)
            .Set("_navMeshLayers", (LayerMask)1)
            .Set("_collectionThemes", new[]
            {
                Theme("SorcerersStudy_Theme", RoomThemeName.SORCERERS_STUDY, TableSet(), ChestSet()),
                Theme("Prison_Theme", RoomThemeName.PRISON, ChestSet()),
                Theme("StorageRoom_Theme", RoomThemeName.STORAGE_ROOM, TableSet(), ChestSet()),
                Theme("GoblinDen_Theme", RoomThemeName.GOBLIN_DEN, TableSet()),
            });

        Music("DungeonMusic", SceneMusic.IntoTheDepths);
    }
    #endregion

    #region Dungeon prefabs
    static MazeCell CellPrefab(string name, Texture[] bannerTextures)
    {
        GameObject cell = EngineHost.Prefab(name);
        // Walls sit at ±2 around the centre of a 4-unit cell. They are 4 high, centred at y 2, so
        // they run from the floor up, and 0.2 thick.
        GameObject front = Block(cell, "FrontWall", new Vector3(0, 2, 2), new Vector3(4, 4, 0.2f));
        GameObject back = Block(cell, "BackWall", new Vector3(0, 2, -2), new Vector3(4, 4, 0.2f));
        GameObject left = Block(cell, "LeftWall", new Vector3(-2, 2, 0), new Vector3(0.2f, 4, 4));
        GameObject right = Block(cell, "RightWall", new Vector3(2, 2, 0), new Vector3(0.2f, 4, 4));
        GameObject cellLight = Child(cell, "CellLight", new Vector3(0, 5, 0));
        // The light starts inactive in the prefab.
        cellLight.SetActive(false);

        var banners = new System.Collections.Generic.List<GameObject>();
        // Banners go only on the front and left walls, and only when textures are given. A plain
        // cell gets an empty list, not null.
        if (bannerTextures != null)
        {
            foreach (GameObject wall in new[] { front, left })
            {
                GameObject banner = Child(wall, "Banner");
                Item(banner, "Banner", 3, -1, ItemInteractionType.AESTHETIC, bannerTextures);
                banners.Add(banner);
            }
        }

        return cell.AddComponent<MazeCell>().Set("_frontWall", front).Set("_backWall", back).Set("_leftWall", left)
            .Set("_rightWall", right).Set("_lights", new[] { cellLight }).Set("_banners", banners);
    }

    static GameObject MobCollectionPrefab()
    {
        GameObject collection = EngineHost.Prefab("SkeletonGroup");
        GameObject mob = Child(collection, "Skeleton");
        // The skeleton's collider is 1 × 4 × 1.
        mob.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        var agent = mob.AddComponent<NavMeshAgent>();
        var animator = mob.AddComponent<Animator>();
        animator.AddState("Idle", 1f, true);
        // With a length of 1, CastDamageSphere fires 0.3 and StopDamageSphere 0.6 into the attack,
        // on the skeleton's components.
        animator.AddState("AttackAnimation", 1f, false, "Attacked", (0.3f, "CastDamageSphere"), (0.6f, "StopDamageSphere"));
        animator.AddState("TakeDamage", 1f, false, "TakenDamage");

        GameObject dead = EngineHost.Prefab("Skeleton_Dead", typeof(Renderer));
        mob.AddComponent<Mob_EntityClass>().Set("_thisMobsData", Data<MobData>("Skeleton_Data"))
            .Set("_damageOutlineData", _damageOutline).Set("_thisMobsAnimator", animator)
            .Set("_changeModelOnDeath", true).Set("_deadVersion", dead)
            .Set("_playerLayer", (LayerMask)(1 << PlayerLayer)).Set("_navMeshHolder", mob).Set("_mobNavAgent", agent);
        return collection;
    }

    static CollectionThemesData Theme(string name, RoomThemeName theme, params GameObject[] collections) =>
        Data<CollectionThemesData>(name).Set("_roomThemeName", theme).Set("_themedCollections", collections);

    static GameObject TableSet()
    {
        GameObject set = EngineHost.Prefab("TableSet");
        Item(Child(set, "Table", new Vector3(0, 0.5f, 0)), "Table", 4, -1, ItemInteractionType.AESTHETIC);
        Item(Child(set, "Coin", new Vector3(0, 1.6f, 0)), "Coin", 0, 5, ItemInteractionType.PICKUP);
        return set;
    }

    static GameObject ChestSet()
    {
        GameObject set = EngineHost.Prefab("ChestSet");
        Chest(Child(set, "Chest", new Vector3(0, 1.6f, 0)));
        return set;
    }
    #endregion
}
