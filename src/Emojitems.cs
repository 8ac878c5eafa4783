using UnityEngine;

public class Emojitems : ScriptableObject
{
    // An emote's clip is loaded from Resources as "E_" plus its name.
    public string[] names;
}
