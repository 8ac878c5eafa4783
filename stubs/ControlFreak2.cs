// Stand-in for ControlFreak2, the touch-input plug-in: only the cursor state the menu sets.
namespace ControlFreak2
{
    public static class CFCursor
    {
        public static UnityEngine.CursorLockMode lockState;
        public static bool visible = true;
    }
}
