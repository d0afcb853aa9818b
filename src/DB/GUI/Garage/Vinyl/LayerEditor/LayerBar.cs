/*
 * Builds the bottom toolbar of the vinyl layer editor: a preview slot in the middle, colour and
 * morphing tiles on the left, and scale, rotation, flip and symmetry tiles on the right. SetLayer
 * binds a Layer, enables or disables tiles from its prefab and shows its current flip and symmetry
 * icons. Every tile action reads targetLayer, so SetLayer has to run before any tile is tapped.
 * The colour and morphing tiles open ColorPicker or MorphingSelector popups, whose changes are
 * written to the layer and followed by owner.ComplitedBuild. The mode tiles open a TilePanel,
 * whose chosen index is cast to the matching enum and also indexes the sprite arrays.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.SceneTree;
using DB.Spheres.Slides;
using DB.Cars;
// using DB.Environments.World; (no such namespace in this version)
using DB.Environments;
using DB.Cars.Aero;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	public class LayerBar : Rect
    {
        Element buttonHolder;
        LayerPreview layerPreview;

        /// <summary>
        /// Icon names for each mode, in enum order. The index a TilePanel returns is cast to
        /// ScaleMethod, RotationMethod, FlipMode or SymmetryMode and also picks the icon here, so
        /// reordering an array changes which mode is applied.
        /// </summary>
        readonly string[] scaleModeSprites, rotationModeSprites, flipModeSprites, symmetrySprites;

        readonly Atlas atlas;

        Tile_Color mainColorTile;
        Tile_Color addColorTile;
        Tile_TextIcon morphingTile;
        Tile_TextIcon scaleTile;
        Tile_TextIcon rotationTile;
        Tile_TextIcon flipTile;
        Tile_TextIcon symmetryTile;

        /// <summary>
        /// Layer being edited. It is null until SetLayer is called, and every tile action
        /// dereferences it.
        /// </summary>
        Layer targetLayer;

        public LayerBar(Element parent)
        {
            atlas = Atlas.Get("vinyls");

            Style("width:100%;height:0.1895sh;bottom:0px;")
                .AppendTo(parent);

            buttonHolder = new TexturedRect().Style("width:100%;height:0.1513sh;bottom:0.0171sh;color:#0007;")
                .AppendTo(this);

            scaleModeSprites = new string[]{
                "tools.icon.scale.proportional",
                "tools.icon.scale.vertiacal",
                "tools.icon.scale.horizontal",
                "tools.icon.scale.locked"
            };
            rotationModeSprites = new string[]{
                "tools.icon.rotation.continue",
                "tools.icon.rotation.discret",
                "tools.icon.rotation.locked"
            };
            flipModeSprites = new string[]{
                "tools.icon.mirror.horizontal",
                "tools.icon.mirror.vertical",
                "tools.icon.mirror.off"
            };
            symmetrySprites = new string[]{
                "tools.icon.simmetry.off",
                "tools.icon.simmetry.on"
            };

            // Both the preview and the tiles attach under this bar, which is styled and appended
            // above.
            CreateLayerPreview();
            CreateToolsTiles();
        }

        void CreateLayerPreview()
        {
            layerPreview = new LayerPreview();
            layerPreview.Style("center:0px;bottom:0.0052sh;z-index:20;")
                .AppendTo(this);
        }

        void CreateToolsTiles()
        {
            // left tiles:

            Element leftTiles = new Rect().Style("height:100%;width:0.4407sh;center:-0.3763sh;")
                .AppendTo(buttonHolder);
            // Local lookup of the same atlas name that the field holds.
            Atlas atlas = Atlas.Get("vinyls");

            mainColorTile = new Tile_Color(Localization.GetString("vinyl.gui.color"))
                .SetAction(SelectMainColor)
                .Style("left:0px;middle:0px;")
                .AppendTo(leftTiles) as Tile_Color;

            addColorTile = new Tile_Color(Localization.GetString("vinyl.gui.addColor"))
                .SetAction(SelectAddColor)
                .Style("center:0px;middle:0px;")
                .AppendTo(leftTiles) as Tile_Color;

            morphingTile = new Tile_TextIcon(atlas["tools.icon.morphing"], Localization.GetString("vinyl.gui.moprhing"))
                .SetAction(SelectMorphing)
                .Style("right:0px;middle:0px;")
                .AppendTo(leftTiles) as Tile_TextIcon;

            // right tiles:

            Element rightTiles = new Rect().Style("height:100%;width:0.5460sh;center:0.3815sh;")
                .AppendTo(buttonHolder);

            // The starting icons are the first entries of the scale and rotation arrays. The flip
            // and symmetry icons are replaced in SetLayer.
            scaleTile = new Tile_TextIcon(atlas["tools.icon.scale.proportional"], Localization.GetString("vinyl.gui.scale"))
                .SetAction(SelectScaleMode)
                .Style("left:0px;middle:0px;")
                .AppendTo(rightTiles) as Tile_TextIcon;

            rotationTile = new Tile_TextIcon(atlas["tools.icon.rotation.continue"], Localization.GetString("vinyl.gui.rotation"))
                .SetAction(SelectRotationMode)
                .Style("left:0.14sh;middle:0px;")
                .AppendTo(rightTiles) as Tile_TextIcon;

            flipTile = new Tile_TextIcon(atlas["tools.icon.mirror.off"], Localization.GetString("vinyl.gui.flip"))
                .SetAction(SelectFlip)
                .Style("right:0.14sh;middle:0px;")
                .AppendTo(rightTiles) as Tile_TextIcon;

            symmetryTile = new Tile_TextIcon(atlas["tools.icon.simmetry.off"], Localization.GetString("vinyl.gui.simmetry"))
                .SetAction(SelectSymmetry)
                .Style("right:0px;middle:0px;")
                .AppendTo(rightTiles) as Tile_TextIcon;
        }

        /// <summary>
        /// Opens a picker seeded with the layer's main colour. Each slider move writes the colour,
        /// rebuilds through owner.ComplitedBuild and updates the tile swatch, so changes apply live
        /// with no confirm step.
        /// </summary>
        void SelectMainColor()
        {
            ColorPicker picker = new ColorPicker(targetLayer.mainColor)
                .AppendToRoot() as ColorPicker;
            picker.onColorChanged += (UnityEngine.Color32 nc) =>
            {
                targetLayer.SetMainColor(nc);
                targetLayer.owner.ComplitedBuild();
                mainColorTile.SetTargetColor(nc);
            };
        }

        /// <summary>
        /// Same flow as SelectMainColor, but for the secondary colour.
        /// </summary>
        void SelectAddColor()
        {
            ColorPicker picker = new ColorPicker(targetLayer.addColor)
                .AppendToRoot() as ColorPicker;
            picker.onColorChanged += (UnityEngine.Color32 nc) =>
            {
                targetLayer.SetAddColor(nc);
                targetLayer.owner.ComplitedBuild();
                addColorTile.SetTargetColor(nc);
            };
        }

        /// <summary>
        /// The selector edits targetLayer directly, so the returned reference is not used after
        /// appending.
        /// </summary>
        void SelectMorphing()
        {
            MorphingSelector picker = new MorphingSelector(targetLayer)
                .AppendToRoot() as MorphingSelector;
        }

        /// <summary>
        /// Scale mode is stored in a static on LayerTransformHolder, not on the layer. It therefore
        /// carries over when SetLayer switches layers, and choosing it triggers no rebuild.
        /// </summary>
        void SelectScaleMode()
        {
            var selectedSprites = new TilePanel(scaleModeSprites)
               .SetRootTile(scaleTile);

            selectedSprites.SetAction((int index) =>
            {
                LayerTransformHolder.scaleMode = (ScaleMethod)index;
                scaleTile.SetIcon(atlas[scaleModeSprites[index]]);
            });
        }

        /// <summary>
        /// Same as SelectScaleMode, for rotation: the mode is shared state, not per layer.
        /// </summary>
        void SelectRotationMode()
        {
            var selectedSprites = new TilePanel(rotationModeSprites)
               .SetRootTile(rotationTile);

            selectedSprites.SetAction((int index) =>
            {
                LayerTransformHolder.rotationMode = (RotationMethod)index;
                rotationTile.SetIcon(atlas[rotationModeSprites[index]]);
            });
        }

        /// <summary>
        /// Flip is stored on the layer, so the layer is rebuilt after the flip is set.
        /// </summary>
        void SelectFlip()
        {
            var selectedSprites = new TilePanel(flipModeSprites)
               .SetRootTile(flipTile);

            selectedSprites.SetAction((int index) =>
            {
                flipTile.SetIcon(atlas[flipModeSprites[index]]);
                targetLayer.SetFlip((FlipMode)index);
                targetLayer.owner.ComplitedBuild();
            });
        }

        /// <summary>
        /// Same flow as SelectFlip, for symmetry.
        /// </summary>
        void SelectSymmetry()
        {
            var selectedSprites = new TilePanel(symmetrySprites)
               .SetRootTile(symmetryTile);

            selectedSprites.SetAction((int index) =>
            {
                symmetryTile.SetIcon(atlas[symmetrySprites[index]]);
                targetLayer.SetSymmetry((SymmetryMode)index);
                targetLayer.owner.ComplitedBuild();
            });
        }

        /// <summary>
        /// Binds a layer and syncs the tiles to it. Colour tiles follow prefab.blending: single
        /// colour enables only the main tile, double colour enables both, and colored disables
        /// both. Any other value leaves the tiles as they were.
        /// </summary>
        public void SetLayer(Layer targetLayer)
        {
            this.targetLayer = targetLayer;
            layerPreview.SetLayer(targetLayer);

            LayerPrefab prefab = targetLayer.prefab;

            switch (prefab.blending)
            {
                case LayerBlending.singleColor:
                    // Set the swatch before Enable, because Enable does not restore a swatch that
                    // Disable greyed out.
                    mainColorTile.SetTargetColor(targetLayer.mainColor).Enable();
                    addColorTile.Disable();
                    break;
                case LayerBlending.doubleColor:
                    mainColorTile.SetTargetColor(targetLayer.mainColor).Enable();
                    addColorTile.SetTargetColor(targetLayer.addColor).Enable();
                    break;
                case LayerBlending.colored:
                    mainColorTile.Disable();
                    addColorTile.Disable();
                    break;
            }

            if (prefab.morphingAllowed)
            {
                morphingTile.Enable();
            }
            else
            {
                morphingTile.Disable();
            }

            // The flipMode and symmetry values index the sprite arrays directly, so they must stay
            // within 0..2 and 0..1.
            flipTile.SetIcon(atlas[flipModeSprites[(int)this.targetLayer.flipMode]]);
            symmetryTile.SetIcon(atlas[symmetrySprites[(int)this.targetLayer.symmetry]]);
        }
    }
}
