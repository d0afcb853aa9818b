/*
 * Runs a scripted character dialog from a JSON file under Resources. The constructor parses the
 * file, keeps the window from appearing, and loads one character bundle at a time; once all are
 * loaded it schedules onReady, by default Start, which shows state 0 and lets the window appear. A
 * replica state shows an avatar, a name, text and answer buttons that jump to other states. An
 * exit state closes the window and reports a code through onClose. Remove unloads the character
 * bundles again.
 */
using LanteTra.Common;
using LanteTra.DataProcess;
using System.Collections.Generic;
using System;
using UnityEngine;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;
using LanteTra.UI.Controls;
// using DB.Shop; (no such namespace in this version)
using Facebook.Unity;
using LanteTra;
using DB.GUI.LevelSelect;
using Color = UnityEngine.Color;
using Animations = LanteTra.UI.Animations;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;
using Application = LanteTra.Application;

namespace DB.GUI
{
	public class DialogWindow : WindowSimple
	{
		//actions etc
		int charactersLoadedCount = 0;
		Dictionary<string, object> dialog;
		string dialogName;

		Action<int> onClose;
		Action<int> onStateChanged;
		Action onReady;
		/// <summary>
		/// Set by the first exit state; a second exit throws inside SetState's try block and is
		/// only logged.
		/// </summary>
		bool closeEventRised;

		const float fadeTime = 1.0f;

		//elements inited dinamicaly 
		bool replicaInited;
		TexturedRect characterAvatar;
		StretchHorizontal nameBack;
		Label characterName;
		Label replicaText;
		Element actionHolder;


		public DialogWindow( String name, Action onReady )
		{
			// Example: name "intro" with prefix p reads "local/p/dialogs/intro", and a missing
			// asset throws. A null onReady falls back to Start.
			String path = "local/" + Localization.prefix + "/dialogs/" + name;
			TextAsset txt = Resources.Load<TextAsset>( path );
			if ( txt == null )
				throw new Exception( "Dialog not found " + path );

			dialog = Json.Parse( txt.text ) as Dictionary<string, object>;
			dialogName = name;

			this.onReady = onReady ?? new Action( Start );

			// Parsing has finished with the text at this point, so the asset is released right
			// away.
			Resources.UnloadAsset( txt ); //free memory;)
			// The window stays hidden until Start calls ContinueApearing.
			SuspendApearing();
			
			CheckCharactersLoaded();
		}

		/// <summary>
		/// Both callbacks are replaced on each call, so an omitted argument clears its callback;
		/// returns the window for chaining.
		/// </summary>
		public DialogWindow BindEvents( Action<int> onClose = null, Action<int> onStateChanged = null )
		{
			this.onClose = onClose;
			this.onStateChanged = onStateChanged;

			return this;
		}

		/// <summary>
		/// Scans "states" for the entry whose "id" equals index; entries without an id read as -99.
		/// Exceptions while handling the state are logged and not rethrown, and a matched state of
		/// any other type is accepted without effect. Only an index with no matching state throws.
		/// </summary>
		public void SetState( Int32 index )
		{
			List<object> states = dialog.GetArray( "states", -1 );
			for ( Int32 i = 0; i < states.Count; i++ )
			{
				Dictionary<string, object> state = states.GetJSON( i, "{}" );
				Int32 id = state.GetInt( "id", -99 );
				if ( id != index )
					continue;

				DialogStateType type = (DialogStateType)state.GetInt( "type" );
				try
				{
				switch ( type )
				{
						case DialogStateType.replica:
							SetReplica( state );
							// onStateChanged runs only after the replica was built without an
							// exception.
							if ( onStateChanged != null )
								onStateChanged( index );
							break;

						case DialogStateType.exit:

							if ( closeEventRised )
								throw new Exception( "Multyply Close" );

							closeEventRised = true;

							// Close runs before onClose, which receives the "code" from the
							// state's "exit" object.
							Close();
							if ( onClose != null )
							{
								Dictionary<string, object> exit = state.GetJSON( "exit", 2 );
								onClose( exit.GetInt( "code" ) );
							}
							break;
					}
				}catch ( Exception e )
				{
					Metrics.LogEvent( "issue", new MetricEventParam( "dialog", new MetricEventParam( dialogName, new MetricEventParam( "state_" + id, new MetricEventParam( e.Message ) ) ) ) );
					Metrics.LogError( "Dialog " + dialogName + " chenge state to: " + id + " Exception: " + e.Message, e.StackTrace );
				}
				return;// and break
			}

			throw new Exception( "Unknown state " + index + " in dialog " + dialogName );
		}

		/// <summary>
		/// The first call builds the shared widgets and registers the disappear animation once;
		/// every call then refreshes the text, its height and the answer buttons.
		/// </summary>
		void SetReplica( Dictionary<string, object> state )
		{
			Dictionary<string, object> replica = state.GetJSON( "replica", -1 );
			Int32 personage = replica.GetInt( "characterID" );
			Int32 personageVar = replica.GetInt( "characterVar" );

			if ( !replicaInited )
			{
				
				Atlas atlas = Atlas.Get( "shared" );
				replicaInited = true;
				nameBack = new StretchHorizontal( new Unit( 0.120f, SUnit.screenHeight ) ).
					SetSprite( atlas["window.dialog.name.back"], new Unit( 31 ) ).
					Style( "height:0.094sh;left:0.0sh;z-index:17;width:0.5921sh;bottom:0px;color:#fff0;" ).
					Animate( 0.8f, new Animations.Color( Color.white ) ).AppendTo( container ) as StretchHorizontal;

				// splitter
				new StretchHorizontal( new Unit( 0.12f, SUnit.screenHeight ) ).
					SetSprite( atlas["window.dialog.name.splitter"], new Unit( 31 ) ).
					Style( "height:0.0039sh;width:0.5921sh;top:0px;color:#fff0;" ).
					Animate( 1.1f, new Animations.Color( Color.white ) ).AppendTo( nameBack );

					 characterName = new Label( new Unit( 0.06F, SUnit.screenHeight ),
						Font.TextAlign.center, Font.TextVAlign.top ).
						SetColorFilling( UnityEngine.Color.white, new UnityEngine.Color( 0.55f, 0.75f, 0.98f ), Font.FontColorFilling.verticalGradient ).
						Style( "width:100%;height:0.0592sh;top:0.008sh;" )
						.AppendTo( nameBack ) as Label;


				// avatar and etc

				if ( LanteTra.UI.GUI.aspectRation < 1.4f )
				{
					// Below an aspect ratio of 1.4 the avatar sits further left and the text area
					// is 0.8 sh wide with a smaller font; otherwise the text area is 0.9 sh wide.
					characterAvatar = new TexturedRect().
						Style( "bottom:0px;left:-0.2sh;width:0.5526sh;height:0.5789sh;z-index:15;color:#fff0;" ).
						Animate( fadeTime, CurvesPrefab.smoothStop, new Animations.Color( Color.white ), new Left( -0.05f ) ).
						SetOuter( true, this ).
						AppendTo( container ) as TexturedRect;

					

					replicaText = new Label( new Unit( 0.037F, SUnit.screenHeight ), Font.TextAlign.left, Font.TextVAlign.top ).
						SetAutosize( false, false ).
						SetTextAreaSize( new Vector2( Screen.height * 0.8f, 20.0f ) ).
						Style( "width:0.8sh;right:0.02sh;middle:-0.05sh;" )
						.AppendTo( container ) as Label;
					
				}

				else
				{
					characterAvatar = new TexturedRect().
						Style( "bottom:0px;left:-0.1sh;width:0.5526sh;height:0.5789sh;z-index:15;color:#fff0;" ).
						Animate( fadeTime, CurvesPrefab.smoothStop, new Animations.Color( Color.white ), new Left( 0.0f ) ).
						SetOuter( true, this ).
						AppendTo( container ) as TexturedRect;

					
					replicaText = new Label( new Unit( 0.04F, SUnit.screenHeight ), Font.TextAlign.left, Font.TextVAlign.top ).
						SetAutosize( false, false ).
						SetTextAreaSize( new Vector2( Screen.height * 0.9f, 20.0f ) ).
						Style( "width:0.9sh;right:0.053sh;middle:0px;" )
						.AppendTo( container ) as Label;
				}

				if ( Font.Font.GetTextDirection() == TextDirection.rightToLeft )
				{
					replicaText.SetAlign( LanteTra.UI.Font.TextAlign.right );
				}

				actionHolder = new Rect().
					Style( "width:0.8486sh;height:0.108sh;color:#fff2;right:0.06sh;bottom:0.01sh;" ).
					AppendTo( container );



				onDesapear += () =>
				{
					// Half of fadeTime, 0.5 s: the avatar and text fade in 0.5 s, the name back in
					// 0.4 s, the name in 0.6 s and the buttons in 0.425 s.
					Single speed = (fadeTime * 0.5f);
					
					characterAvatar.Animate( speed * 1.0f, new Left( -0.2f ), new Animations.Color( new Color( 1, 1, 1, 0f ) ) );
					nameBack.Animate( speed * 0.8f, new Left( -0.3f ), new Animations.Color( new Color( 1, 1, 1, 0f ) ) );
					characterName.FadeOut( speed * 1.2f );
					
					replicaText.Animate( speed * 1.0f, new Right( -0.5f ), new Animations.Color( new Color( 1, 1, 1, 0f ) ) );
					actionHolder.FadeOutRecursively( speed * 0.85f );
				};
			}

			

			// replica text 
			replicaText.SetText( replica.GetString( "text", "...... ...... ......" ), true );
			
			// The label does not autosize, so its height is taken from the size the font computed
			// for the new text.
			replicaText.height = new Unit(replicaText.fontParams.calculatedSize.y);

			// action buttons
			
			
			actionHolder.Empty();

			// Buttons are laid out from the right, 0.42 sh apart: the first at right 0, the second
			// at right 0.42sh. The invariant culture keeps a dot as the decimal separator in the
			// style string.
			List<object> actions = replica.GetArray( "actions", 5 );
			for ( Int32 i = 0; i < actions.Count; i++ )
			{
				Dictionary<string, object> action = actions.GetJSON( i, null );
				// targetState is a new local on each iteration, so each button's lambda jumps to
				// its own state.
				Int32 targetState = action.GetInt( "state" );
				new ActionButton( Localization.GetString( action.GetString( "text" ) ), () => { SetState( targetState ); } ).
					Style( "width:0.3421sh;right:" + (0.42f * i).ToString( System.Globalization.CultureInfo.InvariantCulture ) + "sh;" ).AppendTo( actionHolder );

			}

			characterName.SetText( Localization.GetString( "character." + personage + ".name.short" ) );
			// The "character_<id>" bundle is present only if the id is in the dialog's
			// "characters" list loaded by CheckCharactersLoaded; the variant number names the
			// texture inside that bundle.
			characterAvatar.SetTexture( BundleManager.GetBundle( "character_" + personage ).GetObject<Texture>( personageVar.ToString() ) );
			
		
		}

		public void Start() {
			SetState(0);
			ContinueApearing();
		}
		public void Start(Int32 state) {
			SetState(state);
			ContinueApearing();
		}

		/// <summary>
		/// Loads the bundles one after another by calling itself from each load callback. Example:
		/// characters [3, 7] loads char_3, then char_7, then schedules onReady; an empty list
		/// schedules it at once.
		/// </summary>
		void CheckCharactersLoaded()
		{
			List<object> chars = dialog.GetArray( "characters" );
			if ( chars.Count == charactersLoadedCount )
			{
				Application.ExecuteAfterUpdate( onReady );
				return;
			}

			Int32 nextBundle = chars.GetInt( charactersLoadedCount );
			BundleManager.LoadBundle( "textures/character/char_" + nextBundle, "character_" + nextBundle, ( aBundle ) =>
				{
					charactersLoadedCount++;
					CheckCharactersLoaded();
				}, false );
		}

        public class ActionButton : ButtonShared
        {
            public ActionButton(string title, Action tapAction) : base(title, tapAction, TextureSprite.roundBig) {
                height = new Unit(0.105f, SUnit.screenHeight);

                label.SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.023sh;");

                // singleUse makes each answer button fire its action only once.
                singleUse = true;
            }

        }

		/// <summary>
		/// Unloads the bundles under the same "character_&lt;id&gt;" names that
		/// CheckCharactersLoaded registered.
		/// </summary>
		public override void Remove ()
		{
			base.Remove ();

			List<object> chars = dialog.GetArray( "characters" );
			for ( Int32 i = 0; i < chars.Count; i++ )
				BundleManager.UnloadBundle( "character_" + chars.GetInt( i ) );
			
		}
	}
}
