/*
 * A photo-capture button, drawn from the photoStudio atlas and pinned to the right edge and
 * vertical middle of the screen; tapping it asks the studio for a screenshot.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class PhotoCaptureButton : TexturedRect
    {
        private readonly Studio studio;
        private Atlas atlas;
        public PhotoCaptureButton(Studio studio)
        {
            this.studio = studio;
            BaseInits();
            BindEvents();
        }

        private void BaseInits()
        {
            atlas = Atlas.Get("photoStudio");
            // The style places the button 0.05 of screen height from the right edge, vertically
            // centred, and above lower layers with z-index 50.
            SetSprite(atlas["action.takePhoto"], SpriteSetMode.textureAndSize).
                Style("right:0.05sh;middle:0px;z-index:50;").
                AppendToRoot();
        }

        private void BindEvents()
        {
            onTap += PhotoCaptureButton_onTap;
        }

        private void PhotoCaptureButton_onTap(Element pSender, Event pEvent)
        {
            studio.MakeScreenshot();            
        }
    }
}
