// Plays Unity's part for the menu: loads its scene, runs frames and turns typed lines into clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

var menu = MenuScene.Load();
Console.WriteLine(Describe(menu));
string line;
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so a blank line is skipped and nothing is printed.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        // One 1/60 s frame per step: wait 1.5 runs 90 frames and any positive time at least one; a
        // missing or bad number throws and is reported below.
        if (words[0] == "wait") for (int i = 0; i < float.Parse(words[1], CultureInfo.InvariantCulture) * 60; i++) EngineHost.Frame(1 / 60f);
        else if (words[0] == "reload") menu = MenuScene.Load();
        else Click(menu, words);
    }
    catch (Exception e)
    {
        // Invoke wraps what the called code throws, so the inner message is shown.
        Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
    }
    // Follows every non-blank line, errors included.
    Console.WriteLine(Describe(menu));
}

// "Name args": a public member of the menu, as a button or the Inspector uses it; "Type.Name args":
// a static of another type, as the game's other screens use it. A field or property alone is read.
static void Click(MenuScript menu, string[] words)
{
    int dot = words[0].LastIndexOf('.');
    // Looked up in MenuScript's assembly by full or short name; an unknown type leaves type null
    // and ends in the not-found message.
    var type = dot < 0 ? typeof(MenuScript) : typeof(MenuScript).Assembly.GetTypes().FirstOrDefault(t => t.FullName == words[0][..dot] || t.Name == words[0][..dot]);
    var name = words[0][(dot + 1)..];
    var target = dot < 0 ? menu : null;
    var args = words[1..];
    // Only public members: instance ones of the menu without a dot, statics of the named type with
    // one. A method counts only if its parameter count equals the argument count, so a wrong count
    // reads as a missing name.
    var member = type?.GetMember(name, BindingFlags.Public | (dot < 0 ? BindingFlags.Instance : BindingFlags.Static))
        .FirstOrDefault(m => !(m is MethodInfo method) || method.GetParameters().Length == args.Length);
    if (member is MethodInfo method)
    {
        var result = method.Invoke(target, method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
        if (method.ReturnType != typeof(void)) Console.WriteLine(string.Join(" ", words) + " = " + result);
    }
    else if (member is FieldInfo field && args.Length == 1)
    {
        // Set only with exactly one argument; with none or more, a field is read below.
        field.SetValue(target, Convert(args[0], field.FieldType));
        // Only menu fields are kept, so a reload restores them; statics are not recorded.
        if (target != null) MenuScene.Inspector[name] = field.GetValue(target);
    }
    else if (member != null) Console.WriteLine(string.Join(" ", words) + " = " + ((dynamic)member).GetValue(target));
    else Console.WriteLine("Nothing is named " + words[0]);
}

// Enums parse by member name, case-sensitively; other types use ChangeType with the invariant
// culture, so 0.5 reads the same everywhere.
static object Convert(string text, Type type) =>
    type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

// One line of what the screen shows.
static string Describe(MenuScript menu)
{
    var shown = new List<string> { menu.MenuName.text, "panel " + Names(menu.transform) };
    shown.AddRange(new[] { menu.InstagramAlert, menu.RewardAlert, menu.FriendAlert }.Where(alert => alert.activeSelf).Select(alert => alert.name + " up"));
    var character = menu.CurrentCharacter;
    if (character.activeSelf)
    {
        var controller = character.GetComponent<Animator>().runtimeAnimatorController;
        shown.Add($"{character.name} hat {Names(character.transform.Find("Hats"))} skin {Names(character.transform.Find("Skins"))}"
            + (controller is AnimatorOverrideController ? " playing " + controller.animationClips[1].name : "")
            + $" at {character.transform.position} turned {character.transform.rotation.eulerAngles.y:F1}");
    }
    // Active objects only, so these are the shop's copies; each one's grandparent is ItemShowPos,
    // whose Animator tells spinning from still.
    foreach (var item in Object.FindObjectsOfType<LodScript>())
        shown.Add($"shop {item.name} in {item.transform.parent.name} with {(item.GetComponent<MeshFilter>()?.sharedMesh ?? item.GetComponent<SkinnedMeshRenderer>().sharedMesh).name}"
            + (item.transform.parent.parent.GetComponent<Animator>().enabled ? ", spinning" : ", still"));
    shown.AddRange(Object.FindObjectsOfType<ErrorPopUp>().Select(popup => "popup \"" + popup.message.Replace("\n", " ") + "\""));
    // Active root objects with Panel in their name, such as LoadMapPanel(Clone).
    shown.AddRange(Object.FindObjectsOfType<Transform>().Where(t => !t.parent && t.name.Contains("Panel")).Select(panel => panel.name + " open"));
    shown.Add($"quality {QualitySettings.GetQualityLevel()} at {Screen.width}x{Screen.height}; scene {SceneManager.GetActiveScene().name}");
    return string.Join("; ", shown);
}

static string Names(Transform parent)
{
    var names = string.Join(",", parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
    return names == "" ? "none" : names;
}
