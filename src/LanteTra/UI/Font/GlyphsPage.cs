/*
 * Holds one texture page of a CharacterList as a CPU-side Color array.
 */
using System;
using UnityEngine;

namespace LanteTra.UI.Font {
	public class GlyphsPage {
		public readonly int id;
		public readonly CharacterList owner;

		public Color[] values;

		public GlyphsPage(int id, CharacterList owner) {
			this.id = id;
			this.owner = owner;
		}

		public int width {
			private set;
			get;
		}

		public int height {
			private set;
			get;
		}

		public bool loaded {
			private set;
			get;
		}

		public void Bump() {
		}

		/// <summary>
		/// Reads fonts/&lt;name&gt;/page_&lt;id&gt; once, copies its pixels and size, then unloads
		/// the asset so only the array stays in memory; GetPixels needs the texture to be readable.
		/// </summary>
		public void Load() {
			if (loaded) {
				return;
			}

			string path = "fonts/" + owner.name + "/page_" + id;
			var textureAsset = Resources.Load<Texture2D>(path);

			loaded = true;
			if (textureAsset == null) {
				throw new Exception("Characterlist '" + path + "' texture not found");
			}

			try {
				values = textureAsset.GetPixels();
			} catch (UnityException uE) {
				throw new Exception("Characterlist '" + path + "' texture read failed. Check read/write flag." + "\nMessage: " + uE.Message);
			}

			width = textureAsset.width;
			height = textureAsset.height;

			Resources.UnloadAsset(textureAsset);
		}
	}
}
