/*
 * Roulette screen pushed as a garage toolkit. It locks the roulette atlas and loads the big-icon
 * bundle. When the bundle arrives, and only if the toolkit has not been removed meanwhile, it
 * builds the background and a RouletteInterface. Update forwards frames to the interface, and
 * Remove releases the interface, the atlas and the bundle.
 */
using System;
using System.Collections.Generic;
using DB.Events;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Random = System.Random;
using DB.Progress;
using DB.GUI.Garage;
using DB.Progress.Rewards;
using DB.GUI.Controllers;

namespace DB.GUI.Roulette
{
	public class RouletteTK : DB.GUI.Garage.Toolkit
	{
		RouletteInterface interf;
		Atlas rouletteAtlas;

		Element background;

		int seed = 122;

		public RouletteTK()
		{
			rouletteAtlas = Atlas.LockTemporary("texture/gui/atlas/roulette/", "roulette");

			BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big", (description) =>
			{
				if (removed)
					return;

				CreateBackground();
				interf = new RouletteInterface(background);
			});
		}

		/// <summary>
		/// Leaving is refused while the motor is not idle, so a spin cannot be cut off; before the
		/// interface exists, leaving is always allowed.
		/// </summary>
		public override bool TryDeactivate()
		{
			if (interf == null)
				return true;

			return interf.engine.IsIdle();
		}

		void CreateBackground()
		{
			AtlasSprite bg = Atlas.Get("shared")["screen.shader"];
			background =
				new TileTextureRect().
					SetTexture(bg.texture, bg.uv, new Vector2(0.1f, 0.07f) * LanteTra.UI.GUI.screenHeight).
					Style("width:100%;height:100%;z-index:10;").AppendTo(container);
		}

		override public void Update()
		{
			base.Update();

			if (interf != null)
				interf.Update();
		}

		override public void Activation(Action onComplited)
		{
			base.Activation(onComplited);

			onComplited();
		}

		override public void Deactivation(Action onComplited)
		{
			base.Deactivation(onComplited);

			onComplited();
		}

		override public bool StopRendering()
		{
			return true;
		}

		override public void Remove()
		{
			if (interf != null)
				interf.UnloadResources();

			Atlas.UnlockTemporary("roulette");
			BundleManager.UnloadBundle("icon_big");
			base.Remove();
		}
	}
}
