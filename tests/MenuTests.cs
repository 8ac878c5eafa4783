/*
 * Checks MenuScript with xUnit through MenuScene.Load and the stub engine. Every static field of
 * both assemblies is captured once, before any test runs; xUnit builds a new instance per test,
 * whose constructor points the save folder at a new temporary directory and restores those
 * statics. NewRun, called again inside a test, acts as a relaunch: caches are dropped, so only
 * what reached the files survives. Wait drives frames at 60 per second.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using ControlFreak2;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SaveSystem;
using Object = UnityEngine.Object;

// Each test is a new player's first launch, the menu loaded as example/ loads it.
public class MenuTests
{
    // Every static of the game, the engine and the scene before anything runs.
    static readonly (FieldInfo Field, object Value)[] Start = typeof(MenuScript).Assembly.GetTypes().Concat(typeof(MenuScene).Assembly.GetTypes())
        .Where(t => !t.Name.Contains('<'))
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

    public MenuTests()
    {
        // On Linux .NET reads ApplicationData from XDG_CONFIG_HOME, so persistentDataPath, with
        // prefs.json and save.json, starts empty for each test.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        NewRun();
    }

    // A new launch on the same device: statics back to their start, as Unity's domain reload does
    // (the collections they start with are empty, but for arrays).
    static void NewRun()
    {
        // Arrays are cloned so changes to them don't carry over; lists and dictionaries come back
        // new and empty, clearing GameObject.scene, Resources, coroutines and MenuScene.Inspector;
        // the caches of PlayerPrefs and SaveSystem go back to null, so the next read loads the
        // file.
        foreach (var (field, value) in Start)
            field.SetValue(null, value is Array array ? array.Clone() : value is ICollection ? Activator.CreateInstance(field.FieldType) : value);
    }

    static void Wait(float seconds)
    {
        // Wait(1) runs 60 frames and Wait(3) 180, each adding 1/60 to Time.time.
        for (int i = 0; i < seconds * 60; i++) EngineHost.Frame(1 / 60f);
    }

    static string[] Shown(Transform parent) => parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
    static string[] Dress(GameObject character) => Shown(character.transform.Find("Hats")).Concat(Shown(character.transform.Find("Skins"))).ToArray();

    /// <summary>
    /// Root objects made from panel prefabs, inactive ones too unless false is passed; comparing
    /// both views tells a hidden panel from an extra copy.
    /// </summary>
    static string[] Panels(bool includeInactive = true) =>
        Object.FindObjectsOfType<Transform>(includeInactive).Where(t => !t.parent && t.name.EndsWith("Panel(Clone)")).Select(t => t.name).ToArray();

    static T Field<T>(MenuScript menu, string name) =>
        (T)typeof(MenuScript).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);

    [Fact]
    public void OpeningShowsMainAndLeavesTheLastGame()
    {
        // Locked, hidden and connected, as after a game; the load is expected to unlock and show
        // the cursor, disconnect, keep the screen awake and open one DisconnectedPanel.
        CFCursor.lockState = CursorLockMode.Locked;
        CFCursor.visible = false;
        PhotonNetwork.connected = MenuScript.Disconnected = true;
        SetInt("Character", 4);
        var menu = MenuScene.Load();
        Assert.Equal(("| Main |", "MPlayer4(Clone)"), (menu.MenuName.text, menu.CurrentCharacter.name));
        Assert.Equal(new[] { "Main" }, Shown(menu.transform));
        Assert.Equal((true, true, false), (menu.InstagramAlert.activeSelf, menu.RewardAlert.activeSelf, PhotonNetwork.connected));
        Assert.Equal((CursorLockMode.None, true, SleepTimeout.NeverSleep), (CFCursor.lockState, CFCursor.visible, Screen.sleepTimeout));
        Assert.Equal(new[] { "DisconnectedPanel(Clone)" }, Panels());
        menu.ShowMenu("Options");
        PlayerPrefs.SetInt("DailyRewardOpened", 0);
        // A second load in the same run, with DailyRewardOpened cleared, is expected to show
        // neither alert and open no panel.
        menu = MenuScene.Load();
        Assert.False(menu.InstagramAlert.activeSelf || menu.RewardAlert.activeSelf);
        Assert.Empty(Panels());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FirstLaunchSeedsHatsAndWeaponsWhereNoneAreSaved(bool saved)
    {
        if (saved)
        {
            SetInt("Hat3", 9);
            PlayerPrefs.SetInt("inventory0", 5);
        }
        MenuScene.Load();
        // Hats are seeded key by key, as Hat4 still gets 5 beside a saved Hat3, while a saved
        // inventory0 leaves inventory5 at 0.
        Assert.Equal((saved ? 9 : 4, 5), (GetInt("Hat3"), GetInt("Hat4")));
        Assert.Equal((saved ? 5 : 73, saved ? 0 : 21), (PlayerPrefs.GetInt("inventory0"), PlayerPrefs.GetInt("inventory5")));
        Assert.Equal(DateTime.Today.ToString("O"), GetString("StartTime", null));
    }

    /// <summary>
    /// Memory in MB sets the level with exclusive bounds: 2701 gives 5, 2700 gives 4. Levels 1 and
    /// 0 lower the height: a native 1080 becomes 756 and 648, a native 400 becomes 320 at both.
    /// Only level 0 raises the low-memory popup.
    /// </summary>
    [Theory]
    [InlineData(2701, 1080, 5, 1080, false)]
    [InlineData(2700, 1080, 4, 1080, false)]
    [InlineData(2300, 1080, 3, 1080, false)]
    [InlineData(2000, 1080, 2, 1080, false)]
    [InlineData(1350, 1080, 1, 756, false)]
    [InlineData(1350, 400, 1, 320, false)]
    [InlineData(1000, 1080, 0, 648, true)]
    [InlineData(1000, 400, 0, 320, true)]
    public void FirstLaunchSetsQualityFromMemoryAndEveryLoadKeepsTheResolution(int memory, int nativeHeight, int level, int height, bool popup)
    {
        SystemInfo.systemMemorySize = memory;
        Screen.currentResolution = new Resolution { width = 1920, height = nativeHeight };
        MenuScene.Load();
        Assert.Equal(popup, Object.FindObjectsOfType<ErrorPopUp>().Any(p => p.message.StartsWith("Not Enough Ram!")));
        MenuScene.Load();
        // NewRun puts Screen.height back to 1080, so the height checked is set again by the last
        // load, while the level must come from PlayerPrefs on disk.
        NewRun();
        MenuScene.Load();
        Assert.Equal((level, height), (QualitySettings.GetQualityLevel(), Screen.height));
    }

    [Fact]
    public void ADeviceThatLaunchedBeforeGoesUpOneQualityLevelOnce()
    {
        // StartTime and FirstStart mark an earlier launch; two loads from level 2 must end at 3,
        // not 4.
        SetString("StartTime", DateTime.Today.ToString("O"));
        SetInt("FirstStart", 1);
        QualitySettings.SetQualityLevel(2, true);
        MenuScene.Load();
        MenuScene.Load();
        Assert.Equal(3, QualitySettings.GetQualityLevel());
    }

    /// <summary>
    /// StartTime is shifted by the given hours and debugTime goes in through Inspector. A day
    /// passes at -30, -47, +30 or with debugTime 48, not at -23, and counts once, since -47 still
    /// gives 1. A step clears Share and sets StartTime to today; Daily at 11 steps to 12 without an
    /// alert.
    /// </summary>
    [Theory]
    [InlineData(0, 48, 0, 1, true)]
    [InlineData(-30, 0, 0, 1, true)]
    [InlineData(-47, 0, 0, 1, true)]
    [InlineData(-23, 0, 0, 0, false)]
    [InlineData(30, 0, 0, 1, true)]
    [InlineData(-30, 0, 11, 12, false)]
    public void AWholeDayOnTheShiftedClockAddsOneDaily(int hours, int debugTime, int daily, int expected, bool alert)
    {
        var startTime = DateTime.Now.AddHours(hours).ToString("O");
        SetString("StartTime", startTime);
        SetInt("Daily", daily);
        SetInt("Share", 3);
        PlayerPrefs.SetInt("DailyRewardOpened", 0);
        MenuScene.Inspector["debugTime"] = debugTime;
        var menu = MenuScene.Load();
        Assert.Equal((expected, expected > daily ? 0 : 3, alert), (GetInt("Daily"), GetInt("Share"), menu.RewardAlert.activeSelf));
        Assert.Equal(expected > daily ? DateTime.Today.ToString("O") : startTime, GetString("StartTime", null));
    }

    [Fact]
    public void PendingCoinsThenXpAreAddedASecondApart()
    {
        PlayerPrefs.SetInt("showAds", 1);
        SetInt("wam", 100);
        SetInt("wax", 40);
        SetInt("Money", 5);
        var log = new StringWriter();
        // Debug.Log writes to Console, so the ad request UnityAds logs lands here.
        Console.SetOut(log);
        MenuScene.Load();
        // Coins land between 0.9 s and 1.1 s, clearing wam and showAds; XP follows by 2.1 s.
        Wait(0.9f);
        Assert.Equal(5, GetInt("Money"));
        Wait(0.2f);
        Assert.Equal((105, 0, 0, 0), (GetInt("Money"), GetInt("wam"), GetInt("Xp"), PlayerPrefs.GetInt("showAds")));
        Wait(1);
        Assert.Equal((40, 0), (GetInt("Xp"), GetInt("wax")));
        Assert.Single(log.ToString().Split('\n'), line => line.StartsWith("Ad asked for"));
    }

    [Fact]
    public void EveryLoadAfterTheFirstSavesForTheNextRun()
    {
        MenuScene.Load();
        SetInt("Money", 7);
        // Money set after the run's only load is lost here; a second load writes it to the file,
        // so after that it survives.
        NewRun();
        Assert.Equal(0, GetInt("Money"));
        MenuScene.Load();
        SetInt("Money", 7);
        MenuScene.Load();
        NewRun();
        Assert.Equal((7, "none"), (GetInt("Money"), GetString("Missing", "none")));
    }

    [Fact]
    public void ShowMenuShowsOnlyThatPanelWithItsTitle()
    {
        var menu = MenuScene.Load();
        menu.ShowMenu("DailyReward");
        Assert.Equal(("| Daily Reward |", false, 0), (menu.MenuName.text, menu.RewardAlert.activeSelf, PlayerPrefs.GetInt("DailyRewardOpened", 1)));
        Assert.Equal(new[] { "DailyReward" }, Shown(menu.transform));
        menu.ShowMenu("GetMore");
        Assert.Equal((false, false, 1), (menu.InstagramAlert.activeSelf, Field<GameObject>(menu, "logo").activeSelf, PlayerPrefs.GetInt("getmoreopened")));
        menu.ShowMenu("Unknown");
        Assert.Empty(Shown(menu.transform));
        Assert.True(Field<GameObject>(menu, "logo").activeSelf);
    }

    [Fact]
    public void ChangeCharacterSavesItAndShowCharacterPreviews()
    {
        var menu = MenuScene.Load();
        var first = menu.CurrentCharacter;
        // ChangeCharacter destroys the previous copy and saves the choice; ShowCharacter only
        // previews, and -1 returns to the saved one.
        menu.ChangeCharacter(3);
        Assert.False(first);
        menu.ShowCharacter(5);
        Assert.Equal(("MPlayer5(Clone)", 3), (menu.CurrentCharacter.name, GetInt("Character")));
        menu.ShowCharacter(-1);
        Assert.Equal("MPlayer3(Clone)", menu.CurrentCharacter.name);
    }

    [Fact]
    public void HatsAndSkinsShowOnTheCharacterShown()
    {
        var menu = MenuScene.Load();
        menu.ChangeCharacter(2);
        SetInt("Skin2", 3);
        menu.ShowHat(6);
        menu.ShowSkin(1);
        Assert.Equal(new[] { "Hats6", "Skins1" }, Dress(menu.CurrentCharacter));
        // -1 returns to the saved choices; Skins3 follows from Skin2 being 3 for character 2.
        menu.ShowHat(-1);
        menu.ShowSkin(-1);
        Assert.Equal(new[] { "Hats3", "Skins3" }, Dress(menu.CurrentCharacter));
    }

    [Fact]
    public void ShopSetsOrPreviewsItemsOfTheCurrentType()
    {
        var menu = MenuScene.Load();
        var itemShowPos = Field<Transform>(menu, "ItemShowPos");
        menu.CurrentShopType = MenuScript.ShopType.Hat;
        menu.SetShopItem(5);
        Assert.Equal(("Hats5", 5), (Dress(menu.CurrentCharacter)[0], GetInt("Hat0")));
        menu.CurrentShopType = MenuScript.ShopType.ChainSaw;
        menu.ShowShopItem(1);
        // Child 0 of ItemShowPos is ChainSawSlot; the preview is a clone on its near mesh with
        // LodScript off, saves nothing, spins and hides the character.
        var saw = itemShowPos.GetChild(0).GetChild(0);
        Assert.Equal(("ChainSaw1(Clone)", "ChainSaw1Near", false), (saw.name, saw.GetComponent<SkinnedMeshRenderer>().sharedMesh.name, saw.GetComponent<LodScript>().enabled));
        Assert.Equal((false, true, true, false), (HasKey("ChainS"), itemShowPos.gameObject.activeSelf, itemShowPos.GetComponent<Animator>().enabled, menu.CurrentCharacter.activeSelf));
        menu.CurrentShopType = MenuScript.ShopType.Horse;
        // Setting a horse saves HorseSkin, empties the chainsaw slot and stops the spin.
        menu.SetShopItem(1);
        Assert.Equal((1, 0, false), (GetInt("HorseSkin"), itemShowPos.GetChild(0).childCount, itemShowPos.GetComponent<Animator>().enabled));
        Assert.Equal("Horse1Near", itemShowPos.GetChild(1).GetChild(0).GetComponent<MeshFilter>().sharedMesh.name);
        menu.HideShopItem();
        menu.CurrentShopType = MenuScript.ShopType.Skins;
        Assert.Equal((true, false, "Skinav0_"), (menu.CurrentCharacter.activeSelf, itemShowPos.gameObject.activeSelf, menu.AvailablePrefName));
    }

    [Fact]
    public void AnEmotePlaysThroughAnOverrideUntilItEnds()
    {
        var menu = MenuScene.Load();
        var animator = menu.CurrentCharacter.GetComponent<Animator>();
        var controller = animator.runtimeAnimatorController;
        // E_Dance replaces clip 1; the next emote swaps in E_Wave, whose 1 s length ends between
        // 0.5 s and 1.5 s later, when the shared controller comes back.
        menu.ShowAnimation(1);
        Assert.Equal("E_Dance", animator.runtimeAnimatorController.animationClips[1].name);
        Wait(1);
        menu.ShowAnimation(0);
        Assert.Equal("E_Wave", animator.runtimeAnimatorController.animationClips[1].name);
        Wait(0.5f);
        Assert.NotSame(controller, animator.runtimeAnimatorController);
        Wait(1);
        Assert.Same(controller, animator.runtimeAnimatorController);
    }

    [Fact]
    public void APushSpinsTheCharacterWhichEasesBackToTheOrigin()
    {
        var menu = MenuScene.Load();
        var character = menu.CurrentCharacter.transform;
        // A push of 30 decays to near 0 within 3 s, leaving the character about half a turn round
        // and z eased from 2 to 0; during an emote z stays where it is put.
        menu.addRotation = 30;
        Wait(3);
        Assert.InRange(menu.addRotation, 0, 0.01f);
        Assert.InRange(character.rotation.eulerAngles.y, 170, 190);
        Assert.InRange(character.position.z, 0, 0.01f);
        menu.ShowAnimation(0);
        character.position = new Vector3(0, 0, 2);
        Wait(0.1f);
        Assert.Equal(2, character.position.z);
    }

    /// <summary>
    /// Modes 5 and 6 load Lobby, AutoConnect ending true only for 5; 7 and 8 stay in Menu; 4 opens
    /// a new LoadMapPanel on each Play; mode 1 with a bread infection flag shows one
    /// BreadInfectionPanel again, and plain mode 1 loads Loading offline.
    /// </summary>
    [Theory]
    [InlineData(5, null, "Lobby", new string[0])]
    [InlineData(6, null, "Lobby", new string[0])]
    [InlineData(7, null, "Menu", new string[0])]
    [InlineData(8, null, "Menu", new string[0])]
    [InlineData(4, null, "Menu", new[] { "LoadMapPanel(Clone)", "LoadMapPanel(Clone)" })]
    [InlineData(1, "Breadinfection", "Menu", new[] { "BreadInfectionPanel(Clone)" })]
    [InlineData(1, "BreadinfectionParty", "Menu", new[] { "BreadInfectionPanel(Clone)" })]
    [InlineData(1, null, "Loading", new string[0])]
    public void PlayGoesWhereTheModeSays(int mode, string breadInfection, string scene, string[] panels)
    {
        PlayerPrefs.SetInt("Mode", mode);
        if (breadInfection != null) typeof(GameModes).GetField(breadInfection).SetValue(null, true);
        LobbyNetwork.AutoConnect = mode == 6;
        var menu = MenuScene.Load();
        menu.Play();
        // Hides what the first Play opened, so the second Play shows whether it copies a panel or
        // reshows it.
        foreach (var panel in Object.FindObjectsOfType<Transform>()) if (panel.name.EndsWith("Panel(Clone)")) panel.gameObject.SetActive(false);
        menu.Play();
        Assert.Equal((scene, mode == 5, scene == "Loading"), (SceneManager.GetActiveScene().name, LobbyNetwork.AutoConnect, PhotonNetwork.offlineMode));
        Assert.Equal(panels, Panels());
        Assert.Equal(panels.Distinct(), Panels(false));
    }

    [Fact]
    public void HudLayoutToolLoadsItsScene()
    {
        MenuScene.Load().GoToHudLayoutTool();
        Assert.Equal("hudlayoutTool", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ChangeItemRecordsTheIndexForTheNextScreen()
    {
        MenuScene.Load().ChangeItem(3);
        Assert.Equal(3, MenuScript.ChangeItemIndex);
    }
}
