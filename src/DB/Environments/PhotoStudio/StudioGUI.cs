/*
 * The photo-studio screen GUI. It creates the studio selector overlay and a top bar on an
 * environment, hides the selector when a studio is chosen and shows it again on request. The
 * selector gets the garage snapshot as its background.
 */
using UnityEngine;
using DebugGUI = UnityEngine.GUI;
using LanteTra;
// using LanteTra.Camera; (no such namespace in this version)
using LanteTra.UI;
using DB.GUI;
using DB.GUI.Popup;
using DB.Cars;
using DB.Environments;


namespace DB.Environments.PhotoStudio
{
	public class StudioGUI : LanteTra.UI.GUI
	{
		private StudioEnvironment studioEnvironment;

		private int currentCarIndex;

		private Label carNameLabel;

		private string[] names;

		private Preloader preloader;

		private RenderTexture garageSnapshot;

		private StudioSelector studioSelector;

		private StudioTopBar topBar;

		private StudioToolkit carToolkit;

		/// <summary>
		/// The environment goes to the base GUI and is also kept here for the selector.
		/// </summary>
		public StudioGUI(StudioEnvironment environment, RenderTexture garageSnapshot) : base(environment)
		{
			this.studioEnvironment = environment;
			this.garageSnapshot = garageSnapshot;

			BaseInit();
			CreateComponents();
		}

		void BaseInit()
		{
		}

		void CreateComponents()
		{
			// The selector appends itself to the root in its own setup, so it shows at once.
			studioSelector = new StudioSelector(studioEnvironment, garageSnapshot);
			topBar = new StudioTopBar();
		}

		internal void SwitchToStudio(Studio studio)
		{
			
			Debug.Log("STS in GUI");
			studioSelector.Hide();

			// Each call adds one more handler, so switching studios repeatedly subscribes
			// StudioReady again on each studio passed in.
			studio.onStudioReady+=StudioReady;
		}

		public void SwitchToSelector()
		{
			studioSelector.Show();
		}

		/// <summary>
		/// Only stored; nothing else in this class reads it.
		/// </summary>
		public void SetToolkit(StudioToolkit toolkit)
		{
			this.carToolkit = toolkit;
		}

		void StudioReady()
		{
			Debug.Log("Ready!");
		}
	}
}
