/*
 * Draws the tire-heating dial as a square sized from screen height: four procedurally built ring
 * meshes, a center sprite and two labels, fed each frame from a shared TireHeating state. The
 * constructor builds each mesh once and keeps its material in a field. Update then only writes
 * shader floats: the current ratio goes to the lower arc, progress to the opposite arc, remaining
 * time to the full timer ring, and the optimal zone's position and size to the zone overlay. The
 * bonus label shows the highest maximumProgress percentage reached, and Remove unloads the zone
 * texture loaded from Resources.
 */
using System.Collections.Generic;

using UnityEngine;

// using DB.Assets; (no such namespace in this version)
using DB.Physic.Car;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Race.Heating
{
	public class Indicator : Rect
	{
		Atlas atlas;

		Material material_Ratios;
		Material material_Grip;
		Material material_Timer;
		Material material_Zone;

		Label bonusLabel;
		/// <summary>
		/// Captured once in the constructor; every radius and cap length below is a fraction of it,
		/// so geometry is built in pixels for the screen height at construction time.
		/// </summary>
		float screenHeight;
		/// <summary>
		/// Ring radii shared by the progress, zone and grip meshes: 0.2473 and 0.1052 screen
		/// heights, so the outer edge is about the 0.493sh square's half-width.
		/// </summary>
		float outerRadius;
		float innerRadius;

		/// <summary>
		/// Source of every value shown; it is polled in Update, so the dial follows it once per
		/// frame.
		/// </summary>
		Physic.Car.TireHeating heatState;

		/// <summary>
		/// Highest whole percentage shown so far; it starts at 0 to match the label's initial "0%"
		/// text and only ever grows.
		/// </summary>
		int maxBonus;

		/// <summary>
		/// Loaded from Resources rather than the atlas, and held here so Remove can unload it.
		/// </summary>
		Texture2D zoneTexture;

		public Indicator(Physic.Car.TireHeating heatState)
		{
			Style("width:0.493sh;height:0.493sh;bottom:0.25sh;left:0.026sh;color:#fff1;").AppendToRoot().SetName("heating");

			atlas = Atlas.Get("race");
			this.heatState = heatState;

			// This and the radii must be set before the Create calls below, which read
			// screenHeight, outerRadius, innerRadius and atlas.
			screenHeight = LanteTra.UI.GUI.screenHeight;

			outerRadius = screenHeight * 0.2473f;
			innerRadius = screenHeight * 0.1052f;

			// Each call appends a MeshElement to this rect, so this order sets child order; the
			// zone and timer meshes also carry z-index 15 and 10 in their styles.
			CreateProgressMesh();
			CreateZoneMesh();
			CreateGripMesh();
			CreateTimerMesh();
			CreateCenter();

			Label textLabel = new Label(new ScreenHeight(0.035f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetLineHeight(0.8f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
				.SetText(LanteTra.Localization.GetString("race.heating.textLabel"), false)
				.Style("width:100%;height:0.0921sh;center:0px;middle:0.060sh;z-index:10;")
				.AppendTo(this) as Label;

			// Kept in a field because Update rewrites its text; the caption label above is static
			// and not stored.
			bonusLabel = new Label(new ScreenHeight(0.090f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
				.SetText("0%")
				.Style("width:100%;height:0.0921sh;center:0px;middle:-0.05sh;z-index:10;")
				.AppendTo(this) as Label;
		}

		/// <summary>
		/// Builds the lower arc: a strip of 201 outer/inner vertex pairs plus a flat cap quad at
		/// each end, textured from the border sprite and drawn with radial_Progress, whose
		/// _progress Update sets from currentRatio.
		/// </summary>
		void CreateProgressMesh()
		{

			Mesh mesh = new Mesh();

			MeshElement element = new MeshElement(mesh)
				.Style("middle:0.0px;center:0px;")
				.AppendTo(this) as MeshElement;

			// 200 arc segments plus two cap quads give 202 quads; 203 vertex pairs make 406
			// vertices, with 0-1 the start cap, 2-403 the arc and 404-405 the end cap.
			int segmensCount = 200;
			int trianglesCount = segmensCount + 2;

			Vector3[] vertices = new Vector3[(trianglesCount + 1) * 2];
			Vector2[] uv = new Vector2[vertices.Length];
			Color[] colors = new Color[vertices.Length];

			int[] indices = new int[trianglesCount * 6];

			AtlasSprite progressSprite = atlas["heating_progress_border"];
			AtlasSprite progressSprite_full = atlas["heating_progress_full"];
			Vector2 progressUv_min = new Vector2(progressSprite.uv.left, progressSprite.uv.top);
			Vector2 progressUv_max = new Vector2(progressSprite.uv.right, progressSprite.uv.bottom);

			// The outer edge runs symmetrically from angle to -angle in 200 equal steps; the inner
			// edge uses the same angles scaled by 0.95, so its span is slightly narrower.
			float angle = -2.3073251f;
			float deltaAngle = -2.0f * angle / segmensCount;

			float innerScale = 0.95f;
			float angle2 = angle * innerScale;
			float deltaAngle2 = deltaAngle * innerScale;

			// Shifting both start angles by -π/2 centers the arc on the -π/2 direction; the grip
			// arc uses +π/2 and sits opposite it.
			angle -= Mathf.PI / 2.0f;
			angle2 -= Mathf.PI / 2.0f;

			material_Ratios = element.GetCurrentMaterial();
			material_Ratios.SetTexture("_MainTex", progressSprite.texture);
			material_Ratios.shader = Shader.Find("DB/UI/radial_Progress");
			material_Ratios.SetFloat("_progress", 0.0f);
			// UV offset from the border sprite to the full sprite inside the same atlas texture,
			// handed to the shader as _DB_offset.
			float gap = (progressSprite_full.uv.left - progressSprite.uv.left);
			float gapt = (progressSprite_full.uv.top - progressSprite.uv.top);
			material_Ratios.SetVector("_DB_offset", new Vector4(gap, gapt));

			// Insets the arc's U range by 19 texels at each end; the caps use the sprite's true
			// edges, so those margins land on the caps.
			float dx = 19.0f / progressSprite.texture.width;
			float beginU = progressUv_min.x + dx;
			float endU = progressUv_max.x - dx;

			for (int i = 0; i <= segmensCount; i++)
			{
				float t = (float)i / (float)segmensCount;
				float curAngle = angle + i * deltaAngle;
				float curAngle2 = angle2 + i * deltaAngle2;

				// The +2 skips the start cap pair, so arc pair i sits at 2i+2 and 2i+3.
				int verticeIndex = i * 2 + 2;

				vertices[verticeIndex] = new Vector3(Mathf.Cos(curAngle) * outerRadius, Mathf.Sin(curAngle) * outerRadius, 0.0f);
				vertices[verticeIndex + 1] = new Vector3(Mathf.Cos(curAngle2) * innerRadius, Mathf.Sin(curAngle2) * innerRadius, 0.0f);

				float curU = Mathf.Lerp(beginU, endU, t);

				uv[verticeIndex] = new Vector2(curU, progressUv_min.y);
				uv[verticeIndex + 1] = new Vector2(curU, progressUv_max.y);
				// Red encodes position along the arc, rising from 0.01 at i=0 to 1.0 at i=200; the
				// start cap repeats 0.01 and the end cap 1.0.
				colors[verticeIndex] = new Color(t * 0.99f + 0.01f, 0.0f, 0.0f);
				colors[verticeIndex + 1] = new Color(t * 0.99f + 0.01f, 0.0f, 0.0f);
			}

			// Quad i joins pair i-1 (index-2, index-1) to pair i (index, index+1); i runs 1..202,
			// so the last quad reaches vertex 405.
			for (int i = 1, triangleIndex = 0; i <= trianglesCount; i++)
			{
				int index = i * 2;

				indices[triangleIndex++] = index - 1;
				indices[triangleIndex++] = index - 2;
				indices[triangleIndex++] = index;

				indices[triangleIndex++] = index - 1;
				indices[triangleIndex++] = index;
				indices[triangleIndex++] = index + 1;
			}



			// Start cap: the outer-to-inner vector of the first pair is scaled to 0.025 screen
			// heights and rotated 90 degrees by (x, y) to (-y, x), which points roughly back along
			// the arc, so the cap extends straight past its start.
			Vector3 cubic = vertices[3] - vertices[2];
			cubic = cubic.normalized * (screenHeight * 0.025f);
			float t0 = -cubic.y;
			cubic.y = cubic.x;
			cubic.x = t0;

			vertices[0] = vertices[2] + cubic;
			vertices[1] = vertices[3] + cubic;

			uv[0] = new Vector2(progressUv_min.x, progressUv_min.y);
			uv[1] = new Vector2(progressUv_min.x, progressUv_max.y);

			colors[0] = new Color(0.01f, 0.0f, 0.0f);
			colors[1] = new Color(0.01f, 0.0f, 0.0f);




			// 402 is the outer vertex of the last arc pair (i=200: 2*200+2).
			int lastIndex = (segmensCount * 2 + 2);


			// Here the vector runs inner to outer, so the same rotation points forward past the
			// arc's end.
			Vector3 cubic2 = vertices[lastIndex] - vertices[lastIndex + 1];
			cubic2 = cubic2.normalized * (screenHeight * 0.025f);
			float t02 = -cubic2.y;
			cubic2.y = cubic2.x;
			cubic2.x = t02;

			vertices[lastIndex + 2] = vertices[lastIndex] + cubic2;
			vertices[lastIndex + 3] = vertices[lastIndex + 1] + cubic2;

			uv[lastIndex + 2] = new Vector2(progressUv_max.x, progressUv_min.y);
			uv[lastIndex + 3] = new Vector2(progressUv_max.x, progressUv_max.y);

			colors[lastIndex + 2] = new Color(1.0f, 0.0f, 0.0f);
			colors[lastIndex + 3] = new Color(1.0f, 0.0f, 0.0f);



			mesh.vertices = vertices;
			mesh.triangles = indices;
			mesh.uv = uv;
			mesh.colors = colors;

			mesh.RecalculateBounds();
		}

		/// <summary>
		/// Builds the optimal-zone overlay on the same arc as the progress mesh, without caps or
		/// vertex colors. U runs 0 to 1 along the arc and V is 1 on the outer edge and 0 on the
		/// inner. Update feeds it _zonePosition and _zoneSize.
		/// </summary>
		void CreateZoneMesh()
		{
			zoneTexture = Resources.Load<Texture2D>("texture/race.heating.segments");

			// zone
			{

				Mesh mesh = new Mesh();

				MeshElement element = new MeshElement(mesh)
						.Style("middle:0.0px;center:0px;z-index:15;")
						.AppendTo(this) as MeshElement;

				int segmensCount = 200;

				// 201 pairs with no cap slots: pair i sits at 2i, and quad i-1 fills six indices
				// from (i-1)*6.
				Vector3[] vertices = new Vector3[(segmensCount + 1) * 2];
				Vector2[] uv = new Vector2[vertices.Length];

				int[] indices = new int[segmensCount * 6];

				float beginAngle = -2.3073251f;
				float deltaAngleOuter = -2.0f * beginAngle / segmensCount;

				float innerScale = 0.95f;
				float beginAngle2 = beginAngle * innerScale;
				float deltaAngle2 = deltaAngleOuter * innerScale;

				beginAngle -= Mathf.PI / 2.0f;
				beginAngle2 -= Mathf.PI / 2.0f;


				material_Zone = element.GetCurrentMaterial();
				material_Zone.SetTexture("_MainTex", zoneTexture);
				material_Zone.shader = Shader.Find("DB/UI/heatOptimalZone");

				for (int i = 0; i <= segmensCount; i++)
				{
					float t = (float)i / (float)segmensCount;

					float angle = beginAngle + i * deltaAngleOuter;
					float angle2 = beginAngle2 + i * deltaAngle2;

					int verticeIndex = i * 2;

					vertices[verticeIndex] = new Vector3(Mathf.Cos(angle) * outerRadius, Mathf.Sin(angle) * outerRadius, 0.0f);
					vertices[verticeIndex + 1] = new Vector3(Mathf.Cos(angle2) * innerRadius, Mathf.Sin(angle2) * innerRadius, 0.0f);

					uv[verticeIndex] = new Vector2(t, 1);
					uv[verticeIndex + 1] = new Vector2(t, 0);

					// Pair 0 has no earlier pair to join, so 201 pairs give exactly the 200 quads
					// the index array holds.
					if (i == 0) continue;

					int triangleIndex = (i - 1) * 6;

					indices[triangleIndex] = verticeIndex - 1;
					indices[triangleIndex + 1] = verticeIndex - 2;
					indices[triangleIndex + 2] = verticeIndex;

					indices[triangleIndex + 3] = verticeIndex - 1;
					indices[triangleIndex + 4] = verticeIndex;
					indices[triangleIndex + 5] = verticeIndex + 1;

				}

				mesh.vertices = vertices;
				mesh.triangles = indices;
				mesh.uv = uv;

				mesh.RecalculateBounds();
			}
		}

		/// <summary>
		/// Same layout as CreateProgressMesh, but with a shorter arc centered on +π/2 and filled
		/// from heating_grip_full. The red ramp is reversed, falling from 1.0 at the start cap to
		/// 0.01 at the end.
		/// </summary>
		void CreateGripMesh()
		{
			Mesh mesh = new Mesh();

			MeshElement element = new MeshElement(mesh)
						.Style("middle:0.0px;center:0px;")
						.AppendTo(this) as MeshElement;

			int segmensCount = 200;
			int trianglesCount = segmensCount + 2;

			Vector3[] vertices = new Vector3[(trianglesCount + 1) * 2];
			Vector2[] uv = new Vector2[vertices.Length];
			Color[] colors = new Color[vertices.Length];

			int[] indices = new int[trianglesCount * 6];

			AtlasSprite progressSprite = atlas["heating_progress_border"];
			AtlasSprite progressSprite_full = atlas["heating_grip_full"];

			Vector2 progressUv_min = new Vector2(progressSprite.uv.left, progressSprite.uv.top);
			Vector2 progressUv_max = new Vector2(progressSprite.uv.right, progressSprite.uv.bottom);

			float angle = -0.70162237f;
			float deltaAngle = -2.0f * angle / segmensCount;

			float innerScale = 0.95f;
			float angle2 = angle * innerScale;
			float deltaAngle2 = deltaAngle * innerScale;

			angle += Mathf.PI / 2.0f;
			angle2 += Mathf.PI / 2.0f;

			material_Grip = element.GetCurrentMaterial();
			material_Grip.SetTexture("_MainTex", progressSprite.texture);
			material_Grip.shader = Shader.Find("DB/UI/radial_Progress");
			material_Grip.SetFloat("_progress", 0.0f);
			float gap = (progressSprite_full.uv.left - progressSprite.uv.left);
			float gapt = (progressSprite_full.uv.top - progressSprite.uv.top);
			material_Grip.SetVector("_DB_offset", new Vector4(gap, gapt));

			float dx = 19.0f / progressSprite.texture.width;
			float beginU = progressUv_min.x + dx;
			float endU = progressUv_max.x - dx;

			for (int i = 0; i <= segmensCount; i++)
			{
				float t = (float)i / (float)segmensCount;
				float curAngle = angle + i * deltaAngle;
				float curAngle2 = angle2 + i * deltaAngle2;

				int verticeIndex = i * 2 + 2;

				vertices[verticeIndex] = new Vector3(Mathf.Cos(curAngle) * outerRadius, Mathf.Sin(curAngle) * outerRadius, 0.0f);
				vertices[verticeIndex + 1] = new Vector3(Mathf.Cos(curAngle2) * innerRadius, Mathf.Sin(curAngle2) * innerRadius, 0.0f);

				float curU = Mathf.Lerp(beginU, endU, t);

				uv[verticeIndex] = new Vector2(curU, progressUv_min.y);
				uv[verticeIndex + 1] = new Vector2(curU, progressUv_max.y);
				colors[verticeIndex] = new Color(1.0f - t * 0.99f, 0.0f, 0.0f);
				colors[verticeIndex + 1] = new Color(1.0f - t * 0.99f, 0.0f, 0.0f);
			}

			for (int i = 1, triangleIndex = 0; i <= trianglesCount; i++)
			{
				int index = i * 2;

				indices[triangleIndex++] = index - 1;
				indices[triangleIndex++] = index - 2;
				indices[triangleIndex++] = index;

				indices[triangleIndex++] = index - 1;
				indices[triangleIndex++] = index;
				indices[triangleIndex++] = index + 1;
			}



			Vector3 cubic = vertices[3] - vertices[2];
			cubic = cubic.normalized * (screenHeight * 0.025f);
			float t0 = -cubic.y;
			cubic.y = cubic.x;
			cubic.x = t0;

			vertices[0] = vertices[2] + cubic;
			vertices[1] = vertices[3] + cubic;

			uv[0] = new Vector2(progressUv_min.x, progressUv_min.y);
			uv[1] = new Vector2(progressUv_min.x, progressUv_max.y);

			colors[0] = new Color(1.0f, 0.0f, 0.0f);
			colors[1] = new Color(1.0f, 0.0f, 0.0f);




			int lastIndex = (segmensCount * 2 + 2);


			Vector3 cubic2 = vertices[lastIndex] - vertices[lastIndex + 1];
			cubic2 = cubic2.normalized * (screenHeight * 0.025f);
			float t02 = -cubic2.y;
			cubic2.y = cubic2.x;
			cubic2.x = t02;

			vertices[lastIndex + 2] = vertices[lastIndex] + cubic2;
			vertices[lastIndex + 3] = vertices[lastIndex + 1] + cubic2;

			uv[lastIndex + 2] = new Vector2(progressUv_max.x, progressUv_min.y);
			uv[lastIndex + 3] = new Vector2(progressUv_max.x, progressUv_max.y);

			// The last arc pair already holds 1 - 0.99 = 0.01; it is rewritten with the end cap so
			// the whole end reads 0.01.
			colors[lastIndex] = new Color(0.01f, 0.0f, 0.0f);
			colors[lastIndex + 1] = new Color(0.01f, 0.0f, 0.0f);
			colors[lastIndex + 2] = new Color(0.01f, 0.0f, 0.0f);
			colors[lastIndex + 3] = new Color(0.01f, 0.0f, 0.0f);


			mesh.vertices = vertices;
			mesh.triangles = indices;
			mesh.uv = uv;
			mesh.colors = colors;

			mesh.RecalculateBounds();
		}

		/// <summary>
		/// Builds a closed timer ring of 150 segments; the first and last pairs land at the same
		/// angle, so 151 pairs close the circle without caps.
		/// </summary>
		void CreateTimerMesh()
		{
			Mesh mesh = new Mesh();

			MeshElement element = new MeshElement(mesh)
				.Style("middle:0.0px;center:0px;z-index:10;")
				.AppendTo(this) as MeshElement;

			int segmensCount = 150;

			Vector3[] vertices = new Vector3[(segmensCount + 1) * 2];
			int[] indices = new int[segmensCount * 6];

			Vector2[] uv = new Vector2[vertices.Length];
			Color[] colors = new Color[vertices.Length];

			// These locals shadow the fields: this ring sits inside the others at 0.128 screen
			// heights with a band 0.0263 thick, and both edges share each angle.
			float outerRadius = screenHeight * 0.128f;
			float innerRadius = outerRadius - screenHeight * 0.0263f;

			AtlasSprite progressSpriteBack = atlas["heating_timer_back"];
			AtlasSprite progressSpriteFull = atlas["heating_timer_full"];
			Vector2 progressUv_min = new Vector2(progressSpriteBack.uv.left, progressSpriteBack.uv.top);
			Vector2 progressUv_max = new Vector2(progressSpriteBack.uv.right, progressSpriteBack.uv.bottom);

			material_Timer = element.GetCurrentMaterial();
			material_Timer.shader = Shader.Find("DB/UI/radial_Progress");
			material_Timer.SetTexture("_MainTex", progressSpriteBack.texture);
			// Sets _nitroCharge rather than _progress; this material's _progress is first written
			// by Update.
			material_Timer.SetFloat("_nitroCharge", 1.0f);
			float gap = (progressSpriteFull.uv.left - progressSpriteBack.uv.left);
			float gapt = (progressSpriteFull.uv.top - progressSpriteBack.uv.top);
			material_Timer.SetVector("_DB_offset", new Vector4(gap, gapt));

			for (int i = 0; i <= segmensCount; i++)
			{
				float t = (float)i / (float)segmensCount;
				// Starts at about -π/2 and sweeps one full turn, while U spans the whole back
				// sprite and red rises from 0 to 1.
				float angle = 6.2831f * t - 1.5707f;

				int verticeIndex = i * 2;

				vertices[verticeIndex] = new Vector3(Mathf.Cos(angle) * outerRadius, Mathf.Sin(angle) * outerRadius, 0.0f);
				vertices[verticeIndex + 1] = new Vector3(Mathf.Cos(angle) * innerRadius, Mathf.Sin(angle) * innerRadius, 0.0f);

				float curU = Mathf.Lerp(progressUv_min.x, progressUv_max.x, t);

				uv[verticeIndex] = new Vector2(curU, progressUv_min.y);
				uv[verticeIndex + 1] = new Vector2(curU, progressUv_max.y);
				colors[verticeIndex] = new Color(t, 0, 0);
				colors[verticeIndex + 1] = new Color(t, 0, 0);

				if (i == 0) continue;

				int triangleIndex = (i - 1) * 6;

				indices[triangleIndex] = verticeIndex - 1;
				indices[triangleIndex + 1] = verticeIndex - 2;
				indices[triangleIndex + 2] = verticeIndex;

				indices[triangleIndex + 3] = verticeIndex - 1;
				indices[triangleIndex + 4] = verticeIndex;
				indices[triangleIndex + 5] = verticeIndex + 1;
			}

			mesh.vertices = vertices;
			mesh.triangles = indices;
			mesh.uv = uv;
			mesh.colors = colors;

			mesh.RecalculateBounds();
		}

		void CreateCenter()
		{
			// Reassigns atlas to the same "race" atlas the constructor fetched before adding the
			// center sprite.
			atlas = Atlas.Get("race");

			Element element = new TexturedRect()
				.SetSprite(atlas["heating_center"], SpriteSetMode.textureAndSize)
				.Style("center:0px;middle:0px;width:0.22sh;height:0.22sh;")
				.AppendTo(this);

		}

		public override void Update()
		{
			base.Update();
			// Each material gets its value from heatState; the timer divides timeLast by 7, so a
			// timeLast of 3.5 gives 0.5.
			material_Ratios.SetFloat("_progress", heatState.currentRatio);
			material_Grip.SetFloat("_progress", heatState.progress);

			material_Timer.SetFloat("_progress", heatState.timeLast / 7.0f);

			material_Zone.SetFloat("_zonePosition", heatState.optimalRation);
			material_Zone.SetFloat("_zoneSize", heatState.optimalZone);

			// Truncates to a whole percent and updates the label only on a new maximum: 0.437
			// gives 43 and "43%", and a later 0.40 leaves it at 43.
			int curBonus = (int)(heatState.maximumProgress * 100.0f);
			if (curBonus > maxBonus)
			{
				maxBonus = curBonus;
				bonusLabel.SetText(maxBonus.ToString() + '%', false);
			}
		}

		public override void Remove()
		{
			base.Remove();

			// Only the Resources-loaded zone texture is unloaded here, after base.Remove has taken
			// the element down.
			if (zoneTexture)
			{
				Resources.UnloadAsset(zoneTexture);
			}
		}
	}
}
