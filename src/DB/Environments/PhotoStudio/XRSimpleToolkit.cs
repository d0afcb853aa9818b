/*
 * Runs the toolkit for the simple AR studio. It shows the capture button at once and shows a
 * localised warning that fades in, then fades out after 4.5 seconds. Each car the studio binds
 * pushes a car-control tab.
 */
using DB.GUI;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Animations = LanteTra.UI.Animations;

namespace DB.Environments.PhotoStudio
{
    public class XRSimpleToolkit : StudioToolkit
    {
        public readonly AR_Simple_Studio arStudio;

        public XRSimpleToolkit(AR_Simple_Studio arStudio) : base(arStudio)
        {
            this.arStudio = arStudio;            
            CreateGUI();
            BindEvents();
        }

        private void CreateGUI()
        {
            capturePhotoButton.Show();
            CreateWarningHolder();
        }

        private void CreateWarningHolder()
        {
            // The box starts fully transparent. Below, it is animated to 30% black over 0.3 s,
            // while the label is animated to opaque white.
            var varningHolder = new TexturedRect().Style("height:0.165sh;width:1.05sh;center:0px;top:0.15sh;color:#0000;pixel-correction:0.03#sh;").AppendTo(this);
            var varning = new Label(new ScreenHeight(0.04f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).
                SetText(Localization.GetString("xrkitNotSoppurted.text")).
                Style("width:100%;height:100%;").AppendTo(varningHolder);

            varningHolder.Animate(0.3f, new Animations.Color(new Color(0,0,0,0.3f)));
            varning.Animate(0.3f, new Animations.Color(new Color(1, 1, 1, 1)));

            // After 4.5 s, the warning box and its label fade out together over 0.3 s.
            new Timer(4.5f, () => {
                varningHolder.FadeOutRecursively(0.3f);
            }, "XR Waring Fadeout");
        }

        private void BindEvents()
        {
            studio.onCarBinded += CarBinded;            
        }

        /// <summary>
        /// Each bound car pushes its own CarControlTab, with the flag set to true.
        /// </summary>
        private void CarBinded(StudioCarBinding binding)
        {
            bottomMenu.PushTab(new CarControlTab(binding, true));
            capturePhotoButton.Show();
        }

        public override void Remove()
        {
            base.Remove();
        }
    }

}
