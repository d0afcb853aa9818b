using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A node of the GUI tree. Its box is laid out each frame from its style (left/right/center,
    /// top/bottom/middle, width/height in Units) inside its parent's box, in GUI pixels with the
    /// origin at the top-left of the screen; v2Position and v2Size hold the result. Each element
    /// owns a GameObject (named after the element's class) whose parent is the parent element's
    /// GameObject. Finger events reach an element through GUI.Update (the top-most visible element
    /// under the finger first, then its parents); handlers subscribe with OnTap, OnFingerDown… or
    /// the onTap event.
    /// </summary>
    public class Element
    {
        public enum PointTestType
        {
            rect,
            horizotnalHexogon
        }

        static int uidCounter;

        static Shader _shaderNormal;

        /// <summary>
        /// The GUI's plain textured shader.
        /// </summary>
        public static Shader shaderNormal
        {
            get
            {
                if (_shaderNormal == null)
                    _shaderNormal = Shader.Find("LanteTra/Gui/Normal");
                return _shaderNormal;
            }
        }

        /// <summary>
        /// A handler that blocks the finger from what lies beneath the element (a window over the
        /// scene takes it for itself: hit testing passes over elements with no handler) and keeps
        /// the event from reaching the parents (the root's listeners for a finger anywhere).
        /// </summary>
        public static void BlockPropagation(Element sender, Event evnt)
        {
            evnt.StopPropagation();
        }

        public readonly int iUID;

        public GUI owner { get; private set; }
        public Element parentNode { get; private set; }

        readonly List<Element> children = new List<Element>();

        #region style
        Unit _left, _right, _top, _bottom, _center, _middle, _width, _height;
        bool leftSet, rightSet, topSet, bottomSet, centerSet, middleSet, widthSet, heightSet;
        // Right (bottom) set after left (top) other than by a style text: where both sides and the
        // width (height) are set, it places the box.
        bool rightLast, bottomLast;
        int _zIndex;
        Color _color = Color.white;
        float _opacity = 1f;
        float _saturation = 1f;
        Vector2 _scale = Vector2.one;
        Vector2 _pivot = Vector2.zero;
        float _rotationAngle;
        StyleRect _pixelSizeCorrect;
        Vector2 _scroll;
        string _name;
        #endregion

        bool _visible = true;
        bool _ignoreEvents;
        bool _outer;
        Element outerElement;
        PointTestType pointTestType = PointTestType.rect;
        Dictionary<string, object> attributes;
        Dictionary<EventType, EventHandler> handlers;

        /// <summary>
        /// The box after layout and pixel correction, in GUI pixels (top-left origin).
        /// </summary>
        public Vector2 v2Position { get; protected set; }
        public Vector2 v2Size { get; protected set; }

        protected StyleRect _clientRect;
        public StyleRect clientRect
        {
            get { return _clientRect; }
        }

        /// <summary>
        /// The rectangle this element was last cropped to (the screen, or a scrolling zone's box).
        /// </summary>
        public StyleRect cropRect { get; private set; }

        /// <summary>
        /// Scale (x, y) and rotation (z, radians) of the mesh about its pivot, for the vertex shader.
        /// </summary>
        protected Vector4 _matrixMeshModif = new Vector4(1f, 1f, 0f, 0f);

        public CashedObject cashedObject { get; private set; }
        public Material material;
        public bool materialIsShared;

        public bool removed { get; private set; }

        /// <summary>
        /// The element gets no finger events of its own (a tutorial overlay); children still do.
        /// </summary>
        public bool notGeneratingEvent;

        /// <summary>
        /// Whether the element takes the touches on it. A non-obstructing element (a full-screen
        /// holder) lets them through to what lies beneath it, and to the 3D scene behind the GUI;
        /// its children still take theirs.
        /// </summary>
        public bool obstruct3D = true;

        /// <summary>
        /// Whether this element or one of its parents obstructs (a touch on it is the GUI's, not
        /// the scene's). Roots don't.
        /// </summary>
        public bool inheritedObstruction
        {
            get
            {
                for (Element e = this; e != null; e = e.parentNode)
                {
                    if (e.obstruct3D)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// The element is no more hidden by its crop (it may be drawn outside a scrolling zone).
        /// </summary>
        public Element DesableCroping(bool disable = true)
        {
            desableCroping = disable;
            return this;
        }

        public Element SetObstruct(bool obstruct)
        {
            obstruct3D = obstruct;
            return this;
        }

        /// <summary>
        /// True where children are cut to this element's box (scrolling zones).
        /// </summary>
        protected bool clipChildren;

        /// <summary>
        /// Set by an element whose crop must be ignored; Rect.Crop then keeps the object shown.
        /// </summary>
        protected bool desableCroping;

        RMode_Blending renderBlending = RMode_Blending.normal;
        RMode_Correction renderCorrection = RMode_Correction.disabled;
        RMode_Mask renderMask = RMode_Mask.dissable;
        RMode_MeshColor renderMeshColor = RMode_MeshColor.disabled;
        RMode_TintColor renderTint = RMode_TintColor.multiplay;
        RMode_VetrexProcess renderVertexProcess = RMode_VetrexProcess.disabled;

        public Element()
            : this(GUI.active)
        {
        }

        public Element(GUI owner)
        {
            iUID = ++uidCounter;
            this.owner = owner;
            cashedObject = InitGO();
            if (cashedObject != null && cashedObject.gameObject != null)
            {
                cashedObject.gameObject.name = GetType().Name;
                cashedObject.gameObject.layer = CashedObject.guiLayer;
            }
        }

        #region game object
        /// <summary>
        /// Builds the engine object of this element: a bare GameObject for plain elements; mesh
        /// elements override it.
        /// </summary>
        protected virtual CashedObject InitGO()
        {
            return GetObject(CashedObjectContent.none);
        }

        protected CashedObject GetObject(CashedObjectContent content)
        {
            return new CashedObject(content);
        }

        public GameObject gameObject
        {
            get { return cashedObject != null ? cashedObject.gameObject : null; }
        }

        public Transform goTransform
        {
            get { return cashedObject != null ? cashedObject.transform : null; }
        }

        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (gameObject != null)
                    gameObject.name = string.IsNullOrEmpty(value) ? GetType().Name : GetType().Name + " " + value;
            }
        }

        public Element SetName(string name)
        {
            this.name = name;
            return this;
        }

        /// <summary>
        /// Puts this element's GameObject under the parent's, at the element's place relative to
        /// the parent box (GUI pixels, y down: the GUI root object flips y for the camera).
        /// </summary>
        void SyncTransform()
        {
            var t = goTransform;
            if (t == null)
                return;

            Vector2 parentPos = parentNode != null ? parentNode.v2Position : Vector2.zero;
            // Children of a higher z-index lie nearer to the GUI camera.
            t.localPosition = new Vector3(v2Position.x - parentPos.x, v2Position.y - parentPos.y, -0.01f * _zIndex - 0.001f);
        }

        void AttachObject(Transform parentTransform)
        {
            var t = goTransform;
            if (t == null)
                return;
            t.SetParent(parentTransform, false);
            gameObject.SetActive(_visible);
            SyncTransform();
        }
        #endregion

        #region tree
        public Element firstChild
        {
            get { return children.Count > 0 ? children[0] : null; }
        }

        public Element lastChild
        {
            get { return children.Count > 0 ? children[children.Count - 1] : null; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Element GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// The child of that name (SetName), null when none; a path of names separated by '/'
        /// ("container/createButton") goes down a child a name.
        /// </summary>
        public Element this[string childName]
        {
            get
            {
                int slash = childName.IndexOf('/');
                string first = slash < 0 ? childName : childName.Substring(0, slash);
                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i]._name == first)
                        return slash < 0 ? children[i] : children[i][childName.Substring(slash + 1)];
                }

                return null;
            }
        }

        public Element nextElement
        {
            get
            {
                if (parentNode == null)
                    return null;
                int i = parentNode.children.IndexOf(this);
                return i >= 0 && i + 1 < parentNode.children.Count ? parentNode.children[i + 1] : null;
            }
        }

        public Element previousElement
        {
            get
            {
                if (parentNode == null)
                    return null;
                int i = parentNode.children.IndexOf(this);
                return i > 0 ? parentNode.children[i - 1] : null;
            }
        }

        /// <summary>
        /// The top of the tree this element hangs in (a root node of its GUI when attached).
        /// </summary>
        public Element root
        {
            get
            {
                Element e = this;
                while (e.parentNode != null)
                    e = e.parentNode;
                return e;
            }
        }

        /// <summary>
        /// Appends this element as the last child of parent (taking the parent's GUI).
        /// </summary>
        public Element AppendTo(Element parent)
        {
            if (removed)
                throw new Exception("Append removed element " + GetType().Name);
            if (parent == null)
                throw new ArgumentNullException("parent");
            if (parent == this)
                throw new Exception("Element appended to itself");

            if (parentNode != null)
                parentNode.children.Remove(this);

            parentNode = parent;
            parent.children.Add(this);
            SetOwner(parent.owner);
            AttachObject(parent.goTransform);
            Layout();
            return this;
        }

        /// <summary>
        /// Appends this element to the current root of its GUI.
        /// </summary>
        public Element AppendToRoot()
        {
            var gui = owner ?? GUI.active;
            if (gui == null)
                throw new Exception("No active GUI to append " + GetType().Name + " to");
            return AppendTo(gui.rootNode);
        }

        /// <summary>
        /// Appends child to this element; answers this element.
        /// </summary>
        public Element Append(Element child)
        {
            child.AppendTo(this);
            return this;
        }

        void SetOwner(GUI gui)
        {
            owner = gui;
            for (int i = 0; i < children.Count; i++)
                children[i].SetOwner(gui);
        }

        /// <summary>
        /// Takes this element out of the tree without destroying it; it can be appended again.
        /// </summary>
        public Element Cut()
        {
            if (parentNode != null)
            {
                parentNode.children.Remove(this);
                parentNode = null;
            }

            // Out of the tree the object is not drawn until it is appended again.
            if (goTransform != null)
            {
                goTransform.SetParent(null, false);
                gameObject.SetActive(false);
            }

            return this;
        }

        /// <summary>
        /// Removes the element with its children and destroys its GameObject. Removing twice does
        /// nothing.
        /// </summary>
        public virtual void Remove()
        {
            if (removed)
                return;
            removed = true;
            animations.Clear();

            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (i < children.Count)
                    children[i].Remove();
            }

            children.Clear();

            if (parentNode != null)
            {
                parentNode.children.Remove(this);
                parentNode = null;
            }

            if (owner != null)
                owner.ElementRemoved(this);

            if (material != null && !materialIsShared)
                UnityEngine.Object.Destroy(material);

            if (cashedObject != null)
                cashedObject.Destroy();
            handlers = null;
        }

        /// <summary>
        /// Removes all children.
        /// </summary>
        public Element Empty()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (i < children.Count)
                    children[i].Remove();
            }

            return this;
        }

        public Element EachChildren(Action<Element> action)
        {
            return EachChildren(action, false);
        }

        /// <summary>
        /// Calls action for each child (and, with recursive, for each descendant, parents first).
        /// </summary>
        public Element EachChildren(Action<Element> action, bool recursive)
        {
            var copy = children.ToArray();
            foreach (var child in copy)
            {
                action(child);
                if (recursive)
                    child.EachChildren(action, true);
            }

            return this;
        }

        internal List<Element> childList
        {
            get { return children; }
        }

        public bool IsChildOf(Element ancestor)
        {
            for (Element e = parentNode; e != null; e = e.parentNode)
            {
                if (e == ancestor)
                    return true;
            }

            return false;
        }
        #endregion

        #region visibility
        public bool visible
        {
            get { return _visible; }
        }

        /// <summary>
        /// Shown itself, by all its parents, and hanging in a root of an active GUI.
        /// </summary>
        public bool realVisible
        {
            get
            {
                if (removed)
                    return false;
                Element e = this;
                while (e != null)
                {
                    if (!e._visible || e.removed)
                        return false;
                    if (e.parentNode == null)
                        return e.owner != null && e.owner.IsRoot(e) && e.owner.activated;
                    e = e.parentNode;
                }

                return false;
            }
        }

        public Element Show()
        {
            if (removed)
                return this;
            _visible = true;
            if (gameObject != null)
                gameObject.SetActive(true);
            ShowAction();
            return this;
        }

        public Element Hide()
        {
            if (removed)
                return this;
            _visible = false;
            if (gameObject != null)
                gameObject.SetActive(false);
            HideAction();
            return this;
        }

        /// <summary>
        /// Called after Show.
        /// </summary>
        protected virtual void ShowAction()
        {
        }

        /// <summary>
        /// Called after Hide.
        /// </summary>
        protected virtual void HideAction()
        {
        }
        #endregion

        #region style properties
        public Unit left
        {
            get { return _left; }
            set { _left = value; leftSet = true; centerSet = false; rightLast = false; }
        }

        public Unit right
        {
            get { return _right; }
            set { _right = value; rightSet = true; centerSet = false; rightLast = true; }
        }

        public Unit center
        {
            get { return _center; }
            set { _center = value; centerSet = true; leftSet = false; rightSet = false; }
        }

        public Unit top
        {
            get { return _top; }
            set { _top = value; topSet = true; middleSet = false; bottomLast = false; }
        }

        public Unit bottom
        {
            get { return _bottom; }
            set { _bottom = value; bottomSet = true; middleSet = false; bottomLast = true; }
        }

        public Unit middle
        {
            get { return _middle; }
            set { _middle = value; middleSet = true; topSet = false; bottomSet = false; }
        }

        public Unit width
        {
            get { return _width; }
            set { _width = value; widthSet = value.type != SUnit.auto && value.type != SUnit.invalid; }
        }

        public Unit height
        {
            get { return _height; }
            set { _height = value; heightSet = value.type != SUnit.auto && value.type != SUnit.invalid; }
        }

        /// <summary>
        /// Which edge places the element across: left, right, or centred.
        /// </summary>
        public ElementAlignH GetAlignH()
        {
            if (centerSet) return ElementAlignH.center;
            if (rightSet && (!leftSet || rightLast)) return ElementAlignH.right;
            return ElementAlignH.left;
        }

        public ElementAlignV GetAlignV()
        {
            if (middleSet) return ElementAlignV.middle;
            if (bottomSet && (!topSet || bottomLast)) return ElementAlignV.bottom;
            return ElementAlignV.top;
        }

        /// <summary>
        /// Where a side (left, center, right) stands: the length that places the box, or else the
        /// box's place now, in the unit of what places it on that axis (pixels when nothing does).
        /// An animation of a side starts from it.
        /// </summary>
        public Unit Standing(ElementAlignH side)
        {
            Layout();
            float start = parentNode != null ? parentNode.v2Position.x - parentNode._scroll.x : 0f;
            float parent = parentNode != null ? parentNode.v2Size.x : GUI.screenWidth;
            return Standing((int)side, (int)GetAlignH(), leftSet && rightSet && !widthSet, new[] { _left, _center, _right },
                v2Position.x - _pixelSizeCorrect.left - start, v2Size.x + _pixelSizeCorrect.left + _pixelSizeCorrect.right, parent);
        }

        /// <summary>
        /// Where a side (top, middle, bottom) stands, as Standing(ElementAlignH).
        /// </summary>
        public Unit Standing(ElementAlignV side)
        {
            Layout();
            float start = parentNode != null ? parentNode.v2Position.y - parentNode._scroll.y : 0f;
            float parent = parentNode != null ? parentNode.v2Size.y : GUI.screenHeight;
            return Standing((int)side, (int)GetAlignV(), topSet && bottomSet && !heightSet, new[] { _top, _middle, _bottom },
                v2Position.y - _pixelSizeCorrect.top - start, v2Size.y + _pixelSizeCorrect.top + _pixelSizeCorrect.bottom, parent);
        }

        // side and placing: 0 the start side, 1 the centre, 2 the end side; sides in that order;
        // the box's offset and length and the parent's length on the axis, in pixels.
        static Unit Standing(int side, int placing, bool stretched, Unit[] sides, float offset, float length, float parent)
        {
            if (side == placing || (stretched && side != 1))
                return sides[side];
            float pixels = side == 0 ? offset : side == 2 ? parent - offset - length : offset - (parent - length) * 0.5f;
            return Unit.FromPixels(pixels, sides[placing].type, parent);
        }

        public Element Left(Unit value) { left = value; return this; }
        public Element Right(Unit value) { right = value; return this; }
        public Element Top(Unit value) { top = value; return this; }
        public Element Bottom(Unit value) { bottom = value; return this; }
        public Element Center(Unit value) { center = value; return this; }
        public Element Middle(Unit value) { middle = value; return this; }
        public Element Width(Unit value) { width = value; return this; }
        public Element Height(Unit value) { height = value; return this; }

        public int zIndex
        {
            get { return _zIndex; }
            set
            {
                _zIndex = value;
                SyncTransform();
            }
        }

        /// <summary>
        /// The element's colour (tint of its texture); alpha is its own transparency.
        /// </summary>
        public Color color
        {
            get { return _color; }
            set
            {
                _color = value;
                ApplyColor();
            }
        }

        /// <summary>
        /// Fading factor on top of the colour's alpha (FadeIn/FadeOut animate it).
        /// </summary>
        public float opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = Mathf.Clamp01(value);
                ApplyColor();
            }
        }

        public Element SetColor(Color c)
        {
            color = c;
            return this;
        }

        /// <summary>
        /// The colour that is drawn: the colour with its alpha times the opacity.
        /// </summary>
        public Color drawColor
        {
            get { return new Color(_color.r, _color.g, _color.b, _color.a * _opacity); }
        }

        protected virtual void ApplyColor()
        {
            if (material != null && !materialIsShared)
                material.SetColor("_Color", drawColor);
        }

        /// <summary>
        /// Saturation for the saturation correction mode: 1 keeps colours, 0 is grey.
        /// </summary>
        public float saturation
        {
            get { return _saturation; }
            set
            {
                _saturation = value;
                if (material != null && !materialIsShared)
                    material.SetFloat("_Saturation", value);
            }
        }

        public Vector2 scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                UpdateMeshModif();
            }
        }

        /// <summary>
        /// Rotation of the mesh about its pivot, in degrees.
        /// </summary>
        public float rotationAngle
        {
            get { return _rotationAngle; }
            set
            {
                _rotationAngle = value;
                UpdateMeshModif();
            }
        }

        /// <summary>
        /// Offset of the scale/rotation pivot from the box centre, in pixels.
        /// </summary>
        public Element SetPivot(Vector2 pivot)
        {
            _pivot = pivot;
            UpdateMeshModif();
            return this;
        }

        public Vector2 pivot
        {
            get { return _pivot; }
        }

        void UpdateMeshModif()
        {
            _matrixMeshModif = new Vector4(_scale.x, _scale.y, _rotationAngle * Mathf.Deg2Rad, 0f);
            if (material != null && !materialIsShared)
            {
                material.SetVector("_MeshModifMatrix", _matrixMeshModif);
                material.SetVector("_Pivot", new Vector4(v2Size.x * 0.5f + _pivot.x, v2Size.y * 0.5f + _pivot.y, 0, 0));
            }
        }

        StyleRect pixelSizeCorrectGiven;

        /// <summary>
        /// Inset of the drawn box from the laid-out box, per edge (negative grows it), in the unit
        /// it was given in: one in screen heights counts in screen heights. The layout adds it in
        /// pixels.
        /// </summary>
        public StyleRect pixelSizeCorrect
        {
            get { return pixelSizeCorrectGiven; }
            set
            {
                pixelSizeCorrectGiven = value;
                float k = new Unit(1f, value.unitType).ToPixels();
                _pixelSizeCorrect = new StyleRect(value.left * k, value.top * k, value.right * k, value.bottom * k, SUnit.pixel);
            }
        }

        /// <summary>
        /// Scroll of the content: children are laid out moved by minus this.
        /// </summary>
        public virtual float scrollX
        {
            get { return _scroll.x; }
            set { _scroll.x = value; }
        }

        public virtual float scrollY
        {
            get { return _scroll.y; }
            set { _scroll.y = value; }
        }

        public Vector4 textureOffsetScale
        {
            set
            {
                if (material != null)
                    material.SetVector("_MainTex_ST", value);
            }
        }

        /// <summary>
        /// Sets the style from CSS-like text: "width:100%;height:0.05sh;center:0px;z-index:5;color:#fff;".
        /// Lengths take px (default), sh (screen heights), sw and %; colours #rgb, #rgba, #rrggbb,
        /// #rrggbbaa; pixel-correction one, two (vertical, horizontal) or four (top, right, bottom,
        /// left) lengths. Unknown properties are ignored.
        /// </summary>
        public Element Style(string styleText)
        {
            if (string.IsNullOrEmpty(styleText))
                return this;

            var declarations = styleText.Split(';');
            for (int i = 0; i < declarations.Length; i++)
            {
                var declaration = declarations[i];
                int colon = declaration.IndexOf(':');
                if (colon < 0)
                    continue;
                string property = declaration.Substring(0, colon).Trim().ToLowerInvariant();
                string value = declaration.Substring(colon + 1).Trim();
                if (property.Length == 0)
                    continue;
                ApplyStyle(property, value);
            }

            return this;
        }

        /// <summary>
        /// Assigning a style applies it like Style(text).
        /// </summary>
        public string style
        {
            set { Style(value); }
        }

        protected virtual void ApplyStyle(string property, string value)
        {
            switch (property)
            {
                case "width": SetUnit(value, u => width = u); break;
                case "height": SetUnit(value, u => height = u); break;
                case "left": SetUnit(value, u => left = u); break;
                case "right": SetUnit(value, u => { right = u; rightLast = false; }); break;
                case "top": SetUnit(value, u => top = u); break;
                case "bottom": SetUnit(value, u => { bottom = u; bottomLast = false; }); break;
                case "center": SetUnit(value, u => center = u); break;
                case "middle": SetUnit(value, u => middle = u); break;
                case "z-index":
                {
                    int z;
                    if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out z))
                        zIndex = z;
                    break;
                }
                case "color":
                {
                    Color c;
                    if (TryParseColor(value, out c))
                        color = c;
                    break;
                }
                case "opacity":
                {
                    float o;
                    if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out o))
                        opacity = o;
                    break;
                }
                case "saturation":
                {
                    float s;
                    if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out s))
                        saturation = s;
                    break;
                }
                case "scale":
                {
                    // One number for both axes, or "x,y".
                    var parts = value.Split(',');
                    float x, y = 0;
                    if (float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        && (parts.Length == 1 || float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)))
                        scale = new Vector2(x, parts.Length == 1 ? x : y);
                    break;
                }
                case "pixel-correction":
                case "pixel-correct":
                    pixelSizeCorrect = ParseCorrection(value);
                    break;
            }
        }

        static void SetUnit(string value, Action<Unit> setter)
        {
            var u = Unit.Parse(value);
            if (u.type != SUnit.invalid)
                setter(u);
        }

        /// <summary>
        /// "a", "v,h" or "t,r,b,l", with an optional unit for all after '#': "-0.02#sh", "0,7,0,7".
        /// </summary>
        static StyleRect ParseCorrection(string value)
        {
            string unitText = "px";
            int hash = value.IndexOf('#');
            if (hash >= 0)
            {
                unitText = value.Substring(hash + 1).Trim();
                value = value.Substring(0, hash);
            }

            var parts = value.Split(',');
            var px = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                var u = Unit.Parse(parts[i].Trim() + unitText);
                px[i] = u.type == SUnit.invalid ? 0f : u.ToPixels();
            }

            float t = 0, r = 0, b = 0, l = 0;
            switch (px.Length)
            {
                case 1: t = r = b = l = px[0]; break;
                case 2: t = b = px[0]; r = l = px[1]; break;
                case 3: t = px[0]; r = l = px[1]; b = px[2]; break;
                default: t = px[0]; r = px[1]; b = px[2]; l = px[3]; break;
            }

            return new StyleRect(l, t, r, b, SUnit.pixel);
        }

        public static bool TryParseColor(string value, out Color result)
        {
            result = Color.white;
            if (string.IsNullOrEmpty(value))
                return false;
            value = value.Trim();
            if (value[0] != '#')
                return false;
            string hex = value.Substring(1);
            int n;
            if (!int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n) && hex.Length != 8)
                return false;

            switch (hex.Length)
            {
                case 3:
                    result = new Color(((n >> 8) & 0xF) / 15f, ((n >> 4) & 0xF) / 15f, (n & 0xF) / 15f, 1f);
                    return true;
                case 4:
                    result = new Color(((n >> 12) & 0xF) / 15f, ((n >> 8) & 0xF) / 15f, ((n >> 4) & 0xF) / 15f, (n & 0xF) / 15f);
                    return true;
                case 6:
                    result = new Color(((n >> 16) & 0xFF) / 255f, ((n >> 8) & 0xFF) / 255f, (n & 0xFF) / 255f, 1f);
                    return true;
                case 8:
                {
                    uint u;
                    if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u))
                        return false;
                    result = new Color(((u >> 24) & 0xFF) / 255f, ((u >> 16) & 0xFF) / 255f, ((u >> 8) & 0xFF) / 255f, (u & 0xFF) / 255f);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region layout
        /// <summary>
        /// Lays the box out in the parent's box from the style: the horizontal place from left,
        /// right or center (left and right without width stretch the box), the vertical from top,
        /// bottom or middle; percents are of the parent's size. Then the pixel correction insets it.
        /// Where both sides and the length are set, left (top) places the box, unless right (bottom)
        /// was set after it other than by a style text. A root (no parent) covers the screen.
        /// </summary>
        protected void Layout()
        {
            if (removed)
                return;

            Vector2 pPos, pSize;
            if (parentNode != null)
            {
                pPos = parentNode.v2Position - new Vector2(parentNode._scroll.x, parentNode._scroll.y);
                pSize = parentNode.v2Size;
            }
            else
            {
                pPos = Vector2.zero;
                pSize = new Vector2(GUI.screenWidth, GUI.screenHeight);
                if (owner != null && owner.IsRoot(this))
                {
                    // Roots fill the screen.
                    SetBox(pPos, pSize);
                    return;
                }
            }

            float l = _left.ToPixels(pSize.x), r = _right.ToPixels(pSize.x), c = _center.ToPixels(pSize.x);
            float t = _top.ToPixels(pSize.y), b = _bottom.ToPixels(pSize.y), m = _middle.ToPixels(pSize.y);

            float w;
            if (widthSet)
                w = _width.ToPixels(pSize.x);
            else if (leftSet && rightSet)
                w = pSize.x - l - r;
            else
                w = v2Size.x + _pixelSizeCorrect.left + _pixelSizeCorrect.right;

            float h;
            if (heightSet)
                h = _height.ToPixels(pSize.y);
            else if (topSet && bottomSet)
                h = pSize.y - t - b;
            else
                h = v2Size.y + _pixelSizeCorrect.top + _pixelSizeCorrect.bottom;

            float x;
            if (leftSet && !(rightSet && rightLast))
                x = pPos.x + l;
            else if (rightSet)
                x = pPos.x + pSize.x - r - w;
            else if (centerSet)
                x = pPos.x + (pSize.x - w) * 0.5f + c;
            else
                x = pPos.x;

            float y;
            if (topSet && !(bottomSet && bottomLast))
                y = pPos.y + t;
            else if (bottomSet)
                y = pPos.y + pSize.y - b - h;
            else if (middleSet)
                y = pPos.y + (pSize.y - h) * 0.5f + m;
            else
                y = pPos.y;

            var pc = _pixelSizeCorrect;
            SetBox(new Vector2(x + pc.left, y + pc.top), new Vector2(w - pc.left - pc.right, h - pc.top - pc.bottom));
        }

        void SetBox(Vector2 position, Vector2 size)
        {
            v2Position = position;
            if (size.x < 0) size.x = 0;
            if (size.y < 0) size.y = 0;
            if (size != v2Size)
                SetSize(size);
            _clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y, SUnit.pixel);
            SyncTransform();
        }

        /// <summary>
        /// Takes the new size of the box (mesh elements rebuild their vertices here).
        /// </summary>
        public virtual Element SetSize(Vector2 v2NS)
        {
            v2Size = v2NS;
            _clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y, SUnit.pixel);
            return this;
        }

        /// <summary>
        /// Cuts the element to crop (GUI pixels). Plain elements only remember it; Rect hides its
        /// mesh when it lies wholly outside.
        /// </summary>
        public virtual void Crop(StyleRect crop)
        {
            cropRect = crop;
        }

        internal bool clipsChildren
        {
            get { return clipChildren; }
        }

        internal bool outer
        {
            get { return _outer; }
        }

        internal Element outerCropElement
        {
            get { return outerElement; }
        }

        /// <summary>
        /// An outer element is not cut by its parents' crop (with an element: cut as that element is).
        /// </summary>
        public Element SetOuter(bool isOuter = true, Element cropAs = null)
        {
            _outer = isOuter;
            outerElement = cropAs;
            return this;
        }

        public Element SetOuter(Element cropAs)
        {
            _outer = true;
            outerElement = cropAs;
            return this;
        }

        /// <summary>
        /// One frame of the element: its animations step, then its box is laid out.
        /// </summary>
        public virtual void Update()
        {
            if (removed)
                return;
            StepAnimations();
            Layout();
        }
        #endregion

        #region events
        public Element IgnoreEvents(bool ignore = true)
        {
            _ignoreEvents = ignore;
            return this;
        }

        public bool ignoreEvents
        {
            get { return _ignoreEvents; }
        }

        public Element SetTestPointType(PointTestType type)
        {
            pointTestType = type;
            return this;
        }

        /// <summary>
        /// Whether a point (GUI pixels) lies on this element.
        /// </summary>
        public virtual bool TestPoint(Vector2 point)
        {
            float x0 = v2Position.x, y0 = v2Position.y, x1 = x0 + v2Size.x, y1 = y0 + v2Size.y;
            if (point.x < x0 || point.y < y0 || point.x > x1 || point.y > y1)
                return false;

            if (pointTestType == PointTestType.horizotnalHexogon)
            {
                // A hexagon with points left and right: the side corners cut a quarter of the width.
                float hw = v2Size.x * 0.5f, hh = v2Size.y * 0.5f;
                if (hw <= 0 || hh <= 0)
                    return false;
                float dx = Mathf.Abs(point.x - (x0 + hw)) / hw;
                float dy = Mathf.Abs(point.y - (y0 + hh)) / hh;
                if (dx > 0.5f && dy > (1f - dx) * 2f)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Whether this element can take a finger at all (shown, attached, not ignoring events).
        /// </summary>
        internal bool acceptsEvents
        {
            get { return !_ignoreEvents && !notGeneratingEvent && obstruct3D; }
        }

        void AddHandler(EventType type, EventHandler handler)
        {
            if (handler == null || removed)
                return;
            if (handlers == null)
                handlers = new Dictionary<EventType, EventHandler>();
            EventHandler current;
            handlers.TryGetValue(type, out current);
            handlers[type] = current + handler;
        }

        void RemoveHandler(EventType type, EventHandler handler)
        {
            if (handlers == null || handler == null)
                return;
            EventHandler current;
            if (handlers.TryGetValue(type, out current))
                handlers[type] = current - handler;
        }

        internal bool hasHandlers
        {
            get
            {
                if (handlers != null)
                    foreach (var handler in handlers.Values)
                        if (handler != null)
                            return true;
                return false;
            }
        }

        public bool HasHandler(EventType type)
        {
            EventHandler current;
            return handlers != null && handlers.TryGetValue(type, out current) && current != null;
        }

        public event EventHandler onTap
        {
            add { AddHandler(EventType.tap, value); }
            remove { RemoveHandler(EventType.tap, value); }
        }

        public Element OnTap(EventHandler handler) { AddHandler(EventType.tap, handler); return this; }
        public Element OnTap_Remove(EventHandler handler) { RemoveHandler(EventType.tap, handler); return this; }
        public Element OnFingerDown(EventHandler handler) { AddHandler(EventType.fingerDown, handler); return this; }
        public Element OnFingerDown_Remove(EventHandler handler) { RemoveHandler(EventType.fingerDown, handler); return this; }
        public Element OnFingerUp(EventHandler handler) { AddHandler(EventType.fingerUp, handler); return this; }
        public Element OnFingerOver(EventHandler handler) { AddHandler(EventType.fingerOver, handler); return this; }
        public Element OnFingerOut(EventHandler handler) { AddHandler(EventType.fingerOut, handler); return this; }
        public Element OnFingerDrag(EventHandler handler) { AddHandler(EventType.fingerDragStart, handler); return this; }
        public Element OnFingerDrag_Remove(EventHandler handler) { RemoveHandler(EventType.fingerDragStart, handler); return this; }

        /// <summary>
        /// Gives an event to this element: its handlers of the event's type run with this element
        /// as the sender. (GUI sends finger events up the parents until one stops it.)
        /// </summary>
        public virtual void Event(Event evnt)
        {
            if (handlers == null || removed)
                return;
            EventHandler handler;
            if (handlers.TryGetValue(evnt.eventType, out handler) && handler != null)
                handler(this, evnt);
        }

        /// <summary>
        /// Sends an event of this element to it and up its parents, as a finger event travels.
        /// </summary>
        public Event DispatchEvent(EventType type, object addParams = null)
        {
            var evnt = new Event(type, this, addParams);
            for (Element e = this; e != null && !evnt.propagationStopped; e = e.parentNode)
                e.Event(evnt);
            return evnt;
        }
        #endregion

        #region attributes
        /// <summary>
        /// The element's attributes (SetAttribute), by name.
        /// </summary>
        public Dictionary<string, object> attr
        {
            get
            {
                if (attributes == null)
                    attributes = new Dictionary<string, object>();
                return attributes;
            }
        }

        public Element SetAttribute(string attributeName, object value = null)
        {
            attr[attributeName] = value ?? true;
            return this;
        }

        public T GetAttribute<T>(string attributeName)
        {
            object value;
            if (attributes != null && attributes.TryGetValue(attributeName, out value) && value is T)
                return (T)value;
            return default(T);
        }
        #endregion

        #region animation
        class AnimationStep
        {
            public float duration;
            public float time;
            public AnimationCurve curve;
            public Action onComplete;
            public KeyFrame[] frames;
            public bool begun;
        }

        readonly Queue<AnimationStep> animations = new Queue<AnimationStep>();
        int lastAnimationFrame = -1;

        public bool animated
        {
            get { return animations.Count > 0; }
        }

        public Element Animate(float time, params KeyFrame[] frames)
        {
            return Animate(time, null, null, frames);
        }

        public Element Animate(float time, AnimationCurve curve, params KeyFrame[] frames)
        {
            return Animate(time, curve, null, frames);
        }

        public Element Animate(float time, Action onComplete, params KeyFrame[] frames)
        {
            return Animate(time, null, onComplete, frames);
        }

        /// <summary>
        /// Queues an animation step: over time seconds the key frames move the element from where it
        /// is when the step begins to their end values (t shaped by curve, linear without one); then
        /// onComplete runs and the next queued step begins.
        /// </summary>
        public Element Animate(float time, AnimationCurve curve, Action onComplete, params KeyFrame[] frames)
        {
            if (removed)
                return this;
            animations.Enqueue(new AnimationStep
            {
                duration = Mathf.Max(0f, time),
                curve = curve,
                onComplete = onComplete,
                frames = frames ?? new KeyFrame[0]
            });
            return this;
        }

        public Element StopAnimation()
        {
            return StopAnimation(false);
        }

        /// <summary>
        /// Drops the queued animation steps; with toEnd the element first takes the end values of
        /// all of them (their completions are not called).
        /// </summary>
        public Element StopAnimation(bool toEnd)
        {
            if (toEnd)
            {
                foreach (var step in animations)
                {
                    foreach (var f in step.frames)
                    {
                        if (f == null) continue;
                        if (!step.begun)
                            f.Begin(this);
                        f.Apply(this, 1f);
                    }
                }
            }

            animations.Clear();
            return this;
        }

        /// <summary>
        /// Advances the current animation step by the frame's time (once per frame).
        /// </summary>
        protected void StepAnimations()
        {
            if (animations.Count == 0)
                return;
            int frame = Time.frameCount;
            if (frame == lastAnimationFrame)
                return;
            lastAnimationFrame = frame;

            float dt = Time.deltaTime;
            while (animations.Count > 0 && !removed)
            {
                var step = animations.Peek();
                if (!step.begun)
                {
                    step.begun = true;
                    foreach (var f in step.frames)
                        if (f != null) f.Begin(this);
                }

                step.time += dt;
                float progress = step.duration > 0f ? Mathf.Clamp01(step.time / step.duration) : 1f;
                float t = progress;
                if (step.curve != null && progress < 1f)
                    t = step.curve.Evaluate(progress);

                foreach (var f in step.frames)
                    if (f != null) f.Apply(this, t);

                if (progress < 1f)
                    break;

                // The step is over: the overshoot of time goes to the next one.
                dt = step.time - step.duration;
                if (animations.Count > 0 && animations.Peek() == step)
                    animations.Dequeue();
                if (step.onComplete != null)
                    step.onComplete();
                if (dt <= 0f)
                    break;
            }
        }

        /// <summary>
        /// Moves the opacity to a value (NaN start: from the opacity at the step's begin).
        /// </summary>
        class OpacityFrame : KeyFrame
        {
            readonly float from;
            readonly float to;
            float start;

            public OpacityFrame(float from, float to)
            {
                this.from = from;
                this.to = to;
            }

            public override void Begin(Element element)
            {
                start = float.IsNaN(from) ? element.opacity : from;
            }

            public override void Apply(Element element, float t)
            {
                element.opacity = start + (to - start) * t;
            }
        }

        public Element FadeIn(float time)
        {
            return FadeIn(time, null);
        }

        /// <summary>
        /// Shows the element and raises its opacity from 0 to 1 over time.
        /// </summary>
        public virtual Element FadeIn(float time, Action onComplete)
        {
            opacity = 0f;
            Show();
            return Animate(time, onComplete, new OpacityFrame(0f, 1f));
        }

        public Element FadeOut()
        {
            return FadeOut(0.25f, null);
        }

        public Element FadeOut(float time)
        {
            return FadeOut(time, null);
        }

        /// <summary>
        /// Lowers the opacity to 0 over time, then hides the element (and restores the opacity for
        /// a later Show).
        /// </summary>
        public virtual Element FadeOut(float time, Action onComplete)
        {
            return Animate(time, () =>
            {
                Hide();
                opacity = 1f;
                if (onComplete != null)
                    onComplete();
            }, new OpacityFrame(float.NaN, 0f));
        }

        /// <summary>
        /// Fades the element and all its descendants in.
        /// </summary>
        public Element FadeInRecursively(float time)
        {
            FadeIn(time);
            return FadeInChildrenRecursively(time);
        }

        /// <summary>
        /// Fades only the descendants in (those shown); the element itself stays as it is.
        /// </summary>
        public Element FadeInChildrenRecursively(float time)
        {
            EachChildren(e => { if (e.visible) { e.opacity = 0f; e.Animate(time, new OpacityFrame(0f, 1f)); } }, true);
            return this;
        }

        /// <summary>
        /// Fades the element and its descendants out, then hides the element.
        /// </summary>
        public Element FadeOutRecursively(float time)
        {
            FadeOutChildrenRecursively(time);
            FadeOut(time);
            return this;
        }

        /// <summary>
        /// Fades only the descendants out (the element itself stays); their opacity comes back when
        /// faded in.
        /// </summary>
        public Element FadeOutChildrenRecursively(float time)
        {
            EachChildren(e => e.Animate(time, new OpacityFrame(float.NaN, 0f)), true);
            return this;
        }

        /// <summary>
        /// Fades out and removes the element.
        /// </summary>
        public Element FadeRemove(float time)
        {
            FadeOutChildrenRecursively(time);
            return Animate(time, () => Remove(), new OpacityFrame(float.NaN, 0f));
        }
        #endregion

        #region rendering modes
        /// <summary>
        /// A material of its own for the shader.
        /// </summary>
        public static Material GetMaterial(Shader shader)
        {
            return new Material(shader);
        }

        /// <summary>
        /// The material this element draws with.
        /// </summary>
        public Material GetMaterial()
        {
            return material;
        }

        /// <summary>
        /// Draws with a material that others use too; it is not changed nor destroyed here.
        /// </summary>
        public virtual Element SetSharedMaterial(Material sharedMaterial)
        {
            if (material != null && !materialIsShared)
                UnityEngine.Object.Destroy(material);
            material = sharedMaterial;
            materialIsShared = true;
            if (cashedObject != null && cashedObject.meshRenderer != null)
                cashedObject.meshRenderer.sharedMaterial = sharedMaterial;
            return this;
        }

        /// <summary>
        /// Back to the plain modes: normal blending, no correction, no mask, no mesh colour,
        /// multiplied tint, no vertex processing.
        /// </summary>
        public Element RenderMode_Reset()
        {
            Render_Blending(RMode_Blending.normal);
            Render_Correction(RMode_Correction.disabled);
            Render_Mask(RMode_Mask.dissable);
            Render_MeshColor(RMode_MeshColor.disabled);
            Render_Tint(RMode_TintColor.multiplay);
            Render_VertexProcessing(RMode_VetrexProcess.disabled);
            ApplyColor();
            return this;
        }

        /// <summary>
        /// Sets a mode value on the material for the GUI shader ("dontChange" keeps the current one).
        /// </summary>
        void SetModeFloat(string property, int mode)
        {
            if (material != null && !materialIsShared)
                material.SetFloat(property, mode);
        }

        protected virtual void Render_Blending(RMode_Blending blending)
        {
            if (blending == RMode_Blending.dontChange)
                return;
            renderBlending = blending;
            SetModeFloat("_Mode_Blending", (int)blending);
        }

        public Element Render_Correction(RMode_Correction correction)
        {
            if (correction == RMode_Correction.dontChange)
                return this;
            renderCorrection = correction;
            SetModeFloat("_Mode_Correction", (int)correction);
            return this;
        }

        public Element Render_Mask(RMode_Mask mask)
        {
            if (mask == RMode_Mask.dontChange)
                return this;
            renderMask = mask;
            SetModeFloat("_Mode_Mask", (int)mask);
            return this;
        }

        public Element Render_MeshColor(RMode_MeshColor meshColor = RMode_MeshColor.multiplay)
        {
            if (meshColor == RMode_MeshColor.dontChange)
                return this;
            renderMeshColor = meshColor;
            SetModeFloat("_Mode_MeshColor", (int)meshColor);
            return this;
        }

        public Element Render_Tint(RMode_TintColor tint = RMode_TintColor.multiplay)
        {
            if (tint == RMode_TintColor.dontChange)
                return this;
            renderTint = tint;
            SetModeFloat("_Mode_Tint", (int)tint);
            return this;
        }

        public Element Render_VertexProcessing(RMode_VetrexProcess process)
        {
            if (process == RMode_VetrexProcess.dontChange)
                return this;
            renderVertexProcess = process;
            SetModeFloat("_Mode_VertexProcess", (int)process);
            return this;
        }

        public RMode_Blending blendingMode { get { return renderBlending; } }
        public RMode_Correction correctionMode { get { return renderCorrection; } }
        public RMode_Mask maskMode { get { return renderMask; } }
        public RMode_MeshColor meshColorMode { get { return renderMeshColor; } }
        public RMode_TintColor tintMode { get { return renderTint; } }
        public RMode_VetrexProcess vertexProcessMode { get { return renderVertexProcess; } }

        /// <summary>
        /// The edges of the alpha smooth-step correction (-1: the shader's own).
        /// </summary>
        public Element SetAlphaSmoothStep(float from = -1f, float to = -1f)
        {
            Render_Correction(RMode_Correction.alphaSmoothStep);
            if (material != null && !materialIsShared)
                material.SetVector("_AlphaSmoothStep", new Vector4(from, to, 0, 0));
            return this;
        }

        PerspectiveParams perspective;

        /// <summary>
        /// Switches the mesh to the perspective vertex processing (tilted by SetPerspectiveRotation).
        /// </summary>
        public Element PrepareToPerspective()
        {
            Render_VertexProcessing(RMode_VetrexProcess.perspectiveMatrix);
            return this;
        }

        public Element RemoveParspective()
        {
            Render_VertexProcessing(RMode_VetrexProcess.disabled);
            return this;
        }

        /// <summary>
        /// The tilt the perspective vertex processing draws the mesh with.
        /// </summary>
        public Element SetPerspectiveRotation(PerspectiveParams perspectiveParams)
        {
            perspective = perspectiveParams;
            if (renderVertexProcess != RMode_VetrexProcess.perspectiveMatrix)
                PrepareToPerspective();
            return this;
        }

        public PerspectiveParams perspectiveRotation
        {
            get { return perspective; }
        }

        /// <summary>
        /// The screen rectangle (x, y, width, height in GUI pixels) the stencil mask lets through.
        /// </summary>
        public Element SetStencilProjection(Vector4 projection)
        {
            if (material != null && !materialIsShared)
                material.SetVector("_StencilProjection", projection);
            return this;
        }

        /// <summary>
        /// The texture whose alpha the stencil mask cuts the element with.
        /// </summary>
        public Element SetStencilTexture(Texture stencilTexture)
        {
            if (material != null && !materialIsShared)
                material.SetTexture("_StencilTex", stencilTexture);
            return this;
        }

        /// <summary>
        /// The part of the stencil texture (its UVs) that the mask uses.
        /// </summary>
        public Element SetStencilSegments(StyleRect stencilUV)
        {
            if (material != null && !materialIsShared)
                material.SetVector("_StencilSegments", new Vector4(stencilUV.left, stencilUV.top, stencilUV.right, stencilUV.bottom));
            return this;
        }

        /// <summary>
        /// The mask's alpha fades from from to to across the stencil.
        /// </summary>
        public Element SetStencilFade(float from, float to)
        {
            if (material != null && !materialIsShared)
                material.SetVector("_StencilFade", new Vector4(from, to, 0, 0));
            return this;
        }

        /// <summary>
        /// Sets the mesh modification (scale x, y, rotation in radians, w) the vertex shader uses.
        /// </summary>
        public Element SetMatrixMeshModif(Vector4 matrix)
        {
            _matrixMeshModif = matrix;
            if (material != null && !materialIsShared)
                material.SetVector("_MeshModifMatrix", matrix);
            return this;
        }

        public Element SetMotionTexture(Texture motionTexture)
        {
            if (material != null && !materialIsShared)
                material.SetTexture("_MotionTex", motionTexture);
            return this;
        }

        public Element SetMotionOffset(Vector2 offset)
        {
            if (material != null && !materialIsShared)
                material.SetVector("_MotionOffset", new Vector4(offset.x, offset.y, 0, 0));
            return this;
        }

        /// <summary>
        /// Colours the mesh's vertices (mesh colour mode multiplies them in).
        /// </summary>
        public Element VertexPaint(Color c)
        {
            return VertexPaint(c, c, c, c);
        }

        /// <summary>
        /// Colours the four corners of a quad mesh: top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        public virtual Element VertexPaint(Color c0, Color c1, Color c2, Color c3)
        {
            return VertexPaint(new[] { c0, c1, c2, c3 });
        }

        /// <summary>
        /// Colours the mesh's vertices in order with the given colours (repeated for a longer mesh).
        /// </summary>
        public virtual Element VertexPaint(Color[] vertexColors)
        {
            Render_MeshColor(RMode_MeshColor.multiplay);
            if (vertexColors == null || vertexColors.Length == 0 || cashedObject == null || cashedObject.mesh == null)
                return this;
            var mesh = cashedObject.mesh;
            var vertices = mesh.vertices;
            int count = vertices != null ? vertices.Length : 0;
            var colors = new Color[count];
            for (int i = 0; i < count; i++)
                colors[i] = vertexColors[i % vertexColors.Length];
            mesh.colors = colors;
            return this;
        }
        #endregion

        public override string ToString()
        {
            return GetType().Name + "#" + iUID + " [" + v2Position.x + "," + v2Position.y + " " + v2Size.x + "x" + v2Size.y + "]";
        }
    }
}
