/*
 * Defines the square tiles used by the layer editor toolbar and popups. ToolTile provides the
 * background, the tap action and the disabled look, and subclasses add a caption, an icon or a
 * colour swatch. Disable and Enable are overridden down the chain. Each level greys or restores
 * its own child elements and then calls the base, which handles the tile's own tint, saturation
 * and event blocking.
 */
using System;
using LanteTra.UI;
using UnityEngine;
using DB.Cars.Aero;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	/// <summary>
	/// Панель редактора слоя
	/// </summary>
	public class ToolTile : Panel
    {
        protected readonly Atlas atlas;
        public ToolTile() : base(new ScreenHeight(0.0131f))
        {
            atlas = Atlas.Get("vinyls");

            SetSprite(atlas["tools.back.normal"], 10)
                .Style("width:0.1263sh;height:0.1263sh;");
        }

        /// <summary>
        /// Adds one handler per call, so calling it twice runs both actions on a tap. Returns the
        /// tile for chaining.
        /// </summary>
        public ToolTile SetAction(Action action)
        {
            onTap += (Element s, LanteTra.UI.Event e) =>
            {
                action();
            };
            return this;
        }

        /// <summary>
        /// Desaturates and dims the tile and makes it ignore events, so its action cannot fire.
        /// </summary>
        public virtual ToolTile Disable()
        {
			Render_Correction(RMode_Correction.saturation).saturation = 0;
            color = new Color(0.65f, 0.65f, 0.65f);
            IgnoreEvents(true);
            return this;
        }
        /// <summary>
        /// Switches the saturation correction off and restores full colour and input.
        /// </summary>
        public virtual ToolTile Enable()
        {
			Render_Correction(RMode_Correction.disabled);
            color = Color.white;
            IgnoreEvents(false);
            return this;
        }
    }

    public class Tile_TextTool : ToolTile
    {
        readonly Label textLabel;

        public Tile_TextTool(string text) : base()
        {
            textLabel = new Label(new ScreenHeight(0.03f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .SetText(text)
                .SDF_SetThreshold(0.185f, 0.5f)
				.Style("width:100%;height:0.044sh;bottom:0px;color:#6b9aad;")
                .AppendTo(this) as Label;
        }

        public override ToolTile Disable()
        {
            // Grey caption while the tile is disabled.
            textLabel.color = new Color(0.4f, 0.4f, 0.4f);
            return base.Disable();
        }

        public override ToolTile Enable()
        {
            // Restores the caption to the colour set in its constructor style.
            textLabel.Style("color:#6b9aad;");
            return base.Enable();
        }
    }

    public class Tile_TextIcon : Tile_TextTool
    {
        readonly TexturedRect icon;
        /// <summary>
        /// The caption from the base sits at the bottom, and the icon is centred slightly above the
        /// middle.
        /// </summary>
        public Tile_TextIcon(AtlasSprite icon, string text) : base(text)
        {
            this.icon = new TexturedRect()
                .SetSprite(icon, SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:-0.019sh;")
                .AppendTo(this) as TexturedRect;
        }
        /// <summary>
        /// Swaps the sprite and resizes the icon to fit it. LayerBar uses this to show the selected
        /// mode.
        /// </summary>
        public void SetIcon(AtlasSprite icon)
        {
			this.icon.SetSprite(icon, SpriteSetMode.textureAndSize);
        }

        public override ToolTile Disable()
        {
            icon.Render_Correction(RMode_Correction.saturation).saturation = 0;
            icon.color = new Color(0.65f, 0.65f, 0.65f);
            return base.Disable();
        }

        public override ToolTile Enable()
        {
            icon.Render_Correction(RMode_Correction.disabled).color = Color.white;
            return base.Enable();
        }
    }

    public class Tile_Color : Tile_TextTool
    {
        UnityEngine.Color32 targetColor;

        readonly Element sampleBolder;
        readonly Element colorSample;

        /// <summary>
        /// A swatch panel with a border panel layered inside it. The atlas inherited from ToolTile
        /// is already set here because the base constructor has run.
        /// </summary>
        public Tile_Color(string text) : base(text)
        {
            colorSample = new Panel(new ScreenHeight(0.0131f))
                .SetSprite(atlas["tools.icon.colors.sample"], 10)
                .Style("width:0.0605sh;height:0.0605sh;center:0px;middle:-0.02sh;")
                .AppendTo(this);

            sampleBolder = new Panel(new ScreenHeight(0.0131f))
                .SetSprite(atlas["tools.icon.colors.border"], 10)
                .Style("width:100%;height:100%;")
                .AppendTo(colorSample) as Panel;
        }

        /// <summary>
        /// Tints the swatch with the colour and returns the tile, so LayerBar can chain Enable.
        /// </summary>
        public Tile_Color SetTargetColor(Color32 targetColor)
        {
            this.targetColor = targetColor;
            colorSample.color = targetColor;
            return this;
        }

        /// <summary>
        /// Greys the swatch. Enable does not restore it, so the colour has to be set again with
        /// SetTargetColor.
        /// </summary>
        public override ToolTile Disable()
        {
            colorSample.color = new Color(0.5f, 0.5f, 0.5f);
            sampleBolder.Render_Correction(RMode_Correction.saturation).saturation = 0;
            return base.Disable();
        }

        public override ToolTile Enable()
        {
            sampleBolder.Render_Correction(RMode_Correction.disabled);
            return base.Enable();
        }
    }

	/// <summary>
	/// Icon-only tile used for the choices in TilePanel.
	/// </summary>
	public class Tile_SingleIcon : ToolTile
	{
		readonly TexturedRect icon;
		public Tile_SingleIcon(AtlasSprite icon) : base()
		{
			this.icon = new TexturedRect()
				.SetSprite(icon, SpriteSetMode.textureAndSize)
				.Style("center:0px;middle:-0.0sh;")
				.AppendTo(this) as TexturedRect;
		}

		public override ToolTile Disable()
		{
			icon.Render_Correction(RMode_Correction.saturation).saturation = 0;
			icon.color = new Color(0.65f, 0.65f, 0.65f);
			return base.Disable();
		}

		public override ToolTile Enable()
		{
			icon.Render_Correction(RMode_Correction.disabled).color = Color.white;
			return base.Enable();
		}
	}
}
