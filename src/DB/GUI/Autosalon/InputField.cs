/*
 * Provides the name entry field. It shows a grey placeholder until its first tap, then opens the
 * on-screen keyboard and copies the keyboard's text into the label on every Update. Typing is cut
 * to 17 characters. Cancelling restores the last committed value, and finishing stores the typed
 * text as value.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;

namespace DB.GUI.Autosalon
{
	public class InputField:Panel
	{
		private Label valueLabel;
		
		private bool inited;
		
		public InputField ():base(new Unit(4))
		{
			Atlas atlas = Atlas.Get("autosalon");
			SetSprite(atlas["input.field"], new Unit(4));
			Style("height:0.07sh;");
			
			valueLabel = new Label(new Unit(0.047f,SUnit.screenHeight),LanteTra.UI.Font.TextAlign.left,TextVAlign.top)
				.SetText(Localization.GetString("autosalon.notification.touchToEnter"))
				.Style("width:100%;height:100%;left:0.015sh;top:0.004sh;color:#ccc;")
				.AppendTo(this) as Label;
			
			onTap+=FieldTap;
		}
		
		void FieldTap(Element pSender, LanteTra.UI.Event pEvent){
			// Taps are ignored while a keyboard session is open, so only one keyboard is polled at
			// a time.
			if(currentKeyBoard!=null){return;}
			
			// The placeholder is cleared only once; after that the label shows the typed or
			// committed text in white.
			if(!inited){
				inited=true;
				valueLabel.color = Color.white;
				valueLabel.SetText(string.Empty);
			}
			
			currentKeyBoard = TouchScreenKeyboard.Open(_value,TouchScreenKeyboardType.Default);
		}
		
		private TouchScreenKeyboard currentKeyBoard;
		
		private string _value;
		
		public string value {
			get {
				return _value;
			}
			set {
				_value = value;
				valueLabel.SetText (_value);
			}
		}
		
		string lastInput;

		public override void Update ()
		{
			base.Update ();
			if(currentKeyBoard!=null){
				
				string state = currentKeyBoard.text;
				
				// The truncated text is written back to the keyboard, so the user never sees more
				// than 17 characters; an 18th letter typed is dropped.
				if(lastInput != state){
					if(state!=null && state.Length>17){
						state = state.Substring(0,17);
						currentKeyBoard.text = state;
					}
					lastInput = state;
					valueLabel.SetText (lastInput);
				}
				
				// Cancelling discards the draft: the label goes back to the last committed value
				// and value itself is unchanged.
				if(currentKeyBoard.wasCanceled){
					currentKeyBoard = null;
					valueLabel.SetText (_value);
				}else if(currentKeyBoard.done){
					_value=state;
					valueLabel.SetText (_value);
					currentKeyBoard = null;
				}
			}
			
		}
	}
}
