/*
 * Round quest icon with a radial progress ring. The constructor picks the quest's icon sprite,
 * builds the ring as a mesh drawn with the DB/UI/radial_Progress shader, and subscribes to the
 * quest's progress and state events. Progress updates only set the shader's _progress value, while
 * state changes swap the background and the ready mark. Tapping pushes the quest toolkit when
 * toolkit changes are allowed, and Remove unsubscribes from the quest.
 */
using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;
using DB.Environments;
// using DB.GUI.Animations; (no such namespace in this version)
using UnityEngine;
using DB.Progress.Quests;

namespace DB.GUI.Garage.Quests
{
	public class QuestShortcut : TexturedRect
	{
		public readonly VisibleQuest quest;

		private TexturedRect icon;
		private TexturedRect complitedIcon;
		private Material inticatorMaterial;

		private Atlas garageAtlas;

		public QuestShortcut(VisibleQuest quest)
		{
			Style("height:0.1710sh;width:0.1710sh;");
			garageAtlas = Atlas.Get("garage");
			this.quest = quest;
			string iconName = "quest.icon."+quest.iconName;
			AtlasSprite ascIcon;
			if( garageAtlas.ContainsSprite(iconName) )
			{
				ascIcon = garageAtlas[iconName];
			}else
			{
				// A missing icon is logged as a metric and as a developer warning, and the
				// character icon is used instead so the shortcut still builds.
				Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("iconNotFound", this.quest.id.ToString())));
				DevTools.Report("Quest icon not found "+iconName+" Quest: "+this.quest.id, "", ReportLevel.warning);
				ascIcon = garageAtlas["quest.icon.character"];
			}
			icon = new TexturedRect().SetSprite(ascIcon, SpriteSetMode.textureAndSize).Style("center:0px;middle:0px;z-index:10;").AppendTo(this) as TexturedRect;
			complitedIcon = new TexturedRect().SetSprite(garageAtlas["quest.icon.ready"], SpriteSetMode.textureAndSize).Style("left:0.11sh;top:0.02sh;z-index:15;").AppendTo(this) as TexturedRect;

            var screenWide = LanteTra.UI.GUI.screenHeight;
			var outRadius = screenWide * 0.078f;
			// Radii scale with screen height: at 1000 px, the ring runs from 64 px to 78 px.
			var inRadius = outRadius - screenWide * 0.014f;
			Mesh mesh = new Mesh();
			var meshClement = new MeshElement(mesh).Style("middle:0.0px;center:0px;").AppendTo(this) as MeshElement;
			int segments = 125;

			// 125 segments give 126 outer/inner vertex pairs (252 vertices) and 250 triangles (750
			// indices). The extra pair repeats the first angle so the ring closes.
			UnityEngine.Vector3[] vertices = new Vector3[(segments+1) * 2];
			int[] indices = new int[segments * 6];
			var uvs = new UnityEngine.Vector2[vertices.Length];
			var colors = new UnityEngine.Color[vertices.Length];
            
			AtlasSprite emptySprite = garageAtlas["quest.progress.empty"];
			AtlasSprite fullSprite = garageAtlas["quest.progress.full"];
			var uv00 = new Vector2(emptySprite.uv.left, emptySprite.uv.top);
			var uv10 = new Vector2(emptySprite.uv.right, emptySprite.uv.bottom);

			inticatorMaterial = meshClement.GetCurrentMaterial();
			inticatorMaterial.SetTexture("_MainTex", emptySprite.texture);
			inticatorMaterial.shader = Shader.Find("DB/UI/radial_Progress");
			inticatorMaterial.SetFloat("_progress", quest.progress);
			// The UV offset from the empty progress sprite to the full one in the atlas is passed
			// to the shader as _DB_offset.
			var diff = fullSprite.uv.left - emptySprite.uv.left;
			var diffu = fullSprite.uv.top - emptySprite.uv.top;
			inticatorMaterial.SetVector("_DB_offset", new Vector4(diff, diffu));
			for (int i = 0; i <= segments; ++i) {
                float t = (float)i / (float) segments;
                // The ring starts at -90 degrees and turns a full circle as t goes from 0 to 1.
                float angRad = Mathf.PI * 2.0f * t + (-Mathf.PI / 2);
	              int q = i*2;
                vertices [q] = (new Vector3 (Mathf.Cos (angRad), Mathf.Sin (angRad), 0)) * outRadius;
                vertices [q+1] = (new Vector3 (Mathf.Cos (angRad), Mathf.Sin (angRad), 0)) * inRadius;
            
				// U runs across the empty sprite's width as the ring goes around. Outer vertices
				// take the sprite's top V and inner vertices its bottom V.
				float uvx = Mathf.Lerp (uv00.x, uv10.x, t);
				uvs[q] = new Vector2(uvx, uv00.y);
				uvs[q+1] = new Vector2(uvx, uv10.y);
				// The red channel carries each vertex's fraction t around the ring, which the
				// shader receives alongside _progress.
				colors[q] = new Color(t, 0, 0);
				colors[q+1] = new Color(t, 0, 0);

	              // From the second pair on, each pair closes a quad with the previous pair. For i
	              // = 1 (q = 2), the triangles are 1,0,2 and 1,2,3.
	              if(i==0){ continue; }
                int fq = (i - 1) * 6;
	              indices [fq] = q-1;
	              indices [fq + 1] = q-2;
	              indices [fq + 2] = q;
	              indices [fq + 3] = q - 1;
	              indices [fq + 4] = q;
	              indices [fq + 5] = q + 1;
            }

			mesh.vertices = vertices;
			mesh.triangles = indices;
			mesh.uv = uvs;
			mesh.colors = colors;
			mesh.RecalculateBounds();

			onTap += TapOnIcon;
			ApplayCompliteState(quest.state == QuestState.complited);
			quest.onProgressChanged += Quest_onProgressChanged;
			quest.onStateChanged += Quest_onStateChanged;
		}

		private void Quest_onStateChanged(Quest quest)
		{
			ApplayCompliteState(quest.state == QuestState.complited);
		}

		private void Quest_onProgressChanged(Quest quest)
		{
			float value = quest.progress;
			inticatorMaterial.SetFloat("_progress", value);
		}

		private void ApplayCompliteState(bool complited)
		{
			if(complited)
			{
				SetSprite(garageAtlas["quest.back.complited"], SpriteSetMode.textureOnly);
				complitedIcon.Show();
			}else
			{
				SetSprite(garageAtlas["quest.back.progress"], SpriteSetMode.textureOnly);
				complitedIcon.Hide();
			}
		}

		private void TapOnIcon(Element pSender, LanteTra.UI.Event pEvent)
		{
			UnityEngine.Debug.Log("Icon tap!");
			OwnerGarage env = OwnerGarage.current;
			if(env.garageGUI.allowToolkitChange)
			{
				env.garageGUI.PushToolkit(new QuestTB(env, quest, true));
			}
		}

		public override void Remove()
		{
			base.Remove();
			quest.onProgressChanged -= Quest_onProgressChanged;
			quest.onStateChanged -= Quest_onStateChanged;

		}

		private enum ActionState
		{
			none,
			waitTimer,
			ready
		}
	}
}
