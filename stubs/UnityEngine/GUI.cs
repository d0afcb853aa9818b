// Stand-in for Unity's immediate-mode GUI (debug overlays): the code names the type (an alias in StudioGUI) and calls none of it.
namespace UnityEngine
{
    public static class GUI
    {
    }
}
