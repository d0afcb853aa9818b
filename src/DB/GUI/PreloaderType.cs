/*
 * Three preloader kinds: game (0), race and autodealer.
 */
namespace DB.GUI
{
    public enum PreloaderType
    {
        game,
        race,
        autodealer
    }
}
