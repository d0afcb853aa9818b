/*
 * Top bar appended to the UI root above the studio, with two stretched background sprites and an
 * exit button whose finger-up calls Escape(true) on the current environment.
 */
using LanteTra;
using LanteTra.UI;

namespace DB.Environments.PhotoStudio
{
    public class StudioTopBar : Rect
    {
        public StudioTopBar()
        {
            Style("width:100%;height:0.0657sh;z-index:100;").AppendToRoot();

            Atlas mainAtlas = Atlas.Get("photoStudio");

            Element background = new StretchHorizontal(new ScreenHeight(0.0736f)).SetSprite(mainAtlas["topbar.back.left"], new Unit(56f)).Style("height:100%;width:100%;pixel-correction:0,0.50,0,0#sh;").AppendTo(this);
            Element background2 = new StretchHorizontal(new ScreenHeight(0.0736f)).SetSprite(mainAtlas["topbar.back.right"], new Unit(56f)).Style("height:100%;width:0.52sh;right:0.0px;").AppendTo(this);

            Element exitButton = new TexturedRect().SetSprite(mainAtlas["topbar.button"]).AppendTo(background).OnFingerUp((s,e) =>
            {
                Environment.current.Escape(true);
            });
        }
    }
}
