/*
 * Draws a circular gauge from two ring meshes built in code over a centered sprite, tinted green
 * or blue by the chosen ProgressColor. The constructor fixes the size at 0.3407 screen heights and
 * must build in this order: Prepare caches the atlas and screen height, CreateStatic makes the
 * center sprite and the outer ring, the value label goes inside that center, and then come the
 * inner progress ring and the name label. After construction only SetProgress changes state. It
 * drives the inner ring's shader value and hands the label to labelProcessing subscribers.
 */
using LanteTra.UI;
using System;
using LanteTra.Tools.Unity;

using UnityEngine;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Settings
{
	public class RoundProgress : Rect
	{
		Atlas atlas;
		ProgressColor progressColor;
		/// <summary>
		/// Read once in Prepare and used for the ring radii at construction, so the meshes keep the
		/// size they had when they were built.
		/// </summary>
		float screenHeight;
		Label progressLabel;
		Material ringMaterial;
		TexturedRect center;
		Material progressMaterial;

		/// <summary>
		/// Raised by SetProgress with the value label and the raw progress. The label keeps its
		/// initial "100" text unless a subscriber rewrites it.
		/// </summary>
		public event Action<Label, float> labelProcessing;

		public RoundProgress(ProgressColor color, string name)
		{
			Style("width:0.3407sh;" +
				  "height:0.3407sh;" +
				  "color:#fff2;");
			progressColor = color;
			// Must run first, because every builder below reads atlas or screenHeight.
			Prepare();
			CreateStatic();
			// Needs center from CreateStatic, since the value label is appended inside it.
			CreateProgressLabel();
			CreateProgressRound();
			CreateNameLabel(name);
		}

		void Prepare()
		{
			atlas = Atlas.Get("carSettings");
			screenHeight = LanteTra.UI.GUI.screenHeight;
		}

		void CreateProgressLabel()
		{
			progressLabel = new Label(new ScreenHeight(0.075f), Font.TextAlign.center, Font.TextVAlign.top) 
				.SetText("100", false)
				.SDF_SetThreshold(0.06f, 0.5f)
				.Style("width:100%;" +
					   "height:0.1sh;" +
					   "top:0.04sh;")
				.AppendTo(center) as Label;
			progressLabel.SetColorFilling(Color.white, new Color(0.80f, 0.80f, 0.80f), Font.FontColorFilling.verticalGradient);
			// Only green and blue set a tint, so any other ProgressColor leaves the label color as
			// the filling above left it.
			switch (progressColor)
			{
				case ProgressColor.green:
					progressLabel.color = new Color(0.133f, 0.800f, 0.227f);
				break;
				case ProgressColor.blue:
					progressLabel.color = new Color(0.443f, 0.658f, 0.741f);
				break;
			}
		}

		void CreateNameLabel(string name)
		{
			var nameLabel = new Label(new ScreenHeight(0.065f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(name, false)
				.SDF_SetThreshold(0.06f, 0.5f)
				.Style("width:100%;" +
					   "height:0.1sh;" +
					   "top:0.04sh;" +
					   "bottom:-0.1sh;")
				.SetOuter(true)
				.AppendTo(this);
			switch (progressColor)
			{
				case ProgressColor.green:
					nameLabel.color = new Color(0.133f, 0.800f, 0.227f);
				break;
				case ProgressColor.blue:
					nameLabel.color = new Color(0.443f, 0.658f, 0.741f);
				break;
			}
		}

		void CreateStatic()
		{
			var blueColor = new Color(0.443f, 0.658f, 0.741f);
			var greenColor = new Color(0.133f, 0.800f, 0.227f);
			center = new TexturedRect()
				.SetSprite(atlas["round.center"])
				.Style("center:0px;middle:0px;")
				.AppendTo(this) as TexturedRect;
			CreateRing();
			switch (progressColor)
			{
				case ProgressColor.green:
					center.color = greenColor;
				break;
				case ProgressColor.blue:
					center.color = blueColor;
				break;
			}
		}

		/// <summary>
		/// Builds the thin outer ring as a strip of 180 quads around the circle, using the
		/// radial_Progress shader fixed at 0.75. Nothing changes this ring after construction.
		/// </summary>
		void CreateRing()
		{
			var mesh = new Mesh();
			var ring = new MeshElement(mesh).Style("middle:0.0px;center:0px;").AppendTo(this) as MeshElement;

			int segments = 180;
			// There are 181 vertex pairs, one outer and one inner per step, because the pair at t
			// = 1 repeats the first position and closes the circle. 180 quads × 2 triangles × 3
			// indices gives 1080 triangle entries.
			Vector3[] vertex = new Vector3[(segments + 1) * 2];
			int[] triangle = new int[segments * 6];
			Vector2[] uv = new Vector2[vertex.Length];
			Color[] colors = new Color[vertex.Length];

			// The outer radius of 0.1703 sh is half the 0.3407 sh element size, so the ring
			// reaches the edge. At a screen height of 1080 px the radii come to about 183.9 and
			// 167.0 px.
			float radius1 = screenHeight * 0.1703f;
			float radius2 = screenHeight * 0.1546f;

			// Any color other than green falls back to the blue ring sprite.
			var emptyRing = atlas[progressColor == ProgressColor.green ? "round.ring.green" : "round.ring.blue"];
			var emptyRingUV = emptyRing; 
			Vector2 uvStart = new Vector2(emptyRingUV.uv.left, emptyRingUV.uv.top);
			Vector2 uvEnd = new Vector2(emptyRingUV.uv.right, emptyRingUV.uv.bottom);
			ringMaterial = ring.GetCurrentMaterial();
			ringMaterial.SetTexture("_MainTex", emptyRingUV.texture);
			ringMaterial.shader = Shader.Find("DB/UI/radial_Progress");
			ringMaterial.SetFloat("_progress", 0.75f);

			float v1x = emptyRing.uv.left - emptyRingUV.uv.left;
			float v1y = emptyRing.uv.top - emptyRingUV.uv.top;
			ringMaterial.SetVector("_DB_offset", new Vector4(v1x, v1y));

			for (int i = 0; i <= segments; i++)
			{
				float t = (float)i / (float)segments;
				// At t = 0 the angle is -π/2, and t = 1 ends a full turn later. For example, i =
				// 45 gives t = 0.25 and an angle of about 0.
				float angle = 6.2831f * t - 1.5707f;

				int index = i * 2;
				vertex[index] = new Vector3(Mathf.Cos(angle) * radius1, Mathf.Sin(angle) * radius1, 0.0f);
				vertex[index + 1] = new Vector3(Mathf.Cos(angle) * radius2, Mathf.Sin(angle) * radius2, 0.0f);

				// Wraps the sprite's UV strip around the ring. u runs from left to right with t,
				// outer vertices take the top edge and inner vertices take the bottom edge.
				float u = Mathf.Lerp(uvStart.x, uvEnd.x, t);
				uv[index] = new Vector2(u, uvStart.y);
				uv[index + 1] = new Vector2(u, uvEnd.y);

				// The red channel holds t, so each vertex carries its fraction of the way around
				// the ring to the shader.
				colors[index] = new Color(t, 0, 0);
				colors[index + 1] = new Color(t, 0, 0);

				// Pair 0 has no earlier pair to join, so quads start at i = 1. For i = 1 (index 2)
				// the triangles are 1,0,2 and 1,2,3.
				if (i == 0)
					continue;

				int startTriangle = (i - 1) * 6;
				triangle[startTriangle] = index - 1;
				triangle[startTriangle + 1] = index - 2;
				triangle[startTriangle + 2] = index;
				triangle[startTriangle + 3] = index - 1;
				triangle[startTriangle + 4] = index;
				triangle[startTriangle + 5] = index + 1;
			}

			mesh.vertices = vertex;
			mesh.triangles = triangle;
			mesh.uv = uv;
			mesh.colors = colors;
			mesh.RecalculateBounds();
		}

		/// <summary>
		/// Same strip construction as CreateRing, but thicker and inside it (radii 0.1421 and
		/// 0.1078 sh, about 153.5 and 116.4 px at 1080). It is textured with the gray sprite, and
		/// its material is kept in progressMaterial for SetProgress.
		/// </summary>
		void CreateProgressRound()
		{
			var mesh = new Mesh();
			var round = new MeshElement(mesh).Style("middle:0.0px;center:0px;").AppendTo(this) as MeshElement;

			int segments = 180;
			Vector3[] vertex = new Vector3[(segments + 1) * 2];
			int[] triangle = new int[segments * 6];
			Vector2[] uv = new Vector2[vertex.Length];
			Color[] colors = new Color[vertex.Length];

			float radius1 = screenHeight * 0.1421f;
			float radius2 = screenHeight * 0.1078f;

			var emptyProgress = atlas["round.progress.gray"];
			var filledProgress = atlas[progressColor == ProgressColor.green ? "round.progress.green" : "round.progress.blue"];
			Vector2 uvStart = new Vector2(emptyProgress.uv.left, emptyProgress.uv.top);
			Vector2 uvEnd = new Vector2(emptyProgress.uv.right, emptyProgress.uv.bottom);

			progressMaterial = round.GetCurrentMaterial();
			progressMaterial.SetTexture("_MainTex", emptyProgress.texture);
			progressMaterial.shader = Shader.Find("DB/UI/radial_Progress");

			// The offset from the gray sprite's UV origin to the colored sprite's UV origin,
			// passed to the shader with the gray texture.
			float v1x = (filledProgress.uv.left - emptyProgress.uv.left);
			float v1y = (filledProgress.uv.top - emptyProgress.uv.top);
			progressMaterial.SetVector("_DB_offset", new Vector4(v1x, v1y));

			for (int i = 0; i <= segments; i++)
			{
				float t = (float)i / (float)segments;
				float angle = 6.2831f * t - 1.5707f;

				int index = i * 2;
				vertex[index] = new Vector3(Mathf.Cos(angle) * radius1, Mathf.Sin(angle) * radius1, 0.0f);
				vertex[index + 1] = new Vector3(Mathf.Cos(angle) * radius2, Mathf.Sin(angle) * radius2, 0.0f);

				float u = Mathf.Lerp(uvStart.x, uvEnd.x, t);
				uv[index] = new Vector2(u, uvStart.y);
				uv[index + 1] = new Vector2(u, uvEnd.y);

				colors[index] = new Color(t, 0, 0);
				colors[index + 1] = new Color(t, 0, 0);

				if (i == 0)
					continue;

				int startTriangle = (i - 1) * 6;
				triangle[startTriangle] = index - 1;
				triangle[startTriangle + 1] = index - 2;
				triangle[startTriangle + 2] = index;
				triangle[startTriangle + 3] = index - 1;
				triangle[startTriangle + 4] = index;
				triangle[startTriangle + 5] = index + 1;
			}

			mesh.vertices = vertex;
			mesh.triangles = triangle;
			mesh.uv = uv;
			mesh.colors = colors;
			mesh.RecalculateBounds();
		}

		/// <summary>
		/// Only the inner round's material changes; the outer ring stays at 0.75. The value goes to
		/// the shader and to subscribers without any clamping.
		/// </summary>
		public void SetProgress(float progress)
		{
			progressMaterial.SetFloat("_progress", progress);
			labelProcessing?.Invoke(progressLabel, progress);
		}
	}
}
