/*
 * Drives the overworld HUD, pause menu, save file, developer keys and music through the Play and
 * Game helpers, then reads the results back as screen lines, component state and files. Each test
 * starts its own overworld with Play.InOverworld. Save tests pass a fresh temporary folder, so any
 * save file or archive found there comes from that test alone. Game.Run takes scripted input such
 * as presses, clicks, holds and frame waits. Play.ScreenLine returns the on-screen line with the
 * given prefix, or null when no such line is shown.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HudAndSaveTests
{
    /// <summary>
    /// Searches subfolders too, so the save is found wherever it is written under the folder.
    /// SingleOrDefault gives null when there is no save and throws if more than one file matches.
    /// </summary>
    static string SaveFile(string folder) => Directory.GetFiles(folder, "SD_SavedData.json", SearchOption.AllDirectories).SingleOrDefault();

    [Fact]
    public void TheHud_ShowsCoinsAndLevelInFullUnder1000_AndCompactFrom1000()
    {
        Game game = Play.InOverworld();
        // Each value is set as both the coin count and the level, so one table checks both HUD
        // texts. Below 1000 a number is shown in full. From 1000 it keeps at most three
        // significant digits and drops trailing zeros: 1234 becomes 1.23K, 45678 becomes 45.7K and
        // 2500000 becomes 2.5M.
        var expected = new (int value, string shown)[]
        {
            (999, "999"), (1000, "1K"), (1234, "1.23K"), (45678, "45.7K"), (123456, "123K"),
            (2500000, "2.5M"), (15000000, "15M"), (150000000, "150M"),
        };
        foreach ((int value, string shown) in expected)
        {
            PlayerCoinManager.Instance.SetNumOfCoins(value);
            LevelManager.Instance.SetPlayersLevel(value);
            Assert.Equal($"text CoinCount: \"Coins: {shown}\"", Play.ScreenLine("text CoinCount"));
            Assert.Equal($"text PlayerLevel: \"{shown}\"", Play.ScreenLine("text PlayerLevel"));
        }
        // Notification amounts use the same compact form, so 2500 coins reads +2.5K.
        UI_Manager.Instance.NotifyPlayer("Gem", 2500);
        Assert.Equal("text Notifications: \"- Gem: +2.5K Coins\"", Play.ScreenLine("text Notifications"));
    }

    [Fact]
    public void Notifications_Stack_AndEachLeavesAfterItsDisplayTime()
    {
        Game game = Play.InOverworld();
        UI_Manager.Instance.NotifyPlayer("first");
        // The second notification arrives 60 frames after the first, so both are shown together in
        // arrival order, joined by a slash.
        game.Run("wait 60");
        UI_Manager.Instance.NotifyPlayer("second");
        Assert.Equal("text Notifications: \"-> first / -> second\"", Play.ScreenLine("text Notifications"));
        // After 61 more frames the first is gone (121 frames after it appeared) but the second
        // remains (61 frames after it appeared). So the display time lies between 61 and 121
        // frames, the same for each entry.
        game.Run("wait 61");
        Assert.Equal("text Notifications: \"-> second\"", Play.ScreenLine("text Notifications"));
        game.Run("wait 60");
        Assert.Equal("text Notifications: \"\"", Play.ScreenLine("text Notifications"));
    }

    [Fact]
    public void TheStatBars_ShowHealthAndStaminaAsPercentages()
    {
        Game game = Play.InOverworld();
        // Each bar shows current over maximum as a percentage: 30 of 120 is 25, and 37.5 of 50 is
        // 75.
        Play.Player.GetComponent<PlayerScr_HealthController>().SetHealth(30, 120);
        Play.Player.GetComponent<FirstPersonPlayerMovement>().SetStamina(37.5f, 50);
        Assert.Equal("slider HealthBar: 25", Play.ScreenLine("slider HealthBar"));
        Assert.Equal("slider StaminaBar: 75", Play.ScreenLine("slider StaminaBar"));
    }

    [Fact]
    public void Escape_PausesAndResumes()
    {
        Game game = Play.InOverworld();
        game.Run("press Escape");
        Assert.Equal("canvas PauseScreen", Play.ScreenLine("canvas PauseScreen"));
        // Pausing sets the time scale to 0 and frees the cursor; the second Escape restores scale
        // 1 and locks the cursor again.
        Assert.Equal("time scale: 0, cursor: None", Play.ScreenLine("time scale"));
        game.Run("press Escape");
        Assert.Null(Play.ScreenLine("canvas PauseScreen"));
        Assert.Equal("time scale: 1, cursor: Locked", Play.ScreenLine("time scale"));
        // Once the game resumes, the pause buttons are gone, so clicking one reports that no
        // button was found instead of acting.
        Assert.StartsWith("No button", game.Do("click SaveAndExit"));
    }

    [Fact]
    public void SaveAndExit_SavesAndQuits_WhileExitWithoutSaving_WritesNothing()
    {
        string folder = Directory.CreateTempSubdirectory("saves").FullName;
        Game game = Play.InOverworld(saveFolder: folder);
        // Exiting without saving must still quit and must leave the fresh folder without a save
        // file.
        game.Run("press Escape", "click ExitWithoutSaving");
        Assert.True(game.HasQuit);
        Assert.Null(SaveFile(folder));

        // The same folder is reused, so a save found afterwards can only have come from
        // SaveAndExit.
        game = Play.InOverworld(saveFolder: folder);
        game.Run("press Escape", "click SaveAndExit");
        Assert.True(game.HasQuit);
        Assert.NotNull(SaveFile(folder));
    }

    [Fact]
    public void F10_SavesLevelCoinsHealthAndStamina_AndTheNextPlayRestoresThem()
    {
        string folder = Directory.CreateTempSubdirectory("saves").FullName;
        Game game = Play.InOverworld(saveFolder: folder);
        PlayerCoinManager.Instance.SetNumOfCoins(1234);
        LevelManager.Instance.SetPlayersLevel(7);
        Play.Player.GetComponent<PlayerScr_HealthController>().SetHealth(60, 110);
        Play.Player.GetComponent<FirstPersonPlayerMovement>().SetStamina(40, 120);
        game.Run("press F10");
        string json = File.ReadAllText(SaveFile(folder));
        // The JSON is checked by substring, so the written layout must keep a space after each
        // colon and write floats with .0.
        Assert.Contains("\"level\": 7", json);
        Assert.Contains("\"numOfCoins\": 1234", json);
        Assert.Contains("\"maxHealth\": 110.0", json);
        Assert.Contains("\"currentHealth\": 60.0", json);
        Assert.Contains("\"maxStamina\": 120.0", json);

        // A second start on the same folder loads that save; Play.Player and Play.ScreenLine now
        // refer to the new game.
        Play.InOverworld(saveFolder: folder);
        Assert.Equal("text PlayerLevel: \"7\"", Play.ScreenLine("text PlayerLevel"));
        Assert.Equal("text CoinCount: \"Coins: 1.23K\"", Play.ScreenLine("text CoinCount"));
        Play.Player.GetComponent<PlayerScr_HealthController>().GetPlayerHealthStats(out float maxHealth, out float health);
        Play.Player.GetComponent<FirstPersonPlayerMovement>().GetPlayerStaminaStats(out float maxStamina, out float stamina);
        Assert.Equal((110f, 60f), (maxHealth, health));
        Assert.Equal(120f, maxStamina);
        // Stamina is only bounded between the saved 40 and 46, leaving room for it to grow during
        // the new start. Health of 60 out of 110 shows on the bar as 54.5.
        Assert.InRange(stamina, 40f, 46f);
        Assert.Equal("slider HealthBar: 54.5", Play.ScreenLine("slider HealthBar"));
    }

    [Fact]
    public void ResetSave_ArchivesTheSaveKeepingOneArchive_AndQuits()
    {
        string folder = Directory.CreateTempSubdirectory("saves").FullName;
        // Two rounds run on one folder, each saving with F10 and then resetting. After each round
        // exactly one archive exists, named for that round, so the second reset replaces the first
        // archive rather than adding another.
        for (int round = 1; round <= 2; round++)
        {
            Game game = Play.InOverworld(saveFolder: folder);
            game.Run("press F10", "press Escape", "click ResetSave");
            Assert.True(game.HasQuit);
            Assert.Null(SaveFile(folder));
            string[] archives = Directory.GetFiles(folder, "OldResetData_*", SearchOption.AllDirectories);
            Assert.Equal($"OldResetData_{round}.json", Path.GetFileName(archives.Single()));
            // Archives are kept in a subfolder named Old Save Data.
            Assert.Equal("Old Save Data", Path.GetFileName(Path.GetDirectoryName(archives[0])));
        }

        // With nothing saved, the reset still quits and only logs that no save file was found.
        Game last = Play.InOverworld(saveFolder: folder);
        last.Run("press Escape", "click ResetSave");
        Assert.True(last.HasQuit);
        Assert.True(Play.Logged("No save file found to reset."));
    }

    [Fact]
    public void DeveloperSwitches_GiveCoinsAndSlowMotion_OnlyWithDev()
    {
        // With developer tools on, Mouse4 adds coins that show as 10K, Keypad2 slows time to 0.1
        // and Keypad8 restores it to 1.
        Game game = Play.InOverworld(developerTools: true);
        game.Run("press Mouse4");
        Assert.Equal("text CoinCount: \"Coins: 10K\"", Play.ScreenLine("text CoinCount"));
        game.Run("press Keypad2");
        Assert.Equal(0.1f, Time.timeScale);
        game.Run("press Keypad8");
        Assert.Equal(1f, Time.timeScale);

        // A normal start ignores the same keys: coins stay at 0 and the time scale stays at 1.
        game = Play.InOverworld();
        game.Run("press Mouse4", "press Keypad2");
        Assert.Equal("text CoinCount: \"Coins: 0\"", Play.ScreenLine("text CoinCount"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Music_FadesInTheScenesTrack_AndCrossFadesToTheDungeonsAndBack()
    {
        // Music is requested before any scene is loaded, and the frame that follows must log no
        // exception.
        EngineHost.Reset();
        AudioManager.Instance.Play_Music(SceneMusic.GentleStroll);
        EngineHost.Frame();
        Assert.DoesNotContain(EngineHost.Lines, line => line.StartsWith("[exception]"));

        Game game = Play.InOverworld();
        var music = Play.Find("MusicSource").GetComponent<AudioSource>();
        Assert.Equal("GentleStroll", music.clip.name);
        Assert.True(music.isPlaying);
        // Just after the start the scene's track is still fading in, so its volume lies between
        // the ends; by 120 frames it is at full volume.
        Assert.InRange(music.volume, 0.01f, 0.99f);
        game.Run("wait 120");
        Assert.Equal(1f, music.volume);

        AudioManager.Instance.PlayDungeonMusic();
        // Thirty frames into the cross-fade the old track still plays at about half volume. By 61
        // frames the clip has switched to the dungeon track, which reaches full volume 61 frames
        // after that.
        game.Run("wait 30");
        Assert.Equal("GentleStroll", music.clip.name);
        Assert.InRange(music.volume, 0.3f, 0.7f);
        game.Run("wait 31");
        Assert.Equal("IntoTheDepths", music.clip.name);
        game.Run("wait 61");
        Assert.Equal(1f, music.volume);

        // Switching back over 122 frames ends on the overworld track, and the log shows that the
        // dungeon track played on MusicSource.
        AudioManager.Instance.PlayOverworldMusic();
        game.Run("wait 122");
        Assert.Equal("GentleStroll", music.clip.name);
        Assert.True(Play.Logged("[sound] MusicSource: IntoTheDepths"));
    }
}
