// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn, so no button is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
