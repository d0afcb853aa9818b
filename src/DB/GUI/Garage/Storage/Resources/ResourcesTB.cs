/*
 * Fills a vertical scrolling zone with one ResourceSlot per resource, four per row, skipping null
 * entries and the stabilizer bar. It locks the shop and tuning atlases for the tab's lifetime and
 * releases them in Remove.
 */
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Storage.Resources
{
	public class ResourcesTB : Menu
	{
		private List<ResourceSlot> slots = new List<ResourceSlot>(60);

		public ResourcesTB(Environment environment) : base(environment)
		{
			ScrollingZoneVertical scZone = new ScrollingZoneVertical().Style("width:100%;height:100%;").AppendTo(container) as ScrollingZoneVertical;

			Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/shop/", "shop");
			Atlas atlas2 = Atlas.LockTemporary("texture/gui/atlas/tuning/", "tuning");

			const float slotWidth = 0.305f;

			const float firstTop = 0.100f;
			const float firstLeft = 0.080f;
			const int slotsInline = 4;
			const float offset = 0.3718f;

			int c = 0;
			
			foreach (Resource resource in Resource.resourceList)
			{
				if (resource == null || resource.id == ResourceID.stabilizerBar) continue;

				ResourceSlot slot = new ResourceSlot(resource.id).AppendTo(scZone) as ResourceSlot;

				// Row is c / 4 and column is c % 4; for example, c = 5 gives top 0.1 + 0.3718 =
				// 0.4718sh and left 0.08 + 0.305 = 0.385sh.
				slot.top = new ScreenHeight(firstTop + offset * (c / slotsInline));
				slot.left = new ScreenHeight(firstLeft + slotWidth * (c % slotsInline));

				slots.Add(slot);
				c++;
			}

			// Sized in pixels for one more row than c / 4; for example, c = 6 gives 0.1 + 0.3718 ×
			// 2 = 0.8436 screen heights.
			scZone.scrollingZoneSize = (firstTop + offset * (c / slotsInline + 1)) * LanteTra.UI.GUI.screenHeight;
		}

		
		public override void Remove()
		{
			base.Remove();

			UnityEngine.Debug.Log("Remove");
			Atlas.UnlockTemporary("shop");
			Atlas.UnlockTemporary("tuning");
		}
	}
}
