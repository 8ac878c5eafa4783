using UnityEngine;

/// <summary>
/// On each character: its hats are the children of its child "Hats", its skins those of "Skins", in
/// id order. Showing one hides the others of its kind.
/// </summary>
public class SkinManager : MonoBehaviour
{
    public void ShowHat(int id)
    {
        Show(transform.Find("Hats"), id);
    }

    public void ShowSkin(int id)
    {
        Show(transform.Find("Skins"), id);
    }

    void Show(Transform items, int id)
    {
        for (int i = 0; i < items.childCount; i++)
        {
            items.GetChild(i).gameObject.SetActive(i == id);
        }
    }
}
