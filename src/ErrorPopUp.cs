/*
 * Shows an error as a new root object holding its message.
 */
using UnityEngine;

public class ErrorPopUp : MonoBehaviour
{
    public string message;

    public static void Show(string message)
    {
        new GameObject("ErrorPopUp").AddComponent<ErrorPopUp>().message = message;
    }
}
