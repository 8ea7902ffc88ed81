/*
 * Starts the game at its menu with Play.Start and drives the menu screens by clicks, checking
 * loaded scenes, object states, sprites and audio. The Const Managers scene is loaded before any
 * click. The player exists only after Play leads into the overworld.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void Play_LoadsThePlayerAndOverworld_SpawnsThePlayer_EnablesTheHud_AndUnloadsTheMenu()
    {
        Game game = Play.Start();
        Assert.True(SceneManager.GetSceneByName("Const Managers").isLoaded);
        Assert.Null(Play.Player);

        // Play is clicked twice before 30 frames are left for the load.
        game.Run("click Play", "click Play", "wait 30");

        // The menu scene is gone from the list, the overworld is the active scene, and exactly one
        // Player stands at the spawn point.
        Assert.Equal("scenes: Const Managers, Player Mechanics, Overworld (active)", Play.ScreenLine("scenes:"));
        Assert.Single(EngineHost.Objects, go => go.CompareTag("Player"));
        Assert.Equal(GameObject.FindGameObjectWithTag("PlayerSpawn").transform.position, Play.Player.transform.position);
        Assert.True(Play.Find("Player_UI_Canvas").GetComponent<Canvas>().enabled);
        // With no save, the new game starts at 0 coins and logs that no save was found.
        Assert.Equal("text CoinCount: \"Coins: 0\"", Play.ScreenLine("text CoinCount"));
        Assert.True(Play.Logged("No Previous Save Found"));
        Assert.False(Play.Find("OverworldLoadingScreen").activeSelf);
    }

    [Fact]
    public void HowToPlay_NextGoesThroughTheFourPagesWithTheButtonMoved_ThenBackToTheMainMenu()
    {
        Game game = Play.Start();
        game.Run("click HowToPlay");
        var page = Play.Find("H2P_Menu_Holder").GetComponent<Image>();
        var button = (RectTransform)Play.Find("Next").transform;
        Assert.False(Play.Find("MainMenuScreen").activeSelf);
        Assert.Equal("H2P_Movement", page.sprite.name);
        // The Next button sits at 120.5 on the first page and moves to 13.5 from the second page
        // on.
        Assert.Equal(120.5f, button.anchoredPosition.y);

        game.Run("click Next");
        Assert.Equal("H2P_Attack", page.sprite.name);
        Assert.Equal(13.5f, button.anchoredPosition.y);
        game.Run("click Next");
        Assert.Equal("H2P_Interact", page.sprite.name);
        game.Run("click Next");
        Assert.Equal("H2P_Goals", page.sprite.name);

        // A fourth Next leaves the last page and returns to the main menu, after which no Next
        // button remains.
        game.Run("click Next");
        Assert.True(Play.Find("MainMenuScreen").activeSelf);
        Assert.False(Play.Find("H2P_Menu_Holder").activeSelf);
        Assert.StartsWith("No button", game.Do("click Next"));
    }

    [Fact]
    public void Music_PausesAndResumesTheMenuMusic_AndSwapsItsIcon()
    {
        Game game = Play.Start();
        var music = Play.Find("MenuMusic").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);

        // Each click toggles the menu music and swaps its icon between off and on.
        game.Run("click Music");
        Assert.False(music.isPlaying);
        Assert.Equal("image Music: Music_Off", Play.ScreenLine("image Music"));

        game.Run("click Music");
        Assert.True(music.isPlaying);
        Assert.Equal("image Music: Music_On", Play.ScreenLine("image Music"));
    }

    [Fact]
    public void TheTitleFloatsUpAndDownByItsDistance_AndOneEventSystemSurvivesTheSceneChanges()
    {
        Game game = Play.Start();
        Transform title = Play.Find("Title").transform;
        float low = title.position.y, high = low;
        for (int frame = 0; frame < 240; frame++)
        {
            game.Run("wait 1");
            // The two clamps keep a running minimum and maximum of the title's height over 240
            // frames.
            low = Mathf.Clamp(low, float.MinValue, title.position.y);
            high = Mathf.Clamp(high, title.position.y, float.MaxValue);
        }
        // The span between highest and lowest must be 2, to two decimal places.
        Assert.Equal(2f, high - low, 2);

        game.Run("click Play", "wait 30");
        // After the scene change exactly one EventSystem remains, and it is the current one.
        Assert.NotNull(EventSystem.current);
        Assert.Single(EngineHost.Objects, go => go.GetComponent<EventSystem>() != null);
    }
}
