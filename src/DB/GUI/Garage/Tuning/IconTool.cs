/*
 * Provides the line drawn between tree icons: a zero-size anchor holding a horizontal stretch
 * sprite that grows along its local x axis.
 */
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Tuning {
    public class ConnectorStratch : StretchHorizontal {
        public ConnectorStratch () : base(new Unit(0.0078f, SUnit.screenHeight)) {
            SetSprite(MenuTuningTree.textureAtlas["connector.stretch"], new Unit(6));
        }

        public override void Crop (StyleRect crop) {
            if (material != null) {
                material.SetVector("_Crop", new Vector4(-crop.left, -crop.top, crop.right, crop.bottom));
            }
        }
    }

    public class Connector : Rect {
        ConnectorStratch connector;

        public readonly int linkSource, linkDest;

        /// <summary>
        /// Ids are stored smaller first, so a link reads the same whichever end declared it.
        /// </summary>
        public Connector (int source, int dest) {
            width = new Unit(0f);
            height = new Unit(0f);

            if (source < dest) {
                linkSource = source;
                linkDest = dest;
            }
            else {
                linkSource = dest;
                linkDest = source;
            }

            // Placed at the anchor's left edge and vertical middle, so the sprite starts at the
            // connector's position and rotating the connector turns the line around its start.
            connector = (new ConnectorStratch())
                .SetOuter(true, null)
                .Style("left:0px;middle:0px;")
                .AppendTo(this) as ConnectorStratch;

            // Lines take no touches, so they do not capture input meant for the tree.
            IgnoreEvents(true);
        }

        public Connector SetConnectorColor (Color color) {
            connector.color = color;
            return this;
        }

        public Connector SetLength (float length) {
            connector.width = new Unit(length);
            return this;
        }
    }
}
