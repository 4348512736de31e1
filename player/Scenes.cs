using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects with their fields set and their buttons wired, as the editor would.
/// Art and sound are blank named placeholders; prefabs sit under an inactive "Prefabs" object.
/// </summary>
public static class Scenes
{
    static readonly Color Dim = new Color(1, 1, 1, 0.5f);

    public static void Build(string scene)
    {
        switch (scene)
        {
            case "MainMenu": MainMenu(); break;
            case "LevelScene": LevelScene(); break;
            case "Game": Game(false); break;
            case "TestScene": Game(true); break;
            case "Ending": Ending(); break;
            default: throw new ArgumentException("no scene " + scene);
        }
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true, bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = new Vector3(x, y);
        go.SetActive(active);
        return go;
    }

    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>A sound effect lasts a second; music, two minutes.</summary>
    static AudioClip Sound(string name, float length = 1) => new AudioClip { name = name, length = length };

    static AudioSource Sounds(GameObject go, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Sound(clip);
        return source;
    }

    static Text Txt(string name, GameObject parent, string text = "")
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(string name, GameObject parent, Sprite sprite = null, bool active = true)
    {
        Image i = Obj(name, parent, active: active).AddComponent<Image>();
        i.sprite = sprite;
        return i;
    }

    static Button Btn(string name, GameObject parent, UnityEngine.Object target, string method, params object[] args)
        => Wire(Obj(name, parent).AddComponent<Button>(), target, method, args);

    static Button Wire(Button b, UnityEngine.Object target, string method, params object[] args)
    {
        b.onClick.AddListener(target, method, args);
        return b;
    }

    static GAui Panel(string name, GameObject parent = null, bool active = true) => Obj(name, parent, active: active).AddComponent<GAui>();

    static GameObject[] Objs(string name, GameObject parent, int count, bool active = true)
        => Enumerable.Range(1, count).Select(i => Obj(name + i, parent, active: active)).ToArray();

    static void AddFade(GameObject go)
    {
        Fade f = go.AddComponent<Fade>();
        f.fadeSpeed = 0.8f;
        f.fadeTexture = new Texture2D { name = "FadeTexture" };
    }

    static Collider2D Box(GameObject go, float width, float height)
    {
        Collider2D c = go.AddComponent<Collider2D>();
        c.size = new Vector2(width, height);
        return c;
    }

    static void MainMenu()
    {
        GameObject music = Obj("MusicPlayer");
        music.AddComponent<AudioSource>().loop = true;
        MusicPlayer player = music.AddComponent<MusicPlayer>();
        player.menuBgMusic = Sound("MenuMusic", 120);
        player.gameMusic = Sound("GameMusic", 120);

        GameObject menu = Obj("MainMenu");
        MainMenuManager m = menu.AddComponent<MainMenuManager>();
        AddFade(menu);
        m.clickAudioSource = Sounds(Obj("ClickSound", menu), "Click");
        Btn("Play", menu, m, "OnClickPlay");
        Btn("Info", menu, m, "OnClickInfo");
        Btn("Setting", menu, m, "OnClickSetting");
        Btn("Test", menu, m, "OnClickTest");
        m.blurBackground = Panel("Blur", menu, false);
        m.infoPanel = Panel("InfoPanel", menu, false);
        Btn("InfoOk", m.infoPanel.gameObject, m, "OnClickInfoOk");
        m.settingPanel = Panel("SettingPanel", menu, false);
        Button sound = Btn("Sound", m.settingPanel.gameObject, m, "OnClickToggleSound");
        m.crossImg = Obj("Cross", sound.gameObject, active: false);
        Btn("SettingOk", m.settingPanel.gameObject, m, "OnClickSettingOk");

        GameObject logo = Obj("Logo");
        SkeletonGraphic skeleton = logo.AddComponent<SkeletonGraphic>();
        skeleton.startingAnimation = "start";
        logo.AddComponent<AnimationLoop>().shopLogo = skeleton;
    }

    static void Ending()
    {
        GameObject ending = Obj("Ending");
        EndingScript e = ending.AddComponent<EndingScript>();
        AddFade(ending);
        ending.AddComponent<Animation>();
        e.floatingText = Txt("TapToContinue", ending, "Tap to continue");
        Btn("Home", ending, e, "OnHome");
    }

    static void LevelScene()
    {
        GameObject root = Obj("LevelMenu");
        AddFade(root);
        Text chapterOneStars = Txt("ChapterStars1", root);
        GameObject[] chapters = new GameObject[3];
        for (int ch = 1; ch <= 3; ch++)
        {
            GameObject c = chapters[ch - 1] = Obj("Chapter" + ch, root);
            // The chapter's art is its own Image; chapterImage covers it while it is locked.
            c.AddComponent<Image>().sprite = Art("Chapter" + ch);
            c.AddComponent<Button>();
            ChapterScript cs = c.AddComponent<ChapterScript>();
            cs.chID = ch;
            cs.chapterImage = Img("ChapterImage" + ch, c, Art("LockedCover"), active: ch > 1);
            cs.starText = ch == 1 ? chapterOneStars : Txt("ChapterStars" + ch, c);
            cs.lockImage = Obj("Lock" + ch, c, active: ch > 1).AddComponent<SkeletonGraphic>();
        }

        // Added after the chapters, so their Start runs first: the controller reads what it set.
        LevelMenuController lm = root.AddComponent<LevelMenuController>();
        lm.chapters = chapters;
        lm.chStarText = chapterOneStars;
        lm.totalStarText = Txt("TotalStars", root);
        lm.pins = new[] { Art("Pin1"), Art("Pin2"), Art("Pin3") };
        Btn("BackChapter", root, lm, "OnClickBackChapter");
        Wire(chapters[0].GetComponent<Button>(), lm, "OnClickChapterOne");
        foreach (ChapterScript cs in chapters.Skip(1).Select(c => c.GetComponent<ChapterScript>()))
        {
            // A locked chapter is dimmed and its button off; its lock takes the click instead.
            cs.chapterImage.color = Dim;
            cs.GetComponent<Image>().color = Dim;
            cs.GetComponent<Button>().interactable = false;
            Wire(cs.GetComponent<Button>(), lm, "OnClickChapter", cs);
            Wire(cs.lockImage.gameObject.AddComponent<Button>(), lm, "OnClickChapter", cs);
        }

        lm.requireBox = Panel("RequireBox", root);
        lm.requireText = Txt("RequireText", lm.requireBox.gameObject);
        Btn("CloseRequire", lm.requireBox.gameObject, lm, "OnCloseRequireBox");

        lm.levelBG = Obj("LevelBG", root);
        lm.levelPanel = Panel("LevelPanel", root);
        lm.contentObject = Obj("Content", lm.levelPanel.gameObject, ui: true);
        Btn("BackLevel", lm.levelPanel.gameObject, lm, "OnClickBackLevel");

        GameObject level = Obj("Level", Obj("Prefabs", active: false));
        level.AddComponent<Image>().color = Dim;
        Button levelButton = level.AddComponent<Button>();
        levelButton.interactable = false;
        LevelScript ls = level.AddComponent<LevelScript>();
        Wire(levelButton, ls, "OnClick");
        ls.pinImage = Img("Pin", level);
        ls.levelNumText = Txt("Number", level);
        ls.lockImg = Obj("Lock", level).AddComponent<SkeletonGraphic>();
        ls.stars = Objs("Star", level, 3, false);
        lm.levelPrefab = level;
    }

    /// <summary>Ingredient ids 0 to 11 as PlayerScript and CharScript number them, then the two unlock pictures.</summary>
    public static readonly string[] Foods =
    {
        "WhitePlate", "PinkPlate", "RiceNoodle", "EggNoodle", "CoconutSoup", "FishSoup",
        "PelKyaw", "BuuteeKyaw", "MdyPelKyaw", "OhEgg", "PelTway", "EkyarKway", "OhnMilkPicture", "CoffeePicture"
    };

    static readonly string[] Paying = { "Teacher", "Student", "Farmer", "Monk", "Doctor", "Driver" };
    static readonly string[] Families = { "Family", "Couple" };

    static void Game(bool isTest)
    {
        GameObject prefabs = Obj("Prefabs", active: false);
        GameObject canvas = Obj("MainCanvas", ui: true);

        GameObject managers = Obj("GameManager");
        GameManager gm = managers.AddComponent<GameManager>();
        AddFade(managers);
        gm.isTestLevel = isTest;
        gm.getFoodSound = Sound("GetFood");
        gm.wrongFoodSound = Sound("WrongFood");
        gm.spawnPoint = Obj("SpawnPoint", null, -12, 1);
        gm.endPoint = Obj("EndPoint", null, 16, 1);
        LevelManager lvm = Obj("LevelManager").AddComponent<LevelManager>();

        // Ingredients in a row along the bottom; 12 and 13 only hold the unlock pictures.
        lvm.foodItems = new GameObject[Foods.Length];
        for (int i = 0; i < Foods.Length; i++)
        {
            GameObject food = Obj(Foods[i], null, -8 + 1.4f * i, -6, false);
            food.AddComponent<SpriteRenderer>().sprite = Art(Foods[i]);
            lvm.foodItems[i] = food;
            if (i >= 12) continue;
            Box(food, 1, 1);
            IngredientScript ing = food.AddComponent<IngredientScript>();
            ing.id = i;
            ing.dragSprite = Art(Foods[i] + "Drag");
        }

        GameObject drag = Obj("DragObject", null, -14, -8);
        drag.tag = "DragObject";
        drag.AddComponent<SpriteRenderer>();
        Box(drag, 1, 1);
        drag.AddComponent<DragObjectScript>();

        GameObject bowl = Obj("OrderBowl", prefabs);
        bowl.tag = "OrderItem";
        bowl.AddComponent<SpriteRenderer>();
        Box(bowl, 1, 1);
        OrderItemScript order = bowl.AddComponent<OrderItemScript>();
        order.orderIngList = Foods.Take(12).Select(f => Obj("In" + f, bowl)).ToArray();
        foreach (GameObject ing in order.orderIngList) ing.AddComponent<SpriteRenderer>().sprite = Art(ing.name);
        order.particle = Obj("Sparkle", bowl);
        order.emptyPlateWhite = Art("EmptyWhitePlate");
        order.emptyPlatePink = Art("EmptyPinkPlate");

        GameObject counter = Obj("Counter", null, 0, -3.5f);
        Box(counter, 1.5f, 1.5f);
        PlayerScript ps = counter.AddComponent<PlayerScript>();
        ps.orderItemPrefab = bowl;
        ps.whitePlate = Art("WhitePlate");
        ps.pinkPlate = Art("PinkPlate");
        ps.bowlHighlight = Obj("CounterHighlight", counter);

        GameObject bin = Obj("Bin", null, 8, -3.5f);
        Box(bin, 1.5f, 1.5f);
        Sounds(bin, "Trash");
        bin.AddComponent<RecycleScript>().recycleCover = Obj("BinCover", bin).transform;

        // Tables in a row at the spawn point's height, so a guest walks only along x.
        lvm.tables = Enumerable.Range(0, 4).Select(i => Obj("Table" + (i + 1), null, -6 + 4 * i, 1)).ToArray();
        for (int i = 0; i < 4; i++) lvm.tables[i].AddComponent<TableScript>().chairID = i;

        Dictionary<string, GameObject> cast = Paying.Select(n => Guest(n, "Char", prefabs))
            .Concat(Families.Select(n => Guest(n, "NoMoney", prefabs))).ToDictionary(g => g.name);
        lvm.levelData = LoadLevels(cast);

        GameObject coffee = Obj("Coffee", prefabs);
        coffee.tag = "Coffee";
        coffee.AddComponent<SpriteRenderer>();
        Box(coffee, 1, 1);
        CoffeeScript cup = coffee.AddComponent<CoffeeScript>();
        cup.particle = Obj("Steam", coffee);
        cup.emptyTea = Art("EmptyCup");

        GAui coffeeMenu = Panel("CoffeePanel", canvas);
        Sounds(coffeeMenu.gameObject, "Brewing");
        CoffeePanel cp = coffeeMenu.gameObject.AddComponent<CoffeePanel>();
        cp.coffeeOrderItem = coffee;
        cp.coffeeTimes = new float[] { 4, 5, 6, 7, 8 };
        cp.coffeeCups = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            cp.coffeeCups[i] = Img("Cup" + (i + 1), coffeeMenu.gameObject, active: false).gameObject;
            Wire(cp.coffeeCups[i].AddComponent<Button>(), cp, "OnClickCoffeeCup", i);
            Img("Coffee" + (i + 1), cp.coffeeCups[i], Art("Coffee" + (i + 1)));
        }
        Btn("CloseCoffee", coffeeMenu.gameObject, cp, "OnCoseCoffeeMenu");
        cp.coffeeClickItem = Img("CoffeeOnDesk", canvas).gameObject;
        Wire(cp.coffeeClickItem.AddComponent<Button>(), cp, "OnClickCoffeeOrderItem");
        lvm.coffeeMenu = Obj("CoffeeMenu", canvas, active: false);
        Wire(lvm.coffeeMenu.AddComponent<Button>(), cp, "OnClickCoffeeMenu");

        // The HUD: bars, stars (not white until earned), the reward prefabs' destinations.
        Obj("MoneyDestPos", canvas, -8, 5);
        Obj("HeartDestPos", canvas, -4, 5);
        gm.moneyProgressBar = Img("MoneyBar", canvas);
        gm.heartProgressBar = Img("HeartBar", canvas);
        gm.timerProgressBar = Img("TimerBar", canvas);
        gm.moneyProgressBar.fillAmount = gm.heartProgressBar.fillAmount = 0;
        gm.moneyBarStar1 = Img("MoneyStar1", canvas).gameObject;
        gm.moneyBarStar2 = Img("MoneyStar2", canvas).gameObject;
        gm.heartBarStar = Img("HeartStar", canvas).gameObject;
        foreach (GameObject star in new[] { gm.moneyBarStar1, gm.moneyBarStar2, gm.heartBarStar }) star.GetComponent<Image>().color = Dim;
        gm.moneyUI = Reward("MoneyReward", false, prefabs);
        gm.heartUI = Reward("HeartReward", true, prefabs);
        gm.closeSign = Panel("CloseSign", canvas);
        Btn("Pause", canvas, gm, "OnClickPause");

        gm.blackPanel = Obj("BlackPanel", canvas, active: false);
        gm.todayLevelPanel = Panel("TodayTask", canvas, false);
        gm.requireMoney = Txt("RequireMoney", gm.todayLevelPanel.gameObject);
        gm.requireHeart = Txt("RequireHeart", gm.todayLevelPanel.gameObject);
        Btn("Start", gm.todayLevelPanel.gameObject, gm, "StartGame");

        gm.pausePanel = Panel("PausePanel", canvas);
        Btn("Continue", gm.pausePanel.gameObject, gm, "OnClickContinue");
        Btn("Restart", gm.pausePanel.gameObject, gm, "OnClickRestart");
        Btn("LevelMenu", gm.pausePanel.gameObject, gm, "OnClickLevelMenu");

        gm.wonUiPanel = Panel("WonPanel", canvas);
        GameObject won = gm.wonUiPanel.gameObject;
        gm.wonMoneyText = Txt("WonMoneyTask", won);
        gm.wonHeartText = Txt("WonHeartTask", won);
        gm.wonMoneyAmountText = Txt("WonMoney", won);
        gm.wonHeartAmountText = Txt("WonHearts", won);
        gm.moneyDone = Obj("MoneyDone", won, active: false);
        gm.heartDone = Obj("HeartDone", won, active: false);
        gm.wonStars = Objs("WonStar", won, 3);
        Btn("Next", won, gm, "OnClickNextLevel");
        Btn("WonLevelMenu", won, gm, "OnClickLevelMenu");

        gm.loseUiPanel = Panel("LosePanel", canvas);
        gm.moneyUnfinish = Obj("MoneyUnfinished", gm.loseUiPanel.gameObject, active: false);
        gm.heartUnfinish = Obj("HeartUnfinished", gm.loseUiPanel.gameObject, active: false);
        Btn("LoseRestart", gm.loseUiPanel.gameObject, gm, "OnClickRestart");
        Btn("LoseLevelMenu", gm.loseUiPanel.gameObject, gm, "OnClickLevelMenu");

        GAui unlock = Panel("UnlockItem", canvas);
        UnlockPanelScript ups = unlock.gameObject.AddComponent<UnlockPanelScript>();
        ups.unlockImage = Img("UnlockImage", unlock.gameObject);
        ups.panel = Obj("UnlockBox", unlock.gameObject);
        Wire(Btn("UnlockOk", ups.panel, gm, "OnClickOkUnlockPanel"), ups, "OnClickOk");
        gm.unlockItem = unlock.gameObject;

        gm.wonParticle = Obj("WonParticle");
        win_effect effect = gm.wonParticle.AddComponent<win_effect>();
        effect.effect = new[] { Art("Confetti1"), Art("Confetti2"), Art("Confetti3") };
        GameObject confetti = Obj("Confetti", prefabs);
        confetti.AddComponent<SpriteRenderer>();
        effect.obj = confetti.AddComponent<Rigidbody2D>();

        gm.pointer = Obj("Pointer", canvas);
        gm.pointer.AddComponent<Animator>();

        gm.comicPanel = Obj("ComicPanel", canvas, active: false);
        GameObject comicPage = Obj("Comic", gm.comicPanel);
        comicPage.AddComponent<Image>();
        comicPage.AddComponent<GAui>();
        ComicScript comic = comicPage.AddComponent<ComicScript>();
        Wire(comicPage.AddComponent<Button>(), comic, "OnClick");
        comic.comicPanel = gm.comicPanel;
        comic.bgImage = Obj("ComicBG", gm.comicPanel);
        comic.text = Txt("ComicTapText", gm.comicPanel, "Tap to continue").gameObject;
        comic.sprComits = new[] { Art("Comic1"), Art("Comic2"), Art("Comic3"), Art("OhnMilkComic"), Art("CoffeeComic") };
    }

    static GameObject Guest(string name, string tag, GameObject prefabs)
    {
        GameObject g = Obj(name, prefabs);
        g.tag = tag;
        CharScript c = g.AddComponent<CharScript>();
        g.AddComponent<SkeletonAnimation>().AnimationName = "1";
        g.AddComponent<MeshRenderer>();
        g.AddComponent<AudioSource>();
        // Off until SetChair finds the table clear.
        Box(g, 1.6f, 2.5f).enabled = false;
        c.hearts = Objs("Heart", g, 3);
        c.msgBox = Obj("MsgBox", g, 0, 2);
        c.menuFood = Obj("MenuFood", c.msgBox);
        c.orderImg = Foods.Take(12).Select(f => Obj("Order" + f, c.menuFood)).ToArray();
        c.menuCoffee = Obj("MenuCoffee", c.msgBox);
        c.coffeeImage = Obj("CoffeeOrder", c.menuCoffee);
        c.coffeeImage.AddComponent<SpriteRenderer>();
        c.thinkingDots = Objs("Dot", c.msgBox, 3, false);
        c.bowlHighlight = Obj("Highlight", g);
        c.foodPos1 = Obj("FoodPos1", g, 0, -2);
        c.foodPos2 = Obj("FoodPos2", g, 1, -2);
        c.wrongImg = Obj("Wrong", g, active: false);
        c.angryImage = Obj("Angry", g, active: false);
        c.moneyImage = Obj("Money", g, active: false);
        return g;
    }

    static GameObject Reward(string name, bool isHeart, GameObject prefabs)
    {
        GameObject r = Obj(name, prefabs, ui: true);
        Sounds(r, isHeart ? "HeartSound" : "CoinSound");
        MoveItems m = r.AddComponent<MoveItems>();
        m.isHeart = isHeart;
        m.valueText = Txt("Value", r);
        return r;
    }

    /// <summary>Reads src/LevelData.json, shipped in the game's assembly; guests are named by prefab.</summary>
    static LevelData LoadLevels(Dictionary<string, GameObject> cast)
    {
        using Stream json = typeof(LevelData).Assembly.GetManifestResourceStream("LevelData.json");
        JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        options.Converters.Add(new PrefabByName(cast));
        return JsonSerializer.Deserialize<LevelData>(json, options);
    }

    class PrefabByName : JsonConverter<GameObject>
    {
        readonly Dictionary<string, GameObject> prefabs;
        public PrefabByName(Dictionary<string, GameObject> prefabs) { this.prefabs = prefabs; }
        public override GameObject Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => prefabs[reader.GetString()];
        public override void Write(Utf8JsonWriter writer, GameObject value, JsonSerializerOptions options) => writer.WriteStringValue(value.name);
    }
}
