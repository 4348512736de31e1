/*
 * Plays the Game scene frame by frame and checks what guests, rewards, bars, panels and saved
 * PlayerPrefs do. Each test writes the chapter, level and comic or tutorial flags into PlayerPrefs
 * before Enter loads the scene, because the scene reads them as it starts. Input goes through Play
 * command strings (click, tap, drag from a point or object onto another, wait, key), and Until
 * runs single frames until a condition holds. Seeding UnityEngine.Random before a level fixes
 * which guests come, and the family and lose tests depend on that order.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameTests : PlayTest
{
    /// <summary>
    /// SHOW_COMIC set to 1 skips the comic pages, as the first test shows after the last page.
    /// SHOW_TUTORIAL set to DONE skips the tutorial, and passing seen false leaves it to run.
    /// </summary>
    static void Level(int ch, int lvl, bool seen = true)
    {
        PlayerPrefs.SetInt("CUR_CHAPTER", ch);
        PlayerPrefs.SetInt("CUR_LEVEL", lvl);
        PlayerPrefs.SetInt("SHOW_COMIC", 1);
        if (seen) PlayerPrefs.SetString("SHOW_TUTORIAL", "DONE");
        Enter("Game");
    }

    /// <summary>
    /// Destroyed guests drop out twice: GetComponent skips destroyed components, and
    /// activeInHierarchy is false once the object is destroyed.
    /// </summary>
    static CharScript[] Guests() => Engine.objects.Select(g => g.GetComponent<CharScript>()).Where(c => c != null && c.gameObject.activeInHierarchy).ToArray();

    static void Until(Func<bool> done, float seconds = 60)
    {
        // Runs at most seconds / Engine.Step frames and stops early once done holds; a Step of
        // 0.05 would give the default 60 seconds 1200 frames.
        for (int i = 0; i < seconds / Engine.Step && !done(); i++) Engine.Frame();
        // Checks done once more, so running out of frames fails the test here instead of later at
        // a confusing spot.
        Assert.True(done());
    }

    /// <summary>The first guest to sit down and wait for a tap.</summary>
    static CharScript Seated()
    {
        Until(() => Guests().Any(c => c.charState == CharScript.State.WAIT_FOR_CLICK));
        // Queries again because Until keeps only whether a guest matched, not which one.
        return Guests().First(c => c.charState == CharScript.State.WAIT_FOR_CLICK);
    }

    /// <summary>Taps the guest for its order, unless it already waits for it.</summary>
    static int[] Ordered(CharScript guest)
    {
        // The 5.1 seconds give a tapped guest time to reach WAIT_ORDER before the check below.
        if (guest.charState != CharScript.State.WAIT_ORDER) Play("tap " + guest.name, "wait 5.1");
        Assert.Equal(CharScript.State.WAIT_ORDER, guest.charState);
        // The indexes of the visible order pictures are the ordered ingredient ids, so {2, 5}
        // means ingredients 2 and 5.
        return Enumerable.Range(0, 12).Where(i => guest.orderImg[i].activeSelf).ToArray();
    }

    /// <summary>Drags the ingredients onto the counter, a white plate first.</summary>
    static void Cook(params int[] ids)
    {
        // Each id is turned into its food object's name through Scenes.Foods and dropped on the
        // Counter, in the given order.
        foreach (int id in ids) Play("drag " + Scenes.Foods[id] + " Counter");
    }

    /// <summary>Takes the guest's order, cooks it on a white plate and hands the bowl over, once its patience is below the given.</summary>
    static void Serve(CharScript guest, float patience = float.MaxValue)
    {
        // Ingredient 0 goes first, ahead of the order, so the plate is down before anything is
        // added.
        Cook(new[] { 0 }.Concat(Ordered(guest)).ToArray());
        // With the default float.MaxValue the condition already holds and the bowl is handed over
        // at once; a lower value waits until counter drops under it.
        Until(() => guest.counter < patience);
        // The bowl is dragged from the point 0,-3.5 onto the guest.
        Play("drag 0,-3.5 " + guest.name);
    }

    /// <summary>The first guest of level 1-1, with the seed that makes it a family.</summary>
    static CharScript Family()
    {
        // The seed has to be set before Level so that the first guest of 1-1 is the NoMoney one
        // that the assert below expects.
        UnityEngine.Random.InitState(1);
        Level(1, 1);
        Play("click Start");
        CharScript guest = Seated();
        Assert.Equal("NoMoney", guest.tag);
        return guest;
    }

    /// <summary>What the latest reward of that kind shows.</summary>
    static string Paid(string reward = "MoneyReward") => Engine.objects.Last(o => o.name == reward + "(Clone)").GetComponent<MoveItems>().valueText.text;

    static float Fill(string bar) => Get<Image>(bar).fillAmount;

    [Fact]
    public void AFirstGameShowsTheComicThenTodaysTask()
    {
        PlayerPrefs.SetInt("CUR_CHAPTER", 1);
        PlayerPrefs.SetInt("CUR_LEVEL", 1);
        Enter("Game");
        Image page = Get<Image>("Comic");
        Assert.Equal("Comic1", page.sprite.name);
        // Each click shows the next page, Comic1 to Comic3; the task text stays hidden until the
        // last page is closed.
        Play("click Comic");
        Assert.Equal("Comic2", page.sprite.name);
        Play("click Comic");
        Assert.Equal("Comic3", page.sprite.name);
        Assert.False(Shown("RequireMoney"));
        Play("click Comic");
        Assert.False(Shown("Comic"));
        // Closing the last page stores SHOW_COMIC as 1, so the reload below opens straight on the
        // task.
        Assert.Equal(1, PlayerPrefs.GetInt("SHOW_COMIC"));
        Assert.Equal("Earn 150 Kyats.", Get<Text>("RequireMoney").text);
        Assert.Equal("Earn 1 Hearts.", Get<Text>("RequireHeart").text);

        SceneManager.LoadScene("Game");
        // The scene is swapped only at the end of a frame, so a short wait must pass before the
        // new scene is checked.
        Play("wait 0.1");
        Assert.False(Shown("Comic"));
        Assert.True(Shown("RequireMoney"));
    }

    [Fact]
    public void AGuestPaysForTheBowlItOrderedAndRefusesAnother()
    {
        Level(1, 3);
        Play("click Start");
        CharScript guest = Seated();
        Assert.Equal(-2, guest.transform.position.x);
        int[] order = Ordered(guest);
        // The order string is the order ids written together, so {2, 5} gives "25".
        Assert.Equal(string.Concat(order), guest.orderItemString);
        Cook(2);
        // Ingredient 2 dropped without a plate makes no bowl at all.
        Assert.Null(GameObject.Find("OrderBowl(Clone)"));
        Cook(0, 5);
        OrderItemScript bowl = Get<OrderItemScript>("OrderBowl(Clone)");
        Assert.False(bowl.orderIngList[5].activeSelf);
        Cook(order);
        Assert.Equal(order, bowl.checkList);
        float patience = guest.counter;
        Play("drag 0,-3.5 " + guest.name);
        Assert.Equal(CharScript.State.EAT, guest.charState);
        Until(() => GameObject.Find("MoneyReward(Clone)") != null, 6);
        // The price is 50 plus whole seconds of patience left: a counter of 37.6 gives 87, shown
        // as "+ 87".
        int paid = 50 + (int)patience;
        Assert.Equal("+ " + paid, Paid());
        Play("wait 1.1");
        // The money bar fills as paid out of 190, so 87 fills about 0.458.
        Assert.Equal(paid / 190f, Fill("MoneyBar"), 3);
        Assert.Equal(Color.white, Get<Image>("MoneyStar1").color);
        Until(() => GameObject.Find("MoneyReward(Clone)") == null, 5);
        Until(() => guest == null);

        CharScript next = Seated();
        // Ingredient 6 is left out if it was ordered and added if it was not, so the bowl never
        // matches the order.
        int[] wrong = Ordered(next).Contains(6) ? new[] { 0, 2, 5 } : new[] { 0, 2, 5, 6 };
        Cook(wrong);
        Play("drag 0,-3.5 " + next.name);
        Assert.True(next.wrongImg.activeSelf);
        // A wrong bowl shows the wrong picture and the guest keeps waiting for its order instead
        // of eating.
        Assert.Equal(CharScript.State.WAIT_ORDER, next.charState);
    }

    [Fact]
    public void AFamilyPaysAHeartInsteadOfMoney()
    {
        Serve(Family());
        Until(() => GameObject.Find("HeartReward(Clone)") != null, 6);
        Assert.Equal("+ 1", Paid("HeartReward"));
        Play("wait 1.1");
        Assert.Equal(1, Fill("HeartBar"));
        Assert.Equal(0, Fill("MoneyBar"));
        Assert.Equal(Color.white, Get<Image>("HeartStar").color);
    }

    [Fact]
    public void AFamilyServedAfterItsPatienceRanOutPaysNoHeart()
    {
        // Passing -0.5 as patience delays serving until the family's patience has run below zero.
        Serve(Family(), -0.5f);
        Until(() => GameObject.Find("HeartReward(Clone)") != null, 6);
        Assert.Equal("+ 0", Paid("HeartReward"));
        Play("wait 1.1");
        Assert.Equal(0, Fill("HeartBar"));
    }

    [Fact]
    public void AnUnservedGuestLosesHeartsThenLeavesAngryWithoutPaying()
    {
        Level(1, 1);
        Play("click Start");
        CharScript guest = Seated();
        // Each 20 seconds of waiting takes away one of the three hearts, the last one first.
        Play("wait 20.1");
        Assert.False(guest.hearts[2].activeSelf);
        Assert.True(guest.hearts[1].activeSelf);
        Play("wait 20");
        Assert.False(guest.hearts[1].activeSelf);
        Assert.True(guest.hearts[0].activeSelf);
        Play("wait 20");
        Assert.True(guest.angryImage.activeSelf);
        Assert.False(guest.hearts[0].activeSelf);
        // It walks out at the pace it came in: half the way in one of its two seconds.
        Until(() => guest.counter < -1, 2);
        Play("wait 1");
        Assert.InRange(guest.transform.position.x, 6.5f, 7.5f);
        Until(() => guest == null, 10);
        Assert.Equal(0, Fill("MoneyBar"));
        Assert.Null(GameObject.Find("MoneyReward(Clone)"));
    }

    [Fact]
    public void TheBinFreesATableForTheNextGuestAndChargesForAFullBowl()
    {
        Level(1, 1);
        Play("click Start");
        CharScript guest = Seated();
        Serve(guest);
        Until(() => guest == null);
        TableScript table = Get<TableScript>("Table2");
        // A new guest at Table2 has to be seated and waiting for a tap before its collider is
        // checked.
        Until(() => table.customer != null && table.customer.GetComponent<CharScript>().charState == CharScript.State.WAIT_FOR_CLICK);
        CharScript next = table.customer.GetComponent<CharScript>();
        // The guest cannot be tapped while the table is still dirty.
        Assert.False(next.GetComponent<Collider2D>().enabled);
        float money = Fill("MoneyBar");
        // Dragging from the table at -2,-1 to the Bin clears it, turns on the guest's collider and
        // costs nothing, since the money bar stays the same.
        Play("drag -2,-1 Bin");
        Assert.True(table.isClear);
        Assert.True(next.GetComponent<Collider2D>().enabled);
        Assert.Equal(money, Fill("MoneyBar"));
        Ordered(next);

        Cook(0, 2, 5);
        Play("drag 0,-3.5 Bin");
        // A full bowl thrown into the Bin costs 25.
        Assert.Equal("-25", Paid());
        Assert.Null(GameObject.Find("OrderBowl(Clone)"));
    }

    [Fact]
    public void CoffeeCupsUnlockBrewAndAreServedAfterTheMealOrBinnedForTwenty()
    {
        Level(3, 1);
        Assert.True(PlayerPrefs.HasKey("COFFEE_ONE"));
        Assert.False(PlayerPrefs.HasKey("COFFEE_TWO"));
        Assert.Equal("Coffee1", Get<Image>("UnlockImage").sprite.name);
        Assert.Equal("CoffeeComic", Get<Image>("Comic").sprite.name);
        // The 0.5 second wait comes before Start, and UnlockOk closes the coffee unlock shown
        // after it.
        Play("click Comic", "wait 0.5", "click Start", "click UnlockOk");

        CharScript guest = Seated();
        Serve(guest);
        Until(() => guest.menuCoffee.activeSelf, 8);
        // The guest's own table is at its x and y -1, so that point is what gets binned.
        string table = guest.transform.position.x + ",-1 ";
        Play("drag " + table + "Bin");
        Play("click CoffeeMenu", "click Cup1", "wait 2");
        // Half filled after 2 seconds, so a cup brews in about 4; the pause keeps it at half.
        Assert.Equal(0.5f, Fill("Cup1"), 1);
        Play("click Pause", "wait 2");
        Assert.Equal(0.5f, Fill("Cup1"), 1);
        Play("click Continue", "wait 2.1");
        // After 2 brewing seconds before the pause and 2.1 after it, the coffee is ready on the
        // desk.
        Assert.True(Shown("CoffeeOnDesk"));
        Play("click Cup1", "wait 1");
        Assert.Equal(0, Fill("Cup1"));
        float patience = guest.counter;
        Play("click CloseCoffee", "click CoffeeOnDesk", "drag 4,-2 " + guest.name);
        Assert.Equal(CharScript.State.EAT, guest.charState);
        Until(() => GameObject.Find("MoneyReward(Clone)") != null, 6);
        // A guest who gets coffee after its meal pays 70 plus its whole seconds of patience.
        Assert.Equal("+ " + (70 + (int)patience), Paid());
        Play("drag " + table + "Bin");
        Assert.False(Shown("CoffeeOnDesk"));

        Play("click CoffeeMenu", "click Cup1", "wait 4.1", "click CloseCoffee", "click CoffeeOnDesk", "drag 4,-2 Bin");
        // A coffee thrown into the Bin costs 20.
        Assert.Equal("-20", Paid());

        PlayerPrefs.SetInt("CUR_LEVEL", 4);
        SceneManager.LoadScene("Game");
        Play("wait 0.1");
        // Level 4 of chapter 3 unlocks the second cup and level 8 the third.
        Assert.True(PlayerPrefs.HasKey("COFFEE_TWO"));
        Assert.True(CoffeePanel.instance.coffeeCups[1].activeSelf);
        PlayerPrefs.SetInt("CUR_LEVEL", 8);
        SceneManager.LoadScene("Game");
        Play("wait 0.1");
        Assert.True(PlayerPrefs.HasKey("COFFEE_THREE"));
        Assert.Equal(3, CoffeePanel.instance.coffeeCups.Count(c => c.activeSelf));
    }

    [Fact]
    public void AtClosingTheLastGuestLeavingShowsTheStarsAndSavesThem()
    {
        // LEVEL1-1 is set to 3 first so the assert below shows that a one-star win leaves it at 3.
        PlayerPrefs.SetInt("LEVEL1-1", 3);
        Level(1, 1);
        Play("click Start");
        CharScript guest = Seated();
        Serve(guest);
        // About 20 seconds after serving, the timer bar is between 0.45 and 0.6.
        Play("wait 20");
        Assert.InRange(Fill("TimerBar"), 0.45f, 0.6f);
        Until(() => Shown("CloseSign"));
        CharScript[] left = Guests();
        Until(() => Shown("WonPanel"), 120);
        // Nobody new comes in after the closing sign; the win panel waits until the guests already
        // inside are gone.
        Assert.All(Guests(), g => Assert.Contains(g, left));
        Play("wait 1.1");
        Assert.True(Shown("WonStar1"));
        Assert.False(Shown("WonStar2"));
        Assert.Contains(Engine.objects, o => o.name == "Confetti(Clone)");
        Assert.Equal(3, PlayerPrefs.GetInt("LEVEL1-1"));
        Assert.Equal(2, PlayerPrefs.GetInt("CHAPTER-1"));
        Play("click Next", "wait 1.3");
        Assert.NotNull(GameObject.Find("LevelMenu"));
        // Next leads to the LevelMenu scene and records Game as PREVIOUS_SCENE.
        Assert.Equal("Game", PlayerPrefs.GetString("PREVIOUS_SCENE"));
    }

    [Fact]
    public void ALevelWithNoStarEndsOnTheLosePanel()
    {
        // One guest served late pays 62, short of a star; nobody sits down after closing time.
        UnityEngine.Random.InitState(10);
        Level(1, 1);
        Play("click Start");
        Serve(Seated(), 12);
        Until(() => Shown("CloseSign"));
        CharScript[] left = Guests();
        Play("wait 3");
        Assert.All(Guests(), g => Assert.Contains(g, left));
        Until(() => Shown("LosePanel"), 200);
        Assert.True(Shown("MoneyUnfinished") && Shown("HeartUnfinished"));
        Assert.False(PlayerPrefs.HasKey("LEVEL1-1"));

        // The last two guests, served together, leave the shop empty at closing time.
        UnityEngine.Random.InitState(11);
        Level(1, 15);
        // After 115 seconds the last two guests of level 1-15 are inside; both are tapped before
        // one shared wait for their orders.
        Play("click Start", "wait 115");
        CharScript[] last = Guests();
        foreach (CharScript guest in last) Play("tap " + guest.name);
        Play("wait 5.1");
        foreach (CharScript guest in last) Serve(guest);
        Until(() => Shown("CloseSign"));
        Assert.Empty(Guests());
        Assert.True(Shown("LosePanel"));
        Assert.False(Shown("WonPanel"));
    }

    [Fact]
    public void PauseFreezesTheGameUntilContinueAndRestartsOrLeaves()
    {
        Level(1, 1);
        Play("click Start", "wait 3", "click Pause");
        // Pause freezes the game by setting timeScale to 0, so guests do not move during the wait
        // below.
        Assert.Equal(0, Time.timeScale);
        Vector3 where = Guests().Single().transform.position;
        Play("wait 2");
        Assert.Equal(where, Guests().Single().transform.position);
        Play("click Continue");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("Continue"));
        GameManager first = GameManager.instance;
        Play("click Pause", "click Restart", "wait 1.3");
        // Restart loads the scene again, so a new GameManager takes the place of the first one.
        Assert.NotSame(first, GameManager.instance);
        Assert.Equal(1, Time.timeScale);
        Play("click Pause", "click LevelMenu", "wait 1.3");
        Assert.NotNull(GameObject.Find("LevelMenu"));
        // Leaving from the pause menu records GG as PREVIOUS_SCENE, unlike Next from the win
        // panel, which records Game.
        Assert.Equal("GG", PlayerPrefs.GetString("PREVIOUS_SCENE"));
    }

    [Fact]
    public void AnUnlockedItemIsShownWithTheGameFrozenUntilOk()
    {
        Level(1, 2);
        Assert.True(Shown("PelKyaw"));
        Assert.Equal("PelKyaw", Get<Image>("UnlockImage").sprite.name);
        Play("wait 0.5", "click Start");
        // The unlock panel keeps timeScale at 0 after Start, so no guest comes in until UnlockOk.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shown("UnlockOk"));
        Play("wait 3");
        Assert.Empty(Guests());
        Play("click UnlockOk");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("UnlockItem"));
        Seated();

        PlayerPrefs.SetInt("CUR_CHAPTER", 2);
        PlayerPrefs.SetInt("CUR_LEVEL", 1);
        SceneManager.LoadScene("Game");
        Play("wait 0.1");
        Assert.Equal("OhnMilkComic", Get<Image>("Comic").sprite.name);
        // Chapter 2 level 1 shows its own comic together with two unlocked items.
        Assert.True(Shown("Comic") && Shown("EggNoodle") && Shown("CoconutSoup"));
    }

    [Fact]
    public void TheTutorialSeatsOneGuestAndPointsTheWayUntilThePlateIsBinned()
    {
        Level(1, 1, seen: false);
        Play("click Start");
        CharScript guest = Seated();
        Animator pointer = GameManager.instance.pointer.GetComponent<Animator>();
        Assert.True(Shown("Pointer"));
        Play("wait 10");
        Assert.Single(Guests());
        // In the tutorial the timer bar stays at 0 and only one guest comes.
        Assert.Equal(0, Fill("TimerBar"));
        int[] order = Ordered(guest);
        // The pointer animation moves one step further with each action: plate, first ingredient,
        // second ingredient, then handing the bowl over.
        Assert.Equal("PlateToPlayer", pointer.playing);
        Cook(0);
        Assert.Equal("MoahToPlate", pointer.playing);
        Cook(order[0]);
        Assert.Equal("PotToPlayer", pointer.playing);
        Cook(order[1]);
        Assert.Equal("PtoC", pointer.playing);
        Play("drag 0,-3.5 " + guest.name);
        Assert.False(Shown("Pointer"));
        // After the guest has eaten, the pointer comes back to show that the plate goes in the
        // Bin.
        Until(() => pointer.playing == "DragToBin" && Shown("Pointer"), 6);
        Play("drag -2,-1 Bin");
        Assert.Equal("DONE", PlayerPrefs.GetString("SHOW_TUTORIAL"));
        Assert.False(Shown("Pointer"));
    }

    [Fact]
    public void KeysWinWithThatManyStarsAndSpaceCallsAGuest()
    {
        Level(1, 3);
        Play("key Space", "wait 2");
        Assert.Single(Guests());
        // Alpha2 wins the level at once with two stars and saves them.
        Play("key Alpha2", "wait 1.6");
        Assert.True(Shown("WonStar1") && Shown("WonStar2"));
        Assert.False(Shown("WonStar3"));
        Assert.Equal(2, PlayerPrefs.GetInt("LEVEL1-3"));
        Assert.Equal(4, PlayerPrefs.GetInt("CHAPTER-1"));

        // With thirty calls at once every paying guest can be seated; a call then waits for one.
        Level(3, 2);
        Play("click Start");
        UnityEngine.Random.InitState(31);
        for (int i = 0; i < 30; i++) Play("key Space");
        Play("wait 80");
        // Thirty calls at once must not raise any error in Engine.errors while guests wait for
        // free tables.
        Assert.Empty(Engine.errors);

        PlayerPrefs.SetInt("CUR_CHAPTER", 3);
        PlayerPrefs.SetInt("CUR_LEVEL", 10);
        SceneManager.LoadScene("Game");
        // Winning chapter 3 level 10 and pressing Next leads to the Ending.
        Play("wait 0.1", "key Alpha3", "wait 1", "click Next", "wait 1.3");
        Assert.NotNull(GameObject.Find("Ending"));
    }

    [Fact]
    public void TheTestLevelPlaysChapterFourAtFourTablesAndSavesNothing()
    {
        Player.Start();
        // Test opens chapter 4; the three clicks go through its comic pages before Start.
        Play("click Test", "wait 0.1", "click Comic", "click Comic", "click Comic", "click Start");
        Assert.False(GameManager.instance.isTutorialMode);
        Assert.False(Shown("CoffeeMenu"));
        Until(() => Guests().Count(g => g.charState == CharScript.State.WAIT_FOR_CLICK) == 4);
        // Chapter 4 has four tables, at x -6, -2, 2 and 6.
        Assert.Equal(new float[] { -6, -2, 2, 6 }, Guests().Select(g => g.transform.position.x).OrderBy(x => x));
        Play("key Alpha3", "wait 2");
        Assert.True(Shown("WonStar3"));
        // A won test level saves neither its level stars nor the chapter total.
        Assert.False(PlayerPrefs.HasKey("LEVEL4-1") || PlayerPrefs.HasKey("CHAPTER-4"));
    }
}
