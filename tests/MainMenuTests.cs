/*
 * Checks the main menu's music, logo animation, info and settings dialogs, scene changes and the
 * ending prompt by scripting input and reading objects and PlayerPrefs afterwards. Most tests
 * start the player fresh, and one of them resets the engine midway to check that the saved music
 * setting is honoured on a later start.
 */
using Spine.Unity;
using UnityEngine;
using Xunit;

public class MainMenuTests : PlayTest
{
    [Fact]
    public void FirstStartPlaysTheMenuMusicAndQueuesTheLogoIdle()
    {
        Player.Start();
        AudioSource music = Get<AudioSource>("MusicPlayer");
        Assert.True(music.isPlaying);
        Assert.Equal("MenuMusic", music.clip.name);
        Assert.Equal(1, PlayerPrefs.GetInt("PLAY_MUSIC"));
        Spine.AnimationState logo = Get<SkeletonGraphic>("Logo").AnimationState;
        // The logo is expected to begin on "start" and then switch to a looping "idle" after about
        // a second.
        Assert.Equal("start", logo.GetCurrent(0).Name);
        Play("wait 1.1");
        Assert.Equal("idle", logo.GetCurrent(0).Name);
        Assert.True(logo.GetCurrent(0).Loop);
    }

    [Fact]
    public void InfoOpensOverTheBlurAndOkClosesBoth()
    {
        Player.Start();
        Play("click Info");
        Assert.True(Shown("InfoOk") && Shown("Blur"));
        Play("click InfoOk");
        Assert.False(Shown("InfoOk") || Shown("Blur"));
    }

    [Fact]
    public void TheSoundButtonTogglesTheMusicAndANewStartKeepsItOff()
    {
        Player.Start();
        AudioSource music = Get<AudioSource>("MusicPlayer");
        Play("click Setting", "click Sound");
        Assert.False(music.isPlaying);
        Assert.True(Shown("Cross"));
        Assert.Equal(0, PlayerPrefs.GetInt("PLAY_MUSIC"));
        Play("click Sound");
        Assert.True(music.isPlaying);
        Assert.False(Shown("Cross"));
        // The music is switched back off before closing, and PLAY_MUSIC is then forced to 0 after
        // the reset, so the second start begins with music saved as off.
        Play("click Sound", "click SettingOk");

        // With music saved as off, the new player must not play it, and the settings cross is
        // expected to show at once.
        Engine.Reset();
        PlayerPrefs.SetInt("PLAY_MUSIC", 0);
        Player.Start();
        Assert.False(Get<AudioSource>("MusicPlayer").isPlaying);
        Play("click Setting");
        Assert.True(Shown("Cross"));
    }

    [Fact]
    public void PlayLoadsTheLevelSceneAfterTheFade()
    {
        Player.Start();
        // Clicking Play records MainMenu as the previous scene, which the level menu reads to
        // choose between its two entry paths.
        Play("click Play", "wait 1.2");
        Assert.Equal("MainMenu", PlayerPrefs.GetString("PREVIOUS_SCENE"));
        Assert.Null(GameObject.Find("LevelMenu"));
        Play("wait 0.1");
        Assert.NotNull(GameObject.Find("LevelMenu"));
    }

    [Fact]
    public void TestOpensChapterFourLevelOneInTheTestScene()
    {
        Player.Start();
        Play("click Test", "wait 0.1");
        Assert.Equal(4, PlayerPrefs.GetInt("CUR_CHAPTER"));
        Assert.Equal(1, PlayerPrefs.GetInt("CUR_LEVEL"));
        Assert.True(GameManager.instance.isTestLevel);
    }

    [Fact]
    public void EscapeEndsThePlayer()
    {
        Player.Start();
        Play("key Escape");
        Assert.True(Player.quit);
    }

    [Fact]
    public void ALaterMainMenuKeepsTheFirstMusicPlayer()
    {
        Player.Start();
        MusicPlayer first = MusicPlayer.instance;
        // Going to the level menu and back must not create a second music player: the first
        // instance stays and keeps playing.
        Play("click Play", "wait 1.3", "click BackChapter", "wait 1.3");
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Same(first, MusicPlayer.instance);
        Assert.Single(Engine.objects, o => o.name == "MusicPlayer");
        Assert.True(first.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TheEndingPromptBlinksAfterFiveSecondsUntilATapPlaysTheEnding()
    {
        Enter("Ending");
        Animation ending = Get<Animation>("Ending");
        // A tap at 4 seconds is ignored. The prompt appears at about 5.1 seconds and is hidden
        // again half a second later, so it blinks. The tap at about 6.1 seconds starts the ending,
        // after which the prompt stays hidden.
        Play("wait 4", "tap");
        Assert.False(ending.isPlaying);
        Assert.False(Shown("TapToContinue"));
        Play("wait 1.1");
        Assert.True(Shown("TapToContinue"));
        Play("wait 0.5");
        Assert.False(Shown("TapToContinue"));
        Play("wait 0.5", "tap");
        Assert.True(ending.isPlaying);
        Play("wait 2");
        Assert.False(Shown("TapToContinue"));
        Play("click Home", "wait 1.3");
        Assert.NotNull(GameObject.Find("MainMenu"));
    }
}
