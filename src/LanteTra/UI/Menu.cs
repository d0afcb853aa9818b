using System;
using DB.GUI.Garage;

namespace LanteTra.UI
{
    /// <summary>
    /// A garage toolkit that covers the scene: a dark background under its container, faded in on
    /// activation and out on deactivation (the callbacks run when the fade ends).
    /// </summary>
    public class Menu : Toolkit
    {
        public const float fadeTime = 0.2f;

        public readonly Environment environment;
        public readonly TexturedRect background;

        public Menu(Environment environment)
        {
            this.environment = environment;
            background = new TexturedRect()
                .Style("width:100%;height:100%;z-index:-10;color:#000b;")
                .AppendTo(container) as TexturedRect;
            container.Hide();
        }

        public override bool StopRendering()
        {
            return true;
        }

        public override void Activation(Action onComplited)
        {
            base.Activation(onComplited);
            container.StopAnimation().FadeIn(fadeTime, onComplited);
        }

        public override void Deactivation(Action onComplited)
        {
            // The container stays shown while it fades; Toolkit's Deactivation hides it at the end.
            container.StopAnimation().FadeOut(fadeTime, () =>
            {
                base.Deactivation(null);
                if (onComplited != null)
                    onComplited();
            });
        }

        public override void Remove()
        {
            if (removed)
                return;
            base.Remove();
        }
    }
}
