/*
 * Burst of three spinning, growing particle layers drawn behind a notification. Prepare must run
 * first: it loads the shared mesh and builds static per-layer settings once, and every instance
 * reads them. Each instance picks a plus or minus sprite from the notification atlas and gives
 * each layer a random start angle. Update then drives rotation, scale and opacity by elapsed time
 * until animationDelay passes, at which point the instance removes itself.
 */
using System;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DB.GUI.Race.Notification
{
	public class Particles : LanteTra.UI.Rect
	{
		private MeshElement[] layers;

		private struct LayerData
		{
			public float startScale;
			public float endScale;

			public float startRotation;
			public float rotationOffset;

			public AnimationCurve opacity;

			public void Randomize()
			{
				startRotation = Random.value * 360f;
			}
		}

		#region Prepared items
		private static Mesh mesh_1;
		private static LayerData[] layersData;
		/// <summary>
		/// One flag per layer recording whether it is in overlay tint mode, so Render_Tint runs
		/// only when the mode changes. The array is static, so every instance shares it.
		/// </summary>
		private static bool[] alphaOverload;
		#endregion Prepared items

		private float progress;

		public Particles(Element parent, NotificationType type)
		{
			Style("center:0px;top:0.1sh;")
				.AppendTo(parent);

			layers = new MeshElement[3];

			Atlas atlas = _BaseNotification.notificationAtlas;

			AtlasSprite sprite;
			sprite = new AtlasSprite();


			// Types other than these keep a default-constructed sprite.
			switch (type)
			{
				case NotificationType.negative:
					sprite = atlas["particle.minus"];
					break;
				case NotificationType.positive:
					sprite = atlas["particle.plus"];
					break;
			}


			for (int i = 0; i < layers.Length; i++)
			{
				MeshElement layer = new MeshElement(mesh_1, true);
				layers[i] = layer;
				
				layer.Style("left:0px;mtop:0px;").AppendTo(this).SetOuter(parent.root);

				layer.zIndex = i * 2;

				// LayerData is a struct, so the randomized copy is written back into the static
				// array, replacing the start angle left by earlier instances.
				LayerData layerData = layersData[i];

				layerData.Randomize();

				layersData[i] = layerData;

				layer.scale = new Vector2(layerData.startScale, layerData.startScale);
				layer.rotationAngle = layerData.startRotation;

				Material material = layer.GetCurrentMaterial();

				material.SetTexture("_MainTex", sprite.texture);

				StyleRect spriteRect = sprite.uv;

				// Offset and size of the sprite inside the atlas texture, so the mesh samples only
				// that sprite.
				layer.textureOffsetScale = new Vector4(spriteRect.left, spriteRect.top,
					spriteRect.right - spriteRect.left, spriteRect.bottom - spriteRect.top);

			}
		}

		public override void Remove()
		{
			base.Remove();
		}

		public static void Prepare()
		{
			// The mesh is reloaded on every call, but layer data is built only once, so a Prepare
			// after Release restores the mesh and keeps the old data.
			mesh_1 = Resources.Load<Mesh>("models/gui/race/particles_0");

			if (layersData != null)
			{
				return;
			}

			float screenSize = LanteTra.UI.GUI.screenHeight;

			LayerData layerData;
			LayerData layerData_1;
			LayerData layerData_2;

			layerData = new LayerData();
			layerData_1 = new LayerData();
			layerData_2 = new LayerData();

			// At a screen height of 1000, layer 0 grows from about 192 to 575 pixels, layer 1 from
			// 190 to 418, and layer 2 from 160 to 320.
			layerData.startScale = screenSize * 0.25f  / 1.3f;
			layerData.endScale = layerData.startScale * 2.3f * 1.3f;
			layerData.rotationOffset = 90;
			layerData.opacity = Common.CurveDeserealize("0:0:11.39608:11.39608;0.1525901:0.7435187:1.554898:1.554898;0.2505952:0.7435187:-1.692352:-1.692352;0.6:0:-1.553:-1.553");

			layerData_1.startScale = screenSize * 0.19f;
			layerData_1.endScale = layerData_1.startScale * 2.2f;
			layerData_1.rotationOffset = 60;
			layerData_1.opacity = Common.CurveDeserealize("0:0:8.587756:8.587756;0.1635831:1.740187:-4.854598:-4.854598;0.2724748:0.9797009:-1.38423:-1.38423;0.775:0:-1.891155:-1.891155");

			layerData_2.startScale = screenSize * 0.16f;
			layerData_2.endScale = layerData_2.startScale * 2.0f;
			layerData_2.rotationOffset = 30;
			layerData_2.opacity = Common.CurveDeserealize("0:0.006101131:11.39608:11.39608;0.26:2:0.09334017:0.09334017;0.5414101:0.9146805:-3.04647:-3.04647;1:0.006101131:-1.553:-1.553");

			layersData = new LayerData[]
			{
				layerData, 
				layerData_1, 
				layerData_2,
			};

			alphaOverload = new bool[3];
		}

		public override void Update()
		{
			base.Update();

			progress += Time.deltaTime;

			// Fraction of the lifetime; with animationDelay at 1 s, 0.5 s gives 0.5, and by then
			// layer 0 has turned 45 degrees.
			float prVar = (progress / _BaseNotification.animationDelay);

			if (prVar >= 1)
			{
				Remove();
				return;
			}

			for (int i = 0; i < layers.Length; i++)
			{
				MeshElement layer = layers[i];

				LayerData layerData = layersData[i];
				
				layer.rotationAngle = layerData.startRotation + layerData.rotationOffset * prVar;

				float scale = layerData.startScale + (layerData.endScale - layerData.startScale) * progress;

				layer.scale = new Vector2(scale, scale);

				float opacity = layerData.opacity.Evaluate(prVar);

				// Curve values above 1 switch the layer to overlay tint and use the excess as
				// alpha, so 1.4 gives overlay at 0.4. Values up to 1 use multiply tint with the
				// value itself.
				if (opacity > 1.0f)
				{
					if (!alphaOverload[i])
					{
						alphaOverload[i] = true;
						layer.Render_Tint(RMode_TintColor.overlay);
					}

					layer.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, opacity - 1.0f);
				}
				else
				{
					if (alphaOverload[i])
					{
						alphaOverload[i] = false;
						layer.Render_Tint(RMode_TintColor.multiplay);
					}

					layer.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, opacity);
				}
			}
		}
		
		public static void Release()
		{
			Resources.UnloadAsset(mesh_1);
		}
	}
}
