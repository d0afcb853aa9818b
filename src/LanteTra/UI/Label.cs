/*
 * A Label keeps a string, a font and a TextRenderingParams struct, and turns them into glyph
 * geometry in the element's mesh, drawn with a distance-field material. Setters only store values
 * and raise fontParams.needRebuild. Update then calls RebuildTextMesh when that flag is set or
 * when GlyphPacker's texture version differs from the one last recorded. RebuildTextMesh has the
 * font write into a TextMesh that wraps the element's mesh, and can resize the element to the
 * measured text. It then sends a textRenderingComplite event, which Event routes to OnTextRebuild
 * handlers. SDF effect methods swap the material's shader and re-push the smoothing, threshold and
 * mesh-modifier values.
 */
using System;
using LanteTra.Develop;
using LanteTra.UI.Font;
using LanteTra.UI.Font.Packer;
using UnityEngine;
using Event = LanteTra.UI.Event;
using EventType = LanteTra.UI.EventType;
using Font = LanteTra.UI.Font.Font;
using TextMesh = LanteTra.UI.Font.TextMesh;

namespace LanteTra.UI {

    /// <summary>
    /// Inherits the mesh-backed cached object and the crop handling from MeshRendererElement, so
    /// this class only manages the mesh contents and the material.
    /// </summary>
    public class Label : MeshRendererElement
    {
        /// <summary>
        /// Backing field for text. Null and empty both mean an empty mesh in RebuildTextMesh.
        /// </summary>
        string _text;

        Font.Font _font;

        /// <summary>
        /// Параметры рендера для этого текста.
        /// Нельзя присваивать поля этой структуры,
        /// Делать это нужно через структуру целиком
        /// </summary>
        public TextRenderingParams fontParams;

        public bool autoSize = false;
        public bool autoSizeRevers = false;


        /// <summary>
        /// Tracks which effect shader is on the material, so repeated calls to the same SDF_Effect
        /// method only update its parameters.
        /// </summary>
        LabelEffect activeEffect = LabelEffect.none;
        public static Shader sdfShaderNormal;
        public static Shader sdfShaderStroke;
        public static Shader sdfShaderOverGlow;
        public static Shader sdfShaderDropShadow;

        static Shader shader_Alpha;


        /// <summary>
        /// Non-null only while font.CreateTextMesh runs inside RebuildTextMesh, so code reached
        /// from that call can find the label being built.
        /// </summary>
        public static Label currentRebuilding = null;

        public Label(Unit size = default(Unit), TextAlign align = TextAlign.left, TextVAlign valign = TextVAlign.top, Material sharedMaterial = null) : this(null, size, align, valign, sharedMaterial) {
        }

        /// <summary>
        /// Smoothing and threshold are kept here because SDF_ApplaySharedParams re-sends them to
        /// the material after every shader swap and shared-material change.
        /// </summary>
        float _sdf_smooth = 0.1f;
        float _sdf_threshold = 0.5f;

        Texture2D fontTexture;
        /// <summary>
        /// GlyphPacker version seen at the last non-empty rebuild. Update compares it with the
        /// current version to notice a repacked glyph texture.
        /// </summary>
        int currentFontTextureVersion;

        /// <summary>
        /// Текстуры шрифтов не отличаются друг от друга,
        /// значит, можно сделать их общими для всех Label-ов
        /// Лейблы отличаются лишь своим mesh-ем
        /// </summary>
        TextMesh textMesh;

        /// <summary>
        /// Only destantionField switches the material's shader. pixelCorrection changes the shader
        /// choice in Render_Blending alone.
        /// </summary>
        private FontRenderMode fontRenderMode;


        /// <summary>
        /// Созадет новый текст
        /// </summary>
        /// <param name="font">Шрифт тектста</param>
        /// <param name="size">размер шрифта</param>
        /// <param name="align">выравнивание текста</param>
        /// <param name="valign">Вертикальное выраванивание</param>
        public Label(Font.Font font, Unit size = default(Unit), TextAlign align = TextAlign.left, TextVAlign valign = TextVAlign.top, Material sharedMaterial = null)
        {
            // The glyph texture comes from the static GlyphPacker, so every label samples the same
            // texture and labels differ only in their meshes.
            fontTexture = GlyphPacker.texture;

            // A supplied material is marked shared, and Update then stops writing the font texture
            // into it. Otherwise a material built on the normal SDF shader is used, so Init must
            // have loaded the shaders first.
            if (sharedMaterial != null)
            {
                cashedObject.meshRenderer.sharedMaterial = material = sharedMaterial;
                materialIsShared = true;
            }
            else cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(sdfShaderNormal);

            material.SetTexture("_MainTex", fontTexture);
            autoSize = true;
            // The whole struct is replaced before font is assigned. The font setter then raises
            // needRebuild on the new struct, which guarantees a rebuild on the first Update. The
            // charSize and align writes below do not raise the flag themselves.
            fontParams = TextRenderingParams.Default;

            textMesh = new TextMesh();
            textMesh.mesh = cashedObject.mesh;
            this.font = font ?? Font.Font.Get();

            fontParams.charSize = size;
            fontParams.align = align;
            fontParams.valign = valign;

            // Puts the normal SDF shader on the material before RenderMode_Reset, which can call
            // Render_Blending and pick the shader again from fontRenderMode.
            SetFontRenderMode(FontRenderMode.destantionField);
            RenderMode_Reset();

            _sdf_smooth = 0.1f;
            _sdf_threshold = 0.5f;
            SDF_ApplaySharedParams();
        }

        event EventHandler ontextRebuild;
        public Label OnTextRebuild(EventHandler handler) {
            ontextRebuild += handler;
            return this;
        }

        /// <summary>
        /// Detaches a handler that OnTextRebuild attached to the rebuild-complete event.
        /// </summary>
        public Label OnClick_Remove(EventHandler handler) {
            ontextRebuild -= handler;
            return this;
        }

        /// <summary>
        /// The text-complete event is consumed here and returned without reaching base.Event. Every
        /// other event type goes on to the base handler.
        /// </summary>
        public override void Event(Event evnt) {
            if (evnt.eventType == EventType.textRenderingComplite) {
                if (ontextRebuild != null) ontextRebuild(this, evnt);
                return;
            }

            base.Event(evnt);
        }


        /// <summary>
        /// Шрифт, которым будет рисоваться текст
        /// </summary>
        public Font.Font font {
            get { return _font; }
            set {
                _font = value;
                fontParams.needRebuild = true;
            }
        }

        /// <summary>
        /// autoSize makes SetSize copy the element size into the text area. revers makes
        /// RebuildTextMesh size the element from the measured text instead.
        /// </summary>
        public Label SetAutosize(bool autosize = true, bool revers = false) {
            autoSize = autosize;
            autoSizeRevers = revers;
            return this;
        }


        public Label SetLineHeight(float lineSize) {
            fontParams.lineHeight = lineSize;
            fontParams.needRebuild = true;
            return this;
        }


        public Label SetMultyline(bool multyilne) {
            fontParams.multyline = multyilne;
            fontParams.needRebuild = true;
            return this;
        }


        public Label SetFontSize(Unit size) {
            fontParams.charSize = size;
            fontParams.needRebuild = true;
            return this;
        }

        public Label SetAlign(TextAlign direction) {
            fontParams.align = direction;
            fontParams.needRebuild = true;
            return this;
        }

        public Label SetVAlign(TextVAlign valign) {
            fontParams.valign = valign;
            fontParams.needRebuild = true;
            return this;
        }


        public Label SetTextAreaSize(Vector2 size) {
            fontParams.areaSize = size;
            fontParams.needRebuild = true;
            return this;
        }


        /// <summary>
        /// Stores the values as well as setting them on the material, so a later shader swap or
        /// SetSharedMaterial call reapplies them.
        /// </summary>
        public Label SDF_SetThreshold(float smooth = 0.1f, float threshold = 0.5f) {
            _sdf_smooth = smooth;
            _sdf_threshold = threshold;
            material.SetFloat("_Smooth", smooth);
            material.SetFloat("_Threshold", threshold);
            return this;
        }

        /// <summary>
        /// Called after every shader change because effect switches replace material.shader. It
        /// pushes smoothing, threshold and the mesh-modifier vector from the base class.
        /// </summary>
        void SDF_ApplaySharedParams() {
            material.SetFloat("_Smooth", _sdf_smooth);
            material.SetFloat("_Threshold", _sdf_threshold);
            material.SetVector("_MeshModifMatrix", _matrixMeshModif);
        }


        public Label SDF_Effect_None() {
            if (activeEffect != LabelEffect.none) {
                material.shader = sdfShaderNormal;
                SDF_ApplaySharedParams();
                activeEffect = LabelEffect.none;
            }

            return this;
        }


        /// <summary>
        /// The shader is swapped only when a different effect was active. Width, smoothing and
        /// colour are written on every call, so calling again only retunes the stroke.
        /// </summary>
        public Label SDF_Effect_Stroke(Color color, float width, float smooth) {
            if (activeEffect != LabelEffect.stroke) {
                material.shader = sdfShaderStroke;
                activeEffect = LabelEffect.stroke;
                SDF_ApplaySharedParams();
            }

            material.SetFloat("_effect_Width", width);
            material.SetFloat("_effect_Smooth", smooth);
            material.SetColor("_effect_Color", color);

            return this;
        }


        public Label SDF_Effect_Overglow(Color color, float width, float smooth) {
            if (activeEffect != LabelEffect.overGlow) {
                material.shader = sdfShaderOverGlow;
                activeEffect = LabelEffect.overGlow;
                SDF_ApplaySharedParams();
            }

            material.SetFloat("_effect_Width", width);
            material.SetFloat("_effect_Smooth", smooth);
            material.SetColor("_effect_Color", color);

            return this;
        }


        public Label SDF_Effect_DropShadow(Color color, float width = 0.1f, float smooth = 0.33f, Vector2 offset = default(Vector2)) {
            if (activeEffect != LabelEffect.dropShadow) {
                material.shader = sdfShaderDropShadow;
                activeEffect = LabelEffect.dropShadow;
                SDF_ApplaySharedParams();
            }


            material.SetFloat("_effect_Width", width);
            material.SetFloat("_effect_Smooth", smooth);
            material.SetColor("_effect_Color", color);
            // The offset is given in glyph-texture pixels and divided by that texture's size to
            // get UV units. For example, (2, -2) on a 1024×1024 texture becomes (0.00195,
            // -0.00195).
            material.SetVector("_effect_Offset", new Vector4(offset.x / fontTexture.width, offset.y / fontTexture.height, 0, 0));

            return this;
        }

        /// <summary>
        /// Делает текст динамическим. Это нужно если текст часто меняется.
        /// </summary>
        public Label MakeDynamic() {
            textMesh.mesh.MarkDynamic();
            return this;
        }

        /// <summary>
        /// The base call can replace the material, so the SDF values are pushed again into the new
        /// one.
        /// </summary>
        public override Element SetSharedMaterial(Material material) {
            base.SetSharedMaterial(material);
            SDF_ApplaySharedParams();
            return this;
        }

        /// <summary>
        /// Устанавливает текст. Чтобы убедиться, что текст пересоздастся, можно указать аргумент rebuilInmediatly = true
        /// Если текст не меняется очень часто, то этот аргумент указывать необязательно
        /// </summary>
        public Label SetText(string te, bool rebuilInmediatly = false) {
            // Throws on a removed label. Without rebuilInmediatly the mesh is only flagged and
            // rebuilt in the next Update.
            if (removed) throw new Exception("Set text to removed Label_New");

            text = te;
            if (rebuilInmediatly) RebuildTextMesh();
            return this;
        }


        /// <summary>
        /// Задает текст для надписи. Обновит текст на следующем фрейме.
        /// </summary>
        public string text {
            get { return _text; }
            set {
                _text = value;
                fontParams.needRebuild = true;
            }
        }
        
        /// <summary>
        /// In both the normal and the additive case the shader depends only on fontRenderMode. Any
        /// other blending value leaves the current shader unchanged.
        /// </summary>
        protected override void Render_Blending(RMode_Blending blending) {
            
            switch (blending) {
                case RMode_Blending.normal:
                    switch (fontRenderMode) {
                        case FontRenderMode.destantionField:
                            material.shader = sdfShaderNormal;
                            break;
                        case FontRenderMode.pixelCorrection:
                            material.shader = shader_Alpha;
                            break;
                    }

                    break;
                case RMode_Blending.additive:
                    switch (fontRenderMode) {
                        case FontRenderMode.destantionField:
                            material.shader = sdfShaderNormal;
                            break;
                        case FontRenderMode.pixelCorrection:
                            material.shader = shader_Alpha;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Loads the shaders by name into the static fields that the constructor and the SDF_Effect
        /// methods use, so it has to run before any Label is created.
        /// </summary>
        internal static void Init() {
            sdfShaderNormal = Shader.Find("LanteTra/Gui/Font/DistantionField");
            shader_Alpha = Shader.Find("LanteTra/Gui/Font/Alpha");

            sdfShaderDropShadow = Shader.Find("LanteTra/Gui/Font/DistantionFieldDropShadow");
            sdfShaderStroke = Shader.Find("LanteTra/Gui/Font/DistantionFieldStroke");
            sdfShaderOverGlow = Shader.Find("LanteTra/Gui/Font/DistantionFieldOverGlow");

            Debug.developerConsoleVisible = true;

            // Labels without a font take the default one: the distance-field font of the character
            // lists under Resources "fonts/<name>/" (CharacterList.Init runs before).
            Font.Font.SetDefault(Font.Font.CreateDistanceFeildFont(defaultCharacterSets));
        }

        static readonly string[] defaultCharacterSets = { "latin", "cyrillic" };


        /// <summary>
        /// Требуется для заливки градиентом или текстурой
        /// </summary>
        public Label SetColorFilling() {
            // Sets white with solid filling and switches the mesh colour mode to multiplay. The
            // vertex colour is then multiplied into what the material produces.
            fontParams.textColor = Color.white;
            fontParams.colorFilling = FontColorFilling.solid;
            this.Render_MeshColor(RMode_MeshColor.multiplay);
            fontParams.needRebuild = true;
            return this;
        }


        /// <summary>
        /// Требуется для заливки градиентом или текстурой
        /// </summary>
        public Label SetColorFilling(Color color, FontColorFilling fillingType = FontColorFilling.solid) {
            fontParams.textColor = color;
            fontParams.colorFilling = fillingType;
            this.Render_MeshColor(RMode_MeshColor.multiplay);
            fontParams.needRebuild = true;
            return this;
        }


        /// <summary>
        /// Требуется для заливки градиентом или текстурой
        /// </summary>
        public Label SetColorFilling(Color color, Color color2, FontColorFilling fillingType = FontColorFilling.verticalGradient) {
            // Stores a second colour for two-colour fillings, which default to a vertical
            // gradient. The flag makes the next rebuild regenerate the vertex colours.
            fontParams.textColor = color;
            fontParams.textColor2 = color2;
            fontParams.colorFilling = fillingType;
            fontParams.needRebuild = true;
            this.Render_MeshColor(RMode_MeshColor.multiplay);
            return this;
        }


        public Label SetFonts() {
            return this;
        }

        public Label SetEmbedProcess(Action<TextEmbed> onEmbed) {
            textMesh.embedProcess = onEmbed;
            return this;
        }

        Label SetFontRenderMode(FontRenderMode mode) {
            fontRenderMode = mode;

            switch (mode) {
                case FontRenderMode.destantionField:
                    material.shader = sdfShaderNormal;
                    break;
                case FontRenderMode.pixelCorrection:
                    break;
            }

            return this;
        }


        public Label ForcedRebuildText() {
            RebuildTextMesh();
            return this;
        }

        /// <summary>
        /// Builds the mesh right away. Update calls it when needed, and ForcedRebuildText and
        /// SetText call it on request.
        /// </summary>
        void RebuildTextMesh() {
            // textMesh is checked as the sign of a removed label: the problem is logged and
            // reported, and the method returns without touching any mesh.
            if (textMesh == null) {
                Debug.LogError("Try change text mesh on removed Label_New");
                DevTools.Report("Try change text mesh on removed Label_New", string.Empty, ReportLevel.warning);
                return;
            }

            // Falls back to the default font if none was ever set.
            if (_font == null) _font = Font.Font.Get();

            // Null or empty text only clears the mesh and returns before the texture version is
            // recorded and before the event is raised.
            if (_text == string.Empty || _text == null) {
                textMesh.mesh.Clear();
                return;
            }

            currentFontTextureVersion = GlyphPacker.packerTextureVersion;

            // Holds currentRebuilding for the duration of CreateTextMesh, which reads fontParams
            // and fills textMesh, including fontParams.calculatedSize.
            currentRebuilding = this;
            font.CreateTextMesh(_text, fontParams, textMesh);
            currentRebuilding = null;

            // Resizes the element in pixels from the measured text. Width is calculatedSize.x plus
            // the left and right corrections. For example, calculatedSize.y 40 and a charSize of
            // 0.05 in screenHeight units on a 720-pixel screen give a height of 40 + 36 + top +
            // bottom.
            if (autoSizeRevers) {
                width = new Unit(fontParams.calculatedSize.x + pixelSizeCorrect.left + pixelSizeCorrect.right, SUnit.pixel);
                if (fontParams._charSize.type == SUnit.screenHeight) height = new Unit(fontParams.calculatedSize.y + (fontParams._charSize.value * GUI.screenHeight) + pixelSizeCorrect.bottom + pixelSizeCorrect.top, SUnit.pixel);
                else height = new Unit(fontParams.calculatedSize.y + fontParams._charSize.value + pixelSizeCorrect.bottom + pixelSizeCorrect.top, SUnit.pixel);
            }

            // The event object is built only when a handler is attached. It goes through Event,
            // which forwards it to the handlers.
            if (ontextRebuild != null) {
                var g = new Event();
                g.eventType = EventType.textRenderingComplite;
                Event(g);
            }
        }


        /// <summary>
        /// Sets v2Size directly rather than calling base.SetSize. With autoSize on, a changed size
        /// also becomes the text area and forces a rebuild.
        /// </summary>
        public override Element SetSize(Vector2 v2NS) {
            v2Size = v2NS;
            if (autoSize && v2NS != fontParams.areaSize) {
                fontParams.areaSize = v2NS;
                fontParams.needRebuild = true;
            }
            // Client rect in pixels from position and size. For example, position (10, 20) and
            // size (100, 30) give left 10, top 20, right 110, bottom 50.
            _clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y, SUnit.pixel);
            return this;
        }

        /// <summary>
        /// A hit test against the element box with inclusive edges, so a point exactly on the right
        /// or bottom edge counts as inside.
        /// </summary>
        public override bool TestPoint(Vector2 v2CursorPoint) {
            if (v2CursorPoint.x < v2Position.x) return false;
            if (v2CursorPoint.y < v2Position.y) return false;
            if (v2CursorPoint.x > v2Position.x + v2Size.x) return false;
            if (v2CursorPoint.y > v2Position.y + v2Size.y) return false;
            return true;
        }

        public override void Update() {
            if (font != null) {
                // A rebuild runs when a setter raised the flag or when the glyph packer's texture
                // version has changed since the last recorded rebuild.
                if (fontParams.needRebuild || currentFontTextureVersion != GlyphPacker.packerTextureVersion) {
                    RebuildTextMesh();
                    // Rebinds the font texture only on the label's own material. A shared material
                    // is left as the caller configured it.
                    if (!materialIsShared) material.SetTexture("_MainTex", fontTexture);
                    fontParams.needRebuild = false;
                }
            }

            base.Update();
        }
    }
}
