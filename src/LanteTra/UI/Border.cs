/*
 * Draws a rectangular frame as a nine-slice mesh with its centre cell left out: a 4x4 grid of
 * vertices forming eight quads. SetSize places the vertices from the element size and a border
 * thickness. SetTexture (or SetSprite) fills the matching 4x4 UV grid from a texture rectangle, so
 * corners keep their size while edges stretch. Both methods write into static buffers shared by
 * every Border and then copy them into this element's mesh. Whichever of them runs first also
 * assigns the triangle list through PrepareMesh.
 */
using UnityEngine;

namespace LanteTra.UI{
	public class Border : MeshRendererElement
	{
		static private Vector3[] 	sVertex = new Vector3[16];
		static private Vector2[] 	sUV 	= new Vector2[16];
		/// <summary>
		/// Sixteen triangles, two per quad, in a row-major 4x4 grid (index = row*4 + column); the
		/// centre quad 5-6-9-10 is absent, so the middle is hollow.
		/// </summary>
		static private int[] 		sTris 	= new int[48]
			{
				4, 0, 1, 4, 1, 5,
				5, 1, 2, 5, 2, 6,
				6, 2, 3, 6, 3, 7,

				8, 4, 5, 8, 5, 9,
				10, 6, 7, 10, 7, 11,
				12, 8, 9, 12, 9, 13,
				13, 9, 10, 13, 10, 14,
				14, 10, 11, 14, 11, 15
			};

		private bool 	meshInited;

		public Texture 	texture;

		private Unit	borderSize;
		
		/// <summary>
		/// Only sets up the material and thickness; no geometry exists until SetSize or SetTexture
		/// runs.
		/// </summary>
		public Border(Unit borderSize){
			cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);

			RenderMode_Reset();
			
			this.borderSize = borderSize;
		}

		/// <summary>
		/// Vertices and UVs are assigned before triangles, so indices up to 15 already refer to
		/// existing vertices.
		/// </summary>
		void PrepareMesh(){
			var tmpMesh = cashedObject.mesh;
			tmpMesh.vertices = sVertex;
			tmpMesh.triangles = sTris;
			tmpMesh.uv = sUV;

			meshInited = true;
		}

		public Border MakeDynamic(){
			cashedObject.mesh.MarkDynamic();
			return this;
		}


		public Border SetSprite(AtlasSprite sprite, Unit width){
			SetTexture(sprite.texture, sprite.uv, width);
			return this;
		}

		public Border SetTexture(Texture pTex, StyleRect rect, Unit width){
			return SetTexture(pTex, new Vector2(rect.left, rect.top), new Vector2( rect.right, rect.bottom ), rect.unitType, width);
		}

		public Border SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Unit width){

			if(pTex != null){
				material.SetTexture("_MainTex", pTex);
			}
			else{
				// With no new texture, the one already on the material is reused; pixel units with
				// no texture at all cannot be converted, so nothing changes.
				pTex = material.GetTexture("_MainTex") as Texture2D;
				if(pTex == null && unit == SUnit.defaultUnit)return this;
			}

			texture = pTex;

			Vector2 v2W = new Vector2(width.value, width.value);

			// Pixel thickness becomes UV thickness: 8 px on a 256-wide texture is 0.03125.
			if(width.type == SUnit.defaultUnit){
				v2W.x /= pTex.width;
				v2W.y /= pTex.height;
			}

			// Pixel coordinates (top-left origin) are turned into UV units as Panel does; then
			// only SUnit.uv writes the UV grid.
			if(unit == SUnit.defaultUnit){
				// Y is flipped, so P0 becomes the top-left UV corner and P1 the bottom-right: rect
				// 0,0-64,64 on a 128 texture gives P0 (0,1) and P1 (0.5,0.5).
				v2P0 = new Vector2(v2P0.x / pTex.width, 1f - v2P0.y / pTex.height);
				v2P1 = new Vector2(v2P1.x / pTex.width, 1f - v2P1.y / pTex.height);
				unit = SUnit.uv;
			}

			switch(unit){
				case SUnit.uv :
				{
					// UV rows run from the top edge (row 0) downward, stepping in by the thickness
					// from each side to match the vertex grid built in SetSize.
					sUV[0] = new Vector2(v2P0.x, v2P0.y);
					sUV[1] = new Vector2(v2P0.x + v2W.x, v2P0.y);
					sUV[2] = new Vector2(v2P1.x - v2W.x, v2P0.y);
					sUV[3] = new Vector2(v2P1.x, v2P0.y);

					sUV[4] = new Vector2(v2P0.x, v2P0.y - v2W.y);
					sUV[5] = new Vector2(v2P0.x + v2W.x, v2P0.y - v2W.y);
					sUV[6] = new Vector2(v2P1.x - v2W.x, v2P0.y - v2W.y);
					sUV[7] = new Vector2(v2P1.x, v2P0.y - v2W.y);
					
					sUV[8] = new Vector2(v2P0.x, v2P1.y + v2W.y);
					sUV[9] = new Vector2(v2P0.x + v2W.x, v2P1.y + v2W.y);
					sUV[10] = new Vector2(v2P1.x - v2W.x, v2P1.y + v2W.y);
					sUV[11] = new Vector2(v2P1.x, v2P1.y + v2W.y);
					
					sUV[12] = new Vector2(v2P0.x, v2P1.y);
					sUV[13] = new Vector2(v2P0.x + v2W.x, v2P1.y);
					sUV[14] = new Vector2(v2P1.x - v2W.x, v2P1.y);
					sUV[15] = new Vector2(v2P1.x, v2P1.y);

					break;
				}
			}

			if(!meshInited){PrepareMesh();}
			cashedObject.mesh.uv = sUV;

			return this;
		}

		public override Element SetSize(Vector2 v2NS){
			if(removed)return this;
			// An unchanged size skips the rebuild and the mesh upload.
			if(v2NS == v2Size)return this;

			base.SetSize(v2NS);
			
			// Screen-height thickness is a fraction of GUI.screenHeight: 0.01 at 1080 gives 10.8.
			float borderSize = this.borderSize.value;
			if(this.borderSize.type == SUnit.screenHeight)borderSize *= GUI.screenHeight;

			sVertex[0] = new Vector3(0, 0);
			sVertex[1] = new Vector3(borderSize, 0);
			sVertex[2] = new Vector3(v2NS.x - borderSize, 0);
			sVertex[3] = new Vector3(v2NS.x, 0);

			sVertex[4] = new Vector3(0, borderSize);
			sVertex[5] = new Vector3(borderSize, borderSize);
			sVertex[6] = new Vector3(v2NS.x - borderSize, borderSize);
			sVertex[7] = new Vector3(v2NS.x, borderSize);

			sVertex[8] = new Vector3(0, v2NS.y - borderSize);
			sVertex[9] = new Vector3(borderSize, v2NS.y - borderSize);
			sVertex[10] = new Vector3(v2NS.x - borderSize, v2NS.y - borderSize);
			sVertex[11] = new Vector3(v2NS.x, v2NS.y - borderSize);

			sVertex[12] = new Vector3(0, v2NS.y);
			sVertex[13] = new Vector3(borderSize, v2NS.y);
			sVertex[14] = new Vector3(v2NS.x - borderSize, v2NS.y);
			sVertex[15] = new Vector3(v2NS.x, v2NS.y);
	
			if(!meshInited){PrepareMesh();}
			var tmpMesh = cashedObject.mesh;
			tmpMesh.vertices = sVertex;

			// Bounds follow the new extent, so the mesh is not culled by stale bounds.
			tmpMesh.RecalculateBounds();
			tmpMesh.RecalculateNormals();

			return this;
		}
	}
}
