/*
 * One character's layout metrics, atlas UV rectangle and source bitmap rectangle. Font scales
 * planeSize, planeOffset and addX by its character size, and calls PackToAtlas before drawing
 * while packetToAtlas is false, so a failed insert is tried again on the next draw.
 */
using UnityEngine;

namespace LanteTra.UI.Font
{
	internal class Glyph
	{
		public Vector2 planeSize;
		public float addX;
		public Vector2 planeOffset;
		public Vector2 uvSize;
		public Vector2 uvPosition;
		public readonly int unicode;
		internal int sourcePositionX;
		internal int sourcePositionY;
		internal int sourceWidth;
		internal int sourceHeight;

		public Glyph(int unic)
		{
			unicode = unic;
		}

		internal GlyphsPage page { get; private set; }

		internal void SetPage(GlyphsPage page)
		{
			this.page = page;
		}

		public bool packetToAtlas { get; private set; }

		public void PackToAtlas()
		{
			if (Packer.GlyphPacker.Insert(this))
				packetToAtlas = true;
			else
				packetToAtlas = false;
		}
	}
}
