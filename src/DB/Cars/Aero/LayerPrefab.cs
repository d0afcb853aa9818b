/*
 * Holds a static catalogue of vinyl layer prefabs keyed by partition and index, and tracks which
 * vinyl partitions the player has unlocked. Prepare fills the catalogue through the Register_
 * methods and builds the fallback prefab and the ordered opening sequence. It must run before
 * Init, GetPrefab or any unlocking query, because all of them read the static fields it creates.
 * Init works out the current unlock step from the stored vinyl count and subscribes to collection
 * changes; each change can then advance that step by one partition and queue a reward. Manually
 * opened partitions live in a bit mask that Load and Save persist under the "parts" key, while the
 * step index is recomputed on every Init.
 */
using DB.Activty;
using DB.Events;
using DB.GUI.Rewards;
using DB.Progress;
using DB.Progress.Collections;
using LanteTra;
using LanteTra.Common;
using System.Collections.Generic;
using System.Text;

namespace DB.Cars.Aero {
	/// <summary>
	/// Value type that records how one vinyl layer is blended, whether it may morph, and which
	/// model path the builder loads. Because it is a struct, GetPrefab hands out copies of the
	/// dictionary entries, so changing a returned value leaves the catalogue untouched.
	/// </summary>
	public struct LayerPrefab
	{
		#region Properties

		/// <summary>
		/// Blending this layer after all layers built. This blending use to pattent blending after that and use paint with shader for blending after that
		/// Using paint with blending mode: added and override - use more performance
		/// Using paint without blending mode: used less performance
		/// </summary>
		public LayerBlending blending;



		/// <summary>
		/// Allow model morphing to user body
		/// </summary>
		public bool morphingAllowed;

		/// <summary>
		/// Model name build by builder
		/// </summary>
		public string modelName;
		#endregion



		#region Resource shop
		/// <summary>
		/// Cached data of all partitions
		/// </summary>
		private static Dictionary<int, LayerPrefab> prefabsList;
		/// <summary>
		/// Returned by GetPrefab for any key that was never registered, so lookups never fail for
		/// unknown ids once Prepare has run.
		/// </summary>
		private static LayerPrefab missingPrefab;

		/// <summary>
		/// Prepare all prefab databases, compile it
		/// </summary>
		public static void Prepare ()
		{
			//construct databases
			prefabsList = new Dictionary<int, LayerPrefab>(300);

			// Each registrator writes keys of the form partition * 1000 + index, so their order
			// here does not change the result. Together they add 237 entries, which fits within
			// the initial capacity of 300.
			Register_Primitives();
			Register_Geometry_Simple();
			Register_Starts();
			Register_Digit();
			Register_Stripe();
			Register_lightnings();
			Register_tribals();
			Register_Skulls();
			Register_Fire();
			Register_Erase();
			Register_Blot();
			Register_Wings();
			Register_Alphabet();
			Register_Flags();

			//missing prefab
			missingPrefab = new LayerPrefab();
			// Only blending and morphing are set, so modelName on the fallback stays null and
			// callers receive no model path for it.
			missingPrefab.blending = LayerBlending.singleColor;
			missingPrefab.morphingAllowed = false;

			//=== open sequence
			openingSequence = new PartitionOpeningData[] {
				new PartitionOpeningData(VinylPartition.primitives, 5, 25),
				new PartitionOpeningData(VinylPartition.geometry, 10, 80),
				new PartitionOpeningData(VinylPartition.erase, 15, 80),
				new PartitionOpeningData(VinylPartition.strips, 23, 80),
				new PartitionOpeningData(VinylPartition.digits, 35, 100),
				new PartitionOpeningData(VinylPartition.alphabet, 40, 100),
				new PartitionOpeningData(VinylPartition.stars, 50, 120),
				new PartitionOpeningData(VinylPartition.lightings, 70, 120),
				new PartitionOpeningData(VinylPartition.tribal, 95, 120),
				new PartitionOpeningData(VinylPartition.blot, 120, 120),
				new PartitionOpeningData(VinylPartition.flags, 130, 120),
				new PartitionOpeningData(VinylPartition.fire, 145, 120),
				new PartitionOpeningData(VinylPartition.skulls, 170, 120),
				new PartitionOpeningData(VinylPartition.wings, 195, 120),
			};
		}



		#region Registrators
		/// <summary>
		/// Register geometric vinyl partition
		/// </summary>
		static void Register_Geometry_Simple()
		{
			// Fifteen geometry shapes. Only index 1 is doubleColor, and indices 4 and 10 are the
			// only ones registered without morphing.
			var prtn = VinylPartition.geometry;

			RegisterPrefab(prtn, 1, LayerBlending.doubleColor, true);
			RegisterPrefab(prtn, 2, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 3, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 4, LayerBlending.singleColor, false);

			RegisterPrefab(prtn, 5, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 6, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 7, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 8, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 9, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 10, LayerBlending.singleColor, false);

			RegisterPrefab(prtn, 11, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 12, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 13, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 14, LayerBlending.singleColor, true);
			RegisterPrefab(prtn, 15, LayerBlending.singleColor, true);
		}

		/// <summary>
		/// Register primitives
		/// </summary>
		static void Register_Primitives()
		{
			// Indices 1 to 3 cannot morph and 4 to 8 can; all eight are singleColor.
			var prtn = VinylPartition.primitives;
			RegisterPrefab( prtn, 1, LayerBlending.singleColor, false );
			RegisterPrefab( prtn, 2, LayerBlending.singleColor, false );
			RegisterPrefab( prtn, 3, LayerBlending.singleColor, false );

			RegisterPrefab( prtn, 4, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 5, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 6, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 7, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 8, LayerBlending.singleColor, true);
		}


		/// <summary>
		/// Register stars
		/// </summary>
		static void Register_Starts()
		{
			// Six star prefabs, each singleColor with morphing allowed.
			var prtn = VinylPartition.stars;
			RegisterPrefab( prtn, 1, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 2, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 3, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 4, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 5, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 6, LayerBlending.singleColor, true);
		}


		/// <summary>
		/// Register stripes
		/// </summary>
		static void Register_Stripe()
		{
			// Twelve strip prefabs. Index 11 is the only doubleColor one, and indices 8 to 10 are
			// the only ones that cannot morph.
			var prtn = VinylPartition.strips;
			RegisterPrefab( prtn, 1, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 2, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 3, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 4, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 5, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 6, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 7, LayerBlending.singleColor, true );
			RegisterPrefab( prtn, 8, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 9, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 10, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 11, LayerBlending.doubleColor, true);
			RegisterPrefab( prtn, 12, LayerBlending.singleColor, true);
		}

		/// <summary>
		/// Register digits
		/// </summary>
		static void Register_Digit()
		{
			// Sixty digit prefabs, all singleColor and none morphing. The partition is written
			// inline instead of through a local, which gives the same keys.
			RegisterPrefab(VinylPartition.digits, 1, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 2, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 3, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 4, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 5, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 6, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 7, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 8, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 9, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 10, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 11, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 12, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 13, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 14, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 15, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 16, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 17, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 18, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 19, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 20, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 21, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 22, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 23, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 24, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 25, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 26, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 27, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 28, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 29, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 30, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 31, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 32, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 33, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 34, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 35, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 36, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 37, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 38, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 39, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 40, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 41, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 42, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 43, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 44, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 45, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 46, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 47, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 48, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 49, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 50, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 51, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 52, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 53, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 54, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 55, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 56, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 57, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 58, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 59, LayerBlending.singleColor, false);
			RegisterPrefab(VinylPartition.digits, 60, LayerBlending.singleColor, false);
		}



		/// <summary>
		/// Register letters
		/// </summary>
		static void Register_Alphabet()
		{
			// Twenty-six letter prefabs, indices 1 to 26, each singleColor with morphing allowed.
			var prtn = VinylPartition.alphabet;
			RegisterPrefab( prtn, 1, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 2, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 3, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 4, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 5, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 6, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 7, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 8, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 9, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 10, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 11, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 12, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 13, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 14, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 15, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 16, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 17, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 18, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 19, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 20, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 21, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 22, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 23, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 24, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 25, LayerBlending.singleColor, true);
			RegisterPrefab( prtn, 26, LayerBlending.singleColor, true);
		}



		/// <summary>
		/// Register lightings
		/// </summary>
		static void Register_lightnings()
		{
			// Five lightning prefabs, all singleColor without morphing. RegisterPrefab files them
			// under the "lightnings/" model folder.
			var prtn = VinylPartition.lightings;
			RegisterPrefab( prtn, 1, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 2, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 3, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 4, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 5, LayerBlending.singleColor, false);
		}



		/// <summary>
		/// Register tribal
		/// </summary>
		static void Register_tribals()
		{
			// Twelve tribal prefabs without morphing; only index 9 uses doubleColor.
			var prtn = VinylPartition.tribal;
			RegisterPrefab( prtn, 1, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 2, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 3, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 4, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 5, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 6, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 7, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 8, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 9, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 10, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 11, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 12, LayerBlending.singleColor, false);
		}


		/// <summary>
		/// Register skulls
		/// </summary>
		static void Register_Skulls()
		{
			// Twelve skull prefabs without morphing; only index 8 uses doubleColor.
			var prtn = VinylPartition.skulls;
			RegisterPrefab( prtn, 1, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 2, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 3, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 4, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 5, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 6, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 7, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 8, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 9, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 10, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 11, LayerBlending.singleColor, false);
			RegisterPrefab( prtn, 12, LayerBlending.singleColor, false);
		}



		/// <summary>
		/// Register flames
		/// </summary>
		static void Register_Fire()
		{
			// Twenty fire prefabs, each doubleColor and none morphing.
			var prtn = VinylPartition.fire;
			RegisterPrefab(prtn, 1, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 2, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 3, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 4, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 5, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 6, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 7, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 8, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 9, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 10, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 11, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 12, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 13, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 14, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 15, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 16, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 17, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 18, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 19, LayerBlending.doubleColor, false);
			RegisterPrefab(prtn, 20, LayerBlending.doubleColor, false);
		}


		/// <summary>
		/// Register erase
		/// </summary>
		static void Register_Erase()
		{
			// Four prefabs that use the erase blending mode. Indices 1 and 2 may morph; 3 and 4
			// may not.
			var prtn = VinylPartition.erase;
			RegisterPrefab( prtn, 1, LayerBlending.erase, true);
			RegisterPrefab( prtn, 2, LayerBlending.erase, true);
			RegisterPrefab( prtn, 3, LayerBlending.erase, false);
			RegisterPrefab( prtn, 4, LayerBlending.erase, false);
		}


		/// <summary>
		/// Register blots
		/// </summary>
		static void Register_Blot()
		{
			// Twelve blot prefabs, all doubleColor without morphing.
			var prtn = VinylPartition.blot;
			RegisterPrefab( prtn, 1, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 2, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 3, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 4, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 5, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 6, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 7, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 8, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 9, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 10, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 11, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 12, LayerBlending.doubleColor, false);
		}



		/// <summary>
		/// Register flags
		/// </summary>
		static void Register_Flags()
		{
			// Thirty-one flag prefabs. This is the only partition registered with the colored
			// blending mode, and none of its prefabs morph.
			var prtn = VinylPartition.flags;
			RegisterPrefab( prtn, 1, LayerBlending.colored, false);
			RegisterPrefab( prtn, 2, LayerBlending.colored, false);
			RegisterPrefab( prtn, 3, LayerBlending.colored, false);
			RegisterPrefab( prtn, 4, LayerBlending.colored, false);

			RegisterPrefab( prtn, 5, LayerBlending.colored, false);
			RegisterPrefab( prtn, 6, LayerBlending.colored, false);
			RegisterPrefab( prtn, 7, LayerBlending.colored, false);
			RegisterPrefab( prtn, 8, LayerBlending.colored, false);

			RegisterPrefab( prtn, 9, LayerBlending.colored, false);
			RegisterPrefab( prtn, 10, LayerBlending.colored, false);
			RegisterPrefab( prtn, 11, LayerBlending.colored, false);
			RegisterPrefab( prtn, 12, LayerBlending.colored, false);

			RegisterPrefab( prtn, 13, LayerBlending.colored, false);
			RegisterPrefab( prtn, 14, LayerBlending.colored, false);
			RegisterPrefab( prtn, 15, LayerBlending.colored, false);
			RegisterPrefab( prtn, 16, LayerBlending.colored, false);

			RegisterPrefab( prtn, 17, LayerBlending.colored, false);
			RegisterPrefab( prtn, 18, LayerBlending.colored, false);
			RegisterPrefab( prtn, 19, LayerBlending.colored, false);
			RegisterPrefab( prtn, 20, LayerBlending.colored, false);

			RegisterPrefab( prtn, 21, LayerBlending.colored, false);
			RegisterPrefab( prtn, 22, LayerBlending.colored, false);
			RegisterPrefab( prtn, 23, LayerBlending.colored, false);
			RegisterPrefab( prtn, 24, LayerBlending.colored, false);

			RegisterPrefab( prtn, 25, LayerBlending.colored, false);
			RegisterPrefab( prtn, 26, LayerBlending.colored, false);
			RegisterPrefab( prtn, 27, LayerBlending.colored, false);
			RegisterPrefab( prtn, 28, LayerBlending.colored, false);

			RegisterPrefab( prtn, 29, LayerBlending.colored, false);
			RegisterPrefab( prtn, 30, LayerBlending.colored, false);
			RegisterPrefab( prtn, 31, LayerBlending.colored, false);
		}



		/// <summary>
		/// Register wings
		/// </summary>
		static void Register_Wings()
		{
			// Fourteen wing prefabs, all doubleColor without morphing.
			var prtn = VinylPartition.wings;
			RegisterPrefab( prtn, 1, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 2, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 3, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 4, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 5, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 6, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 7, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 8, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 9, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 10, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 11, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 12, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 13, LayerBlending.doubleColor, false);
			RegisterPrefab( prtn, 14, LayerBlending.doubleColor, false);
		}
		#endregion



		#region Unlocking 
		/// <summary>
		/// Init this customization part
		/// </summary>
		public static void Init()
		{
			// Prepare must already have run, because both the loop below and this handler read
			// openingSequence.
			Manager.onCollection_ItemCountChange += CollectionItemsChanged;

			// The stored count is read only here. After this, the index moves only through
			// CollectionItemsChanged.
			var itemsCount = Storage.GetItems(CollectionItemID.vinyls).count;
			// Starting at Length means every partition counts as reached when no threshold is
			// above the stored count.
			openedPartitionIndex = openingSequence.Length;
			for( int i = 0; i < openingSequence.Length; i++)
			{
				// The first threshold strictly above the count marks the next partition to open.
				// For example, with thresholds 5, 10, 15 and 12 vinyls, the loop stops at index 2.
				// This relies on collectionCount rising along the array.
				if (openingSequence[i].collectionCount > itemsCount)
				{
					openedPartitionIndex = i;
					break;
				}
			}
		}
		/// <summary>
		/// Index into openingSequence of the next partition waiting to unlock; it equals
		/// openingSequence.Length once every step is reached. It is not saved, and Init rebuilds it
		/// from the vinyl count.
		/// </summary>
		static int openedPartitionIndex = 0;
		/// <summary>
		/// Partitions in unlock order, filled by Prepare. The scan in Init and the single-step
		/// advance in CollectionItemsChanged both assume collectionCount ascends along the array.
		/// </summary>
		static PartitionOpeningData[] openingSequence;
		/// <summary>
		/// Bit mask of partitions opened through OpenPartition or OpenAllPartitions, where each bit
		/// number is the partition's enum value. It is persisted by Load and Save and read by
		/// GetPartitionData.
		/// </summary>
		static int partitionLockState;

		/// <summary>
		/// Colleciton - delta item count
		/// </summary>
		/// <param name="evnt"></param>
		static void CollectionItemsChanged(Collection_ItemsContChange evnt)
		{
			//check only vinyls changes
			if (evnt.item != CollectionItemID.vinyls) return;
			// Once every step is reached there is nothing left to open, and this guard keeps the
			// array access in range.
			if( openedPartitionIndex >= openingSequence.Length) return;

			var pnseq = openingSequence[openedPartitionIndex];

			//if items count equal or greater that required - open partition
			if( pnseq.collectionCount <= evnt.count)
			{
				// At most one partition opens per event. If evnt.count jumps past several
				// thresholds, the later ones are only compared against the count on later vinyl
				// events.
				RewardAction.EnqueueRewards(new VinylOpened(pnseq.partition));
				// Advancing after queuing the reward makes the next event test against the
				// following threshold.
				openedPartitionIndex++;
			}
		}



		/// <summary>
		/// Returns progress toward the current step as fractions of that step's span, before and
		/// after adding delta vinyls. Example: with previous threshold 10, current threshold 15, 12
		/// vinyls owned and delta 2, max is 5 and the range runs from 0.4 to 0.8.
		/// </summary>
		public static Range GetProgressDelta(int delta)
		{
			int itemsCount = Storage.GetItems(CollectionItemID.vinyls).count;
			// After the last partition opens, the last step is reused, so both fractions can
			// exceed 1.
			int stepIndex = openedPartitionIndex < openingSequence.Length ? openedPartitionIndex : openingSequence.Length - 1;
			// The first step measures from zero vinyls, not from an earlier threshold.
			int prevCollectionCount = stepIndex == 0 ? 0 : openingSequence[stepIndex-1].collectionCount;
			int countCur = delta + itemsCount;
			// Holding max as a float makes the integer differences below divide as floating point
			// instead of truncating to 0.
			float max = openingSequence[stepIndex].collectionCount - prevCollectionCount;

			return new Range((itemsCount - prevCollectionCount) / max, (countCur - prevCollectionCount) / max);
		}

		/// <summary>
		/// The vinyl count after adding delta, and the count the current step needs.
		/// </summary>
		public static Range GetCollectionCount(int delta)
		{
			// Uses the same clamping as GetProgressDelta, so once all partitions are open the
			// second value stays at the last threshold while the first keeps growing.
			int stepIndex = openedPartitionIndex < openingSequence.Length ? openedPartitionIndex : openingSequence.Length - 1;
			return new Range(Storage.GetItems(CollectionItemID.vinyls).count + delta, openingSequence[stepIndex].collectionCount);
		}
		#endregion



		/// <summary>
		/// Looks up a prefab by partition and index and falls back to missingPrefab for any key
		/// that was not registered. Prepare must run first, because prefabsList is null until then
		/// and the lookup would throw.
		/// </summary>
		public static LayerPrefab GetPrefab(VinylPartition partition, int id)
		{
			// Uses the same key formula as RegisterPrefab; for instance, partition value 3 with id
			// 7 gives 3007. Ids of 1000 or more would land in the next partition's key range, and
			// id 0 is never registered.
			int safeIndex = (int)partition * 1000 + id;
			if (prefabsList.ContainsKey(safeIndex))
			{
				return prefabsList[safeIndex];
			}

			return missingPrefab;
		}


		#region Info data
		/// <summary>
		/// vinyl.gui.partition.*
		/// </summary>
		/// <param name="partition"></param>
		/// <returns></returns>
		public static string GetPartitionName(VinylPartition partition)
		{
			// Each case reads a fixed localization key. The skulls case uses the key ending in
			// "skull", and any partition without a case, such as not_selected, yields "???".
			switch (partition)
			{
				case VinylPartition.primitives: return Localization.GetString("vinyl.gui.partition.primitives");
				case VinylPartition.geometry: return Localization.GetString("vinyl.gui.partition.geometry");
				case VinylPartition.strips: return Localization.GetString("vinyl.gui.partition.strips");
				case VinylPartition.stars: return Localization.GetString("vinyl.gui.partition.stars");
				case VinylPartition.digits: return Localization.GetString("vinyl.gui.partition.digits");
				case VinylPartition.alphabet: return Localization.GetString("vinyl.gui.partition.alphabet");
				case VinylPartition.lightings: return Localization.GetString("vinyl.gui.partition.lightings");
				case VinylPartition.tribal: return Localization.GetString("vinyl.gui.partition.tribal");
				case VinylPartition.skulls: return Localization.GetString("vinyl.gui.partition.skull");
				case VinylPartition.fire: return Localization.GetString("vinyl.gui.partition.fire");
				case VinylPartition.blot: return Localization.GetString("vinyl.gui.partition.blot");
				case VinylPartition.flags: return Localization.GetString("vinyl.gui.partition.flags");
				case VinylPartition.wings: return Localization.GetString("vinyl.gui.partition.wings");
				case VinylPartition.erase: return Localization.GetString("vinyl.gui.partition.erase");
			}
			return "???";
		}



		/// <summary>
		/// Finds the opening entry for a partition by a linear search over openingSequence and
		/// fills in opened before returning it.
		/// </summary>
		public static PartitionOpeningData GetPartitionData(VinylPartition partition)
		{
			foreach(var ptt in openingSequence )
			{
				if( partition == ptt.partition )
				{
					var data = ptt;
					// A partition counts as opened when the stored vinyl count reaches its
					// threshold or its bit is set in partitionLockState. This check reads Storage
					// directly instead of openedPartitionIndex, so it follows the count even if
					// the step index has not advanced yet.
					data.opened = ptt.collectionCount <= Storage.GetItems( CollectionItemID.vinyls ).count || ( partitionLockState & (1 << (int)data.partition )) != 0;
					// A gold account marks every partition that is found in the sequence as
					// opened.
					data.opened |= PlayerState.accauntType == AccauntType.gold;
					return data;
				}
			}
			// Partitions absent from the sequence get an entry built from not_selected with a
			// 999999 value instead of a real one.
			return new PartitionOpeningData( VinylPartition.not_selected, 999999, 1000);
		}



		public static void OpenPartition(VinylPartition partition)
		{
			// Sets the bit numbered by the partition's enum value. C# masks int shift counts to
			// their low five bits, so bits stay distinct only for values below 32.
			partitionLockState |= 1 << (int)partition;
		}
		public static void OpenAllPartitions()
		{
			// int.MaxValue sets bits 0 to 30, so bit 31 keeps whatever value it already had.
			partitionLockState |= int.MaxValue;
		}
		#endregion
		#endregion



		#region Methods
		/// <summary>
		/// Create pattern prefab
		/// </summary>
		static void RegisterPrefab(VinylPartition partition, int index, LayerBlending blending, bool morphing)
		{
			// Shares its key layout with GetPrefab: the partition value times 1000 plus the index.
			// Registering the same key again overwrites the earlier entry through the indexer
			// instead of throwing.
			int safeIndex = (int)partition * 1000 + index;
			var prefb = new LayerPrefab();

			prefb.blending = blending;
			prefb.morphingAllowed = morphing;

			// The model path is the partition folder followed by the index; for example, geometry
			// index 7 becomes "geometry/7". The lightings partition maps to the "lightnings/"
			// folder, and any partition without a case keeps a null modelName.
			switch (partition)
			{
				case VinylPartition.primitives:	prefb.modelName = "primitives/" + index; break;
				case VinylPartition.geometry: prefb.modelName = "geometry/" + index; break;
				case VinylPartition.strips: prefb.modelName = "strips/" + index; break;
				case VinylPartition.stars: prefb.modelName = "stars/" + index; break;
				case VinylPartition.digits: prefb.modelName = "digits/" + index; break;
				case VinylPartition.alphabet: prefb.modelName = "alphabet/" + index; break;
				case VinylPartition.lightings: prefb.modelName = "lightnings/" + index; break;
				case VinylPartition.tribal: prefb.modelName = "tribal/" + index; break;
				case VinylPartition.skulls: prefb.modelName = "skulls/" + index; break;
				case VinylPartition.erase: prefb.modelName = "erase/" + index; break;
				case VinylPartition.fire: prefb.modelName = "fire/" + index; break;
				case VinylPartition.blot: prefb.modelName = "blot/" + index; break;
				case VinylPartition.wings: prefb.modelName = "wings/" + index; break;
				case VinylPartition.flags: prefb.modelName = "flags/" + index; break;
			}

			prefabsList[safeIndex] = prefb;
		}
		#endregion





		#region IO
		public static void Load(Dictionary<string, object> data)
		{
			// Reads the bit mask that Save writes under the same "parts" key, passing 0 as the
			// default so that no partition is opened by hand.
			partitionLockState = data.GetInt("parts", 0);
		}
		public static void Save(StringBuilder stream)
		{
			// Writes a one-field JSON object such as {"parts":5}, where 5 sets the bits for
			// partition values 0 and 2.
			stream.Append('{');
			stream.Append("\"parts\":").Append(partitionLockState);
			stream.Append('}');
		}
		#endregion
	}
}
