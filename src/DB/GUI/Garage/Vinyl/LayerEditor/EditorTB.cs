/*
 * Runs the editor toolkit for one aerography layer and exposes itself through the static current
 * field from construction until Remove. SetActiveLayer points the transform holder and layer bar
 * at a layer and rebuilds its aerography; cloning, removing and picking a sample all go through
 * it. A layer with id -1 has no sample yet, so the sample selector opens on primitives at once.
 * Cancelling that selector removes the layer and leaves the editor.
 */
namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	using DB.Cars.Aero;
	using LanteTra;
	using LanteTra.UI;
	using System;
	using System.Collections.Generic;

	public class EditorTB : Toolkit
	{
		Aerography aerography;
		Layer targetLayer;
		List<Layer> layers;
		LayerTransformHolder layerTransformController;
		LayerBar layerBar;

		public static EditorTB current;

		public EditorTB(Layer targetLayer)
		{
			current = this;
			aerography = targetLayer.owner;
			layers = aerography.GetLayers();

			CreateGUI();
			SetActiveLayer(targetLayer);

			if(targetLayer.id == -1){
				OpenSampleSelector(VinylPartition.primitives);
			}
		}

		private void CreateGUI()
		{
			layerTransformController = new LayerTransformHolder(container);
			layerBar = new LayerBar(container);
			CreateActionBar();
		}

		private void CreateActionBar()
		{
			ActionBar actionBar = new ActionBar().Style("bottom:0.21sh;").AppendTo(container) as ActionBar;
			actionBar.SetActionHandler(delegate (ActionIconType icon)
			{
				switch (icon)
				{
					case ActionIconType.apply:
						LanteTra.Environment.current.Escape(true);
						break;
					case ActionIconType.clone:
						Layer newLayer = aerography.CreateLayerCopy(targetLayer);
						SetActiveLayer(newLayer);
						break;
					case ActionIconType.remove:
						// A non-null result becomes the active layer; null leaves the editor and
						// rebuilds the aerography.
						Layer removedLayer = aerography.RemoveLayer(targetLayer);
						if(removedLayer == null){
							LanteTra.Environment.current.Escape(true);
							aerography.ComplitedBuild();
						}else{
							SetActiveLayer(removedLayer);
						}
						break;
					case ActionIconType.moveUp:
						// Each reorder is followed by ComplitedBuild, as SetActiveLayer does for
						// the other edits.
						aerography.MoveLayerUp(targetLayer);
						aerography.ComplitedBuild();
						break;
					case ActionIconType.moveDown:
						aerography.MoveLayerDown(targetLayer);
						aerography.ComplitedBuild();
						break;
				}
			});
		}

		public void OpenSampleSelector(VinylPartition partition)
		{
			SampleSelector sampleSelector = new SampleSelector(partition);
			sampleSelector.onCansled += delegate{
				// Cancel discards the layer only if no sample was ever chosen; an existing layer
				// is left as it is.
				if(targetLayer.id == -1){
					Layer prevLayer = aerography.RemoveLayer(targetLayer);
					LanteTra.Environment.current.Escape(true);
				}
			};
			sampleSelector.onSampleSelected += SampleSelected;
		}

		private void SampleSelected(VinylPartition partition, int id)
		{
			// The chosen sample is written into the layer, which is then applied again so the
			// holder, bar and build pick it up.
			targetLayer.SetParams(partition, id);
			SetActiveLayer(targetLayer);
		}

		private void SetActiveLayer(Layer targetLayer)
		{
			this.targetLayer = targetLayer;
			layerTransformController.SetTargetLayer(targetLayer);
			layerBar.SetLayer(targetLayer);
			this.targetLayer.owner.ComplitedBuild();
		}

		public override void Activation(Action onComplited)
		{
			base.Activation(onComplited);
			onComplited();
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

		public override void Remove()
		{
			base.Remove();
			current = null;
		}
	}
}
