/*
 * Base class for photo-studio tool panels. The constructor styles the panel at once and defers
 * content building and event binding until after the current update, so subclass constructors
 * finish first. Any tap on the GUI root closes the active tool through its stacked tab. Taps on
 * the panel itself are stopped before they reach the root.
 */
using LanteTra.UI;

namespace DB.Environments.PhotoStudio
{
	public class Tool : TexturedRect
	{
		private Element baseRoot;
		protected Atlas atlas;
		public DB.Environments.PhotoStudio.StackedTab stackedTab {get; private set;}

		public Tool()
		{
			BaseInit();

			// Subclass constructor bodies run after this one, so their fields would still be unset
			// if content were built here.
			LanteTra.Application.ExecuteAfterUpdate(()=>{
				CreateContent();
				BindEvents();
			});
		}
		
		void BindEvents()
		{
			this.baseRoot = LanteTra.UI.GUI.active.rootNode;
			this.baseRoot.onTap += RootTap;
			// Without this, a tap inside the panel would bubble to the root and close the tool.
			this.onTap += (s, e)=>{ e.StopPropagation(); };
		}
	
		protected virtual void RootTap(Element pSender, Event pEvent)
		{
			// Needs SetTab to have been called, or this dereferences null.
			this.stackedTab.SetActiveTool(null);
		}

		protected virtual void BaseInit()
		{
			atlas = Atlas.Get("photoStudio");
			this.Style("color:#0007;");
		}

		protected virtual void CreateContent()
		{
		}

		internal virtual void SetTab(StackedTab stackedTab)
		{
			this.stackedTab = stackedTab;
		}

		internal void Deactivate()
		{
			Remove();
		}

		internal void Activate()
		{
		}

		public override void Remove ()
		{
			base.Remove ();
			// Unsubscribes from the root so a removed tool no longer closes the active tool.
			this.baseRoot.onTap -= RootTap;
		}
	}
}
