/*
 * Holds one aerography layer's placement, color, flip and symmetry settings, which chained setters
 * fill in. ToJSON writes those settings as a JSON object, and ParseList rebuilds a layer from an
 * already parsed dictionary. Meshes are shared through a static reference-counted cache keyed by
 * the prefab's model name. Init takes a reference, Release or Remove drops it, and the last
 * release unloads the asset. SetParams must run before Init, because Init reads the prefab that
 * SetParams picks.
 */
using System.Collections.Generic;
using LanteTra.Common;
using UnityEngine;
using System.Text;
using System.Globalization;

namespace DB.Cars.Aero
{
	public class Layer
	{
		/// <summary>
		/// Guards Init and Release so that each layer holds at most one reference on its mesh and
		/// every lock is paired with exactly one release.
		/// </summary>
		private bool inited = false;
		/// <summary>
		/// Shared by all layers and created lazily by LockMesh, with one MeshUtility per model
		/// name; entries are never removed, only their meshes unloaded.
		/// </summary>
		private static Dictionary<string, MeshUtility> meshCach;
		
		public Mesh mesh
		{
			get;
			private set;
		}

		public Side side
		{
			get;
			private set;
		}
		
		public VinylPartition partition
		{
			get;
			private set;
		}

		public int id
		{
			get;
			private set;
		}

		public Vector2 position
		{
			get;
			private set;
		}

		public Vector2 size
		{
			get;
			private set;
		}

		public float morphing
		{
			get;
			private set;
		}

		public float rotation
		{
			get;
			private set;
		}

		public bool proportionLocked
		{
			get;
			private set;
		}

		public Color32 mainColor
		{
			get;
			private set;
		}

		public Color32 addColor
		{
			get;
			private set;
		}

		public FlipMode flipMode { get; private set; }
		public SymmetryMode symmetry { get; private set; }

		public Aerography owner { get; private set; }
		public LayerPrefab prefab { get; private set; }

		public void SetOwner(Aerography owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// On an inited layer this first releases the old prefab's mesh and clears inited, so Init
		/// must be called again to lock the new model's mesh.
		/// </summary>
		public Layer SetParams(VinylPartition partition, int id)
		{
			if(inited)
			{
				Debug.Log("layer reinialization");
				inited = false;
				ReleaseMesh(prefab.modelName);
			}
			prefab = LayerPrefab.GetPrefab(partition, id);
			this.partition = partition;
			this.id = id;
			return this;
		}

		public Layer SetSide(Side side)
		{
			this.side = side;
			return this;
		}

		public Layer SetSize(float size)
		{
			this.size = new Vector2(size, size);
			return this;
		}

		public Layer SetSize(Vector2 size)
		{
			this.size = size;
			return this;
		}

		public Layer SetMorfing(float morfing)
		{
			this.morphing = morfing;
			return this;
		}

		public Layer SetPosition(Vector2 position)
		{
			this.position = position;
			return this;
		}

		public Layer SetRotation(float rotation)
		{
			this.rotation = rotation;
			return this;
		}

		public Layer SetMainColor(Color32 color)
		{
			this.mainColor = color;
			return this;
		}

		public Layer SetAddColor(Color32 color)
		{
			this.addColor = color;
			return this;
		}

		public Layer SetFlip(FlipMode mode)
		{
			this.flipMode = mode;
			return this;
		}

		public Layer SetSymmetry(SymmetryMode mode)
		{
			this.symmetry = mode;
			return this;
		}

		/// <summary>
		/// Repeated calls do nothing, and mesh stays null until this runs once.
		/// </summary>
		public void Init()
		{
			if (inited)
				return;
			inited = true;
			this.mesh = LockMesh(prefab.modelName);
		}

		public void Release()
		{
			if (!inited)
				return;
			inited = false;
			ReleaseMesh(prefab.modelName);
		}

		/// <summary>
		/// Copies the settings but not owner, mesh or inited state, so the clone holds no mesh
		/// reference until its own Init.
		/// </summary>
		public Layer Clone()
		{
			Layer clone = new Layer();
			clone.SetMorfing(this.morphing);
			clone.SetParams(this.partition, this.id);
			clone.SetPosition(this.position);
			clone.SetRotation(this.rotation);
			clone.SetSide(this.side);
			clone.SetSize(this.size);
			clone.SetFlip(flipMode);
			clone.SetMainColor(this.mainColor);
			clone.SetAddColor(this.addColor);
			clone.SetSymmetry(symmetry);
			return clone;
		}

		public void Remove()
		{
			Release();
		}

		/// <summary>
		/// Floats use the invariant culture so the decimal separator is a period in any locale, and
		/// enums are written as their integer values.
		/// </summary>
		public void ToJSON(StringBuilder stream)
		{
			stream.Append("{");
			stream.Append("\"prt\":").Append((int)partition);
			stream.Append(",\"side\":").Append((int)side);
			stream.Append(",\"id\":").Append(id);
			Vector2 pos = position;
			stream.Append(",\"posX\":").Append(pos.x.ToString(CultureInfo.InvariantCulture));
			stream.Append(",\"posY\":").Append(pos.y.ToString(CultureInfo.InvariantCulture));
			Vector2 size = this.size;
			stream.Append(",\"sizeX\":").Append(size.x.ToString(CultureInfo.InvariantCulture));
			stream.Append(",\"sizeY\":").Append(size.y.ToString(CultureInfo.InvariantCulture));
			stream.Append(",\"morph\":").Append(morphing.ToString(CultureInfo.InvariantCulture));
			stream.Append(",\"rot\":").Append(rotation.ToString(CultureInfo.InvariantCulture));
			stream.Append(",\"fm\":").Append((int)flipMode);
			stream.Append(",\"sm\":").Append((int)symmetry);
			stream.Append(",\"c1\":").Append(ColorToInt(mainColor));
			stream.Append(",\"c2\":").Append(ColorToInt(addColor));
			stream.Append("}");
		}

		/// <summary>
		/// Packs red into the lowest byte, then green and blue, and drops alpha; for example r=255,
		/// g=128, b=0 gives 255 + 128*256 = 33023.
		/// </summary>
		private static int ColorToInt(Color32 col)
		{
			return (col.r << 0) | (col.g << 8) | (col.b << 16);
		}

		/// <summary>
		/// Alpha is always restored as 255, so a translucent color does not survive a round trip
		/// through ToJSON and ParseList.
		/// </summary>
		private static Color32 IntToColor(int cValue)
		{
			int r = ((cValue >> 0) & 0xFF);
			int g = ((cValue >> 8) & 0xFF);
			int b = ((cValue >> 16) & 0xFF);
			return new Color32((byte)r, (byte)g, (byte)b, 255);
		}

		/// <summary>
		/// Missing keys fall back to defaults: 0.5 for position and size, zero otherwise, so
		/// missing colors become opaque black. The layer returned is not inited and has no owner.
		/// </summary>
		public static Layer ParseList(Dictionary<string, object> json)
		{
			Layer layer = new Layer();
			layer.SetParams((VinylPartition)json.GetInt("prt", 0), json.GetInt("id", 0));
			layer.side = (Side)json.GetInt("side", 0);
			layer.position = new Vector2(json.GetFloat("posX", 0.5f), json.GetFloat("posY", 0.5f));
			layer.size = new Vector2(json.GetFloat("sizeX", 0.5f), json.GetFloat("sizeY", 0.5f));
			layer.morphing = json.GetFloat("morph", 0f);
			layer.rotation = json.GetFloat("rot", 0f);
			layer.mainColor = IntToColor(json.GetInt("c1", 0));
			layer.addColor = IntToColor(json.GetInt("c2", 0));
			layer.flipMode = (FlipMode)json.GetInt("fm", 0);
			layer.symmetry = (SymmetryMode)json.GetInt("sm", 0);
			return layer;
		}
		
		private class MeshUtility
		{
			private int linkCount;
			private string id;
			private Mesh mesh;

			public MeshUtility(string id)
			{
				this.id = id;
				linkCount = 0;
				mesh = null;
			}

			/// <summary>
			/// Only the first lock loads from Resources under "vinyl/"; later locks return the same
			/// mesh.
			/// </summary>
			public Mesh Lock()
			{
				linkCount++;
				if (linkCount == 1)
				{
					mesh = Resources.Load<Mesh>("vinyl/" + id);
				}
				return mesh;
			}

			/// <summary>
			/// When the count reaches zero, the asset is unloaded and the field cleared, so the
			/// next Lock loads it again.
			/// </summary>
			public void Release()
			{
				linkCount--;
				if (linkCount == 0)
				{
					Resources.UnloadAsset(mesh);
					mesh = null;
				}
			}
		}

		/// <summary>
		/// Each call adds one reference and must be matched by exactly one ReleaseMesh with the
		/// same name.
		/// </summary>
		public static Mesh LockMesh(string name)
		{
			if (meshCach == null)
			{
				meshCach = new Dictionary<string, MeshUtility>(50);
			}
			MeshUtility utl = null;
			if (meshCach.ContainsKey(name))
			{
				utl = meshCach[name];
			}
			else
			{
				utl = new MeshUtility(name);
				meshCach[name] = utl;
			}
			return utl.Lock();
		}

		/// <summary>
		/// A null name, a cache that was never created or an unknown name is silently ignored.
		/// </summary>
		public static void ReleaseMesh(string name)
		{
			if (name == null)
				return;
			if (meshCach == null)
				return;
			if (meshCach.ContainsKey(name))
			{
				MeshUtility utl = meshCach[name];
				utl.Release();
			}
		}
	}

	/// <summary>
	/// As a struct, every copy carries its own opened flag, which is the only field that can change
	/// and starts false.
	/// </summary>
	public struct PartitionOpeningData
	{
		public readonly int collectionCount;
		public readonly VinylPartition partition;
		public readonly int gold;
		public bool opened;

		public PartitionOpeningData(VinylPartition partition, int count, int gold)
		{
			this.partition = partition;
			this.collectionCount = count;
			this.gold = gold;
			this.opened = false;
		}
	}
}
