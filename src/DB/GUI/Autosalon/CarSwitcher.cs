/*
 * Shows the dealer's cars in a bottom strip with horizontal scrolling and keeps exactly one slot
 * selected. SetCars rebuilds every slot and selects the first one. Each tap moves the selection,
 * and every change reports the chosen slot's car data through the constructor callback.
 */
using UnityEngine;

using DB.Cars;
using LanteTra.UI;

using System.Collections.Generic;
using System;

namespace DB.GUI.Autosalon
{
	public class CarSwitcher:TexturedRect
	{
		private ScrollingZoneHorizontal scrollingZone;
		
		private List<CarSlot> carSlots;
		
		private Action<DB.Cars.DealerInstanceData> onCarChanged;
		
		public CarSwitcher (Action<DB.Cars.DealerInstanceData> onCarChanged){
			Style("width:100%;height:0.2092sh;color:#000e;bottom:0px;").AppendToRoot();
			scrollingZone = new ScrollingZoneHorizontal()
				.Style("width:100%;height:100%;").AppendTo(this) as ScrollingZoneHorizontal;
			carSlots = new List<CarSlot>(35);
			this.onCarChanged = onCarChanged;
		}
		

		
		
		public void SetCars(List<DB.Cars.DealerInstanceData> list){
			
			scrollingZone.Empty();
			carSlots.Clear();
			selectedSlot = null;
			
			// Positions are in pixels derived from Screen.height. At 1000 px the step is
			// (int)(322.3+0.5)+4 = 326 and the padding is 26.3, so five cars need a scroll size of
			// 5*326 + 52.6 = 1682.6.
			float shWidth = Screen.height;
			float paddingStep = shWidth*0.0263f;
			int step = (int)(shWidth*0.3223f +0.5) + 4;
			
			scrollingZone.scrollingZoneSize = step*list.Count + paddingStep*2;
			
			for(int i=0;i<list.Count;i++){
				
				DB.Cars.DealerInstanceData data = list[i];
				CarSlot slot = new CarSlot(data,TapOnSlot)
					.Style("height:100%;pixel-correction:4,0,5,0;")
					.AppendTo(scrollingZone) as CarSlot;
				
				slot.left = new Unit(i*step + paddingStep);
				carSlots.Add(slot);
				
			}
			
			// The list must hold at least one car, because the first slot is selected
			// unconditionally.
			selectedSlot = carSlots[0];
			selectedSlot.Select();
			if(onCarChanged!=null){
				onCarChanged(selectedSlot.instanceData);
			}
			
		}
		
		CarSlot selectedSlot;
		
		
		/// <summary>
		/// The previous slot is deselected first so that only one border stays highlighted. Tapping
		/// the slot that is already selected still fires the callback again.
		/// </summary>
		private void TapOnSlot(CarSlot slot){
			if(selectedSlot!=null){
				selectedSlot.Deselect();
			}
			selectedSlot = slot;
			slot.Select();
			if(onCarChanged!=null){
				onCarChanged(slot.instanceData);
			}
		}
	}
}
