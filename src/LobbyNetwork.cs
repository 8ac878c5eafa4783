using UnityEngine;

public class LobbyNetwork : MonoBehaviour
{
    // Read by the Lobby scene: whether it joins a room by itself.
    public static bool AutoConnect;
}
