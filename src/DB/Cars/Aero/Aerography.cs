/*
 * Keeps an ordered list of vinyl layers and paints them into a 1024 by 1024 ARGB32 render texture
 * through projection materials. PrepareAero must run before any layer is projected, because it
 * fills the static per-side viewports that ProjectLayer reads, along with the price list. The
 * editing methods add, copy, remove and reorder list entries. ComplitedBuild then redraws the
 * whole texture from scratch in list order. ToJSON and ParseJSON convert the layer list to and
 * from a JSON object, and Remove frees the layers and the texture unless the instance is shared.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Cars.Aero {
	public struct LayersCountData 
	{
		public readonly int maxLayer;
		public readonly int price;

		public LayersCountData(int maxLayer, int price) {
			this.maxLayer = maxLayer;
			this.price = price;
		}
	}

	public class Aerography {
		public readonly RenderTexture texture;
		private Material projector_SingleColor;
		private Material projector_DoubleColor;
		private Material projector_Colored;
		private Material projector_Erase;

		private List<Layer> layers = new List<Layer>(10);

		/// <summary>
		/// When true, Remove returns early and leaves the layers and texture alive.
		/// </summary>
		public bool isShared;

		/// <summary>
		/// Makes PrepareAero run its body only once; nothing resets it.
		/// </summary>
		static bool inited;
		public static List<LayersCountData> priceList { get; private set; }

		public static void PrepareAero() {
			if (inited)
				return;
			inited = true;
			
			Viewport.Prepare();
			LayerPrefab.Prepare();

			// Steps in ascending maxLayer order: the first entry, for 4 layers, has price 0, and
			// each further step up to 300 lists 70.
			priceList = new List<LayersCountData> ();
			priceList.Add(new LayersCountData (4, 0));
			priceList.Add(new LayersCountData (10, 70));
			priceList.Add(new LayersCountData (25, 70));
			priceList.Add(new LayersCountData (50, 70));
			priceList.Add(new LayersCountData (100, 70));
			priceList.Add(new LayersCountData (200, 70));
			priceList.Add(new LayersCountData (300, 70));

			Vector2 rotX1 = Vector2.one;
			Vector2 rotX2 = new Vector2(-1, 1);
			Vector2 rotY1 = new Vector2(1, -1);
			Vector2 rotY2 = new Vector2(-1, -1);

			// The two branches carry the same numbers with each viewport's second and fourth
			// values swapped, for example Left is 0,0,1,0.247 in one branch and 0,0.247,1,0 in the
			// other. LeftSymmetry reuses Right's region and RightSymmetry reuses Left's. Top,
			// Front and Back keep their own region with one pair of bounds reversed.
			if (Viewport.needInvertV) {
				viewport_Left = new Viewport	(0f, 0f, 1f, 0.247f, rotX2, true,	new Vector2(1, -1));
				viewport_LeftSymmetry = new Viewport	(0f, 0.8408f, 1f, 0.5937f, rotX2, true,	Vector2.one);

				viewport_Top = new Viewport	(0f, 0.247f, 1f, 0.5937f, rotX2, true,	new Vector2(1, -1));
				viewport_TopSymmetry = new Viewport	(0f, 0.5937f, 1f, 0.247f, rotX2, true,	Vector2.one);

				viewport_Right = new Viewport	(0f, 0.8408f, 1f, 0.5937f, rotX1, false,	new Vector2(-1, -1));
				viewport_RightSymmetry = new Viewport	(0f, 0f, 1f, 0.247f, rotX1, false,	Vector2.one);

				viewport_Back = new Viewport	(0f, 0.8408f, 0.3183f, 1f, rotX1, false,	new Vector2(-1, -1));
				viewport_BackSymmetry = new Viewport	(0.3183f, 0.8408f, 0f, 1f, rotX1, false,	Vector2.one);
				
				viewport_Front = new Viewport	(0.3183f, 0.8408f, 0.6396f, 1f, rotX2, true,	new Vector2(1, -1));
				viewport_FrontSymmetry = new Viewport	(0.6396f, 0.8408f, 0.3183f, 1f, rotX2, true,	Vector2.one);
			} else {
				viewport_Left = new Viewport	(0f, 0.247f, 1f, 0f, rotY2, true,	new Vector2(1, 1));
				viewport_LeftSymmetry = new Viewport	(0f, 0.5937f, 1f, 0.8408f, rotY2, true,	Vector2.one);

				viewport_Top = new Viewport	(0f, 0.5937f, 1f, 0.247f, rotY2, true,	new Vector2(1, 1));
				viewport_TopSymmetry = new Viewport	(0f, 0.247f, 1f, 0.5937f, rotY2, true,	Vector2.one);

				viewport_Right = new Viewport	(0f, 0.5937f, 1f, 0.8408f, rotY1, false,	new Vector2(-1, 1));
				viewport_RightSymmetry = new Viewport	(0f, 0.247f, 1f, 0f, rotY1, false,	Vector2.one);

				viewport_Back = new Viewport	(0f, 1f, 0.3183f, 0.8408f, rotY1, false,	new Vector2(-1, 1));
				viewport_BackSymmetry = new Viewport	(0.3183f, 1f, 0f, 0.8408f, rotY1, false,	Vector2.one);
				
				viewport_Front = new Viewport	(0.3183f, 1f, 0.6396f, 0.8408f, rotY2, true,	new Vector2(1, 1));
				viewport_FrontSymmetry = new Viewport	(0.6396f, 1f, 0.3183f, 0.8408f, rotY2, true,	Vector2.one);
			}
		}

		public static void Init() {
			LayerPrefab.Init();
		}

		private Material currentMaterial;
		private int materialPassCount;

		/// <summary>
		/// Each instance owns its texture and four materials. Three share the vinylProjection
		/// shader and differ only by blend keyword; erase uses its own shader.
		/// </summary>
		public Aerography() {
			texture = new RenderTexture (1024, 1024, 0, RenderTextureFormat.ARGB32);
			texture.filterMode = FilterMode.Bilinear;
			projector_SingleColor = new Material(Shader.Find("cars/vinylProjection"));
			projector_SingleColor.EnableKeyword("VINIL_COLOR_BLEND_SINGLE");

			projector_DoubleColor = new Material(Shader.Find("cars/vinylProjection"));
			projector_DoubleColor.EnableKeyword("VINIL_COLOR_BLEND_DOUBLE");

			projector_Colored = new Material(Shader.Find("cars/vinylProjection"));
			projector_Colored.EnableKeyword("VINIL_COLOR_BLEND_COLORED");

			projector_Erase = new Material(Shader.Find("cars/vinylProjection_Erase"));

			isShared = false;
		}

		/// <summary>
		/// Any side outside the five cases falls back to the left viewport.
		/// </summary>
		public static Viewport GetSideViewport(Side side) {
			switch (side) {
				case Side.left: return viewport_Left;
				case Side.top: return viewport_Top;
				case Side.right: return viewport_Right;
				case Side.front: return viewport_Front;
				case Side.back: return viewport_Back;
			}
			return viewport_Left;
		}
	
		/// <summary>
		/// Each layer is cloned and re-owned through SetLayers. The copy has its own blank texture
		/// and isShared false, so it shows nothing until ComplitedBuild runs on it.
		/// </summary>
		public Aerography Clone() {
			Aerography result = new Aerography ();

			List<Layer> newLayers = new List<Layer>(this.layers.Count + 10);
			for (int i = 0, count = this.layers.Count; i < count; i++) {
				newLayers.Add(this.layers[i].Clone());
			}
			result.SetLayers(newLayers);

			return result;
		}

		/// <summary>
		/// Stores the caller's list object itself, so edits through either reference affect both.
		/// </summary>
		public void SetLayers(List<Layer> layers) {
			this.layers = layers;
			foreach (var layer in layers) {
				layer.SetOwner(this);
			}
		}

		/// <summary>
		/// Returns a neighbour of the removed layer for the caller. Removing B from [A,B,C] returns
		/// A; removing A returns B, now at index 0; removing the only layer, or one not in the
		/// list, returns null.
		/// </summary>
		public Layer RemoveLayer(Layer layer) {
			int index = layers.IndexOf (layer);
			if (index == -1)
				return null;
			layers.RemoveAt (index);

			if (index > 0) {
				return layers[index-1];
			} else {
				if (layers.Count > index) {
					return layers[index];
				}
				return null;
			}
		}

		/// <summary>
		/// Moves the layer one step toward the end, so it is drawn later. With [A,B,C,D], moving B
		/// gives [A,C,B,D]; moving C fails the index test after removal and is appended, giving
		/// [A,B,D,C]; moving D leaves the order unchanged.
		/// </summary>
		public void MoveLayerUp(Layer layer) {
			int index = layers.IndexOf (layer);
			if (index == -1)
				return;

			if (layers.Count == index -1)
				return;

			layers.RemoveAt (index);
			if (index < layers.Count -1) {
				layers.Insert (index +1, layer);
			} else {
				layers.Add(layer);
			}
		}

		public void MoveLayerDown(Layer layer) {
			int index = layers.IndexOf (layer);
			// Index 0 or a layer not in the list leaves the order as it is; otherwise the layer
			// swaps with its predecessor.
			if (index <= 0)
				return;

			layers.RemoveAt (index);
			layers.Insert (index-1, layer);
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public List<Layer> GetLayers() {
			if (layers == null) {
				layers = new List<Layer>(15);
			}
			return layers;
		}

		public bool isEmpty { get {return layers == null || layers.Count == 0;} }

		/// <summary>
		/// New layers start centred at (0.5, 0.5) with size 0.3, no rotation or flip, and fixed
		/// default colours, and are appended so they are drawn last.
		/// </summary>
		public Layer CreateLayer(Side side) {
			Layer layer = new Layer ();
			layer.SetParams (VinylPartition.not_selected, -1);
			layer.SetOwner (this);
			layer.SetMainColor(new Color32((byte) 127, (byte) 190, (byte) 127, 255));
			layer.SetAddColor(new Color32((byte) 127, (byte) 127, (byte) 190, 255));
			layer.SetRotation (0).SetPosition (new Vector2 (0.5f, 0.5f)).SetSize (0.3f).SetSide(side).SetFlip(FlipMode.off);
			layers.Add (layer);
			return layer;
		}

		public void Clear() {
			if (layers == null)
				return;
			for (int i = 0, count = layers.Count; i < count; i++) {
				Layer layer = layers[i];
				layer.Remove();
			}
			layers.Clear ();
		}

		public Layer CreateLayerCopy(Layer layer) {
			Layer clone = layer.Clone ();
			// Offsets the copy on both axes, so (0.5, 0.5) becomes (0.55, 0.55). It goes right
			// after its source, or at the end if the source is absent or last.
			clone.SetPosition (clone.position + Vector2.one *0.05f);
			clone.SetOwner (this);

			int index = layers.IndexOf (layer);
			if (index == -1 || index >= layers.Count-1) {
				layers.Add (clone);
			} else {
				layers.Insert(index +1, clone);
			}
			return clone;
		}

		/// <summary>
		/// Saves the active render target, clears the texture's colour and depth to transparent,
		/// draws the layers in order, and restores the saved target on both return paths. Layers
		/// whose id is -1 are skipped.
		/// </summary>
		public void ComplitedBuild() {
			var prevRT = RenderTexture.active;
			RenderTexture.active = texture;
			GL.Clear(true, true, Color.clear);

			if (layers == null) {
				RenderTexture.active = prevRT;
				return;
			}
			for (int i = 0, count = layers.Count; i < count; i++) {
				Layer layer = layers[i];
				if (layer.id == -1)
					continue;
				layer.Init();
				ProjectLayer(layer);
			}
			RenderTexture.active = prevRT;
		}

		public void Remove() {
			if (isShared)
				return;
			if (layers == null)
				return;
			for (int i = 0, count = layers.Count; i < count; i++) {
				Layer layer = layers[i];			
				layer.Release();
			}
			// Only the texture is destroyed here; the list keeps its entries.
			UnityEngine.Object.Destroy(texture);
		}

		private void ProjectLayer(Layer layer) {
			Matrix4x4 range = Matrix4x4.identity;
			PrepareMaterial(layer);

			Viewport viewport;
			Viewport symmetry;
			viewport = new Viewport();
			symmetry = new Viewport();

			switch (layer.side) {
				case Side.top: viewport = viewport_Top; symmetry = viewport_TopSymmetry; break;
				case Side.left: viewport = viewport_Left; symmetry = viewport_LeftSymmetry; break;
				case Side.right: viewport = viewport_Right; symmetry = viewport_RightSymmetry; break;
				case Side.front: viewport = viewport_Front; symmetry = viewport_FrontSymmetry; break;
				case Side.back: viewport = viewport_Back; symmetry = viewport_BackSymmetry; break;
				default: return;
			}
			// Rotation is kept in radians and converted for DrawMesh. With symmetry enabled the
			// same mesh is drawn again through the mirrored viewport.
			DrawMesh (layer.mesh, viewport, layer.position, layer.rotation*Mathf.Rad2Deg, layer.size, layer.morphing, layer.flipMode);
			if (layer.symmetry == SymmetryMode.enabled) {
				DrawMesh (layer.mesh, symmetry, layer.position, layer.rotation*Mathf.Rad2Deg, layer.size, layer.morphing, layer.flipMode);
			}
		}

		private void PrepareMaterial(Layer layer) {
			switch (layer.prefab.blending) {
				// Each colour blend mode draws three shader passes; erase draws one.
				case LayerBlending.singleColor: currentMaterial = projector_SingleColor; materialPassCount = 3; break;
				case LayerBlending.doubleColor: currentMaterial = projector_DoubleColor; materialPassCount = 3; break;
				case LayerBlending.colored: currentMaterial = projector_Colored; materialPassCount = 3; break;
				case LayerBlending.erase: currentMaterial = projector_Erase; materialPassCount = 1; break;
			}

			currentMaterial.SetColor ("_baseColor", layer.mainColor);
			currentMaterial.SetColor ("_addColor", layer.addColor);
		}

		private void DrawMesh(Mesh mesh, Viewport viewPort, Vector2 position, float rotation, Vector2 size, float morphing, FlipMode flipMode) {
			currentMaterial.SetFloat ("_VinylViewportRatio", viewPort.aspectRatio);

			// The viewport's baseFlip signs the scale first, then the flip mode negates one more
			// axis.
			Vector3 scale = new Vector3 (size.x * viewPort.baseFlip.x, size.y * viewPort.baseFlip.y, 1);

			if (flipMode == FlipMode.flipHorizontal) {
				scale.x = -scale.x;
			} else if (flipMode == FlipMode.flipVertical) {
				scale.y = -scale.y;
			}

			currentMaterial.SetMatrix ("_VinyltRS", 
				Matrix4x4.TRS(
					Vector3.zero,
					Quaternion.Euler(0, 0, viewPort.flipRotation ? -rotation : rotation), 
					scale
				)
			);

			currentMaterial.SetVector ("_TransformData", new Vector4 (position.x, position.y, morphing, 0.5f));
			currentMaterial.SetVector ("_VinylViewport", new Vector4 (viewPort.pivot_X, viewPort.pivot_Y, viewPort.width, viewPort.height));

			// Edge softness shrinks as the layer grows. Size (0.3, 0.3) has magnitude about 0.424,
			// which gives about 0.236 and thresholds near (0.264, 0.736). A zero size divides to
			// infinity and clamps to 0.45.
			float smooth = 1f / size.magnitude * 0.1f;
			if (smooth < 0.002f) {
				smooth = 0.002f;
			} 
			else if (smooth > 0.45f) {
				smooth = 0.45f;
			}
			currentMaterial.SetVector ("_VinylSmoothThreshold", new Vector4 (0.5f-smooth, 0.5f+smooth, 0, 0));

			for (int pass = 0; pass < materialPassCount; pass++) {
				currentMaterial.SetPass(pass);
				// The identity matrix is used because placement comes from the material
				// parameters. Drawing lands in whatever render target is active, which
				// ComplitedBuild sets to the texture.
				Graphics.DrawMeshNow (mesh, Matrix4x4.identity);
			}
		}

		/// <summary>
		/// Shared by all instances and assigned only in PrepareAero.
		/// </summary>
		private static Viewport viewport_Top;
		private static Viewport viewport_TopSymmetry;
		private static Viewport viewport_Left;
		private static Viewport viewport_LeftSymmetry;
		private static Viewport viewport_Right;
		private static Viewport viewport_RightSymmetry;
		private static Viewport viewport_Back;
		private static Viewport viewport_BackSymmetry;
		private static Viewport viewport_Front;
		private static Viewport viewport_FrontSymmetry;

		/// <summary>
		/// A null layer list still yields an empty layers array.
		/// </summary>
		public void ToJSON(StringBuilder stream) {
			stream.Append ("{\"type\":\"data\",\"layers\":[");
			if (layers != null) {
				for (int i = 0; i < layers.Count; i++) {
					Layer layer = layers[i];
					if (i != 0) {
						stream.Append (',');
					}
					layer.ToJSON(stream);
				}
			}
			stream.Append ("]");
			stream.Append ("}");
		}

		/// <summary>
		/// Returns null for a null root or any type other than "data". A missing layers array
		/// leaves the default empty list. Entries for which GetJSON gives null are skipped, and
		/// layers whose prefab has no modelName are dropped.
		/// </summary>
		public static Aerography ParseJSON(Dictionary<string, object> root) {
			if (root == null)
				return null;
			string type = root.GetString ("type");
			if (type == "data") {
				Aerography vinyl = new Aerography ();
				List <object> layers = root.GetArray ("layers");
				if (layers != null) {
					List<Layer> newLayers = new List<Layer>(layers.Count + 5);
					for (int i = 0; i < layers.Count; i++) {
						Dictionary <string, object> layerJSON = layers.GetJSON (i);
						if (layerJSON != null) {
							Layer layer = Layer.ParseList (layerJSON);
							if (layer.prefab.modelName != null) {
								newLayers.Add (layer);
							}
						}
					}
					vinyl.SetLayers (newLayers);
				}
				return vinyl;
			}
			return null;
		}
	}
}
