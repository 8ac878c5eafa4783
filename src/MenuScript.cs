/*
 * Runs the main menu scene. Awake does launch-time setup: it seeds default hats and starting
 * weapons, checks whether a day has passed, picks quality and resolution from device memory on the
 * first run, and turns on alert badges; it then opens the first submenu and spawns the saved
 * character. UI buttons call ShowMenu to switch the visible child panel, the shop methods to
 * preview or save items by CurrentShopType, and Play to leave for a scene chosen by the saved
 * "Mode". ShowAnimation and OffEmojiWait share RealController, aoc and offEmojiCoroutine; a
 * non-null RealController means an emoji is playing, and while it is set Update does not pull the
 * character back to the origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon;
using DG.Tweening;
using ExitGames.Client.Photon;
using Random = UnityEngine.Random;
using UnityEngine.Advertisements;
using System.Globalization;

public class MenuScript : MonoBehaviour
{

    /// <summary>
    /// Static, so the value set by ChangeItem outlives this menu object and any scene load.
    /// </summary>
    public static int ChangeItemIndex;
    public Text MenuName;
    public GameObject[] CharacterPrefabs;
    public GameObject CurrentCharacter;
    AudioSource audioSource;
    /// <summary>
    /// Filled once per process from Screen.currentResolution while still zero, and used to scale
    /// the low-memory resolutions in Awake.
    /// </summary>
    public static int ScreenW;
    public static int ScreenH;
    public GameObject BuyButton;
    public GameObject Donthaveenught;
    /// <summary>
    /// Static handle to the most recent menu instance, assigned in Awake.
    /// </summary>
    public static MenuScript instatiate;
    /// <summary>
    /// Extra hours added to the current time in the daily check; 24 makes the check see a new day.
    /// </summary>
    public int debugTime = 0;
    public GameObject InstagramAlert;
    public GameObject RewardAlert;
    public GameObject FriendAlert;
    [SerializeField] GameObject LoadMapPanel;
    [SerializeField] GameObject DisconnectedPanel;
    /// <summary>
    /// Degrees added to the character's Y rotation each frame; Update decays it toward zero, so a
    /// drag gives a spin that slows down.
    /// </summary>
    public float addRotation;
    [SerializeField] Emojitems emojitems;
    [SerializeField] AnimationClip myclip;
    AnimatorOverrideController aoc;
    RuntimeAnimatorController RealController;
    Coroutine offEmojiCoroutine;
    [SerializeField]
    GameObject logo;
    public string firstMenu = "Main";
    public bool OnFirst = true;


    public void GoToHudLayoutTool()
    {
        SceneManager.LoadScene("hudlayoutTool");
    }
    /// <summary>
    /// Plays emoji clip "E_" + emojitems.names[id] by cloning the character's base controller into
    /// an override controller. It swaps the clip at aoc.animationClips[1] for the loaded clip, so
    /// it relies on that slot's position in the base controller. It then fires the "Emoji" trigger
    /// and starts OffEmojiWait to restore the base controller later.
    /// </summary>
    public void ShowAnimation(int id)
    {
        Animator animator = CurrentCharacter.GetComponent<Animator>();
        // A null RealController means no emoji is running, so the live controller is the base one
        // and is saved. Otherwise the previous override and its watcher are dropped before a new
        // one is built.
        if (!RealController)
        {
            RealController = animator.runtimeAnimatorController;
        }
        else
        {
            Destroy(aoc);
            Resources.UnloadUnusedAssets();
            StopCoroutine(offEmojiCoroutine);

        }
        // Snaps the character to the origin at a fixed facing angle, because Update stops easing
        // the position while RealController is set.
        CurrentCharacter.transform.position = Vector3.zero;
        CurrentCharacter.transform.rotation = Quaternion.Euler(0, 137.5f, 0);

        aoc = new AnimatorOverrideController(RealController);

        myclip = Resources.Load<AnimationClip>("E_" + emojitems.names[id]);
        //key: an existing clip in current controller, value: new clip

        var overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();
        overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(aoc.animationClips[1], myclip));

        aoc.ApplyOverrides(overrides);
        animator.runtimeAnimatorController = aoc;
        offEmojiCoroutine = StartCoroutine(OffEmojiWait(animator, CurrentCharacter));
        animator.SetTrigger("Emoji");

    }
    /// <summary>
    /// Waits 0.2 s so the trigger can reach the "Emoji" state, then polls layer 0 every 0.1 s. When
    /// the state is left, it puts back the base controller and destroys the override. It also stops
    /// if the character has been destroyed.
    /// </summary>
    IEnumerator OffEmojiWait(Animator animator, GameObject character)
    {
        yield return new WaitForSeconds(0.2f);
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (character)
            {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Emoji"))
                {
                    character.GetComponent<Animator>().runtimeAnimatorController = RealController;
                    Destroy(aoc);
                    Resources.UnloadUnusedAssets();
                    break;
                }
            }
            else
            {
                break;
            }
        }
        // Clearing RealController lets the next ShowAnimation read a fresh base controller and
        // lets Update resume easing the position.
        RealController = null;
    }
    void Update()
    {


        // Eases toward the origin at rate deltaTime*3 only when no emoji override is active.
        if (!RealController)
            CurrentCharacter.transform.position = Vector3.Lerp(CurrentCharacter.transform.position, Vector3.zero, Time.deltaTime * 3);
        CurrentCharacter.transform.rotation *= Quaternion.Euler(0, addRotation, 0);
        // Example at 60 fps: deltaTime*10 ≈ 0.167, so an addRotation of 10 becomes about 8.33 the
        // next frame.
        addRotation = Mathf.Lerp(addRotation, 0, Time.deltaTime * 10);
    }
    /// <summary>
    /// Static, so it is false after the first Awake in the process; every later menu load saves to
    /// disk instead.
    /// </summary>
    private static bool firstStart = true;
    /// <summary>
    /// Written to PlayerPrefs "inventory0" onward, but only when "inventory0" does not exist.
    /// </summary>
    public static int[] FirstStartWeapons = new int[] { 73, 11, 2, 51, 40, 21 };
    /// <summary>
    /// Default hat for each character index, stored as "Hat"+i only where that key is missing, so
    /// choices already saved are kept.
    /// </summary>
    [SerializeField] int[] startHat = new int[] { 1, 2, 3, 4, 5, 6, 7, 4, 3, 1, 2, 6, 6, 1, 4, 2, 6, 1 };


    // Use this for initialization
    void Awake()
    {

        if (firstStart)
        {
            firstStart = false;
        }
        else
        {
            SaveSystem.SaveToDisk();
        }
        if (PlayerPrefs.GetInt("getmoreopened") == 0)
        {
            InstagramAlert.SetActive(true);
        }
        for (int i = 0; i < startHat.Length; i++)
        {
            if (!SaveSystem.HasKey("Hat" + i))
            {
                SaveSystem.SetInt("Hat" + i, startHat[i]);
            }
        }

        // Today's midnight in round-trip "O" format; it is the first stored start time and the
        // fallback value when reading it.
        string targetTime = System.DateTime.Today.ToString("O");

        // True only if StartTime existed before this Awake; later used to raise quality once on
        // existing installs.
        bool launchedBefore = false;
        if (!SaveSystem.HasKey("StartTime"))
        {
            SaveSystem.SetString("StartTime", targetTime);
        }
        else
        {
            launchedBefore = true;
        }
        if (SaveSystem.HasKey("StartTime"))
        {
            System.DateTime parsedDate;
            Debug.LogError("dfsd: " + SaveSystem.GetString("StartTime", targetTime));

            // If parsing fails, Today is used, so Now minus Today is under 24 hours and no day is
            // counted unless debugTime adds more.
            if (!System.DateTime.TryParseExact(SaveSystem.GetString("StartTime", targetTime),
                "O", System.Globalization.CultureInfo.InvariantCulture,
                DateTimeStyles.None, out parsedDate))
            {
                Debug.LogError("Time Parse Error");
                parsedDate = System.DateTime.Today;
            }
            System.DateTime actualTime = System.DateTime.Now.AddHours(debugTime);

            System.TimeSpan timeDiff = actualTime - parsedDate;
            Debug.Log(" Last claim was " + (long)timeDiff.TotalHours + " hours ago.");
            // Whole days, rounded down, from the absolute hour gap, so a clock moved backwards
            // also counts. Example: stored yesterday's midnight, now 10:00, gives 34 h and day 1;
            // a gap of 23 h gives 0.
            var day = (int)(System.Math.Abs(timeDiff.TotalHours) / 24);
            Debug.LogError("keramia " + day);
            // A new day resets Share, adds one to Daily and resets StartTime to today's midnight,
            // so several missed days still add only one. The reward badge flag is set only while
            // the increased Daily is below 12.
            if (day >= 1)
            {
                SaveSystem.SetInt("Share", 0);
                SaveSystem.SetInt("Daily", SaveSystem.GetInt("Daily") + 1);
                SaveSystem.SetString("StartTime", System.DateTime.Today.ToString("O"));
                if (SaveSystem.GetInt("Daily") < 12)
                {
                    PlayerPrefs.SetInt("DailyRewardOpened", 1);
                }
            }
        }

        instatiate = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ControlFreak2.CFCursor.lockState = CursorLockMode.None;
        ControlFreak2.CFCursor.visible = true;
        // Opens the firstMenu panel and sets the title through ShowMenu.
        if (OnFirst)
            ShowMenu(firstMenu);
        if (!PlayerPrefs.HasKey("inventory" + 0))
        {
            for (int i = 0; i < FirstStartWeapons.Length; i++)
            {
                PlayerPrefs.SetInt("inventory" + i, FirstStartWeapons[i]);
            }
        }


        // Saves the stored character index back and spawns its model as CurrentCharacter.
        ChangeCharacter(SaveSystem.GetInt("Character"));
        // Coming back to the menu from a networked scene drops any live Photon connection.
        if (PhotonNetwork.connected)
        {
            print("photonDisconnect");
            PhotonNetwork.Disconnect();
        }
        if (ScreenW == 0)
        {
            var res = Screen.currentResolution;
            ScreenW = res.width;
            ScreenH = res.height;


        }

        // Runs once per install of this key. When StartTime was already there, quality goes up one
        // level from the current one.
        if (!PlayerPrefs.HasKey("lbCheck"))
        {
            PlayerPrefs.SetInt("lbCheck", 1);
            if (launchedBefore)
            {
                QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() + 1, true);
            }
        }

        // Static flag set from outside; the panel is shown once and the flag cleared.
        if (Disconnected)
        {
            Disconnected = false;
            Instantiate(DisconnectedPanel);
        }
        // First-run quality from system memory in MB: above 2700 gives level 5, above 2300 gives
        // 4, above 2000 gives 3, above 1350 gives 2, above 1000 gives 1.
        if (!SaveSystem.HasKey("FirstStart"))
        {
            SaveSystem.SetInt("FirstStart", 1);
            if (SystemInfo.systemMemorySize > 2700)
            {
                QualitySettings.SetQualityLevel(5, true);
            }
            else if (SystemInfo.systemMemorySize > 2300)
            {
                QualitySettings.SetQualityLevel(4, true);
            }
            else if (SystemInfo.systemMemorySize > 2000)
            {
                QualitySettings.SetQualityLevel(3, true);
            }
            else if (SystemInfo.systemMemorySize > 1350)
            {
                QualitySettings.SetQualityLevel(2, true);
            }
            else if (SystemInfo.systemMemorySize > 1000)
            {
                QualitySettings.SetQualityLevel(1, true);
                // Renders at 70% of the screen size but keeps the height at least 320. Example:
                // ScreenH 400 gives 280, which is below 320, so r becomes 0.8 and the stored size
                // is 320 high.
                float r = .7f;
                if (ScreenH * r < 320)
                {
                    r = 320f / ScreenH;
                }
                PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW * r));
                PlayerPrefs.SetInt("ResH", Mathf.RoundToInt(ScreenH * r));
            }
            else
            {
                // At 1000 MB or less a warning is shown but setup goes on with level 0 and a 60%
                // scale, with the same 320-pixel floor.
                ErrorPopUp.Show("Not Enough Ram!\n Minimum 1000 MB");

                QualitySettings.SetQualityLevel(0, true);
                float r = .6f;
                if (ScreenH * r < 320)
                {
                    r = 320f / ScreenH;
                }
                PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW * r));
                PlayerPrefs.SetInt("ResH", Mathf.RoundToInt(ScreenH * r));
            }
        }
        // The stored resolution is applied on every menu load, not only on the first run.
        if (PlayerPrefs.HasKey("ResW")) {
            Screen.SetResolution(PlayerPrefs.GetInt("ResW"), PlayerPrefs.GetInt("ResH"), Screen.fullScreen);
        }
        StartCoroutine(MoneyAddWait());
        // The default of 1 makes the reward badge show when the key has never been written.
        if (PlayerPrefs.GetInt("DailyRewardOpened", 1) == 1)
        {
            RewardAlert.SetActive(true);
        }
    }
    /// <summary>
    /// After 1 s it shows an ad if "showAds" was set, then credits pending money "wam"; after
    /// another second it credits pending XP "wax". Each key is zeroed after crediting so the amount
    /// is added only once.
    /// </summary>
    IEnumerator MoneyAddWait()
    {
        yield return new WaitForSeconds(1);
        if (PlayerPrefs.GetInt("showAds",0) == 1) {
            PlayerPrefs.SetInt("showAds", 0);
            UnityAds.ShowDefaultAd();
        }
        int willadd = SaveSystem.GetInt("wam");
        if (willadd > 0)
        {
            MoneyPanelScript.AddMoney(willadd);
            SaveSystem.SetInt("wam",0);
        }
        yield return new WaitForSeconds(1);
        willadd = SaveSystem.GetInt("wax");
        if (willadd > 0)
        {
            MoneyPanelScript.AddXp(willadd);
            SaveSystem.SetInt("wax", 0);
        }
    }
    /// <summary>
    /// An id of -1 means the saved hat of the saved character. Nothing happens when no character is
    /// spawned.
    /// </summary>
    public void ShowHat(int id)
    {
        if (id == -1)
        {
            id = SaveSystem.GetInt("Hat" + SaveSystem.GetInt("Character"));
        }

        if (CurrentCharacter)
        {

            CurrentCharacter.GetComponent<SkinManager>().ShowHat(id);
       }
       
    }
    /// <summary>
    /// Same as ShowHat, for the "Skin" key of the saved character.
    /// </summary>
    public void ShowSkin(int id)
    {
        if (id == -1)
        {
            id = SaveSystem.GetInt("Skin" + SaveSystem.GetInt("Character"));
        }
        if (CurrentCharacter)
        {

            CurrentCharacter.GetComponent<SkinManager>().ShowSkin(id);

        }
    }

    [SerializeField] ClothItems clothItems;
    //0:Character 1:Hat 2:ChainSaw 3:Horse 4:Skins
    [System.Serializable]
    public enum ShopType { Character, Hat, ChainSaw, Horse, Skins }
    public ShopType CurrentShopType;
    /// <summary>
    /// Key that holds the chosen id for the current shop tab. Hat and skin keys include the saved
    /// character index, so each character keeps its own choice.
    /// </summary>
    public string SelectedPrefName
    {
        get
        {
            switch (CurrentShopType)
            {
                case ShopType.Character:
                    return "Character";
                case ShopType.Hat:
                    return "Hat" + SaveSystem.GetInt("Character");
                case ShopType.ChainSaw:
                    return "ChainS";
                case ShopType.Horse:
                    return "HorseSkin";
                case ShopType.Skins:
                    return "Skin" + SaveSystem.GetInt("Character");
                default:
                    return string.Empty;

            }
        }
    }
    /// <summary>
    /// Per-tab key stem; only Skins includes the character index, and it ends with an underscore.
    /// </summary>
    public string AvailablePrefName
    {
        get
        {
            switch (CurrentShopType)
            {
                case ShopType.Character:
                    return "char";
                case ShopType.Hat:
                    return "Hatav";
                case ShopType.ChainSaw:
                    return "ChainSav";
                case ShopType.Horse:
                    return "HorseSkinV";
                case ShopType.Skins:
                    return "Skinav" + SaveSystem.GetInt("Character") + "_";
                default:
                    return string.Empty;

            }
        }
    }
    public int selectedID;
    public string selectedproductID;
    public int selectedcost;
    /// <summary>
    /// Saves the id under SelectedPrefName and then shows it. Characters go through
    /// ChangeCharacter, which saves to "Character" itself.
    /// </summary>
    public void SetShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:

                ChangeCharacter(id);
                break;
            case ShopType.Hat:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowHat(id);
                break;
            case ShopType.ChainSaw:
                SaveSystem.SetInt(SelectedPrefName, id);

                ShowShopItem(clothItems.ChainSawModels[id], 0);
                break;
            case ShopType.Horse:
                SaveSystem.SetInt(SelectedPrefName, id);

                ShowShopItem(clothItems.HorseModels[id], 1);
                break;
            case ShopType.Skins:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowSkin(id);
                break;
        }
    }
    /// <summary>
    /// Shows the id for the current tab without saving it.
    /// </summary>
    public void ShowShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:

                ShowCharacter(id);
                break;
            case ShopType.Hat:
                ShowHat(id);
                break;
            case ShopType.ChainSaw:
                ShowShopItem(clothItems.ChainSawModels[id], 0);
                break;
            case ShopType.Horse:

                ShowShopItem(clothItems.HorseModels[id], 1);
                break;
            case ShopType.Skins:
                ShowSkin(id);
                break;
        }
    }
    [SerializeField] Transform ItemShowPos;
    /// <summary>
    /// Parents a copy of pref under child index of ItemShowPos: 0 is used for chainsaws and 1 for
    /// horses. For horses the stand's animator is turned off and its rotation reset. Earlier
    /// previews under every slot are destroyed and the character is hidden.
    /// </summary>
    public void ShowShopItem(GameObject pref, int index)
    {
        if (index == 1)
        {
            ItemShowPos.rotation = Quaternion.identity;
            ItemShowPos.GetComponent<Animator>().enabled = false;

        }
        else
        {
            ItemShowPos.GetComponent<Animator>().enabled = true;

        }
        foreach (Transform item in ItemShowPos)
        {
            if (item.childCount > 0)
                foreach (Transform item2 in item)
                {
                    Destroy(item2.gameObject);
                }
        }
        CurrentCharacter.SetActive(false);
        ItemShowPos.gameObject.SetActive(true);
        var itemObj = Instantiate(pref, ItemShowPos.GetChild(index));
        var lodScript = itemObj.GetComponentInChildren<LodScript>();
        // LodScript is disabled and the first mesh in Lods is forced, so the preview keeps one
        // fixed mesh whatever the camera distance.
        if (lodScript)
        {
            lodScript.enabled = false;
            var smr = lodScript.GetComponent<SkinnedMeshRenderer>();
            if (smr) {
                
                smr.sharedMesh = lodScript.Lods[0];

            } 
            else
            {
                var lodmf = lodScript.GetComponent<MeshFilter>();
                lodmf.sharedMesh = lodScript.Lods[0];
            }
            
        }
    }

    /// <summary>
    /// Undoes ShowShopItem's hiding of the character and closes the item stand.
    /// </summary>
    public void HideShopItem()
    {
        CurrentCharacter.SetActive(true);
        ItemShowPos.gameObject.SetActive(false);

    }
    public void Play()
    {


        // Mode defaults to 1. Mode 5 opens the lobby and connects automatically; mode 6 opens it
        // without connecting; modes 7 and 8 do nothing; mode 4 opens the map panel. The GameModes
        // flags are checked only when the mode is none of these.
        if (PlayerPrefs.GetInt("Mode", 1) == 5)
        {
            PhotonNetwork.offlineMode = false;
            LobbyNetwork.AutoConnect = true;
            SceneManager.LoadScene("Lobby");

        }
        else if (PlayerPrefs.GetInt("Mode", 1) == 6)
        {
            PhotonNetwork.offlineMode = false;
            LobbyNetwork.AutoConnect = false;
            SceneManager.LoadScene("Lobby");
        }
        else if (PlayerPrefs.GetInt("Mode", 1) == 7 || PlayerPrefs.GetInt("Mode", 1) == 8)
        {


        }
        else if (PlayerPrefs.GetInt("Mode", 1) == 4)
        {
            Instantiate(LoadMapPanel);
        }
        else if (GameModes.Breadinfection || GameModes.BreadinfectionParty)
        {
            // The bread infection panel is built once and then reactivated on later presses.
            if (BIPInstance)
            {
                BIPInstance.SetActive(true);
            }
            else
            {
                BIPInstance = Instantiate(BreadInfectionPanel);
            }
            
        }
        else
        {

            // Every other case disconnects and loads the "Loading" scene through Photon in offline
            // mode.
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.LoadLevel("Loading");
        }
    }
    public static bool Disconnected = false;
    public void ChangeItem(int Index)
    {
        ChangeItemIndex = Index;
    }
    /// <summary>
    /// An index of -1 means the saved character. The old model is destroyed and "MPlayer"+Index is
    /// loaded from Resources. Nothing is saved.
    /// </summary>
    public void ShowCharacter(int Index)
    {
        if (Index == -1)
        {
            Index = SaveSystem.GetInt("Character");
        }
        if (CurrentCharacter)
        {
            Destroy(CurrentCharacter);
        }
        CurrentCharacter = Instantiate(Resources.Load<GameObject>("MPlayer" + Index));
    }
    [SerializeField] GameObject BreadInfectionPanel;
    [SerializeField] GameObject BIPInstance;
    /// <summary>
    /// Saves the index first, so the hat and skin keys for the new character are used from now on.
    /// </summary>
    public void ChangeCharacter(int Index)
    {
        SaveSystem.SetInt("Character", Index);
        ShowCharacter(Index);
    }
    public void ShowMenu(string menuName)
    {
        // Opening GetMore or Options clears the Instagram badge for good, since Awake checks
        // "getmoreopened", and hides the logo.
        if (menuName == "GetMore" || menuName == "Options")
        {
            PlayerPrefs.SetInt("getmoreopened", 1);

            InstagramAlert.SetActive(false);
            logo.SetActive(false);
        }
        else
        {
            logo.SetActive(true);
          
        }
        if (menuName == "DailyReward")
        {
            PlayerPrefs.SetInt("DailyRewardOpened", 0);
            RewardAlert.SetActive(false);
        }
        // Puts a space before each uppercase letter. Example: "DailyReward" becomes " Daily
        // Reward" and the title becomes "| Daily Reward |".
        string newMenuName = string.Empty;
        for (int i = 0; i < menuName.Length; i++)
        {
            if (char.IsLetter(menuName[i]) && char.IsUpper(menuName[i]))
            {
                newMenuName += " ";
            }
            newMenuName += menuName[i];
        }
        MenuName.text = "|" + newMenuName + " |";
        // Only the child whose name matches menuName exactly is shown; if none matches, all panels
        // are hidden.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == menuName)
            {
                transform.GetChild(i).gameObject.SetActive(true);

            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
