/*
 * Builds tappable GUI panels: ButtonShared is an abstract base for the round sprite buttons, and
 * FlatButton is a lighter flat variant. Both take their textures from one "shared" atlas kept in a
 * static field, add a label and a hidden highlight child, and wire finger down, over, out and up
 * handlers. A tap is the same finger going down and then up on the button, and the action then
 * runs through a Timer after 0.16 s. ButtonShared adds a disabled look, a 0.75 s debounce, a
 * single-use mode, and a tilt that follows the finger and that Update eases in and out.
 */
using UnityEngine;
using System;
using LanteTra;
using LanteTra.Common;
using LanteTra.DataProcess;
using LanteTra.GameWorlds;
using LanteTra.UI;
using LanteTra.UI.Animations;
using Color = UnityEngine.Color;
using Animations = LanteTra.UI.Animations;
using Font = LanteTra.UI.Font;


namespace DB.GUI
{
	public abstract class ButtonShared : Panel
	{

		/// <summary>
		/// Shared by every ButtonShared instance, and reloaded from the "shared" atlas whenever it
		/// is null or has been unloaded.
		/// </summary>
		static Atlas atlas;
		protected Panel hightlight;
		/// <summary>
		/// Finger that last passed the FingerDown debounce; FingerUp and FingerOver react only to
		/// this same finger.
		/// </summary>
		protected FingerTouchState fingerTouch;
		protected Label label;

		/// <summary>
		/// With singleUse set, this becomes null after the first accepted tap, and a null action
		/// makes FingerUp do nothing.
		/// </summary>
		public Action tapAction { get; protected set; }
		public Boolean isDisabled { get; private set; }
		protected Boolean muteSound;
		/// <summary>
		/// Disable uses this to pick the grey of the disabled label, and ChangeSprite updates it.
		/// </summary>
		TextureSprite textureType;

		#region Perspective

		/// <summary>
		/// Blend from 0 (no tilt) to 1 (full currentPerspective), advanced each frame by Update.
		/// </summary>
		Single perapectiveProgress;
		PerspectiveParams currentPerspective;

		#endregion

		/// <summary>
		/// Time of the last accepted tap; FingerDown and FingerUp both compare against it with a
		/// 0.75 s window.
		/// </summary>
		System.DateTime lastTapTime;
		protected Boolean singleUse;

		/// <summary>
		/// Disabling stops event handling, greys the label (0.3 on the green texture, 0.5 on all
		/// others) and turns on the saturation correction with saturation 0. Enabling makes the
		/// label white and sets the disabled correction mode. Returns the button for chaining.
		/// </summary>
		public virtual ButtonShared Disable(Boolean disabled)
		{
			IgnoreEvents( disabled );
			isDisabled = disabled;
			
			if ( disabled )
			{
				switch ( textureType )
				{
						case TextureSprite.roundBig_Green:
						if ( label != null )
						label.color = new Color( 0.3f, 0.3f, 0.3f );
						break;

						default:
						if ( label != null )
						label.color = new Color( 0.5f, 0.5f, 0.5f );
						break;
				}
				
				
				Render_Correction( RMode_Correction.saturation );
				saturation = 0f;
			}
			else
			{
				if ( label != null )
					label.color = new Color( 1f, 1f, 1f );
				Render_Correction( RMode_Correction.disabled );
			}
			return this;
		}

		/// <summary>
		/// Disables the button; Disable(false) enables it again.
		/// </summary>
		public ButtonShared Disable()
		{
			return Disable( true );
		}

		protected ButtonShared(String title, Action tapAction, TextureSprite textureType = TextureSprite.roundBig) : base( new Unit(0, SUnit.screenHeight) )
		{
			this.textureType = textureType;

			String texName = string.Empty;
			String hightlightTexName = string.Empty;
			Int32 size = 0;
			Unit g = new Unit();
			// Only the four round big types set texture names, a 22 px sprite border, a 0.0289 sh
			// highlight border and a 0.095 sh height, with silver sharing the plain big texture;
			// roundSmall and flatSmall leave the names empty and the size 0.
			switch ( textureType )
			{
			
				// The silver button is the plain big one, without a colour tint.
				case TextureSprite.round_Silver:
				case TextureSprite.roundBig:
				texName = "button.big";
				hightlightTexName = "button.big.highlight";
				size = 22;
				g = new Unit(0.0289f, SUnit.screenHeight);
				this.height = new Unit(0.095f,SUnit.screenHeight);				
				break;
				
				case TextureSprite.roundBig_Blue:
				texName = "button.big.blue";
				hightlightTexName = "button.big.blue.highlight";
				size = 22;
				g = new Unit(0.0289f, SUnit.screenHeight);
				this.height = new Unit(0.095f,SUnit.screenHeight);				
				break;
				
				case TextureSprite.roundBig_Green:
				texName = "button.big.green";
				hightlightTexName = "button.big.green.highlight";
				size = 22;
				g = new Unit(0.0289f, SUnit.screenHeight);
				this.height = new Unit(0.095f,SUnit.screenHeight);				
				break;
				
				
				case TextureSprite.roundBig_Orange:
				texName = "button.big.orange";
				hightlightTexName = "button.big.orange.highlight";
				size = 22;
				g = new Unit(0.0289f, SUnit.screenHeight);
				this.height = new Unit(0.095f,SUnit.screenHeight);				
				break;
			}
            if (atlas == null || atlas.unloaded)
            {
                atlas = Atlas.Get("shared");
            }

            SetSprite(atlas[texName], new Unit((Single)size, SUnit.pixel));

			// With a null title the label stays null, and the label code in this class checks for
			// that.
			if ( title != null )
			{
				this.label = new Label( new Unit( 0.1F, SUnit.screenHeight ), Font.TextAlign.center, Font.TextVAlign.top, null ).
						SetEmbedProcess( Helpers.DescIconDrow_50 ).
					SetLineHeight(1f).
						SDF_SetThreshold( 0.05f, 0.5f ).
						SetText( title ).
						Style( "width:100%;height:0.05sh;z-index:5;" ).
						AppendTo( this ) as Label;
			}

			// The highlight shares the button's border unit, ignores events so touches reach the
			// button itself, and starts hidden until HiglightOn fades it in.
			hightlight = new Panel(g).
                SetSprite(atlas[hightlightTexName], new Unit((Single)size, SUnit.pixel)).
				Style( "width:100%;height:100%;" ).AppendTo( this ).
				IgnoreEvents( true ).SetOuter( true ).Hide() as Panel;

			SetBordrSize( g );

			OnFingerDown( FingerDown ).OnFingerOver( FingerOver ).OnFingerOut( FingerOut ).OnFingerUp( FingerUp );

			this.tapAction = tapAction;

			// Runs inside the base constructor, so an override executes before any derived
			// constructor body; content it creates is already there when that body runs.
			CreateAdditionContent();
			PrepareToPerspective();

			// Backdated by 10 s so that the very first touch already clears the 0.75 s debounce in
			// FingerDown and FingerUp.
			lastTapTime = DateTime.Now - new TimeSpan( 0, 0, 10 );
		}

		protected virtual void CreateAdditionContent() { }

		/// <summary>
		/// Swaps the round big texture and its highlight for another colour, e.g. when the button's
		/// meaning changes with a state; size and border stay as the constructor set them. Other
		/// texture types leave the sprite as it is.
		/// </summary>
		protected void ChangeSprite( TextureSprite textureType )
		{
			String texName;
			switch ( textureType )
			{
				case TextureSprite.round_Silver:
				case TextureSprite.roundBig:
				texName = "button.big";
				break;

				case TextureSprite.roundBig_Blue:
				texName = "button.big.blue";
				break;

				case TextureSprite.roundBig_Green:
				texName = "button.big.green";
				break;

				case TextureSprite.roundBig_Orange:
				texName = "button.big.orange";
				break;

				default:
				return;
			}
			this.textureType = textureType;

			if (atlas == null || atlas.unloaded)
			{
				atlas = Atlas.Get("shared");
			}
			SetSprite( atlas[texName], new Unit( 22f, SUnit.pixel ) );
			hightlight.SetSprite( atlas[texName + ".highlight"], new Unit( 22f, SUnit.pixel ) );
		}

		public void SetLabelText( String text )
		{
			if ( label != null )
				label.SetText( text );
		}

		protected void SetLabelTextAndRebuild( String text )
		{
			if ( label != null )
				label.SetText( text, true );
		}

		/// <summary>
		/// Downs within 0.75 s of the last accepted tap are ignored completely: no highlight, no
		/// sound and no change to fingerTouch. Otherwise the method records the finger, subscribes
		/// to its updates for the tilt, and computes the first tilt at once instead of waiting for
		/// the next finger update.
		/// </summary>
		void FingerDown( Element s, Event e )
		{
			DateTime nowDt = DateTime.Now;
			Single lastDown = (Single)(nowDt - lastTapTime).TotalSeconds;
			if ( lastDown < 0.75f )
				return;

			FingerTouchState finger = e.addParams as FingerTouchState;
			fingerTouch = finger;

			HiglightOn();

			if ( !muteSound ) Helpers.PlayClickSound( SoundActionID.tap_common );

			finger.onUpdate += finger_onUpdate;
			fingerOver = true;
			finger_onUpdate( finger );
		}

		void finger_onUpdate( FingerTouchState finger )
		{
			if ( fingerOver )
			{
				// Centre of the button, in the same coordinates as the finger position.
				Vector2 pos = v2Position + (v2Size * 0.5f);
				Vector2 fpos = finger.position - pos;

				// Operator precedence makes this 0.5 / width. Example: with a width of 200 the
				// scale is 0.0025, so an offset of (50, 20) gives yawPitch (-20*0.0025*4,
				// -50*0.0025) = (-0.2, -0.125).
				float s = 1f / v2Size.x * 0.5f;

				Vector2 yawPitch = new Vector2( -fpos.y * s * 4.0f, -fpos.x * s );

				currentPerspective = new PerspectiveParams( pos, yawPitch, 1f, 0.96f );
			}
		}


		/// <summary>
		/// True while the tracked finger is over the button; it gates the tilt updates and makes
		/// Update raise perspectiveProgress.
		/// </summary>
		Boolean fingerOver;

		/// <summary>
		/// Fires only for the finger that went down here, only with an action set, and only when
		/// more than 0.75 s have passed since the last accepted tap. The action runs through a 0.16
		/// s Timer, and this is the only place that updates lastTapTime.
		/// </summary>
		void FingerUp( Element s, Event e )
		{
			FingerTouchState finger = e.addParams as FingerTouchState;
			if ( fingerTouch != finger )
			{
				return;
			}
			if ( tapAction == null )
				return;

			DateTime nowDt = DateTime.Now;
			Single lastDown = (Single)(nowDt - lastTapTime).TotalSeconds;
			if ( lastDown > 0.75f )
			{
				new Timer( 0.16F, tapAction, "ButtonShared.FingerUp" );
				if ( singleUse ) tapAction = null;
				lastTapTime = nowDt;
			}
		}

		void FingerOver( Element s, Event e )
		{
			FingerTouchState finger = e.addParams as FingerTouchState;
			if ( fingerTouch != finger )
			{
				return;
			}

			HiglightOn();
			fingerOver = true;
		}

		/// <summary>
		/// Set by FingerOut so that Update eases the tilt back to zero and then resets it to
		/// identity once.
		/// </summary>
		Boolean needUpdatePersp;
		/// <summary>
		/// Reacts to any finger, not only the tracked one.
		/// </summary>
		void FingerOut( Element s, Event e )
		{
			HiglightOff();
			fingerOver = false;
			needUpdatePersp = true;
		}

		/// <summary>
		/// StopAnimation before each fade keeps an in-flight fade from fighting the new one; the
		/// label's first child, when present, is recoloured along with the label.
		/// </summary>
		protected virtual void HiglightOn()
		{
			hightlight.StopAnimation().FadeIn( 0.1F );
			if ( label != null )
			{

				label.StopAnimation().Animate( 0.07f, new Animations.Color( Color.black ) );
				if ( label.firstChild != null )
				{
					label.firstChild.StopAnimation().Animate( 0.07f, new Animations.Color( Color.black ) );
				}
			}
		}

		protected virtual void HiglightOff()
		{
			hightlight.StopAnimation().FadeOut( 0.1F );
			if ( label != null )
			{

				label.StopAnimation().Animate( 0.07f, new Animations.Color( Color.white ) );
				if ( label.firstChild != null )
				{
					label.firstChild.StopAnimation().Animate( 0.07f, new Animations.Color( Color.white ) );
				}
			}

		}

		/// <summary>
		/// Resets the highlight and colours instantly, so a button that is shown again does not
		/// keep a highlight left from before it was hidden.
		/// </summary>
		protected override void HideAction()
		{
			base.HideAction(); 

			hightlight.Hide();


			if ( label != null )
			{
				label.color = Color.white;
				if ( label.firstChild != null )
				{
					label.firstChild.color = Color.white;
				}
			}


		}

		public override void Update()
		{
			base.Update();


			// Progress moves at 8 per second, so a full ease takes 0.125 s; at a frame time of
			// about 0.0167 s each frame adds about 0.133, and 1 is reached on the eighth frame.
			if ( fingerOver )
			{
				perapectiveProgress += Time.deltaTime * 8.0f;
				if ( perapectiveProgress > 1 )
				{
					perapectiveProgress = 1;
				}
			}
			else if ( needUpdatePersp )
			{
				perapectiveProgress -= Time.deltaTime * 8.0f;
				if ( perapectiveProgress < 0 )
				{
					// On reaching 0 the rotation is reset to identity and the flag is cleared, so
					// later frames skip this branch.
					perapectiveProgress = 0;
					needUpdatePersp = false;
					SetPerspectiveRotation( PerspectiveParams.identity );
				}
			}

			// While progress is above 0, the tilt is the last computed perspective scaled by
			// progress.
			if ( perapectiveProgress > 0 )
			{
				SetPerspectiveRotation( currentPerspective * perapectiveProgress );
			}
		}

		#region enums

		protected enum TextureSprite
		{
			roundSmall,
			roundBig,
			roundBig_Blue,
			roundBig_Green,
			roundBig_Orange,
			flatSmall,
			round_Silver
		}

		#endregion
		
		
	}

	/// <summary>
	/// Unlike ButtonShared it has no debounce, disabled state, sound or tilt. Every down on it
	/// highlights, and every up with the same finger schedules the action after 0.16 s. The label
	/// is always created, whatever the title.
	/// </summary>
	public class FlatButton : Panel
	{
		static Atlas atlas;
		Panel hightlight;
		FingerTouchState fingerTouch;
		Label label;
		Action tapAction;

		public FlatButton(String title, Action tapAction) : base( new Unit(0.0118f, SUnit.screenHeight) )
		{
			if ( atlas == null || atlas.unloaded )
				atlas = Atlas.Get( "shared" );

			// 9 px sprite border and a 0.075 sh height; the same 0.0118 sh unit is passed to the
			// button and to its highlight panel.
			SetSprite( atlas["button.flat"], new Unit( 9, SUnit.pixel ) ).height = new Unit( 0.075f, SUnit.screenHeight );
            



			this.label = new Label( new Unit( 0.043f, SUnit.screenHeight ), Font.TextAlign.center, Font.TextVAlign.top, null ).
					SetEmbedProcess( Helpers.DescIconDrow_StartRace ).
					SetLineHeight(1f).
					SDF_SetThreshold( 0.1f, 0.5f ).
					SetText( title ).
					Style( "width:100%;height:0.05sh;top:0.0075sh;z-index:5;" ).
					AppendTo( this ) as Label;

              



				

			hightlight = new Panel( new Unit(0.0118f, SUnit.screenHeight) ).
					SetSprite( atlas["button.flat.highlight"], new Unit( 9, SUnit.pixel ) ).
					Style( "width:100%;height:100%;" ).AppendTo( this ).
					IgnoreEvents( true ).SetOuter( true ).Hide() as Panel;

			OnFingerDown( FingerDown ).OnFingerOver( FingerOver ).OnFingerOut( FingerOut ).OnFingerUp( FingerUp );

			this.tapAction = tapAction;
		}

		void FingerDown( Element s, Event e )
		{
			FingerTouchState finger = e.addParams as FingerTouchState;
			fingerTouch = finger;

			hightlight.StopAnimation().FadeIn( 0.1F );
			label.StopAnimation().Animate( 0.07f, new Animations.Color( Color.black ) );
			if ( label.firstChild != null )
			{
				label.firstChild.StopAnimation().Animate( 0.07f, new Animations.Color( Color.black ) );
			}
		}

		void FingerUp( Element s, Event e )
		{
			FingerTouchState finger = e.addParams as FingerTouchState;
			if ( fingerTouch != finger )
			{
				return;
			}

			new Timer( 0.16F, tapAction, "FlatButton.FingerUp" );
		}



		void FingerOver( Element s, Event e )
		{
			FingerTouchState finger = e.addParams as FingerTouchState;
			if ( fingerTouch != finger )
			{
				return;
			}
			hightlight.StopAnimation().FadeIn( 0.1F );
			label.StopAnimation().Animate( 0.07f, new Animations.Color( Color.black ) );
			if ( label.firstChild != null )
			{
				label.firstChild.StopAnimation().Animate( 0.07f, new Animations.Color( Color.black ) );
			}
		}

		void FingerOut( Element s, Event e )
		{
			hightlight.StopAnimation().FadeOut( 0.1F );
			label.StopAnimation().Animate( 0.07f, new Animations.Color( Color.white ) );
			if ( label.firstChild != null )
			{
				label.firstChild.StopAnimation().Animate( 0.07f, new Animations.Color( Color.white ) );
			}
		}


	}
}
