/*
 * Lays out the resource-market page: a scrolling area with a cooldown line at the top and eight
 * resource slots in a three-column grid. Each instance registers itself as the static current one
 * and loads the resource sale actions. Market cooldown events show or hide the label and, when a
 * cooldown ends, refresh every slot's price. While a cooldown is active, Update redraws the
 * remaining time whenever its whole-second value changes.
 */
namespace DB.GUI.PremiumShop {
	public class ResourcePartition : Partition {
		/// <summary>
		/// Set by each constructor call, so it points at the most recently built partition.
		/// </summary>
		public static ResourcePartition current;
		ResourceSlot[] slots;
		
		LanteTra.UI.Label cooldownLabel;
		
		public System.Collections.Generic.List<DB.PremiumShop.Actions.Sales.Resources.IResourcesSale> resourcesSale;
		
		public ResourcePartition(Shop owner) : base(owner, ShopPartition.resources) {
			current = this;
			resourcesSale = DB.PremiumShop.Actions.ShopAction.GetActionsByType<DB.PremiumShop.Actions.Sales.Resources.IResourcesSale>();
			
			var area = new LanteTra.UI.ScrollingZoneVertical().Style("width:100%;height:100%;").AppendTo(this) as LanteTra.UI.ScrollingZoneVertical;
			cooldownLabel =
			new LanteTra.UI.Label(
				new LanteTra.UI.ScreenHeight(0.05f),
				LanteTra.UI.Font.TextAlign.left,
				LanteTra.UI.Font.TextVAlign.top
			).SetColorFilling().SetText(string.Empty).Style("width:100%;height:0.09sh;left:0.03sh;top:0.004sh;").AppendTo(area) as LanteTra.UI.Label;
			
			slots = new ResourceSlot[8];
			
			// All values are in screen heights: rows start 0.075sh down and are 0.3718sh apart,
			// and columns sit 0.305sh left of, at, and right of the centre. The third row holds
			// only carbone and titanium.
			const float slot_vspace = 0.0750f;
			const float slot_hspace = 0.3050f;
			const float offsetY = 0.3718f;
			
			var slot = default(ResourceSlot);
			
			slot = new ResourceSlot(ResourceID.metall).AppendTo(area) as ResourceSlot;
			slots[0] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace);
			slot.center = new LanteTra.UI.ScreenHeight(-slot_hspace);
			slot = new ResourceSlot(ResourceID.aluminium).AppendTo(area) as ResourceSlot;
			slots[1] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace);
			slot.center = new LanteTra.UI.ScreenHeight(0f);
			slot = new ResourceSlot(ResourceID.plastic).AppendTo(area) as ResourceSlot;
			slots[2] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace);
			slot.center = new LanteTra.UI.ScreenHeight(slot_hspace);
			slot = new ResourceSlot(ResourceID.lubricate).AppendTo(area) as ResourceSlot;
			slots[3] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace+offsetY*1);
			slot.center = new LanteTra.UI.ScreenHeight(-slot_hspace);
			slot = new ResourceSlot(ResourceID.chip).AppendTo(area) as ResourceSlot;
			slots[4] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace+offsetY*1);
			slot.center = new LanteTra.UI.ScreenHeight(0f);
			slot = new ResourceSlot(ResourceID.rubber).AppendTo(area) as ResourceSlot;
			slots[5] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace+offsetY*1);
			slot.center = new LanteTra.UI.ScreenHeight(slot_hspace);
			slot = new ResourceSlot(ResourceID.carbone).AppendTo(area) as ResourceSlot;
			slots[6] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace+offsetY*2);
			slot.center = new LanteTra.UI.ScreenHeight(-slot_hspace);
			slot = new ResourceSlot(ResourceID.titanium).AppendTo(area) as ResourceSlot;
			slots[7] = slot;
			slot.top = new LanteTra.UI.ScreenHeight(slot_vspace+offsetY*2);
			slot.center = new LanteTra.UI.ScreenHeight(0f);
			
			
			// Content height covers three full rows, (0.075 + 3 × 0.3718) = 1.1904 screen heights,
			// converted to pixels.
			area.scrollingZoneSize = (slot_vspace + offsetY*3) * LanteTra.UI.GUI.screenHeight;
			
			DB.PremiumShop.Resource.ResourceMarket.onCooldownStateChanged += ResourcepPriceCooldownStateChanged;
			
			// priceCooldownTime is an absolute time compared with Application.localTime; zero
			// means no cooldown, so the countdown starts only when it is set.
			priceCooldownTime = DB.PremiumShop.Resource.ResourceMarket.priceCooldownTime;
			
			if( priceCooldownTime != 0){
				needUpdateCooldownTimer = true;
				UpdateCooldownLabel(priceCooldownTime - LanteTra.Application.localTime);
			}
		}
		
		/// <summary>
		/// When the cooldown ends, every slot rereads its price. The end time is reread in both
		/// cases, and the timer runs only while onCooldown is true.
		/// </summary>
		void ResourcepPriceCooldownStateChanged (bool onCooldown) {
			if (onCooldown) {
				cooldownLabel.Show();
			}else{
				cooldownLabel.Hide();
				foreach (var slot in slots) {
					slot.UpdatePrice();
				}
			}
			priceCooldownTime = DB.PremiumShop.Resource.ResourceMarket.priceCooldownTime;
			needUpdateCooldownTimer = onCooldown;
			if( needUpdateCooldownTimer == true){
				UpdateCooldownLabel(priceCooldownTime - LanteTra.Application.localTime);
			}
		}
		int lastCD;
		/// <summary>
		/// Splits seconds into hours, minutes and seconds for the localized format; for example,
		/// 3725 gives 1 hour and a remainder of 125, which is 2 minutes and 5 seconds. lastCD keeps
		/// the value so Update redraws only when it changes.
		/// </summary>
		void UpdateCooldownLabel (int time) {
			lastCD = time;
			int hours = time / 3600;
			int minuts = time % 3600;
			int minutsInSec = minuts/60;
			int secs = minuts%60;
			cooldownLabel.SetText(LanteTra.Localization.GetFormatetString("shop.resources.priceCooldown", hours, minutsInSec, secs));
		}
		int priceCooldownTime;
		
		bool needUpdateCooldownTimer;
		
		public override void Update(){
			base.Update();
			if (needUpdateCooldownTimer) {
				int time = priceCooldownTime - LanteTra.Application.localTime;
				if( lastCD != time ){
					UpdateCooldownLabel(time);
				}
			}
		}
		
		/// <summary>
		/// Unsubscribes from the static market event, which would otherwise keep calling into this
		/// removed partition.
		/// </summary>
		public override void Remove () {
			DB.PremiumShop.Resource.ResourceMarket.onCooldownStateChanged -= ResourcepPriceCooldownStateChanged;
			base.Remove();
		}
	}
}
