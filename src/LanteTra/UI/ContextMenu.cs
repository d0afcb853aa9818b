/*
 * Builds pop-up menus as element trees. Get<T> keeps one shared instance of each subclass, and the
 * subclass overrides GetItems to give the rows for the element the menu is opened on.
 * ShowOnElement first closes any menu this instance already shows. It then stacks one row per item
 * under a root rect, widens the menu to fit the widest label and places it at the cursor.
 * ElementOnBody closes it again.
 */
using UnityEngine;
using System;
using System.Collections.Generic; 

namespace LanteTra.UI {
	public class ContextMenuItem {
		public string text;
		public EventHandler handler;

		public ContextMenuItem(string text, EventHandler handler) {
			this.text = text;
			this.handler = handler;
		}
	}

	public class ContextMenu {
		private Element menuElement;

		private static Dictionary<Type, ContextMenu> menuByType;

		public ContextMenu() {}

		static ContextMenu() {
			menuByType = new Dictionary<Type, ContextMenu>(10);
		}

		private void ShowOnElement(Element element) {
			if (this.menuElement != null) {
				CloseMenu();
			}

			var items = GetItems(element);

			int menuY = 7;
			int itemW = 27;
			// Rows are 27 apart but 25 high, leaving a 2-pixel gap; row i starts at 7 + 27*i, so
			// the third row is at 61.
			int itemH = itemW - 2;

			var menuElem = new TexturedRect().Style("color:#000;z-index:200;").AppendToRoot();

			float menuW = 150;
			for (int i = 0; i < items.Count; i++) {
				var itm = items[i];

				var itemElem = new TexturedRect().Style(
						"width:100%;" +
						"height:" + itemH + "px;" +
						"top:" + (menuY + (itemW * i)) + "px;" +
						"pixel-correction:0,7,0,7;" +
						"color:#333;"
					).AppendTo(menuElem);

				var itemLbl = new Label(new Unit(17), LanteTra.UI.Font.TextAlign.left, LanteTra.UI.Font.TextVAlign.top)
					.SetAutosize(false, false)
					.SetTextAreaSize(new Vector2(500, 25))
					.SetText(itm.text)
					.SDF_SetThreshold(0.2f, 0.5f)
					.Style("top:0px;left:10px;width:100%;height:100%;")
					.AppendTo(itemElem) as Label;

				var itmCalculatedSizeX = itemLbl.fontParams.calculatedSize.x;
				// Width starts at 150 and grows to the widest label, then gets 35 of padding.
				if(menuW < itmCalculatedSizeX){
					menuW = itmCalculatedSizeX;
				}
			}
			menuW += 35;
			// 7 of padding above and below: three items give 14 + 81 = 95.
			float menuH = menuY * 2 + (items.Count * itemW);

			menuElem.width = new Unit(menuW);
			menuElem.height = new Unit(menuH);

			var pos = Cursor.position;
			// A menu that would run past the right or bottom edge opens to the left of or above
			// the cursor instead.
			if(pos.x + menuW > CameraGUI.width) {
				pos.x -= menuW;
			}

			if(pos.y + menuH > CameraGUI.height) {
				pos.y -= menuH;
			}

			menuElem.left = new Unit(pos.x) ;
			menuElem.top = new Unit(pos.y) ;

			this.menuElement = menuElem;
		}

		private void CloseMenu(){
			menuElement.Remove();
			menuElement = null;
		}

		protected virtual List<ContextMenuItem> GetItems(Element element){
			return null;
		}

		public static ContextMenu Get<T>() where T : ContextMenu, new(){
			var t = typeof(T);
			// One instance per concrete type, created on first request with its parameterless
			// constructor.
			if (menuByType.ContainsKey(t)) {
				return menuByType[t];
			}

			var tmpMenu = new T();
			menuByType[t] = tmpMenu;
			return tmpMenu;
		}
		
		internal void AppendToElement(Element target) {}

		internal void RemoveFromElement(Element target) {}

		private void ElementOnClick(Element sender, Event evnt) {
			if(evnt.defaultCanceled) {
				return;
			}

			// Stops the click here so it does not travel on to other handlers.
			evnt.StopPropagation();

			ShowOnElement(sender);
		}

		private void ElementOnBody(Element sender, Event evnt) {
			Debug.Log("this.menuElement " + (this.menuElement != null));
			if (this.menuElement != null) {
				CloseMenu();
			}
		}
	}
}
