/*
 * Lays out a string as quads in a Unity mesh, one quad per character the font has a glyph for.
 * CreateTextMesh first counts those glyphs to size the shared vertex, UV, normal, colour and index
 * arrays. It then walks the text once, moving a pen (totalOffsetX, currentBaseLine) by glyph
 * advances, applying inline tags that push and pop rendering params, wrapping words at the area
 * edge and aligning each finished line. Afterwards it applies vertical alignment, uploads the
 * arrays, lets inline embeds finish, and writes the mesh size back into the caller's params. All
 * layout state lives in instance fields, so a font builds one text at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LanteTra.UI.Font
{	
	public partial class Font
	{
		[Obsolete("Not Implemented!")]
		public FontRenderMode renderMode;

		#region base
		public readonly string name;

		/// <summary>
		/// Holds the params that were active before each opening tag, so that a closing tag can
		/// restore them.
		/// </summary>
		private Stack<TextRenderingParams> textParamsStak;
		private TextRenderingParams currentTextParams;
		/// <summary>
		/// The params passed to CreateTextMesh; a closing tag falls back to them when the stack
		/// holds no more than one entry.
		/// </summary>
		private TextRenderingParams baseTextParams;
		private Glyph currentGlyph;
		private bool pixelSnap;
		/// <summary>
		/// Current character size in mesh units; every glyph metric and the line step are scaled by
		/// it.
		/// </summary>
		private float charSizeMul;
		private float kerning;
		/// <summary>
		/// Number of glyphs in the current word; a wrap moves this many trailing quads.
		/// </summary>
		private int wordLength;
		/// <summary>
		/// Pen X where the current word began; used as the horizontal shift when the word wraps.
		/// </summary>
		private float wordStart;
		/// <summary>
		/// Text indices of the current word's first and last glyph, used to shift the word's
		/// position-map entries on wrap.
		/// </summary>
		private int wordCharStart;
		private int wordCharEnd;

		private string originalText;

		private int processedTextLength;
		private bool isWord;

		/// <summary>
		/// Number of quads written so far, which also serves as the write cursor: glyph n uses
		/// vertices 4n to 4n+3 and indices 6n to 6n+5.
		/// </summary>
		private int printedCount;
		/// <summary>
		/// Quads on the current line, which are the trailing quads that line alignment moves.
		/// </summary>
		private int printedOnLine;
		/// <summary>
		/// Pen X: it grows from 0 when text runs left to right, and falls from areaSize.x when it
		/// runs right to left.
		/// </summary>
		private float totalOffsetX;
		/// <summary>
		/// Y of the current line, advanced by baseLineStep at each line break.
		/// </summary>
		private float currentBaseLine;
		private float baseLineStep;
		private Vector3[] meshVert;
		private Color[] meshColors;
		private int[] meshTriangles;
		private Vector3[] meshNormals;
		private Vector2[] meshUV;
		private TextMesh currentMesh;
		private bool pixelCorrect = false;

		/// <summary>
		/// Characters already reported as missing, so each one is logged only once per font.
		/// </summary>
		HashSet<char> charNotFound;

		/// <summary>
		/// Кеш последних найденых символов.
		/// </summary>
		private Dictionary<char, Glyph> glyphCache;

		/// <summary>
		/// Searched in order; the first list that holds a character supplies its glyph.
		/// </summary>
		private CharacterList[] characterLists;
		#endregion base

		#region embeds
		//Картиньки в линии
		private TextEmbed[] embeds;
		/// <summary>
		/// Number of embed slots used in the current text, which is also the index of the next free
		/// slot.
		/// </summary>
		private int embedsCount;
		/// <summary>
		/// Запоминает начало линии для более правильного выравнивания
		/// </summary>
		private int embedsLineStart = -1;
		#endregion embeds

		/// <summary>
		/// Instances are built through CreateDistanceFeildFont. Every instance gets the same name
		/// string, and that string is what the missing-character metrics report. Ten embed slots
		/// are preallocated and reused on every text.
		/// </summary>
		private Font()
		{
			name = "FontName Tmplate!";

			charNotFound = new HashSet<char>();

			textParamsStak = new Stack<TextRenderingParams>(10);

			glyphCache = new Dictionary<char, Glyph>(200);

			embeds = new TextEmbed[10];
			for (int i = 0; i < embeds.Length; i++)
			{
				embeds[i] = new TextEmbed();
			}
		}

		/// <summary>
		/// Builds textMesh from text, using baseParams as the outermost rendering params;
		/// baseParams also receives the measured size.
		/// </summary>
		public void CreateTextMesh(string text, TextRenderingParams baseParams, TextMesh textMesh)
		{
			if (stringPreprocess != null)
			{
				text = stringPreprocess(text);
			}

			// The order matters. The glyph count must exist before SetActiveMesh sizes the arrays,
			// and ResetRendererState then zeroes printedCount so it can serve as the write cursor.
			// GeneratePositionMap and ReturnCorrectToLineBegin both read the params that
			// ResetRendererState installs.
			SetActiveText(text);
			PrecalculatePrintedGlyphsCount();
			SetActiveMesh(textMesh);
			ResetRendererState(baseParams);

			if (currentTextParams.generatePositionMap)
				GeneratePositionMap();

			ReturnCorrectToLineBegin();

			for (int i = 0; i < processedTextLength; i++)
			{
				char character = text[i];
				int characterCode = (int)character;

				//Проверка тэгов.
				if (character == '<')
				{
					// If ParseTags consumed a tag, jump to the tag's last character; the loop's
					// i++ then resumes after it. A failed parse is only logged, and the '<' is
					// then drawn like any other character.
					try
					{
						int lastControlCharPosition = ParseTags(i);
						if (lastControlCharPosition != i)
						{
							i = lastControlCharPosition;
							continue;
						}
					}
					catch (Exception e)
					{
						Debug.LogError("Tags parce error " + e.Message);
					}
				}

				switch (character)
				{
					// The line is aligned before the pen and baseline move. Ending the word here
					// keeps a later wrap from moving glyphs across the break.
					case '\n': //Переход на следующую строку
						ApplayCurrentLineTextAlign();
						NewlineAndCorretReturn();
						ProcessNotWordChar();
						WritePositionMap(i);
						break;
					// Ignored, so "\r\n" counts as a single line break.
					case '\r':
						break;
					// Spaces and tabs advance the pen by their glyph's advance, when the font has
					// one, but get no quad. They also end the current word.
					case '\t':
					case ' ':
						currentGlyph = GetBestGlyph(character);

						if (currentGlyph != null)
						{
							ApplayPrintedCharOffset();
						}
						ProcessNotWordChar();
						WritePositionMap(i);
						break;
					default:
						currentGlyph = GetBestGlyph(character);

						if (currentGlyph != null)
						{
							ProcessWordChar(character);
							// Set when a word begins, which includes every character that
							// ProcessWordChar treats as a one-glyph word.
							if (wordLength == 1)
								wordCharStart = i;
							wordCharEnd = i;
							int currentVertIndex = printedCount * 4;
							int currentTriangleIndex = printedCount * 6;

							try
							{
								CalculateKerning();

								// Packing happens on first draw, and is tried again while
								// packetToAtlas stays false.
								if (!currentGlyph.packetToAtlas)
									currentGlyph.PackToAtlas();

								CreateGlyphVertexes(currentVertIndex);
								ApplyGlyphColorFiling(currentVertIndex);
								CreateyGlyphUV(currentVertIndex);
								CreateGlyphNormals(currentVertIndex);
								CreateGlyphTriangles(currentVertIndex, currentTriangleIndex);

								// The pen advances only after the quad is built.
								// FinalPrintProcessing runs last because the wrap check needs both
								// this glyph's quad and the advanced pen.
								ApplayPrintedCharOffset();
								WritePositionMap(i);

								FinalPrintProcessing();
							}
							catch (Exception error)
							{
								Debug.LogError("font exp " + printedCount + "  " + meshVert.Length / 4 + " " + error.Message);
								// This break leaves only the switch, so the loop goes on with the
								// next character. printedCount was not incremented, so the next
								// glyph reuses the same slot.
								break;
							}
						}
						else
						{
							if (!charNotFound.Contains(character))
							{
								Metrics.LogEvent("issue", new MetricEventParam("charNotFound",
									new MetricEventParam(name, characterCode)));

								charNotFound.Add(character);
							}
						}
						break;
				}

				// Stops laying out once more than 15000 glyphs have been written.
				if (printedCount > 15000)
					break;
			}

			// The last line has no trailing '\n', so it is aligned here.
			ApplayCurrentLineTextAlign();
			ApplyVerticalAligning();

			if (pixelCorrect)
				ApplyPixelCorrection();

			FinalMeshProcessing();
			// Embed callbacks run only after horizontal and vertical alignment have moved the
			// embed positions.
			EmbedsFinalProcessing();

			CalculateResultTextBounds(baseParams);
		}	
		
		/// <summary>
		/// Clears pen, word, embed and tag state so nothing carries over from the previous text. It
		/// must run after SetActiveMesh, because it zeroes printedCount.
		/// </summary>
		private void ResetRendererState(TextRenderingParams textParam)
		{
			currentBaseLine = 0;
			baseLineStep = 0;
			kerning = 0;
			wordLength = 0;
			wordStart = 0;
			totalOffsetX = 0;
			embedsLineStart = -1;
			embedsCount = 0;
			printedCount = 0;
			currentTextParams = textParam;
			baseTextParams = textParam;
			pixelSnap = currentTextParams.pixelSnap;
			textParamsStak.Clear();
			UpdateFontParams();
		}

		/// <summary>
		/// Recomputes the size-derived values for currentTextParams; it runs on reset and after
		/// every tag change. Example: a charSize of 0.05 of screen height, with GUI.screenHeight
		/// 1080, gives charSizeMul 54. With lineHeight 1, baseLineStep = 54 × 1 × 1.254 = 67.716,
		/// or 68 with pixelSnap.
		/// </summary>
		private void UpdateFontParams()
		{
			charSizeMul = currentTextParams.charSize.value;

			if (currentTextParams.charSize.type == SUnit.screenHeight)
			{
				charSizeMul *= GUI.screenHeight;
			}

			baseLineStep = currentTextParams.lineHeight * charSizeMul * liheHeightModif;
			
			if (pixelCorrect)
				pixelSnap = true;

			// Rounding the baseline and rounding the step up keeps every later line on whole
			// units.
			if (pixelSnap)
			{
				currentBaseLine = Mathf.Round(currentBaseLine);
				baseLineStep = Mathf.Ceil(baseLineStep);
			}
		}

		private void CalculateKerning()
		{
			kerning = 0;
			totalOffsetX += kerning;
		}

		/// <summary>
		/// Moves the pen by the glyph's scaled advance: rightward for left-to-right text, leftward
		/// for right-to-left text.
		/// </summary>
		private void ApplayPrintedCharOffset()
		{
			switch (direction)
			{
				case TextDirection.leftToRight:
					totalOffsetX += currentGlyph.addX * charSizeMul;
					break;
				case TextDirection.rightToLeft:
					totalOffsetX -= currentGlyph.addX * charSizeMul;
					break;
			}
		}

		private void NewlineAndCorretReturn()
		{
			currentBaseLine += baseLineStep;

			if (pixelSnap)
				currentBaseLine = Mathf.Round(currentBaseLine);

			ReturnCorrectToLineBegin();
		}

		/// <summary>
		/// Starts a line with the pen at 0, or at areaSize.x for right-to-left text. printedOnLine
		/// is reset so that the next line's alignment touches only that line's quads.
		/// </summary>
		private void ReturnCorrectToLineBegin()
		{
			printedOnLine = 0; 
			wordStart = 0;

			switch (direction)
			{
				case TextDirection.leftToRight:
					totalOffsetX = 0;
					break;
				case TextDirection.rightToLeft:
					totalOffsetX = currentTextParams.areaSize.x;
					break;
			}
		}

		/// <summary>
		/// Looks in the cache first, then in the character lists in order, and returns the first
		/// match. If no list has the character, it returns null and logs a metric the first time
		/// that character is missed.
		/// </summary>
		private Glyph GetBestGlyph(char character)
		{
			Glyph glyph = null;
			// 1. Попытаемся найти глиф для этого символа в кеше.
			if (glyphCache.TryGetValue(character, out glyph))
			{
				return glyph;
			}

			// 2. Нет его в кеше, смотри в наборах символов.
			foreach (var subList in characterLists)
			{
				if (subList.TryGetGlyph(character, out glyph))
				{
					return glyph;
				}
			}

			if (!charNotFound.Contains(character))
			{
				Metrics.LogEvent("issue", new MetricEventParam("charNotFound",
					new MetricEventParam(name, (int)character)));

				charNotFound.Add(character);
			}
			return null;
		}

		/// <summary>
		/// Stores the pen position for the character; converting the Vector3 into the Vector2 array
		/// drops z.
		/// </summary>
		private void WritePositionMap(int charIndex)
		{
			if (currentTextParams.generatePositionMap)
				currentTextParams.charPosition[charIndex] = new Vector3(totalOffsetX, currentBaseLine, 0);
		}

		private void WritePositionMap(int charIndex, Vector2 offset)
		{
			// Adds the wrap shift to a stored position; charIndex here is a character index, as
			// passed by the wrap code.
			if (currentTextParams.generatePositionMap)
				currentTextParams.charPosition[charIndex] += offset;
		}

		private void SetActiveText(string text)
		{
			originalText = text;
			processedTextLength = text.Length;
		}

		/// <summary>
		/// Counts the characters that will get a quad, so the mesh arrays can be sized before
		/// layout. Line breaks, spaces and tabs are skipped. '&lt;*' skips everything through the
		/// next '&gt;' (or to the end of the text). '&lt;' followed by '/' skips three characters,
		/// matching what ParseTags consumes. Any other character counts if the font has a glyph for
		/// it.
		/// </summary>
		private void PrecalculatePrintedGlyphsCount()
		{
			printedCount = 0;

			for (int i = 0; i < processedTextLength; i++)
			{
				char character = originalText[i];

				if (character == '\n' || character == '\r' || character == ' ' || character == '\t')
					continue;

				if (character == '<' && i < processedTextLength - 1)
				{
					if (originalText[i + 1] == '*')
					{
						while (character != '>')
						{
							if (i < processedTextLength - 1)
							{
								i++;
								character = originalText[i];
							}
							else
							{
								break;
							}
						}

						continue;
					}

					if (originalText[i + 1] == '/')
					{
						i += 2;
						continue;
					}

				}

				if (GetBestGlyph(character) != null)
					printedCount++;
			}
		}

		/// <summary>
		/// Makes sure charPosition has an entry for every text index, with slack so small length
		/// changes can reuse the array. Example: for 100 characters, a null array becomes 150 long,
		/// a 105-long array is resized to 150, and a 120-long array is kept.
		/// </summary>
		private void GeneratePositionMap()
		{
			if (currentTextParams.charPosition == null)
				currentTextParams.charPosition = new Vector2[processedTextLength + 50];
			else if (currentTextParams.charPosition.Length < processedTextLength + 10)
				Array.Resize(ref currentTextParams.charPosition, processedTextLength + 50);
			else if (currentTextParams.charPosition.Length < processedTextLength / 2)
				Array.Resize(ref currentTextParams.charPosition, processedTextLength / 2 + 50);
		}

		/// <summary>
		/// Counts the finished quad, then checks whether the current word has crossed the area
		/// edge.
		/// </summary>
		private void FinalPrintProcessing()
		{
			printedCount++;
			switch (direction)
			{
				case TextDirection.leftToRight:
					CheckWordWarp_LR();
					break;
				case TextDirection.rightToLeft:
					CheckWordWarp_RL();
					break;
			}		
		}

		/// <summary>
		/// Writes the size of bounds recomputed from the uploaded vertices into the caller's
		/// params.
		/// </summary>
		private void CalculateResultTextBounds(TextRenderingParams param)
		{
			currentMesh.mesh.RecalculateBounds();

			param.calculatedSize.x = currentMesh.mesh.bounds.size.x;
			param.calculatedSize.y = currentMesh.mesh.bounds.size.y;
		}
				
		/// <summary>
		/// Takes over textMesh's arrays and reallocates all five only when the glyph count has
		/// changed. Each glyph needs 4 vertices and 6 indices, so 12 glyphs need 48 vertices and 72
		/// indices. A new TextMesh has charCount -1 and therefore always allocates.
		/// </summary>
		private void SetActiveMesh(TextMesh mesh)
		{
			currentMesh = mesh;

			meshVert = currentMesh.vert;
			meshUV = currentMesh.uv;
			meshNormals = currentMesh.normal;
			meshColors = currentMesh.cols;
			meshTriangles = currentMesh.tris;

			if (currentMesh.charCount != printedCount)
			{
				meshVert = currentMesh.vert = new Vector3[printedCount * 4];
				meshUV = currentMesh.uv = new Vector2[printedCount * 4];
				meshNormals = currentMesh.normal = new Vector3[printedCount * 4];
				meshColors = currentMesh.cols = new Color[printedCount * 4];
				meshTriangles = currentMesh.tris = new int[printedCount * 6];

				currentMesh.charCount = printedCount;
			}
		}

		/// <summary>
		/// Writes the quad for currentGlyph at the pen. y2 is the line Y plus the lineOffset shift
		/// and the glyph's scaled plane offset; y1 adds the scaled glyph height. Corners are stored
		/// as (x1,y1), (x1,y2), (x2,y2), (x2,y1), the order that the UV and triangle code relies
		/// on.
		/// </summary>
		private void CreateGlyphVertexes(int vertexIndexOffset)
		{
			float x1 = 0;
			float x2 = 0;
			float y2 = 0;
			float y1 = 0;
			Vector2 offset = currentGlyph.planeOffset * charSizeMul;

			switch (direction)
			{
				case TextDirection.leftToRight:
				{
					// Snapping rounds only the origin terms; glyph widths and heights stay
					// fractional.
					if (pixelSnap)
					{
						float currentAreaYOffset = Mathf.Round(currentBaseLine + (currentTextParams.lineOffset * currentTextParams.lineHeight * charSizeMul));

						x1 = Mathf.Round(totalOffsetX) + Mathf.Round(offset.x);
						x2 = x1 + currentGlyph.planeSize.x * charSizeMul;
						y2 = currentAreaYOffset + Mathf.Round(offset.y);
						y1 = y2 + currentGlyph.planeSize.y * charSizeMul;
					}
					else
					{
						float currentAreaYOffset = currentBaseLine + (currentTextParams.lineOffset * currentTextParams.lineHeight * charSizeMul);

						x1 = totalOffsetX + offset.x;
						x2 = x1 + currentGlyph.planeSize.x * charSizeMul;
						y2 = currentAreaYOffset + offset.y;
						y1 = y2 + currentGlyph.planeSize.y * charSizeMul;
					}
				}
				break;
				// In right-to-left text the pen sits at the glyph's right side, so the quad starts
				// one scaled advance to the left of it.
				case TextDirection.rightToLeft:
				{
					if (pixelSnap)
					{
						float currentAreaYOffset = Mathf.Round(currentBaseLine + (currentTextParams.lineOffset * currentTextParams.lineHeight * charSizeMul));

						x1 = Mathf.Round(totalOffsetX - currentGlyph.addX * charSizeMul) + Mathf.Round(offset.x);
						x2 = x1 + currentGlyph.planeSize.x * charSizeMul;
						y2 = currentAreaYOffset + Mathf.Round(offset.y);
						y1 = y2 + currentGlyph.planeSize.y * charSizeMul;
					}
					else
					{
						float currentAreaYOffset = currentBaseLine + (currentTextParams.lineOffset * currentTextParams.lineHeight * charSizeMul);

						x1 = totalOffsetX - currentGlyph.addX * charSizeMul + offset.x;
						x2 = x1 + currentGlyph.planeSize.x * charSizeMul;
						y2 = currentAreaYOffset + offset.y;
						y1 = y2 + currentGlyph.planeSize.y * charSizeMul;
					}
				}
				break;
			}

			meshVert[vertexIndexOffset] = new Vector3(x1, y1, 0);
			meshVert[vertexIndexOffset + 1] = new Vector3(x1, y2, 0);
			meshVert[vertexIndexOffset + 2] = new Vector3(x2, y2, 0);
			meshVert[vertexIndexOffset + 3] = new Vector3(x2, y1, 0);
		}

		private void ApplyGlyphColorFiling(int vertexIndexOffset)
		{
			switch (currentTextParams.colorFilling)
			{
				// Leaves whatever colours the reused array already holds for these vertices.
				case FontColorFilling.none:
					break;
				case FontColorFilling.solid:

					meshColors[vertexIndexOffset] = currentTextParams.textColor;
					meshColors[vertexIndexOffset + 1] = currentTextParams.textColor;
					meshColors[vertexIndexOffset + 2] = currentTextParams.textColor;
					meshColors[vertexIndexOffset + 3] = currentTextParams.textColor;
					break;
				// The y2 corners (1 and 2) take textColor, and the y1 corners (0 and 3) take
				// textColor2.
				case FontColorFilling.verticalGradient:
					
					meshColors[vertexIndexOffset + 1] = currentTextParams.textColor;
					meshColors[vertexIndexOffset + 2] = currentTextParams.textColor;
						                                                         
					meshColors[vertexIndexOffset] = currentTextParams.textColor2;
					meshColors[vertexIndexOffset + 3] = currentTextParams.textColor2;
					break;
			}
		}

		/// <summary>
		/// Vertices 0 and 3, on the y1 side, get the high-V edge of the atlas rectangle; vertices 1
		/// and 2 get the low-V edge.
		/// </summary>
		private void CreateyGlyphUV(int vertexIndexOffset)
		{
			Vector2 uvP = currentGlyph.uvPosition;
			Vector2 uvS = currentGlyph.uvSize;

			meshUV[vertexIndexOffset] = new Vector2(uvP.x, uvP.y + uvS.y);
			meshUV[vertexIndexOffset + 1] = new Vector2(uvP.x, uvP.y);
			meshUV[vertexIndexOffset + 2] = new Vector2(uvP.x + uvS.x, uvP.y);
			meshUV[vertexIndexOffset + 3] = new Vector2(uvP.x + uvS.x, uvP.y + uvS.y);
		}

		private void CreateGlyphNormals(int vertexIndexOffset)
		{
			meshNormals[vertexIndexOffset] = Vector3.back;
			meshNormals[vertexIndexOffset + 1] = Vector3.back;
			meshNormals[vertexIndexOffset + 2] = Vector3.back;
			meshNormals[vertexIndexOffset + 3] = Vector3.back;
		}

		/// <summary>
		/// Two triangles, (0,1,2) and (0,2,3), cover the quad.
		/// </summary>
		private void CreateGlyphTriangles(int vertexIndexOffset, int triangleIndexOffset)
		{
			meshTriangles[triangleIndexOffset] = vertexIndexOffset;
			meshTriangles[triangleIndexOffset + 1] = (vertexIndexOffset + 1);
			meshTriangles[triangleIndexOffset + 2] = (vertexIndexOffset + 2);

			meshTriangles[triangleIndexOffset + 3] = vertexIndexOffset;
			meshTriangles[triangleIndexOffset + 4] = (vertexIndexOffset + 2);
			meshTriangles[triangleIndexOffset + 5] = (vertexIndexOffset + 3);
		}

		private void ApplyPixelCorrection()
		{
			for (int charIndex = 0; charIndex < (printedCount << 2); charIndex++)
			{
				meshVert[charIndex].x += 0.65f;
				meshVert[charIndex].y += 0.65f;
			}
		}

		/// <summary>
		/// Uploads only when the vertex array has fewer than 60000 entries; otherwise the mesh
		/// keeps its previous contents. Clear runs first so the old triangles never refer past the
		/// new vertex array.
		/// </summary>
		private void FinalMeshProcessing()
		{
			if (meshVert.Length < 60000)
			{

				Mesh mesh = currentMesh.mesh;

				mesh.Clear();

				mesh.vertices = meshVert;
				mesh.normals = meshNormals;
				mesh.triangles = meshTriangles;
				mesh.colors = meshColors;
				mesh.uv = meshUV;
			}
			else
			{
				Debug.Log("more then 60 000");
			}
		}
		
		/// <summary>
		/// Applies the tag that starts at startPosition and returns the index of its last
		/// character, or startPosition if no tag is recognised. A '&lt;*...&gt;' tag holds
		/// ';'-separated entries, each split into name and value at the first ':' or '='. The first
		/// non-blank character of the name selects the entry, so '&lt;*c:f00;s=1.5&gt;' sets the
		/// colour and scales the size by 1.5. The new params are cloned from the current ones, so
		/// nested tags inherit them, and the old params are pushed.
		/// </summary>
		private int ParseTags(int startPosition)
		{
			if (startPosition >= processedTextLength - 1)
				return startPosition;

			char tagChar = ' ';
			int tagCharPossition = startPosition;
			int lastTagPosition = 0;

			switch (originalText[tagCharPossition + 1])
			{
				case '*':
					tagCharPossition += 2;

                    int startDataCharPosition = tagCharPossition;
                    // Find tag '>' char position.
                    while (true)
                    {
                        // Without a closing '>', nothing is applied and the '<' is drawn as text.
                        if (tagCharPossition >= processedTextLength - 1)
                            return startPosition;

                        tagCharPossition++;
                        tagChar = originalText[tagCharPossition];
                        if (tagChar == '>')
                        { 
                            lastTagPosition = tagCharPossition;
                            break;
                        }
                    }

                    TextRenderingParams newParams = currentTextParams.CloneBaseData();
                    string tags = originalText.Substring(startDataCharPosition, tagCharPossition - startDataCharPosition);
                    string[] tagsArray = tags.Split(new[] { ';' });

                    foreach (string tag in tagsArray)
                    {
                        if (string.IsNullOrEmpty(tag))
                            continue;

                        int tagNameEnd = tag.IndexOf(':');
                        if (tagNameEnd == -1) {
                            tagNameEnd = tag.IndexOf('=');
                            if (tagNameEnd == -1)
                                continue;
                        }

                        string tagName = tag.Substring(0, tagNameEnd);
                        string tagValue = tag.Substring(tagNameEnd + 1);

                        // Find first char.
                        int tagNameCharPosition = 0;
                        for (; tagNameCharPosition <= tagName.Length - 1; tagNameCharPosition++)
                        {
                            tagChar = tagName[tagNameCharPosition];
                            if (tagChar == ' ' || tagChar == '\t') continue;
                            break;
                        }

                        switch (tagChar)
                        {
                            //Цвет
                            case 'c':
                                ParseTag_Color(tagValue, newParams);
                                break;
                            //Цвет для градиента
                            case 'a':
                                ParseTag_AddColor(tagValue, newParams);
                                break;
                            //Размер шрифта
                            case 's':
                                ParseTag_Scale(tagValue, newParams);
                                break;
                            //Рисовать сразу в контейнере картинку на вмето символа.
                            case 'e':
                                ParseTag_Embed(tagValue, newParams);
                                break;
                            //Смещение вертикальное
                            case 'o':
                                ParseTag_Offset(tagValue, newParams);
                                break;
                            default:
                                Debug.LogWarning("Тег " + tagChar + " невалидный");
                                break;
                        }
                    }
                    
                    textParamsStak.Push(currentTextParams);
                    currentTextParams = newParams;

					this.UpdateFontParams();
                    return lastTagPosition;
				case '/':
					// A closing tag pops only while the stack holds more than one entry. Otherwise
					// it falls back to baseTextParams and leaves the stack as it is. It returns
					// startPosition + 2, which consumes one character after the '/'.
					if (textParamsStak.Count > 1)
						currentTextParams = textParamsStak.Pop();
					else
						currentTextParams = baseTextParams;

					this.UpdateFontParams();
					return startPosition + 2;
			}
			return startPosition;
		}
		
		/// <summary>
		/// Three hex digits use 4 bits per channel divided by 16, so 'f00' gives red 15/16 =
		/// 0.9375. Six digits use 8 bits divided by 255, so 'ff8000' gives (1, 0.502, 0). Other
		/// lengths are only logged. Non-hex text makes Convert throw, and CreateTextMesh logs that
		/// as a tag error.
		/// </summary>
		private void ParseTag_Color(string value, TextRenderingParams targetParams)
		{
			switch (value.Length)
			{
				case 3:
					int colord = Convert.ToInt32(value, 16);
					targetParams.textColor = new Color((colord >> 8) / 16f, ((colord >> 4) & 0xF) / 16f, (colord & 0xF) / 16f);
					break;
				case 6:
					int colorR = Convert.ToInt32(value, 16);
					targetParams.textColor = new Color((colorR >> 16) / 255f, ((colorR >> 8) & 0xFF) / 255f, (colorR & 0xFF) / 255f);
					break;
				default:
					Debug.LogError("Invalid text color format '" + value + "'");
					break;
			}
		}

		/// <summary>
		/// Uses the same format as the colour tag, but sets the second colour used by the vertical
		/// gradient.
		/// </summary>
		private void ParseTag_AddColor(string value, TextRenderingParams targetParams)
		{
			switch (value.Length)
			{
				case 3:
					int colord = Convert.ToInt32(value, 16);
					targetParams.textColor2 = new Color((colord >> 8) / 16f, ((colord >> 4) & 0xF) / 16f, (colord & 0xF) / 16f);
					break;
				case 6:
					int colorR = Convert.ToInt32(value, 16);
					targetParams.textColor2 = new Color((colorR >> 16) / 255f, ((colorR >> 8) & 0xFF) / 255f, (colorR & 0xFF) / 255f);
					break;
				default:
					Debug.LogError("Invalid text addcolor format '" + value + "'");
					break;
			}
		}

		/// <summary>
		/// Multiplies the cloned size, so nested scales compound: a scale of 2 inside a scale of
		/// 1.5 gives 3 times the outer size. The number is parsed with the current culture's
		/// format.
		/// </summary>
		private void ParseTag_Scale(string value, TextRenderingParams targetParams)
		{
			float scaleX;
			if (float.TryParse(value, out scaleX))
			{
				targetParams._charSize.value *= scaleX;
			}
			else
			{
				Debug.LogError("Invalid text scale format '" + value + "'");
			}
		}

		/// <summary>
		/// Replaces lineOffset rather than adding to it. CreateGlyphVertexes multiplies lineOffset
		/// by lineHeight and charSizeMul to shift glyphs vertically.
		/// </summary>
		private void ParseTag_Offset(string value, TextRenderingParams targetParams)
		{
			float offsetX;
			if (float.TryParse(value, out offsetX))
			{
				targetParams.lineOffset = offsetX;
			}
			else
			{
				Debug.LogError("Invalid text offset format '" + value + "'");
			}
		}

		/// <summary>
		/// Takes the next preallocated embed slot at the pen, marking it as the line's first embed
		/// if no embed precedes it on the line. The mesh's embedProcess callback then fills in the
		/// width (and optionally finalProcessing), and the pen moves past the embed. Only prc and
		/// screenHeight widths move the pen. With more than ten embeds in one text the slot index
		/// runs past the array, and the exception is logged as a tag error.
		/// </summary>
		private void ParseTag_Embed(string value, TextRenderingParams targetParams)
		{
			if (embedsLineStart == -1)
			{
				embedsLineStart = embedsCount;
			}

			TextEmbed newEmbed = embeds[embedsCount];
			embedsCount++;

			newEmbed.name = value;
			newEmbed.position = new Vector2 (totalOffsetX, currentBaseLine);

			if (currentMesh.embedProcess == null)
			{
				throw new Exception("Embed processing undefined");
			}
			
			//Расширяется вьюшкой направо и вызывает финал.
			currentMesh.embedProcess(newEmbed);

			Unit embedWidth = newEmbed.width;

			switch (direction)
			{
				case TextDirection.leftToRight:
            
					//Расширятеся вправо
					if (embedWidth.type == SUnit.prc)
					{
						totalOffsetX += embedWidth.value;
					}
					if (embedWidth.type == SUnit.screenHeight)
					{
						totalOffsetX += embedWidth.value * GUI.screenHeight;
					}
				break;
				// In right-to-left text the embed's stored position is moved to its left edge.
				case TextDirection.rightToLeft:
					//Расширятеся влево
					float valueWidth = 0;
					if (embedWidth.type == SUnit.prc)
					{
						valueWidth = embedWidth.value;
					}
					if (embedWidth.type == SUnit.screenHeight)
					{
						valueWidth = embedWidth.value * GUI.screenHeight;
					}

					totalOffsetX -= valueWidth;
					newEmbed.position.x -= valueWidth;
					break;
			}
		}

		private void ApplayCurrentLineTextAlign()
		{
			switch (direction)
			{
				case TextDirection.leftToRight:
					ApplayCurrentLineTextAlign_LR();
					break;
				case TextDirection.rightToLeft:
					ApplayCurrentLineTextAlign_RL();
					break;
			}
		}
		
		/// <summary>
		/// Center and right alignment shift the current line's quads by the gap to areaSize.x (half
		/// the gap for center). With areaSize.x 200 and the pen at 120, center moves them 40 and
		/// right moves them 80. Trailing spaces have already advanced the pen, so they count toward
		/// the line width. Embeds placed on the line move along with it.
		/// </summary>
		private void ApplayCurrentLineTextAlign_LR()
		{
			if (currentTextParams.align == TextAlign.center || currentTextParams.align == TextAlign.right)
			{
				if (printedOnLine != 0)
				{
					Vector3 offset = new Vector3((currentTextParams.areaSize.x - totalOffsetX) * (currentTextParams.align == TextAlign.center ? 0.5f : 1), 0, 0);

					if (pixelSnap)
					{
						offset.x = Mathf.RoundToInt(offset.x);
					}

					int start = printedCount - printedOnLine;
					for (int i = start; i < printedCount; i++)
					{
						int verIndex = i * 4;

						meshVert[(i * 4)] += offset;
						meshVert[(i * 4) + 1] += offset;
						meshVert[(i * 4) + 2] += offset;
						meshVert[(i * 4) + 3] += offset;
					}

					//смещаем картиньки
					if (embedsLineStart != -1)
					{
						Vector2 offsetEmbed = new Vector2(offset.x, offset.y);

						for (int i = embedsLineStart; i < embedsCount; i++)
						{
							embeds[i].position += offsetEmbed;
						}

						embedsLineStart = -1;
					}
				}
			}
		}

		/// <summary>
		/// Mirrors the left-to-right case: the pen ends at the line's left edge, so left alignment
		/// moves the quads by minus the pen and center by half of that. With the pen at 80, left
		/// moves them −80 and center −40.
		/// </summary>
		private void ApplayCurrentLineTextAlign_RL()
		{
			if (currentTextParams.align == TextAlign.center || currentTextParams.align == TextAlign.left)
			{
				if (printedOnLine != 0)
				{
					Vector3 offset = new Vector3(-totalOffsetX * (currentTextParams.align == TextAlign.center ? 0.5f : 1), 0, 0);

					if (pixelSnap)
					{
						offset[0] = Mathf.RoundToInt(offset[0]);
						offset[1] = Mathf.RoundToInt(offset[1]);
						offset[2] = Mathf.RoundToInt(offset[2]);
					}

					int start = printedCount - printedOnLine;
					for (int i = start; i < printedCount; i++)
					{
						int verIndex = i * 4;

						meshVert[(i * 4)] += offset;
						meshVert[(i * 4) + 1] += offset;
						meshVert[(i * 4) + 2] += offset;
						meshVert[(i * 4) + 3] += offset;
					}

					//смещаем картиньки
					if (embedsLineStart != -1)
					{
						Vector2 offsetEmbed = new Vector2(offset.x, offset.y);

						for (int i = embedsLineStart; i < embedsCount; i++)
						{
							embeds[i].position += offsetEmbed;
						}
						embedsLineStart = -1;
					}
				}
			}
		}

		/// <summary>
		/// Shifts every quad and embed by the gap between areaSize.y and the final currentBaseLine
		/// (half the gap for middle). Example: two line breaks with a step of 68 give a
		/// currentBaseLine of 136, so in an area 300 high, bottom moves everything 164 and middle
		/// 82.
		/// </summary>
		private void ApplyVerticalAligning()
		{
			if (currentTextParams.valign == TextVAlign.bottom)
			{
				float offsetB = currentTextParams.areaSize.y - currentBaseLine;

				if (pixelSnap)
				{
					offsetB = Mathf.RoundToInt(offsetB);
				}


				for (int i = 0; i < (printedCount << 2); i++)
				{
					meshVert[i].y += offsetB;
				}

				for (int i = 0; i < embedsCount; i++)
				{
					embeds[i].position.y += offsetB;
				}
			}

			if (currentTextParams.valign == TextVAlign.middle)
			{
				float offsetB = (currentTextParams.areaSize.y - currentBaseLine) * .5f;

				if (pixelSnap)
				{
					offsetB = Mathf.RoundToInt(offsetB);
				}

				for (int i = 0; i < (printedCount << 2); i++)
				{
					meshVert[i].y += offsetB;
				}

				Vector2 offsetEmbed = new Vector2(0, offsetB);

				for (int i = 0; i < embedsCount; i++)
				{
					embeds[i].position.y += offsetB;
				}
			}
		}

		private void ProcessNotWordChar()
		{
			if (isWord)
			{
				isWord = false;
				wordLength = 0;
				wordStart = 0;
			}
		}

		/// <summary>
		/// Starts a word at the pen, or extends the current one. Characters in 0x3000–0x30FF and
		/// 0x3400–0x9FAF each restart a one-glyph word, so wrapping can happen before any of them.
		/// The glyph is also counted on the line, since only word glyphs get quads.
		/// </summary>
		private void ProcessWordChar(char character)
		{
			if (isWord == false)
			{
				isWord = true;
				wordLength = 1;
				wordStart = totalOffsetX;
			}
			else
			{
				bool isJapan = (character >= 0x3000 && character <= 0x30FF) ||
							   (character >= 0x3400 && character <= 0x9FAF);

				if (isJapan)
				{
					wordLength = 1;
					wordStart = totalOffsetX;
				}
				else
				{
					wordLength++;
				}
			}

			printedOnLine++;
		}

		#region wordWarp	
		/// <summary>
		/// Moves the current word to the next line once the pen passes areaSize.x. A word that
		/// makes up the whole line stays in place, so an overlong word is never split. Example:
		/// area 100, word starting at 80, pen at 110. The word's quads shift by (−80,
		/// baseLineStep), the finished line is aligned with the pen set back to 80 and without the
		/// word, and the pen becomes 30 on the new line.
		/// </summary>
		private void CheckWordWarp_LR()
		{
			if (currentTextParams.multyline == false)
				return;

			if (isWord == false)
				return;

			if (wordLength == printedOnLine)
				return;

			if (totalOffsetX > currentTextParams.areaSize.x)
			{
				Vector3 wrapOffsetPos = new Vector3(-wordStart, baseLineStep, 0);
				
				if (pixelSnap)
				{
					wrapOffsetPos.x = Mathf.RoundToInt(wrapOffsetPos.x);
					wrapOffsetPos.y = Mathf.RoundToInt(wrapOffsetPos.y);
					wrapOffsetPos.z = Mathf.RoundToInt(wrapOffsetPos.z);
				}
				
				for (int i = printedCount - wordLength; i < printedCount; i++)
				{
					int verIndex = i * 4;
					
					//new line
					meshVert[verIndex] += wrapOffsetPos;
					meshVert[verIndex + 1] += wrapOffsetPos;
					meshVert[verIndex + 2] += wrapOffsetPos;
					meshVert[verIndex + 3] += wrapOffsetPos;
				}

				for (int c = wordCharStart; c <= wordCharEnd; c++)
					WritePositionMap(c, wrapOffsetPos);
				
				// The counts are lowered before alignment so it moves only the glyphs before the
				// word; they are restored after the line break.
				float offset = totalOffsetX - wordStart;
				int charModif = wordLength;
				
				totalOffsetX -= offset;
				printedCount -= wordLength;
				printedOnLine -= wordLength;
				
				ApplayCurrentLineTextAlign();
				NewlineAndCorretReturn();
				
				printedCount += charModif;
				totalOffsetX = offset;
				printedOnLine = charModif;
				wordStart = 0;
			}
		}
		
		/// <summary>
		/// Mirrors the left-to-right wrap: it triggers when the pen drops below 0, shifts the word
		/// by areaSize.x − wordStart, and leaves the pen at areaSize.x minus the word's width.
		/// Example: area 100, word starting at 20, pen at −10 gives a shift of +80 and a new pen of
		/// 70.
		/// </summary>
		private void CheckWordWarp_RL()
		{
			if (currentTextParams.multyline == false)
				return;

			if (isWord == false)
				return;

			if (wordLength == printedOnLine)
				return;

			if (totalOffsetX < 0)
			{
				Vector3 wrapOffsetPos = new Vector3(currentTextParams.areaSize.x - wordStart, baseLineStep, 0);
				
				if (pixelSnap)
				{
					wrapOffsetPos.x = Mathf.RoundToInt(wrapOffsetPos.x);
					wrapOffsetPos.y = Mathf.RoundToInt(wrapOffsetPos.y);
					wrapOffsetPos.z = Mathf.RoundToInt(wrapOffsetPos.z);
				}
				
				for (int i = printedCount - wordLength; i < printedCount; i++)
				{
					int verIndex = i * 4;
					
					//new line
					meshVert[verIndex] += wrapOffsetPos;
					meshVert[verIndex + 1] += wrapOffsetPos;
					meshVert[verIndex + 2] += wrapOffsetPos;
					meshVert[verIndex + 3] += wrapOffsetPos;
				}

				for (int c = wordCharStart; c <= wordCharEnd; c++)
					WritePositionMap(c, wrapOffsetPos);
				
				float offset = wordStart - totalOffsetX;
				int charModif = wordLength;
				
				totalOffsetX += offset;
				printedCount -= wordLength;
				printedOnLine -= wordLength;
				
				ApplayCurrentLineTextAlign();
				NewlineAndCorretReturn();
				
				printedCount += charModif;
				totalOffsetX = currentTextParams.areaSize.x - offset;
				printedOnLine = charModif;
				wordStart = 0;
			}
		}
		#endregion wordWarp
		/// <summary>
		/// Runs each used embed's finalProcessing, if set, once all positions are final.
		/// </summary>
		private void EmbedsFinalProcessing()
		{
			for (int i = 0; i < embedsCount; i++)
			{
				TextEmbed emved = embeds[i];

				if (emved.finalProcessing != null)
					emved.finalProcessing(emved);
			}
		}

		/// <summary>
		/// Устнаавливает обработчик строк.
		/// </summary>
		public static void SetStringPreprocess(Func<string, string> stringPreprocess)
		{
			Font.stringPreprocess = stringPreprocess;
		}
		
		/// <summary>
		/// Static, so it changes the layout of every font from the next CreateTextMesh call on.
		/// </summary>
		public static void SetTextDiretcion(TextDirection direction)
		{
			Font.direction = direction;
		}

		public static TextDirection GetTextDirection()
		{
			return direction;
		}
	}
}
