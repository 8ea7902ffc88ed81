/*
 * Plays the overworld by scripted input and checks movement, stamina, pickups, the loot chest, the
 * level shop, the goblin, the portal and the item database. Each test starts a fresh overworld in
 * which the coin is under the crosshair, so an early F picks it up. Turning -90 and walking for 45
 * frames brings the player to the shop and the goblin. Results are read from screen lines,
 * transforms, logs and private state through Play.Get and Set.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OverworldTests
{
    /// <summary>
    /// Reads the stamina bar's number after ": " using the invariant culture, so a decimal point
    /// parses the same under any machine locale.
    /// </summary>
    static float Stamina => float.Parse(Play.ScreenLine("slider StaminaBar").Split(": ")[1], System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void Walking_Sprinting_AndLooking()
    {
        Game game = Play.InOverworld();
        // Holding D for 30 frames ends at (-2, 1, 0); positions are compared within 0.01.
        game.Run("hold D 30");
        Assert.True(Vector3.Distance(new Vector3(-2, 1, 0), Play.Player.transform.position) < 0.01f);

        // Sprinting forward for 60 frames moves 7 units along negative z and drains stamina from
        // full to 80; 60 idle frames then restore 10.
        game.Run("hold W+LeftShift 60");
        Assert.True(Vector3.Distance(new Vector3(-2, 1, -7), Play.Player.transform.position) < 0.01f);
        Assert.Equal(80f, Stamina, 0);
        game.Run("wait 60");
        Assert.Equal(90f, Stamina, 0);

        // Turning by 90 gives a heading of 270, and pitching up by 30 makes the camera's forward y
        // about sin 30, which is 0.5.
        game.Run("mouse 90 0", "mouse 0 30");
        Assert.Equal("player: at (-2.00, 1.00, -7.00), facing 270", Play.ScreenLine("player:"));
        Assert.True(Play.Find("CameraRig").transform.forward.y > 0.49f);
    }

    [Fact]
    public void Sprinting_StopsWhenStaminaRunsOut()
    {
        Game game = Play.InOverworld();
        // 360 frames of sprinting empty the stamina. The next 60 frames with Shift held cover
        // about 4 units, less than the 7 that a full sprint covered in the walking test.
        game.Run("hold W+LeftShift 300", "hold W+LeftShift 60");
        Assert.True(Stamina < 1f);
        float z = Play.Player.transform.position.z;
        game.Run("hold W+LeftShift 60");
        Assert.InRange(z - Play.Player.transform.position.z, 3.9f, 4.1f);
    }

    [Fact]
    public void TheCoin_HighlightsWhenLookedAt_AndFPicksItUp()
    {
        Game game = Play.InOverworld();
        // At the start the coin is highlighted and the crosshair shows the pick-up icon; turning
        // away clears both.
        Assert.Equal("highlighted: Coin", Play.ScreenLine("highlighted:"));
        Assert.Equal("image Crosshair: Crosshair_PickUp", Play.ScreenLine("image Crosshair"));
        game.Run("mouse 180 0");
        Assert.Equal("highlighted: nothing", Play.ScreenLine("highlighted:"));
        Assert.Equal("image Crosshair: Crosshair_Default", Play.ScreenLine("image Crosshair"));

        // Turning back and pressing F adds the coin's 5, posts a notification, plays the pickup
        // sound and destroys the coin. The notification clears within 120 frames.
        game.Run("mouse -180 0", "press F");
        Assert.Equal("text CoinCount: \"Coins: 5\"", Play.ScreenLine("text CoinCount"));
        Assert.Equal("text Notifications: \"- Coin: +5 Coins\"", Play.ScreenLine("text Notifications"));
        Assert.True(Play.Logged("[sound] PlayerSFX: PickUpItem"));
        Assert.DoesNotContain(EngineHost.Objects, go => go.name == "Coin");
        game.Run("wait 120");
        Assert.Equal("text Notifications: \"\"", Play.ScreenLine("text Notifications"));
    }

    [Fact]
    public void TheLootChest_OpensOnlyOnceHighlighted_AndDropsACommonItemThatCanBePickedUp()
    {
        Game game = Play.InOverworld();
        GameObject chest = Play.Find("LootChest");
        // Interacting without the chest being highlighted must do nothing.
        chest.GetComponent<CanLoot>().OnInteract();
        game.Run("wait 1");
        // Unity's == treats destroyed objects as null, so these checks tell whether the chest
        // still exists.
        Assert.True(chest != null);

        game.Run("mouse 90 0");
        Assert.Equal("image Crosshair: Crosshair_Open", Play.ScreenLine("image Crosshair"));
        game.Run("press F");
        Assert.True(chest == null);
        Assert.True(Play.Logged("[sound] PlayerSFX: PickUpItem"));
        // The opened chest leaves exactly one cloned item, with ID 0 or 1, at a height of 1.6 plus
        // 2/3, about 2.27.
        ItemClass loot = EngineHost.Objects.Where(go => go.name.EndsWith("(Clone)")).Select(go => go.GetComponent<ItemClass>()).Single();
        Assert.Contains(loot.ItemID, new[] { 0, 1 });
        Assert.Equal(1.6f + 2f / 3f, loot.transform.position.y, 2);

        // Looking down by 15 and pressing F picks up the loot, adding its ItemValue to the 0 coins
        // held.
        game.Run("mouse 0 15", "press F");
        Assert.Equal($"text CoinCount: \"Coins: {loot.ItemValue}\"", Play.ScreenLine("text CoinCount"));

        // A chest built with only a collider takes the default outline width of 5.
        var plainChest = new GameObject("PlainChest", typeof(BoxCollider)).AddComponent<CanLoot>();
        Assert.Equal(5f, plainChest.GetComponent<Outline>().OutlineWidth);
    }

    [Fact]
    public void TheShop_SellsALevelForCoins_RefusesWithoutThem_AndClosesWithACooldown()
    {
        Game game = Play.InOverworld();
        // Opening the shop shows the price, pauses time and frees the cursor.
        game.Run("mouse -90 0", "hold W 45", "press F");
        Assert.Equal("text ShopText: \"1 Level = 10 Gold!\"", Play.ScreenLine("text ShopText"));
        Assert.Equal("time scale: 0, cursor: None", Play.ScreenLine("time scale"));

        // Buying with 0 coins is refused with the 10 still needed shown, and the shop closes and
        // time resumes.
        game.Run("press Mouse4");
        Assert.Equal("text Notifications: \"-> You cant level up yet! / Coins untill next level: 10\"", Play.ScreenLine("text Notifications"));
        Assert.Equal("time scale: 1, cursor: Locked", Play.ScreenLine("time scale"));
        Assert.Null(Play.ScreenLine("canvas LevelShop_TextBox"));

        // With 15 coins the purchase costs 10, leaving 5. It raises the level to 1 and sets the
        // next price to 2.
        PlayerCoinManager.Instance.AddCoins(15);
        game.Run("press F", "press Mouse4");
        Assert.Equal("text PlayerLevel: \"1\"", Play.ScreenLine("text PlayerLevel"));
        Assert.Equal("text CoinCount: \"Coins: 5\"", Play.ScreenLine("text CoinCount"));
        Assert.Equal(2, PlayerCoinManager.Instance.GetCoinsForNextlevel());
        Assert.EndsWith("-> Player Has Leveled Up!\"", Play.ScreenLine("text Notifications"));
        Assert.True(Play.Logged("[sound] PlayerSFX: LevelUp"));

        // F opens the shop, Mouse5 closes it, and an immediate F is ignored; after 30 frames F
        // opens it again.
        game.Run("press F", "press Mouse5", "press F");
        Assert.Null(Play.ScreenLine("canvas LevelShop_TextBox"));
        game.Run("wait 30", "press F");
        Assert.Equal("canvas LevelShop_TextBox", Play.ScreenLine("canvas LevelShop_TextBox"));
    }

    [Fact]
    public void TheShop_AddsTheGoblinsLine_WhenThePriceIsOver1000()
    {
        Game game = Play.InOverworld();
        // The private price field is set directly, so the shop opens at 2000.
        PlayerCoinManager.Instance.Set("_coinsForNextLevel", 2000);
        game.Run("mouse -90 0", "hold W 45", "press F");
        string text = Play.ScreenLine("text ShopText");
        Assert.StartsWith("text ShopText: \"1 Level = 2000 Gold / ", text);
        // The text must go on after the price and the slash, so the goblin's line is not empty.
        Assert.True(text.Length > "text ShopText: \"1 Level = 2000 Gold / \"".Length);
    }

    [Fact]
    public void Level5RaisesMaximumHealth_AndLevel10AlsoMaximumStamina()
    {
        Game game = Play.InOverworld();
        var health = Play.Player.GetComponent<PlayerScr_HealthController>();
        var movement = Play.Player.GetComponent<FirstPersonPlayerMovement>();
        // Buying from level 4 reaches level 5 and adds 5 to maximum health. Buying from 9 to 10
        // adds 5 to both, giving health 110 and stamina 105.
        LevelManager.Instance.SetPlayersLevel(4);
        PlayerCoinManager.Instance.AddCoins(1000);
        game.Run("mouse -90 0", "hold W 45", "press F", "press Mouse4");
        health.GetPlayerHealthStats(out float maxHealth, out _);
        Assert.Equal(105f, maxHealth);
        Assert.Contains("-> Health has increased by 5!", Play.ScreenLine("text Notifications"));

        LevelManager.Instance.SetPlayersLevel(9);
        game.Run("wait 30", "press F", "press Mouse4");
        health.GetPlayerHealthStats(out maxHealth, out _);
        movement.GetPlayerStaminaStats(out float maxStamina, out _);
        Assert.Equal(110f, maxHealth);
        Assert.Equal(105f, maxStamina);
        Assert.Contains("-> Stamina has increased by 5!", Play.ScreenLine("text Notifications"));

        // One call from level 10 must end with health at 120 and stamina at 110, a further 10 and
        // 5.
        LevelManager.Instance.IncrimentPlayerLevel(11);
        health.GetPlayerHealthStats(out maxHealth, out _);
        movement.GetPlayerStaminaStats(out maxStamina, out _);
        Assert.Equal((120f, 110f), (maxHealth, maxStamina));
    }

    [Fact]
    public void TheGoblin_PlaysItsAlternateIdle_AndNoticesThePlayerWhoComesNear()
    {
        Game game = Play.InOverworld();
        var goblin = Play.Find("XPGoblin").GetComponent<Animator>();
        var controller = goblin.GetComponent<XPGoblin_Controller>();
        // Reads the controller's private state field and turns it into its name.
        string State() => Play.Get<object>(controller, "_thisGoblins_State").ToString();
        bool alternate = false;
        // Waits at most 16 * 60 frames for the alternate idle animation to start.
        for (int frame = 0; frame < 16 * 60 && !alternate; frame++)
        {
            game.Run("wait 1");
            alternate = goblin.GetCurrentAnimatorStateInfo(0).IsName("tTie_AnimustTie_Anim");
        }
        Assert.True(alternate);
        // 130 frames later the goblin is back in the Idle state and playing its idle animation.
        game.Run("wait 130");
        Assert.Equal("Idle", State());
        Assert.True(goblin.GetCurrentAnimatorStateInfo(0).IsName("GoblinIdle_Anim"));

        // Walking up to the goblin makes it notice the player; walking away and waiting returns it
        // to Idle.
        game.Run("mouse -90 0", "hold W 45");
        Assert.Equal("NoticePlayer", State());
        Assert.True(goblin.GetCurrentAnimatorStateInfo(0).IsName("PlayerEnterRange_Anim"));
        game.Run("hold S 60", "wait 60");
        Assert.Equal("Idle", State());

        // Noticed just after its alternate idle began, the goblin still plays the next one.
        for (int frame = 0; frame < 16 * 60 && State() != "AlternateIdle"; frame++) game.Run("wait 1");
        // One more frame places the notice just after the alternate idle began. The player is then
        // put 3 units along x, and afterwards moved to -3.
        game.Run("wait 1");
        Play.Player.transform.position = new Vector3(3, 1, 0);
        game.Run("wait 60");
        Assert.Equal("NoticePlayer", State());
        Play.Player.transform.position = new Vector3(-3, 1, 0);
        alternate = false;
        // This search allows 17 * 60 frames, slightly longer than the first one.
        for (int frame = 0; frame < 17 * 60 && !alternate; frame++)
        {
            game.Run("wait 1");
            alternate = goblin.GetCurrentAnimatorStateInfo(0).IsName("tTie_AnimustTie_Anim");
        }
        Assert.True(alternate);
    }

    [Fact]
    public void ThePortal_OnF_LoadsTheDungeonBehindItsLoadingScreen()
    {
        Game game = Play.InOverworld();
        // The first F picks up the coin, and 70 frames of walking then bring the portal under the
        // crosshair.
        game.Run("press F", "hold W 70");
        Assert.Equal("highlighted: DungeonPortal", Play.ScreenLine("highlighted:"));
        // One frame after F, the dungeon scene is active and its loading screen is shown.
        game.Run("press F", "wait 1");
        Assert.Equal("scenes: Const Managers, Player Mechanics, DungeonGenV2 (active)", Play.ScreenLine("scenes:"));
        Assert.True(Play.Find("DungeonLoadingScreen").activeSelf);
    }

    [Fact]
    public void ThePortal_WalkedInto_LoadsTheDungeon()
    {
        Game game = Play.InOverworld();
        // Walking for 130 frames carries the player into the portal, which loads the dungeon
        // without F.
        game.Run("press F", "hold W 130");
        Assert.Equal("scenes: Const Managers, Player Mechanics, DungeonGenV2 (active)", Play.ScreenLine("scenes:"));
    }

    [Fact]
    public void TheItemDatabase_LooksUpByIdAndName_DrawsLoot_AndReportsUnknownOnes()
    {
        Play.Start();
        ItemDatabaseManager items = ItemDatabaseManager.Instance;
        // The IDs are Coin 0, Coin Pouch 1 and Gem 2. The rare draw gives the Gem, and the
        // uncommon draw gives the Pouch or the Gem.
        Assert.Equal("Gem", items.GetPrefab_ByID(2).name);
        Assert.Equal(1, items.GetID_ByName("Coin Pouch"));
        Assert.Equal(2, items.GetRandomLootID(LootGrade.rare));
        Assert.Contains(items.GetRandomLootItem(LootGrade.uncommon).name, new[] { "Coin Pouch", "Gem" });

        // Out-of-range IDs return null and an unknown name returns -1. Each logs one error, three
        // in all.
        Assert.Null(items.GetPrefab_ByID(5));
        Assert.Null(items.GetPrefab_ByID(-1));
        Assert.Equal(-1, items.GetID_ByName("Sword"));
        Assert.Equal(3, EngineHost.Lines.Count(l => l.StartsWith("[error] Item ID was outside") || l.StartsWith("[error] No item found with Name: Sword")));
    }

    [Fact]
    public void AnEmptyItemDatabase_IsFilledAtStartFromTheDefaultAsset()
    {
        EngineHost.Reset();
        // After Register(false), a bare manager is added with an empty list; one frame fills it
        // from the default asset, putting Coin at ID 0.
        GameScenes.Register(false);
        var items = new GameObject("Items").AddComponent<ItemDatabaseManager>();
        EngineHost.Frame();
        Assert.Equal("Coin", items.GetPrefab_ByID(0).name);
        Assert.True(Play.Logged("Database was empty at runtime"));
    }
}
