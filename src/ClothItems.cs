/*
 * Holds the chainsaw and horse prefabs that the shop shows by index.
 */
using UnityEngine;

public class ClothItems : ScriptableObject
{
    public GameObject[] ChainSawModels;
    public GameObject[] HorseModels;
}
