using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's save beside PlayerPrefs. Values are held in memory, read from the save file the first
/// time they are used, and written back by SaveToDisk.
/// </summary>
public static class SaveSystem
{
    static Dictionary<string, string> values;
    static string FilePath => Path.Combine(Application.persistentDataPath, "save.json");
    static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

    public static bool HasKey(string key) => Values.ContainsKey(key);
    public static int GetInt(string key) => Values.TryGetValue(key, out var value) ? int.Parse(value) : 0;
    public static void SetInt(string key, int value) => Values[key] = value.ToString();
    public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;
    public static void SetString(string key, string value) => Values[key] = value;

    public static void SaveToDisk()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }
}
