/*
 * Draws a race HUD control made of a gear handle and up and down arrow sprites, and turns a finger
 * press on it into an upshift of the target car's gearbox. A press is taken only while the handle
 * is idle. It starts the SwitchUp animation, requests the gear change, and sets the handle to
 * switching. Update then slides the handle up each frame until its offset passes -1, eases it back
 * to rest, and returns it to idle, which allows presses again. The ghost material is created here
 * and released in Remove.
 */
using System;
using DB.GUI;
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Event = LanteTra.UI.Event;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Race
{

public class GearboxController_big_2 : Rect
{
	/// <summary>
	/// The handle states that Update acts on; a finger press is accepted only in indle.
	/// </summary>
	enum HandlerState {indle, locked, returning, switching}

	TexturedRect handler;
	TexturedRect arrowUp;
	TexturedRect arrowDown;
	/// <summary>
	/// The handle's displacement. In switching and returning it is scaled by 0.05 screen heights
	/// around 0.5sh; in locked it is used unscaled.
	/// </summary>
	float handlerOffset;
	HandlerState handlerState;
	Atlas atlas;
	Material ghostMaterial;

	public GearboxController_big_2(CarPhysic targetCar, Element parent) : base()
	{
		Style("height:100%;width:0.25sh;right:0.20sh")
			.SetName("gearbox_controller_big")
			.AppendTo(parent);

		atlas = Atlas.Get("race");
		// One material shared by every ghost sprite. This control creates it, so Remove must
		// destroy it.
		ghostMaterial = new Material(shaderNormal);

		handler = new TexturedRect().SetSprite(atlas["controll_gear_handler_big"], SpriteSetMode.textureAndSize)
			.Style("top:0.5sh;right:0px;").AppendTo(this) as TexturedRect;
		
		arrowUp = new TexturedRect().SetSprite(atlas["controll_gear_up_big"], SpriteSetMode.textureAndSize)
			.Style("top:0.42sh;right:0.0275sh;").AppendTo(this) as TexturedRect;
		
		arrowDown = new TexturedRect().SetSprite(atlas["controll_gear_down_big"], SpriteSetMode.textureAndSize)
			.Style("top:0.748sh;right:0.0275sh;").AppendTo(this) as TexturedRect;
		
		

		handlerOffset = 0;

		OnFingerDown((Element s, Event e) => 
		{
			// Presses during an animation or return are dropped, so shifts cannot overlap before
			// the handle is back at rest.
			if (handlerState != HandlerState.indle) return;

			SwitchUp();
			targetCar.gearBox.ChangeUp(false);
		});
	}

	public override void Remove()
	{
		base.Remove();
		// Destroyed after the element and its children are removed, so no ghost is still holding
		// the material.
		UnityEngine.Object.Destroy(ghostMaterial);
	}

	void SwitchUp()
	{
		arrowUp.color = new Color(0, 1f, 0);
		AtlasSprite s = atlas["controll_gear_up_big"];
		// Ghost n is placed at 0.42 - n*0.025 screen heights, so the five ghosts trail upward from
		// 0.395sh to 0.295sh above the arrow.
		float step = 0.025f;

		// Setting switching here makes Update start moving the handle and blocks further presses
		// until it returns to indle.
		handlerState = HandlerState.switching;
		
		TexturedRect ghost_1 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.42f - 1 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#5f0;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_2 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.42f - 2 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#5f0;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_3 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.42f - 3 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#5f0;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_4 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.42f - 4 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#5f0;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_5 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.42f - 5 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#5f0;").Hide().
			AppendTo(this) as TexturedRect;
		
		
		// The ghosts are shown one by one and then removed in the same order, each step added with
		// 0.03. The arrow's green highlight is cleared together with the fifth ghost.
		new ActionSequence(10, true)
			.Add(0.03f, () => { ghost_1.Show(); })
			.Add(0.03f, () => { ghost_2.Show(); })
			.Add(0.03f, () => { ghost_3.Show(); })
			.Add(0.03f, () => { ghost_4.Show(); })
			.Add(0.03f, () => 
			{ 
				ghost_5.Show();
				arrowUp.color = Color.white;
			})
			.Add(0.03f, () => { ghost_1.Remove(); })
			.Add(0.03f, () => { ghost_2.Remove(); })
			.Add(0.03f, () => { ghost_3.Remove(); })
			.Add(0.03f, () => { ghost_4.Remove(); })
			.Add(0.03f, () => { ghost_5.Remove(); });
	}

	void SwitchDown()
	{
		arrowDown.color = new Color(1, 0f, 0);
		AtlasSprite s = atlas["controll_gear_down_big"];
		// This mirrors SwitchUp downward from the down arrow: ghost n sits at 0.748 + n*0.025, so
		// 0.773sh to 0.873sh, in red. Unlike SwitchUp, it does not change handlerState.
		float step = 0.025f;
		
		TexturedRect ghost_1 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.748f + 1 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#f00;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_2 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.748f + 2 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#f00;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_3 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.748f + 3 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#f00;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_4 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.748f + 4 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#f00;").Hide().
			AppendTo(this) as TexturedRect;
		
		TexturedRect ghost_5 = new TexturedRect(ghostMaterial).SetSprite(s, SpriteSetMode.textureAndSize)
			.Style("top:" + (0.748f + 5 * step).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;right:0.0275sh;color:#f00;").Hide().
			AppendTo(this) as TexturedRect;
		
		
		new ActionSequence(10, true)
			.Add(0.03f, () => { ghost_1.Show(); })
			.Add(0.03f, () => { ghost_2.Show(); })
			.Add(0.03f, () => { ghost_3.Show();  })
			.Add(0.03f, () => { ghost_4.Show(); })
			.Add(0.03f, () => 
			{ 
				ghost_5.Show(); 
				arrowDown.color = Color.white;
			})
			.Add(0.03f, () => { ghost_1.Remove(); })
			.Add(0.03f, () => { ghost_2.Remove(); })
			.Add(0.03f, () => { ghost_3.Remove(); })
			.Add(0.03f, () => { ghost_4.Remove(); })
			.Add(0.03f, () => { ghost_5.Remove(); });
	}

	void ReleaseHandler()
	{
		// Update then eases the offset back to zero and marks the handle idle.
		handlerState = HandlerState.returning;
	}

	public override void Update ()
	{
		base.Update();
		switch (handlerState)
		{
			case HandlerState.locked:
			// The offset is applied without the 0.05 factor here, so an offset of 0.1 gives top
			// 0.6sh.
			handler.top = new Unit(0.5f + handlerOffset, SUnit.screenHeight);
			break;

			case HandlerState.switching:
				// The offset moves at 7 units per second, so it takes about 1/7 s to pass -1. At
				// -1 the handle sits at 0.5 - 0.05 = 0.45sh.
				handlerOffset -= Time.deltaTime * 7;
				handler.top = new Unit(0.5f + handlerOffset * 0.05f, SUnit.screenHeight);
				if (handlerOffset < -1f) 
				{
					handlerState = HandlerState.returning;
				}
			break;

			case HandlerState.returning:
			        // The offset moves toward zero at 7 per second and is clamped so it never
			        // overshoots. For example, -1.05 at 60 fps takes about 9 frames. The switch to
			        // indle comes on the frame after the offset first reaches 0.
			        if (handlerOffset > 0)
			        {
			            handlerOffset -= Time.deltaTime*7;
			            if (handlerOffset <= 0) handlerOffset = 0;
			        }
			        else if (handlerOffset < 0)
			        {
			            handlerOffset += Time.deltaTime * 7;
			            if (handlerOffset >= 0) handlerOffset = 0;
			        }
			        else
			            handlerState = HandlerState.indle;
			        handler.top = new Unit(0.5f + handlerOffset * 0.05f, SUnit.screenHeight);
			break;
		}
	}
}

}
