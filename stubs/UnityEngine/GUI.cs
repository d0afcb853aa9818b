// Stand-in for Unity's immediate-mode GUI (debug overlays): holds its settings; nothing is drawn, so buttons are never pressed.
namespace UnityEngine
{
    public static class GUI
    {
    }
}
