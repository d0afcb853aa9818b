/*
 * Draws one node of the tuning tree: a square background sprite, a coloured ring and an upgrade
 * icon. It starts in the unavailable look with the icon fully desaturated. SetState swaps the
 * background sprite, ring colour and icon correction for the installed, available and ready
 * states. Select scales and recolours the ring and adds glow and flare sprites, which RemoveFlare
 * later shrinks and fades away. Unselect returns the ring to the colour of its stored state.
 * Update drives the ring's spin: selecting ramps the angular velocity up to rotationVel and keeps
 * it there, while unselecting ramps it down to zero.
 */
using System.Collections.Generic;
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.Tools.Unity;

using Rect = LanteTra.UI.Rect;
using Color = UnityEngine.Color;
using Animations = LanteTra.UI.Animations;


namespace DB.GUI.Garage.Tuning
{
	using Cars;
	using Progress;
	
	public class TuningIcon : Rect
	{


		IconBorderRing ring;

		TexturedRect background;

        Rect glow;
        Rect flare;
		enum Routine
		{
			idle,
			selecting,
			unselecting
		}

        static AnimationCurve selectScaleCurve = Common.CurveDeserealize("0:1:0.1714737:0.1714737;0.3737057:1.086382:0.009349165:0.009349165;1:1.03:0.00741535:0.00741535");

		static Color 
		color_ring_unselect_unavailable = new Color(0.553f,0.553f,0.553f),
		color_ring_unselect_available = new Color(0.553f,0.821f,0.941f),
		color_ring_unselect_ready = new Color(0.929f,0.850f,0.250f),
		color_ring_unselect_installed = new Color(0.000f,1.000f,0.000f),
		color_ring_selected = new Color(0.929f,0.729f,0.122f);

		float routineProgress = 0;
		Routine routine = Routine.idle;

		TexturedRect icon;

		ElementState state;

		/// <summary>
		/// The target spin, added to rotationAngle scaled by frame time.
		/// </summary>
		const float rotationVel = -20;
		/// <summary>
		/// Update only touches the ring while this is non-zero.
		/// </summary>
		float currentAngularVelocity = 0;

		public TuningIcon(Element parent, DB.Cars.UpgradeDesc upgrade)
		{
			AppendTo(parent);
			
			// The node itself has zero size; its children are centred on it and sized from their
			// sprites.
			width = new Unit(0);
			height = new Unit(0);

			Atlas atlas = MenuTuningTree.textureAtlas;
			
			var backSprite = atlas["slot.back.unavailable"];
			// Converts the sprite width, a screen-height fraction, to pixels and clears the low
			// bit to force an even size. For example, 0.101 on a 1080 px screen gives 109, which
			// becomes 108, so the centred square lands on whole pixels.
			int ssize = (int)(backSprite.width.value * LanteTra.UI.GUI.screenHeight);
			ssize -= (ssize&1);

			background = new TexturedRect().SetSprite(backSprite, SpriteSetMode.textureOnly).Style("center:0px;middle:0px;").SetOuter(true).AppendTo(this) as TexturedRect;
			background.width = new Unit(ssize);
			background.height= new Unit(ssize);

			ring = new IconBorderRing().AppendTo(background).SetOuter(true,parent).IgnoreEvents(true) as IconBorderRing;

			ring.color = color_ring_unselect_unavailable;
			
			icon = new TexturedRect().SetSprite(MenuTuningTree.iconsAtlas[upgrade.icon]).Style("center:0px;middle:0px;").AppendTo(background).IgnoreEvents(true) as TexturedRect;

			icon.Render_Correction(RMode_Correction.saturation).saturation = 0.0f;

            state = ElementState.unavailable;
		}

		
		public void SetState(ElementState state)
		{
		    // Stored because Unselect picks its ring colour from it.
		    this.state = state;            
			// States without a case here leave the current visuals unchanged.
			switch(state)
			{
				case ElementState.installed:                   
					background.SetSprite(MenuTuningTree.textureAtlas["slot.back.installed"], SpriteSetMode.textureOnly);
					ring.color = color_ring_unselect_installed;
					icon.Render_Correction(RMode_Correction.disabled);
					break;
				
				case ElementState.available:
					background.SetSprite(MenuTuningTree.textureAtlas["slot.back.available"], SpriteSetMode.textureOnly);
					ring.color = color_ring_unselect_available;
					icon.Render_Correction(RMode_Correction.disabled);
					break;
				
				case ElementState.ready:
					background.SetSprite(MenuTuningTree.textureAtlas["slot.back.ready"], SpriteSetMode.textureOnly);
					ring.color = color_ring_unselect_ready;					
					icon.Render_Correction(RMode_Correction.saturation);
					break;

            }			
		}

		public void Select()
		{
			ring.StopAnimation()               
				.Animate(0.35f, new Animations.ScaleCustom(selectScaleCurve), new Animations.Color(color_ring_selected));
			
			// Progress restarts at 0, so selecting during an unselect ramps up from near
			// standstill rather than from the current speed.
			routineProgress = 0;
			routine = Routine.selecting;

            glow = new TexturedRect().SetSprite(MenuTuningTree.textureAtlas["slot.glow"])
                .Style("color:#fff0;center:0px;middle:0px;z-index:5;").AppendTo(this)
                .Animate(0.2f, new Animations.Color(Color.white)).SetOuter(true).IgnoreEvents(true) as TexturedRect;                        


           flare =  new Rect().Style("width:0px;height:0px;middle:0px;center:0px;").AppendTo(this).Animate(0.2f, new Animations.Scale(new Vector2(0,0),new Vector2(1,1))) as Rect;
            flare.Append(new TexturedRect().SetSprite(MenuTuningTree.textureAtlas["slot.flare"])
                .Style("color:#fffc;center:0px;middle:0px;z-index:7;").AppendTo(this)
                .Animate(0.2f, new Animations.Color(Color.white)).SetOuter(parentNode) as TexturedRect);
                

        }

        public void RemoveFlare()
        {

            // A non-null glow marks an active glow and flare pair. Both fields are cleared at
            // once, so a second call does nothing.
            if (glow != null)
            {                
                glow.FadeRemove(0.2f);
				glow = null;
                // Captured in a local because the field is nulled before the completion delegate
                // runs.
                var f = flare;
				flare = null;
                f.Animate(0.2f, delegate (){ f.Remove(); }, new Scale(new Vector2(1, 1), new Vector2(0, 0)));
            }
			
        }        
		
		public void Unselect()
		{

			Color color = color_ring_unselect_unavailable;

			switch(state)
			{
				case ElementState.installed:
					color = color_ring_unselect_installed;
					break;
				
				case ElementState.available:
					color = color_ring_unselect_available;
					break;

			}

				ring.StopAnimation().Animate(0.2f, new Scale(new Vector2(1,1)), new Animations.Color(color));
				routineProgress = 0;
				routine = Routine.unselecting;
		}

		

		public override void Update()
		{
			base.Update();

			switch(routine)
			{
				case Routine.selecting:
					// Progress grows by 1.5 per second, so each ramp lasts about 0.67 s.
					routineProgress += Time.deltaTime * 1.5f;
					
					if(routineProgress >= 1.0f)
					{
						currentAngularVelocity = rotationVel;
						routine = Routine.idle;
					}
					else
					{
						// Example: at progress 0.5 the spin is -10. Once progress reaches 1 it
						// holds -20 and the routine goes idle while the ring keeps spinning.
						currentAngularVelocity = (routineProgress) * rotationVel;
					}
					
					break;


				case Routine.unselecting:
					routineProgress += Time.deltaTime * 1.5f;
					
					if(routineProgress >= 1.0f)
					{
						currentAngularVelocity = 0;
						routine = Routine.idle;
					}
					else
					{
						// The mirror of the selecting ramp: at progress 0.5 the spin is -10, and
						// at 1 it stops.
						currentAngularVelocity = (1.0f - routineProgress) * rotationVel;
					}
					
					break;
			}

			if(currentAngularVelocity != 0)
			{
				// Multiplying by frame time keeps the spin rate independent of frame rate.
				ring.rotationAngle += currentAngularVelocity * Time.deltaTime;
			}

		}

		


	}
}
