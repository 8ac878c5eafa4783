// Stand-in for Photon PUN, the client of the game's server: the connection state the menu reads and
// leaves, and scene loading. The namespaces below are imported by the menu, which calls nothing in them.
public static class PhotonNetwork
{
    public static bool connected;
    public static bool offlineMode;

    public static void Disconnect() => connected = false;
    public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
}

namespace Photon { }
namespace ExitGames.Client.Photon { }
