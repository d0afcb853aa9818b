/*
 * Shows one selectable vinyl sample. The slot locks the sample's mesh by model name when created,
 * releases it in Remove, and reports its partition and 1-based index through the callback on tap.
 */
using DB.Cars.Aero;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	public class SampleSlot : Panel
	{
		System.Action<VinylPartition, int> onSelected;

		VinylPartition partition;
		int index;
		string meshName;

		public SampleSlot(VinylPartition partition, int index, System.Action<VinylPartition, int> onSelected)
			: base(0.0131f.ScreenHeight())
		{
			SetName("SampleSlot");

			this.onSelected = onSelected;
			this.index = index;
			this.partition = partition;

			Atlas atlas = Atlas.Get("vinyls");

			SetSprite(atlas["sampleSelector.slot.back"], 10)
				.Style("width:0.1842sh;height:0.1842sh;");

			onTap += TapAction;

			LayerPrefab prefab = LayerPrefab.GetPrefab(partition, index);
			meshName = prefab.modelName;

			// Every lock here is paired with the ReleaseMesh in Remove, so slots must be disposed
			// through Remove.
			UnityEngine.Mesh mesh = Layer.LockMesh(meshName);

			MeshElement element = new MeshElement(mesh, true);
			float scale = LanteTra.UI.GUI.screenHeight * 0.065f;
			// Negative values on both axes flip the mesh in x and y. At 720 px the scale is 46.8.
			element.scale = new UnityEngine.Vector2(-scale, -scale);
			element
				.Style("center:0px;middle:0px;")
				.AppendTo(this)
				.Render_MeshColor(RMode_MeshColor.multiplay);
		}

		void TapAction(Element pSender, Event pEvent)
		{
			if (onSelected != null) onSelected(partition, index);
		}

		public override void Remove()
		{
			base.Remove();

			Layer.ReleaseMesh(meshName);
		}
    }
}
