/*
 * Runs the vinyl toolkit for the selected car. It works on the car's temporary aerography, swaps
 * in its own camera controller, and builds the layers bar, action bar and side selector. A side
 * change refocuses the camera and refilters the layers bar, and taps on layers or the add button
 * open an EditorTB through EditLayer. The action bar reverts, clears or saves; saving first lists
 * unpaid gold purchases in a basket and saves only once none remain. Remove unlocks the atlas,
 * calls RolebackAerography and restores the previous camera controller.
 */
using Font = LanteTra.UI.Font;
using Unit = LanteTra.UI.Unit;

namespace DB.GUI.Garage.Vinyl.Base
{
	using DB.Cars;
	using DB.Cars.Aero;
	using DB.Environments;
	using DB.GUI.Cameras;
	using DB.GUI.Controllers;
	using DB.GUI.Garage.Vinyl.LayerEditor;
	using DB.Progress;
	using LanteTra;
	using LanteTra.Tools.Unity;
	using LanteTra.UI;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Aero = DB.Cars.Aero;

	public class VinylTB : Toolkit
	{
		Aerography aerography;
		LayersBar layersBar;
		SideSelector sideSelector;
		Atlas vinylsAtlas;

		VinylPjojection vinylCC;
		CameraController oldController;
		ActionBar actionBar;

		Aero.Side activeSide;
		bool[] layersAdded;
		List<PartitionOpeningData> partitionsData;
		List<Purchase> purchadesList;

		public VinylTB()
		{
			Car car = Car.selected;

			vinylsAtlas = Atlas.LockTemporary("texture/gui/atlas/vinyls/", "vinyls");
			aerography = car.GetTemporaryAerography();
			aerography.ComplitedBuild();

			// Order matters here: SideChanged uses vinylCC and layersBar, so both must exist
			// before the initial side is set to right. That first call also builds the first
			// thumbs.
			CreateCameraController();
			CreatelayerBar();
			CreateActionBar();
			CreateSideSelector();

			SideChanged(Aero.Side.right);
		}

		private void CreatelayerBar()
		{
			layersBar = new LayersBar(this).SetAerography(aerography);
		}

		private void CreateActionBar()
		{
			actionBar = new ActionBar().Style("bottom:0.21sh;").AppendTo(container) as ActionBar;
			actionBar.SetActionHandler(delegate (ActionIconType icon)
			{
				switch (icon){
					case ActionIconType.revert:
						RevertAerography();
						break;
					case ActionIconType.clear:
						ClearAerography();
						break;
					case ActionIconType.save:
					case ActionIconType.basket:
						UpdatePurchasesList();

						// Unpaid items open the basket. When it closes, the list is rebuilt and
						// the badge updated, and the aerography is saved only if nothing remains
						// to buy.
						if(purchadesList.Count > 0){
							BasketWindow basket = new BasketWindow(purchadesList);
							basket.onClosed += delegate{
								UpdatePurchasesList();
								actionBar.SetBasketCount(purchadesList.Count);
								if(purchadesList.Count == 0){
									SaveAerography();
								}
							};
						}else{
							SaveAerography();
						}
						
						break;
				}
			});
		}

		private void CreateSideSelector()
		{
			sideSelector = new SideSelector();
			sideSelector.onSideChanged += SideChanged;
			sideSelector.AppendTo(container);
		}

		private void SideChanged(Aero.Side side)
		{
			activeSide = side;
			vinylCC.SetFocusSide(side);

			layersBar.SetSide(side);
		}

		public void EditLayer(Layer layer)
		{
			Controllers.OwnerGarage gui = Environments.OwnerGarage.current.garageGUI;

			// The editor is pushed only while the garage GUI allows a toolkit change; otherwise
			// the request is dropped.
			if (gui.allowToolkitChange){
				gui.PushToolkit(new EditorTB(layer));
			}
		}

		public void UpdatePurchasesList()
		{
			List<Layer> allLayers = aerography.GetLayers();

			// The buffers are created once and cleared on later calls; layersAdded holds one flag
			// per partition value, 15 in all.
			if(layersAdded == null){
				layersAdded = new bool[15];
				partitionsData = new List<PartitionOpeningData>(layersAdded.Length);
				purchadesList = new List<Purchase>(25);
			}else{
				partitionsData.Clear();
				purchadesList.Clear();
				for (int i = 0; i < layersAdded.Length; i++) {
					layersAdded[i] = false;
				}
			}

			// Gold accounts leave both lists empty, so the basket count is zero.
			if(PlayerState.accauntType == AccauntType.gold){
				return;
			}

			foreach (Layer item in allLayers)
			{
				int partition = (int)item.partition;

				if (partition == 0){
					continue;
				}

				// Each partition is looked up once, and only partitions not yet opened become
				// purchases.
				if(!layersAdded[partition])
				{
					layersAdded[partition] = true;
					PartitionOpeningData partData = LayerPrefab.GetPartitionData(item.partition);
					
					if(!partData.opened){
						partitionsData.Add(partData);
					}
				}
			}

			foreach (PartitionOpeningData part in partitionsData)
			{
				Purchase purchase;

				purchase = new Purchase();
				purchase.name = Localization.GetFormatetString("vinyl.gui.basket.partitionBuy", LayerPrefab.GetPartitionName(part.partition));
				purchase.goldCost = part.gold;
				purchase.onPurchased = delegate
				{
					LayerPrefab.OpenPartition(part.partition);
					Metrics.LogEvent("gold.spend", new MetricEventParam("vinyl", new MetricEventParam("partitionOpened", part.partition.ToString())));
				};
				purchadesList.Add(purchase);
			}

			List<LayersCountData> priceList = Aerography.priceList;
			int maxLayers = Car.selected.aerographyMaxLayers;
			int segmentIndex = 0;
			int layerCount = allLayers.Count;
			int layerMatchingIndex = 0;

			// segmentIndex is the first price tier above the car's current layer limit, and
			// layerMatchingIndex is the first tier above the number of layers in use. Either one
			// stays 0 if no tier qualifies.
			for(int i = 0; i < priceList.Count; i++)
			{
				LayersCountData data = priceList[i];

				if(maxLayers < data.maxLayer){
					segmentIndex = i;
					break;
				}
			}

			for (int i = 0; i < priceList.Count; i++)
			{
				LayersCountData data = priceList[i];

				if (layerCount < data.maxLayer)
				{
					layerMatchingIndex = i;
					break;
				}
			}

			// Tiers after the current one, up to the needed one, are billed. With tier limits 10,
			// 20 and 30, a car limit of 9 and 15 layers, segmentIndex is 0 and layerMatchingIndex
			// is 1, so one purchase for 20 is added. Buying it sets the limit to 19, which then
			// falls in tier 1.
			for (int i = segmentIndex + 1; i <= layerMatchingIndex; i++)
			{
				LayersCountData segmentData = priceList[i];
				Purchase purchase;
					
				purchase = new Purchase();
				purchase.name = Localization.GetFormatetString("vinyl.gui.basket.addLayers", segmentData.maxLayer.ToString());
				purchase.goldCost = segmentData.price;
				purchase.onPurchased = delegate
				{
					Car.selected.SetAerographyMaxLayers(segmentData.maxLayer - 1);
					Metrics.LogEvent("gold.spend", new MetricEventParam("vinyl", new MetricEventParam("buyLayers", segmentData.maxLayer)));
				};

				purchadesList.Add(purchase);
			}
		}

		public override bool TryDeactivate()
		{
			return base.TryDeactivate();
		}

		bool secondActivation;

		public override void Activation(Action onComplited)
		{
			base.Activation(onComplited);
			onComplited();
			UpdatePurchasesList();

			actionBar.SetBasketCount(purchadesList.Count);
			// The first activation skips the rebuild, because the constructor already built the
			// thumbs. Later activations rebuild them, since EditorTB may have added, removed or
			// reordered layers.
			if(secondActivation){
				layersBar.UpdateThumbsList();
			}else{
				secondActivation = true;
			}
		}

		public override void Deactivation(Action onComplited)
		{
			base.Deactivation(onComplited);
			onComplited();
		}

		public override bool StopRendering()
		{
			return false;
		}


		private void SaveAerography()
		{
			Car.selected.ApplayAerograophy();
			LanteTra.Environment.current.Escape(true);
			Car.selected.UpdateThumbPicture();
			GameProgress.ForseSave();
		}

		private void ClearAerography()
		{
			aerography.Clear();
			aerography.ComplitedBuild();
			layersBar.UpdateThumbsList();
		}

		private void RevertAerography()
		{
			// The car's aerography is rolled back, the temporary aerography is fetched again and
			// rebuilt, and the layers bar is pointed at it.
			Car.selected.RolebackAerography();
			aerography = Car.selected.GetTemporaryAerography();
			aerography.ComplitedBuild();
			layersBar.SetAerography(aerography);
		}

		private void CreateCameraController()
		{
			oldController = Environments.Garage.current.cameraController;
			vinylCC = new VinylPjojection();
			Environments.Garage.current.cameraController = vinylCC;
		}

		public override void Remove()
		{
			base.Remove();

			LanteTra.UI.Atlas.UnlockTemporary("vinyls");

			Car.selected.RolebackAerography();
			Environments.Garage.current.cameraController = oldController;
		}
	}
}
