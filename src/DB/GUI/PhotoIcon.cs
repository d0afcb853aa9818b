/*
 * Shows a photo icon near the right edge of the screen; tapping it pushes the photo studio
 * environment, using the current environment's camera. The icon stays hidden until the
 * rouletteAvailable progress flag is set, either at construction or through a later
 * progress-change event. Enable and Disable slide it in and out only after that flag has been
 * seen.
 */
using DB.Environments.PhotoStudio;
using LanteTra;
using LanteTra.UI;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI
{
    public class PhotoIcon : Rect
    {
        TexturedRect iconRect;       
        Atlas        garageAtlas;
        TexturedRect chestRect;

        bool rouletteAvailable;
        
        public PhotoIcon()
        {
            name = "Photo";
            
            Style("width:0.1894sh;height:0.19sh;top:0.64sh;right:0.0302sh;")
                .AppendToRoot();
            
            iconRect = new TexturedRect()
                      .Style("center:0px;top:0.0sh;")
                      .AppendTo(this) as TexturedRect;
            
            iconRect.SetSprite(Atlas.Get("garage")["photoIcon"], SpriteSetMode.textureAndSize);
            
            onTap += TapAction;

            if (!Progress.GameProgress.GetFlag(Progress.ProgressFlag.rouletteAvailable))
            {
                // Listens for the flag only when it is not yet set at construction.
                Events.Manager.onProgressChanged += ProgressFlagChanged;
                Hide();
            }
            else
            {
                rouletteAvailable = true;
            }
        }

        private void ProgressFlagChanged(Events.Common_ProgressChanged evnt)
        {
            if (evnt.flag == Progress.ProgressFlag.rouletteAvailable)
            {
                Show();
                rouletteAvailable = true;
            }
        }

        void TapAction(Element pSender, Event pEvent)
        {
            Environment.PushEnvironment(new StudioEnvironment(owner.environment.GetCamera()));
        }

        public void Enable()
        {
            if (!rouletteAvailable)
            {
                return;
            }
            
            Show();
            // Slides back to right 0.0302sh, the same offset as the initial style.
            Animate(0.3f, CurvesPrefab.smoothStartMiddle
                  , new Animations.Right(0.0302f));
        }

        public void Disable()
        {
            if (!rouletteAvailable)
            {
                return;
            }
            
            // Slides to right -0.21sh, more than the icon's 0.1894sh width beyond the edge, and
            // hides it once the animation finishes.
            Animate(0.3f, CurvesPrefab.smoothStartMiddle,() =>
                                                         {
                                                             Hide();
                                                         }
                  , new Animations.Right(-0.21f));
        }
    }
}
