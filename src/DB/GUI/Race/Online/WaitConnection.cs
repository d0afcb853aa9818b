/*
 * Centered overlay that tells the player to wait for the online opponent. It listens to the race's
 * state events and removes itself once the state leaves wait.
 */
using DB.Race;
using DB.Race.Scripts.Drag;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Race.Online
{
	public class WaitConnection : LanteTra.UI.Rect
	{
		private readonly Drag_Online drag_Online;

		public WaitConnection(Drag_Online drag_Online)
		{
			Style("width:0.7sh;height:0.4sh;z-index:200;center:0px;middle:0px;")
				.AppendToRoot();

			Element label = new Label(new ScreenHeight(0.07f), LanteTra.UI.Font.TextAlign.center,LanteTra.UI.Font.TextVAlign.top)
				.SetText("Wait for opponent's connecting.")
				.SDF_Effect_Stroke(Color.black,0.5f,0.3f)
				.Style("width:100%;color:#fee;")
				.AppendTo(this);

			drag_Online.onRaceStateChanged += RaceGameChanged;

			this.drag_Online = drag_Online;
		}

		private void RaceGameChanged(RaceState state)
		{
			if (state != RaceState.wait)
			{
				Remove();
			}
		}

		public override void Remove()
		{
			base.Remove();

			// Unsubscribes after removal so the race's event no longer holds this overlay.
			drag_Online.onRaceStateChanged -= RaceGameChanged;
		}
	}
}
