/*
 * Pops up a column of icon tiles above a toolbar tile, reports the tapped tile's index through the
 * action given to SetAction, then removes itself. Like the other popups, it appends itself to the
 * root at construction and closes on outside taps or escape. Remove undoes those hooks.
 */
using System;
using System.Collections.Generic;
using LanteTra.UI;
using UnityEngine;
using DB.Environments;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	/// <summary>
	/// Многоопциальная кнопка (панель с выбором)
	/// </summary>
	public class TilePanel : LanteTra.UI.Rect
	{
		Action<int> onToolSelected;
        Element currentRoot;

		public TilePanel(params string[] spriteNames) : base ()
		{
			Style("width:0.1276sh;height:0.65sh;z-index:30;").AppendToRoot();

			Atlas atlas = Atlas.Get("vinyls");

			// Tiles stack upward from the bottom, one per sprite name, so index 0 is the lowest.
			for (int i = 0; i < spriteNames.Length; i++)
			{
				Tile_SingleIcon type = new Tile_SingleIcon(atlas[spriteNames[i]]);
				type.AppendTo(this);
				type.bottom = new ScreenHeight(i * 0.1315f);

				// Per-iteration copy, so each lambda keeps its own index instead of the shared
				// loop variable's final value.
				int index = i;
				type.SetAction(() =>
				{
					// SetAction must be called before any tile can be tapped.
					onToolSelected(index);
					Remove();
				});
			}

			height = new ScreenHeight(spriteNames.Length * 0.1315f);

            BindEvents();
		}

        void PicketFingerDown(Element s, LanteTra.UI.Event evnt)
        {
            evnt.StopPropagation();
        }

        void RootFingerDown(Element s, LanteTra.UI.Event evnt)
        {
            Remove();
        }

        void BindEvents()
        {
            currentRoot = LanteTra.UI.GUI.active.rootNode;

            OnFingerDown(PicketFingerDown);
            currentRoot.OnFingerDown(RootFingerDown);

            OwnerGarage.current.PushEscapeAction(()=>
            {
                Remove();
                return false;
            });
        }

		public void SetAction(Action<int> onToolSelected)
		{
			this.onToolSelected = onToolSelected;
		}

		public TilePanel SetRootTile(ToolTile tile)
		{
			// Places the panel a fixed height above the screen bottom, aligned to the tile's x
			// position.
			bottom = new ScreenHeight(0.1671f);
			left = new Unit(tile.v2Position.x);
			return this;
		}

        public override void Remove()
        {
            base.Remove();
            currentRoot.OnFingerDown_Remove(RootFingerDown);
            OwnerGarage.current.PopEscapeAction();
        }
    }
}
