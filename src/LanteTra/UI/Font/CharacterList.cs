/*
 * Loads a font description in the AngelCode BMFont text format from Resources and keeps its glyphs
 * by character code. Get returns a cached list, or creates one and parses its config; Init must
 * run first because it creates the cache. Parce splits the file into lines and whitespace tokens,
 * then sends each line by its first word to a parser that reads key=value pairs. File order
 * matters: 'info' and 'common' set the base line and create the GlyphsPage objects, and 'chars'
 * creates the glyph dictionary. Only after these can 'char' lines scale their metrics and be
 * stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.UI.Font {
	public class CharacterList {
		public readonly string name;

		private Dictionary<int, Glyph> glyphs;
		private CommonParams commonParams;
		
		private GlyphsPage[] pages;

		public CharacterList(string name) {
			this.name = name;
		}

		internal bool TryGetGlyph(int charIndex, out Glyph glyph ) {
			return glyphs.TryGetValue(charIndex, out glyph );
		}

		public void Parce() {
			var textData = Resources.Load<TextAsset>("fonts/" + this.name + "/config");
			if (textData == null) {
				throw new Exception("Character list '" + name + "' not found");
			}

			string src = textData.text;
			var strings = src.Split('\n');
			for(int i = 0; i < strings.Length; i ++) {
				var str = strings[i];
				// Split(null) splits on any whitespace.
				var commandTokens = strings[i].Split(null);
				// Kerning and page lines are read but ignored; GlyphsPage builds each page's
				// resource path from its id instead.
				switch(commandTokens[0]) {
					case "info":
						ParseBaseInfo(commandTokens);
						break;
					case "common":
						ParseCommonInfo(commandTokens);
						break;
					case "chars":
						ParceCharactersHeader(commandTokens);
						break;
					case "char":
						ParceCharacter(commandTokens);
						break;
					case "kerning":
						break;
					case "kernings":
						break;
					case "page":
						break;
					default:
						break;
				}
			}
		}

		
		private void ParceNamedValues(string[] commandTokens, Action<string, string> process) {
			foreach (var commandToken in commandTokens) {
				// Only the first '=' separates, so the value may contain more; tokens without '=',
				// such as the command word, are skipped.
				var i = commandToken.IndexOf('=');
				if (i != -1) {
					string name = commandToken.Substring(0, i), value = commandToken.Substring(i + 1);
					process(name, value);
				}
			}
		}

		private void ParseBaseInfo(string[] commandTokens) {
			this.ParceNamedValues(commandTokens, delegate(string name, string value) {
				switch (name) {
					case "size"	:
					{
						commonParams.baseSize = int.Parse(value);
						commonParams.baseSizeInv = 1f/commonParams.baseSize;
					}
					break;

					default:
						break;
				}
			});
		}

		private void ParseCommonInfo(string[] commandTokens) {
			this.ParceNamedValues(commandTokens, delegate(string name, string value) {
				switch (name) {
					case "pages" : 
						SetPagesCount(int.Parse(value));
						break;
					case "base" : 
						commonParams.baseLine = int.Parse(value);
						commonParams.baseLineInv = 1f/commonParams.baseLine;
						break;
					case "lineHeight" : 
						break;
					
					default:
						break;
				}
			});
		}

		private void SetPagesCount(int count) {
			pages = new GlyphsPage[count];
			for(int i = 0; i < count; i ++) {
				pages[i] = new GlyphsPage(i, this);
			}
		}

		private void ParceCharactersHeader(string[] commandTokens) {
			this.ParceNamedValues(commandTokens, delegate(string name, string value) {
				switch (name) {
					case "count" :
						// Capacity is the declared count plus a small margin.
						glyphs = new Dictionary<int, Glyph>(int.Parse(value) + 5);
						break;
					default:
						break;
				}
			});
			
		}

		private void ParceCharacter(string[] commandTokens) {
			// The 'id' pair creates the glyph, so it must come before the other pairs on the line.
			Glyph glyph = null;
			this.ParceNamedValues(commandTokens, delegate(string name, string value) {
				// Sizes and offsets are divided by the base line: base 32 and width 16 give
				// planeSize.x 0.5.
				float baseLine = commonParams.baseLineInv;
				switch (name) {
					case "id" :
						glyph = new Glyph(int.Parse(value));
						break;
					case "x" :
						glyph.sourcePositionX = int.Parse(value);
						break;
					case "y" :
						glyph.sourcePositionY = int.Parse(value);
						break;
					case "width" :
						glyph.sourceWidth = int.Parse(value);
						glyph.planeSize.x = glyph.sourceWidth * baseLine;
						break;
					case "height" :
						glyph.sourceHeight = int.Parse(value);
						glyph.planeSize.y = glyph.sourceHeight * baseLine;
						break;
					case "xoffset" :
						glyph.planeOffset.x = float.Parse(value) * baseLine;
						break;
					case "yoffset" :
						glyph.planeOffset.y =  float.Parse(value) * baseLine;
						break;
					case "xadvance" :
						glyph.addX = float.Parse(value) * baseLine;
						break;
					case "page" :
						// The page index must be below the 'pages' count from the common line.
						glyph.SetPage(pages[int.Parse(value)]);
						break;
					
					case "chnl" :
						break;
					

					default:
						break;
				}
			});

			// Dictionary.Add throws if the same code appears twice.
			glyphs.Add(glyph.unicode, glyph);
		}

		

		private static Dictionary<string, CharacterList> cacheList;

		public static void Init() {
			cacheList = new Dictionary<string, CharacterList>(50);
		}

		public static CharacterList Get(string name) {
			CharacterList list = null;
			if(cacheList.TryGetValue(name, out list)) {
				return list;
			}

			// Parsing happens before caching, so a missing config throws and nothing is stored.
			list = new CharacterList(name);
			list.Parce();
			cacheList.Add(name, list);
			return list;
		}
	}
}
