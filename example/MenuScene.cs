/*
 * Rebuilds the menu scene by hand on each call: it clears the last scene, makes 18 character
 * prefabs and the emote clips, the menu's panels, alerts and shop slots, fills MenuScript's fields
 * by reflection and then sends it Awake. Prefabs go into Resources and out of the scene through
 * EngineHost.Asset, so only their copies get frames or are found. Values in Inspector override the
 * defaults built here on every load.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Loads the menu scene as its scene file holds it, art left blank, then calls Awake as Unity does.
/// </summary>
public static class MenuScene
{
    // Fields set as in the Inspector, kept for every later load of the scene.
    public static Dictionary<string, object> Inspector = new Dictionary<string, object>();
    public static string[] Emotes = { "Wave", "Dance", "Laugh" };

    public static MenuScript Load()
    {
        // Destroying each root, inactive ones too, clears its whole tree; assets are outside the
        // scene, so they stay and are replaced by name in Resources below.
        foreach (var transform in Object.FindObjectsOfType<Transform>(true))
            if (!transform.parent) Object.Destroy(transform.gameObject);
        SceneManager.LoadScene("Menu");
        // Shared by all 18 characters; the clip at index 1 matches the Emoji state, so swapping
        // that clip for an emote's sets how long Emoji plays.
        var controller = new RuntimeAnimatorController
        {
            states = new[] { "Idle", "Emoji" },
            animationClips = new[] { new AnimationClip { name = "Idle", length = 2 }, new AnimationClip { name = "EmotePlaceholder", length = 1 } }
        };
        for (int i = 0; i < Emotes.Length; i++)
            Resources.Add("E_" + Emotes[i], new AnimationClip { name = "E_" + Emotes[i], length = 1 + i });
        for (int i = 0; i < 18; i++)
        {
            var player = new GameObject("MPlayer" + i);
            player.transform.position = new Vector3(0, 0, 2);
            player.AddComponent<Animator>().runtimeAnimatorController = controller;
            player.AddComponent<SkinManager>();
            Child(player, "Hats", 8);
            Child(player, "Skins", 4);
            Resources.Add(player.name, EngineHost.Asset(player));
        }

        var menu = new GameObject("Menu").AddComponent<MenuScript>();
        foreach (var panel in new[] { "Main", "DailyReward", "GetMore", "Options", "Shop" })
            Child(menu.gameObject, panel);
        menu.MenuName = new GameObject("MenuName").AddComponent<Text>();
        menu.InstagramAlert = Inactive("GetMoreAlert");
        menu.RewardAlert = Inactive("RewardAlert");
        menu.FriendAlert = Inactive("FriendAlert");
        // Starts hidden; ChainSawSlot becomes child 0 and HorseSlot child 1, the order the tests
        // read.
        var itemShowPos = Inactive("ItemShowPos");
        itemShowPos.AddComponent<Animator>();
        Child(itemShowPos, "ChainSawSlot");
        Child(itemShowPos, "HorseSlot");
        var clothItems = ScriptableObject.CreateInstance<ClothItems>();
        clothItems.ChainSawModels = new[] { Model("ChainSaw0", false), Model("ChainSaw1", true), Model("ChainSaw2", false) };
        clothItems.HorseModels = new[] { Model("Horse0", true), Model("Horse1", false) };
        var emojitems = ScriptableObject.CreateInstance<Emojitems>();
        emojitems.names = Emotes;
        var fields = new Dictionary<string, object>
        {
            ["logo"] = new GameObject("Logo"), ["ItemShowPos"] = itemShowPos.transform, ["clothItems"] = clothItems, ["emojitems"] = emojitems
        };
        foreach (var prefab in new[] { "LoadMapPanel", "DisconnectedPanel", "BreadInfectionPanel" })
            fields[prefab] = EngineHost.Asset(new GameObject(prefab));
        // An Inspector entry replaces the default under the same key or adds another field.
        foreach (var field in Inspector) fields[field.Key] = field.Value;
        foreach (var field in fields)
            typeof(MenuScript).GetField(field.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(menu, field.Value);
        // Sent only after every field is set, so Awake sees them filled; AddComponent above ran no
        // Awake.
        menu.SendMessage("Awake");
        return menu;
    }

    // A child with count children of its own, the first of them shown.
    static GameObject Child(GameObject parent, string name, int count = 0)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        for (int i = 0; i < count; i++)
            Child(child, name + i).SetActive(i == 0);
        return child;
    }

    static GameObject Inactive(string name)
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    // A chainsaw or horse prefab whose LOD has switched to its far mesh.
    static GameObject Model(string name, bool skinned)
    {
        var model = new GameObject(name);
        var lod = model.AddComponent<LodScript>();
        lod.Lods = new[] { new Mesh { name = name + "Near" }, new Mesh { name = name + "Far" } };
        // ChainSaw1 and Horse0 get a SkinnedMeshRenderer and the others a MeshFilter, the two
        // places Program.cs reads a shop item's mesh from.
        if (skinned) model.AddComponent<SkinnedMeshRenderer>().sharedMesh = lod.Lods[1];
        else model.AddComponent<MeshFilter>().sharedMesh = lod.Lods[1];
        // Kept outside the scene, so FindObjectsOfType<LodScript> finds only the shop's copies.
        return EngineHost.Asset(model);
    }
}
