/*
 * Builds a tile for one resource: an outer border, a background, a tinted blot, a count label and
 * an icon that appears only after its texture bundle loads. The count text is formatted once at
 * construction from the resource's current count.
 */
using DB.Environments;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Garage.Storage.Resources
{
    public class ResourceSlot :TexturedRect
    {
        public readonly ResourceID resource;
        private Label resourceCount;

        static AnimationCurve iconAnimation_Middle;
        static AnimationCurve iconAnimation_Center;
        static AnimationCurve iconAnimation_Scale;
        static AnimationCurve iconAnimation_Fade;

        public ResourceSlot(ResourceID resource)
        {
            // The four curves are static and shared by all slots. The null check on the first
            // curve makes the parsing run only once, when the first slot is built.
            if (iconAnimation_Middle == null)
            {
                iconAnimation_Middle = "0:-0.01:0:0;1:-0.1197026:0:0".CurveDeserealize();
                iconAnimation_Center = "0:0:0.01539025:0.01539025;1:0.04:0.08743505:0.08743505".CurveDeserealize();

                iconAnimation_Scale = "0:0.95:0:0;1:0.2:0:0".CurveDeserealize();
                iconAnimation_Fade = "0.4:1:0:0;1:0:-4.14908:-4.14908".CurveDeserealize();
            }

            this.resource = resource;

            Style("width:0.2855sh;height:0.3507sh;color:#0b0b0c;");

            AtlasSprite back = Atlas.Get("shop")["lot.back"];
        
            // The border is outer, ignores events and sits at z-index 50, so it draws over the
            // content without catching input.
            new Border(4.px())
                .SetSprite(Atlas.Get("shop")["lot.border"], 4.px())
                .Style("width:100%;height:100%;pixel-correction:-2;z-index:50;")
                .SetOuter(true)
                .IgnoreEvents(true)
                .AppendTo(this);

            TexturedRect inner = new TexturedRect()
                .SetSprite(back, SpriteSetMode.textureAndSize, 0, 0)
                .Style("width:100%;height:100%;pixel-correction:0,0,0.075,0#sh;")
                .AppendTo(this) as TexturedRect;

            TexturedRect blot = new TexturedRect()
                .SetSprite(Atlas.Get("tuning")["resource.blot"], SpriteSetMode.textureAndSize, 0, 0)
                .Style("middle:0sh;left:-0.05sh;z-index:5;color:#c470ac;")
                .AppendTo(this) as TexturedRect;
            
            // The icon is a child of the inner background and starts hidden, so nothing empty
            // shows while the bundle loads.
            TexturedRect icon = new TexturedRect()
                .Style("center:0px;middle:0.02sh;width:0.19sh;height:0.19sh;z-index:8;")
                .AppendTo(inner).Hide() as TexturedRect;

            this.resourceCount = new Label(0.05f.sh(), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .SDF_Effect_Stroke(Color.black, 0.4f, 0.8f).SDF_SetThreshold(0.1f, 0.5f)
                .SetColorFilling()
                .Style("width:100%;height:0.09sh;z-index:25;bottom:0.0sh;")
                .AppendTo(this) as Label;
            
            resourceCount.SetText( Localization.GetFormatetString("shop.resources.owningCount", Helpers.numberFormat, Resource.GetResource(resource).count), false);

            // The bundle callback can arrive after the slot has been removed; the removed check
            // skips the icon in that case. The texture is looked up as "res_" plus the numeric
            // resource id, for example res_3 for id 3.
            BundleManager.GetBundle("icon_big", bundle =>
            {
                if (removed) return;
                Texture texture = bundle.GetObject<Texture>("res_" + ((int)resource));
                icon.SetTexture(texture);
                icon.Show();
            });
        }
    }
}
