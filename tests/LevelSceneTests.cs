/*
 * Drives the level and chapter menus through scripted clicks, waits and key presses, and then
 * asserts on the menu objects, the saved progress in PlayerPrefs and the music. Each test seeds
 * PlayerPrefs before starting, either through the Stars helper or with direct keys, so that the
 * menus read that progress when they build. Each test then reaches a scene either through the main
 * menu after Player.Start or directly with Enter. The fixed waits are sized to cover the menu
 * fades and scene loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelSceneTests : PlayTest
{
    /// <summary>
    /// Seeds progress for one chapter: it marks level levels + 1 as the furthest reached and gives
    /// each of the first levels levels each stars. For example, Stars(1, 12, 3) sets CHAPTER-1 to
    /// 13 and LEVEL1-1 to LEVEL1-12 to 3, for 36 stars in all.
    /// </summary>
    static void Stars(int chapter, int levels, int each)
    {
        PlayerPrefs.SetInt("CHAPTER-" + chapter, levels + 1);
        for (int i = 1; i <= levels; i++) PlayerPrefs.SetInt("LEVEL" + chapter + "-" + i, each);
    }

    [Fact]
    public void ChapterOneListsItsLevelsWithTheReachedOnesOpen()
    {
        // CHAPTER-1 = 3 leaves levels 1 to 3 open and level 4 locked. Level 3 has no star key, so
        // it is expected to show zero stars.
        PlayerPrefs.SetInt("CHAPTER-1", 3);
        PlayerPrefs.SetInt("LEVEL1-1", 3);
        PlayerPrefs.SetInt("LEVEL1-2", 1);
        Player.Start();
        Play("click Play", "wait 1.3", "click Chapter1");
        Transform content = LevelMenuController.instance.contentObject.transform;
        // The list is expected to hold fifteen entries, in order and labelled "1 - 1" to "1 - 15".
        Assert.Equal(Enumerable.Range(1, 15).Select(i => "1 - " + i), Enumerable.Range(0, 15).Select(i => content.GetChild(i).GetComponent<LevelScript>().levelNumText.text));
        Assert.Equal(new[] { 3, 1, 0 }, new[] { "Level1-1", "Level1-2", "Level1-3" }.Select(n => Get<LevelScript>(n).stars.Count(s => s.activeSelf)));
        Assert.True(Get<Button>("Level1-3").interactable);
        Assert.False(Get<LevelScript>("Level1-3").lockImg.gameObject.activeSelf);
        Assert.False(Get<Button>("Level1-4").interactable);
        Assert.True(Get<LevelScript>("Level1-4").lockImg.gameObject.activeSelf);
        // Clicking a locked level must not start it, so CUR_LEVEL is never written.
        Play("click Level1-4", "wait 1");
        Assert.False(PlayerPrefs.HasKey("CUR_LEVEL"));
        // Going back is expected to clear the generated level entries and hide its own back
        // button.
        Play("click BackLevel", "wait 0.6");
        Assert.Equal(0, content.childCount);
        Assert.False(Shown("BackLevel"));
        Play("click BackChapter", "wait 1.3");
        Assert.NotNull(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void ALockedChapterTellsTheStarsItRequires()
    {
        // Six stars in chapter 1 are not enough to open chapter 2, so clicking the lock shows the
        // requirement box.
        Stars(1, 2, 3);
        Player.Start();
        Play("click Play", "wait 1.3", "click Chapter2");
        Assert.False(Shown("RequireBox"));
        Play("click Lock2");
        Assert.Equal("Require 29", Get<Text>("RequireText").text);
        Play("click CloseRequire");
        Assert.False(Shown("RequireBox"));
        Play("click Lock3");
        Assert.Equal("Require 64", Get<Text>("RequireText").text);
    }

    [Fact]
    public void StarsUnlockTheChaptersOnTheWayBackFromAGame()
    {
        // 36 stars in chapter 1 are enough to unlock chapter 2, and coming back from Game is what
        // triggers the unlock animation.
        Stars(1, 12, 3);
        PlayerPrefs.SetString("PREVIOUS_SCENE", "Game");
        Enter("LevelScene");
        ChapterScript two = Get<ChapterScript>("Chapter2");
        Assert.Equal("unlock", two.lockImage.AnimationState.GetCurrent(0).Name);
        Assert.Equal(1, PlayerPrefs.GetInt("ISCH2UNLOCK"));
        Assert.Equal(2, PlayerPrefs.GetInt("CHAPTER_UNLOCK_COUNT"));
        Assert.True(Get<Button>("Chapter2").interactable);
        // The chapter image is tinted while the unlock plays and is expected to reach white within
        // a second, with the lock hidden.
        Assert.NotEqual(Color.white, two.chapterImage.color);
        Play("wait 1");
        Assert.Equal(Color.white, two.chapterImage.color);
        Assert.False(two.lockImage.gameObject.activeSelf);
        Assert.Equal("36/45", Get<Text>("ChapterStars1").text);

        // Once chapter 2 also has 36 stars, chapter 3 unlocks, and the total is 36 + 36 = 72.
        Stars(2, 12, 3);
        SceneManager.LoadScene("LevelScene");
        Play("wait 0.1");
        Assert.Equal("unlock", Get<ChapterScript>("Chapter3").lockImage.AnimationState.GetCurrent(0).Name);
        Assert.Equal(3, PlayerPrefs.GetInt("CHAPTER_UNLOCK_COUNT"));
        Assert.Equal("36/45", Get<Text>("ChapterStars2").text);
        Assert.Equal("0/30", Get<Text>("ChapterStars3").text);
        Assert.Equal("72", Get<Text>("TotalStars").text);

        // With the per-chapter unlock flags removed and MainMenu as the previous scene, the
        // chapters must still open from the star totals alone, with no lock shown and no animation
        // queued.
        PlayerPrefs.DeleteKey("ISCH2UNLOCK");
        PlayerPrefs.DeleteKey("ISCH3UNLOCK");
        PlayerPrefs.SetString("PREVIOUS_SCENE", "MainMenu");
        SceneManager.LoadScene("LevelScene");
        Play("wait 0.1");
        Assert.True(Get<ChapterScript>("Chapter2").isUnlock && Get<ChapterScript>("Chapter3").isUnlock);
        Assert.False(Shown("Lock2") || Shown("Lock3"));
        Assert.Null(Get<ChapterScript>("Chapter3").lockImage.AnimationState.GetCurrent(0));
    }

    [Fact]
    public void NextFromAGameReopensTheChapterListAtTheLevelWithTheMenuMusic()
    {
        PlayerPrefs.SetInt("CUR_CHAPTER", 1);
        PlayerPrefs.SetInt("CUR_LEVEL", 9);
        PlayerPrefs.SetInt("SHOW_COMIC", 1);
        PlayerPrefs.SetString("SHOW_TUTORIAL", "DONE");
        Enter("Game");
        AudioSource music = MusicPlayer.instance.GetComponent<AudioSource>();
        Assert.Equal("GameMusic", music.clip.name);
        // The key press and wait come before Next, which is expected to return to the level list
        // with levels 9 and 10 visible and level 10 open.
        Play("key Alpha1", "wait 2", "click Next", "wait 1.3");
        Assert.True(Shown("Level1-9") && Shown("Level1-10"));
        Assert.True(Get<Button>("Level1-10").interactable);
        // The test expects the panel's move-in time and the content pivot to be set for a scrolled
        // return rather than the normal entry.
        Assert.Equal(0.1f, LevelMenuController.instance.levelPanel.m_MoveIn.Time);
        Assert.Equal(0.6f, LevelMenuController.instance.contentObject.GetComponent<RectTransform>().pivot.x, 3);
        Assert.Equal("MenuMusic", music.clip.name);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void AReachedLevelStartsTheGameAfterTheFade()
    {
        Player.Start();
        Play("click Play", "wait 1.3", "click Chapter1", "click Level1-1", "wait 1.2");
        Assert.Equal(1, PlayerPrefs.GetInt("CUR_CHAPTER"));
        Assert.Equal(1, PlayerPrefs.GetInt("CUR_LEVEL"));
        // At 1.2 seconds the game scene has not loaded yet, and by 1.3 seconds it has, so the load
        // waits for the fade to end.
        Assert.Null(GameObject.Find("GameManager"));
        Play("wait 0.1");
        Assert.NotNull(GameObject.Find("GameManager"));
    }
}
