/*
 * Side menu that slides between stacked pages. One instance is kept in a static field, and Toggle
 * either creates it or removes it. A tap anywhere on the UI root closes the menu, while taps on
 * the menu itself stop propagating and never reach that handler. Pages are ContentHolders: pushing
 * keeps the outgoing page on a stack, and popping removes the top page and restores the previous
 * one. Each transition is animated over 0.33 s in Update.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.FX;
using System;
using System.Collections.Generic;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Burger
{
	public class BurgerMenu : TexturedRect
	{
		private enum Routine
		{
			idle,
			pushing,
			poping
		}

		private BurgerMenu.Routine currentRoutine;
		private float routineProgress;

		private static BurgerMenu current;

		private ContentHolder currentHolder;
		private ContentHolder addHolder;
		private Stack<ContentHolder> contentStack;

		private Element rootElement;

		/// <summary>
		/// Equal to the 0.4236 sh menu width, so a page offset by this amount lies just outside the
		/// panel.
		/// </summary>
		private const float slideOffset = 0.4236f;

		public BurgerMenu()
		{
			Style("width:0.4236sh;height:100%;z-index:200;color:#121417;").AppendToRoot();
			new TexturedRect().Style("width:3px;height:100%;right:0px;z-index:15;color:#283236;").AppendTo(this);
			contentStack = new Stack<ContentHolder>(5);
			currentRoutine = Routine.idle;
			routineProgress = 0;
			currentHolder = new MainContents(this);
			rootElement = root;
			Application.ExecuteAfterUpdate(() =>
			{
				rootElement.onTap += RootTap;
			});
			OnTap((s,e)=>
			{
				e.StopPropagation();
			});
		}

		public static void Toggle()
		{
			if (current == null)
			{
				current = new BurgerMenu();
			}
            else
			{
				current.Remove();
            }
        }

		/// <summary>
		/// The new holder must already be a child of the menu; the ContentHolder constructor
		/// appends itself.
		/// </summary>
		public void PushContent(ContentHolder holder)
		{
			addHolder = currentHolder;
			currentHolder = holder;
			contentStack.Push(addHolder);
			currentRoutine = Routine.pushing;
			routineProgress = 0;
		}

		public void PopContent()
		{
			addHolder = currentHolder;
			// Call only after at least one PushContent, since Pop on an empty Stack throws
			// InvalidOperationException.
			currentHolder = contentStack.Pop();
			currentHolder.Show();
			currentRoutine = Routine.poping;
			routineProgress = 0;
		}

		private void RootTap(Element pSender, LanteTra.UI.Event pEvent)
		{
			Remove();
		}

		public override void Remove()
		{
			rootElement.onTap -= RootTap;
			base.Remove();
			// The static is cleared only when it points at this instance, which lets Toggle create
			// a fresh menu next time.
			if (current == this) { current = null; }
        }

		public override void Update()
		{
			base.Update();
			switch(currentRoutine)
			{
				case Routine.pushing:
				{
					routineProgress += UnityEngine.Time.deltaTime;
					// Progress is elapsed time divided by 0.33 s. At 0.165 s, part is 0.5: the
					// outgoing page sits at -0.2118 sh and the incoming page at 0.2118 sh.
					float part = routineProgress / 0.33f;
					if(part > 1)
					{
						part = 1;
						currentRoutine = Routine.idle;
						// A pushed-away page is only hidden, because it stays on the stack for a
						// later pop.
						addHolder.Hide();
						currentHolder.left = new Unit(0);
					}else
					{
						addHolder.left = new Unit(-slideOffset * part, SUnit.screenHeight);
						currentHolder.left = new Unit(slideOffset * (1 - part), SUnit.screenHeight);
					}

					break;
				}
				case Routine.poping:
				{
					routineProgress += UnityEngine.Time.deltaTime;
					float part = routineProgress / 0.33f;
					if(part > 1)
					{
						part = 1;
						currentRoutine = Routine.idle;
						// A popped page is removed rather than hidden, since it is no longer kept
						// on the stack.
						addHolder.Remove();
						currentHolder.left = new Unit(0);
					}else
					{
						addHolder.left = new Unit(slideOffset * part, SUnit.screenHeight);
						currentHolder.left = new Unit(slideOffset * (part - 1), SUnit.screenHeight);
					}
					break;
				}
			}

		}
	}

	public class ContentHolder : Rect
	{
		BurgerMenu menu;

		public ContentHolder(BurgerMenu menu, bool needBack = true)
		{
			Style("width:100%;height:100%;");
			if(needBack)
			{
				new MenuItem(Localization.GetString("garage.burger.back"), ()=>
				{
					menu.PopContent();
				}).AppendTo(this);
			}
			this.menu = menu;
			AppendTo(menu);
		}
	}

	/// <summary>
	/// Menu row whose background fades to 6% white over 0.15 s while a finger is over it, and back
	/// to transparent when the finger leaves. The action runs on finger up.
	/// </summary>
	public class MenuItem : TexturedRect
	{
		public MenuItem(string name, Action tapAction)
		{
			Style("width:100%;height:0.080sh;color:#fff0;");
			new Label(0.05f.screenHeight(),Font.TextAlign.left,Font.TextVAlign.top).SetText(name).SDF_SetThreshold(0.1f,0.5f).Style("width:0.3684sh;height:0.05sh;left:0.05sh;top:0.007sh;color:#6dcff6;").AppendTo(this);
			OnFingerOver((s,e)=>
			{
				Highlight();
			});
			OnFingerOut((s,e) =>
			{
				hihlightOff();
			});
			OnFingerUp((s, e) =>
			{
				tapAction();
			});
		}

		void Highlight()
		{
			Animate(0.15f, new LanteTra.UI.Animations.Color(new UnityEngine.Color(1,1,1,0.06f)));
		}

		void hihlightOff()
		{
			Animate(0.15f, new LanteTra.UI.Animations.Color(new UnityEngine.Color(1, 1, 1, 0f)));
		}

		public void CreateSplitter()
		{
			new TexturedRect().Style("width:0.3344sh;height:2px;center:0px;color:#283236;").AppendTo(this);
		}
	}
}
