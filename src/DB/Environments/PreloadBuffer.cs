/*
 * An environment that owns its own GUI and a game-type preloader. It holds the shared sound
 * listener while active, and on removal it cuts the preloader only when it was built as shared.
 */
using DB.GUI;
using System;

namespace DB.Environments
{
	public class PreloadBuffer : LanteTra.Environment
	{
		public Preloader preloader;
		bool sharedPreloader;
		public PreloadBuffer(bool sharedPreloader)
		{
			this.gui = new LanteTra.UI.GUI(this);

			preloader = new Preloader(PreloaderType.game);

			this.sharedPreloader = sharedPreloader;
		}
		public override void Activation()
		{
			base.Activation();

			LanteTra.UI.SoundManager.CreateSharedListener();

		}

		public override void Deactivation()
		{
			base.Deactivation();

			LanteTra.UI.SoundManager.ReleaseSharedListener();

		}
		public override void Remove()
		{
			if(sharedPreloader)preloader.Cut();
			base.Remove();
		}



	}
}
