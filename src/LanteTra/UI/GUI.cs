using System;
using System.Collections.Generic;
using UnityEngine;
using ScreenSize = LanteTra.UI.Screen.ScreenSize;

namespace LanteTra.UI
{
    /// <summary>
    /// The GUI of one environment: a stack of root nodes (PushRoot puts a modal layer over the
    /// others) under one GameObject named after the GUI's class, drawn by the orthographic GUI
    /// camera. Update lays the trees out, routes the touches of UnityEngine.Input to the top-most
    /// visible element under each finger (finger down, over/out, drag start, up, tap; each event goes
    /// up the parents until stopped) and keeps the focus. The GUI being built or activated last is
    /// GUI.active, where new elements belong.
    /// </summary>
    public class GUI
    {
        /// <summary>
        /// A finger that moved farther than this (in screen heights) from where it went down drags
        /// and makes no tap.
        /// </summary>
        public const float dragThreshold = 0.03f;

        public static GUI active { get; set; }

        public static float screenHeight
        {
            get { return ScreenSize.height; }
        }

        public static float screenWidth
        {
            get { return ScreenSize.width; }
        }

        public static float aspectRation
        {
            get { return ScreenSize.aspect; }
        }

        /// <summary>
        /// Insets of the safe area from the screen edges, in GUI pixels.
        /// </summary>
        public static StyleRect safeAreaOffsets
        {
            get
            {
                var safe = UnityEngine.Screen.safeArea;
                float w = ScreenSize.width, h = ScreenSize.height;
                // Unity's safe area has its origin at the bottom-left.
                return new StyleRect(safe.x, h - (safe.y + safe.height), w - (safe.x + safe.width), safe.y, SUnit.pixel);
            }
        }

        /// <summary>
        /// The safe area insets in screen heights.
        /// </summary>
        public static StyleRect safeAreaOffsets_byHeight
        {
            get
            {
                var o = safeAreaOffsets;
                float h = ScreenSize.height;
                return new StyleRect(o.left / h, o.top / h, o.right / h, o.bottom / h, SUnit.screenHeight);
            }
        }

        static GameObject cameraObject;
        static Camera guiCamera;

        /// <summary>
        /// The camera that draws the GUI layer: orthographic, one world unit a screen pixel.
        /// </summary>
        public static Camera camera
        {
            get
            {
                PrepareCamera();
                return guiCamera;
            }
        }

        static void PrepareCamera()
        {
            if (guiCamera == null)
            {
                cameraObject = new GameObject("CameraGUI");
                guiCamera = cameraObject.AddComponent<Camera>();
                guiCamera.orthographic = true;
                guiCamera.cullingMask = 1 << CashedObject.guiLayer;
                guiCamera.depth = 100;
                guiCamera.clearFlags = CameraClearFlags.Depth;
                guiCamera.nearClipPlane = 0.1f;
                guiCamera.farClipPlane = 5000f;
            }

            float w = ScreenSize.width, h = ScreenSize.height;
            guiCamera.orthographicSize = h * 0.5f;
            // GUI pixel (x, y) from the top-left lies at world (x, -y): the camera looks at the
            // screen's middle from the front.
            cameraObject.transform.position = new Vector3(w * 0.5f, -h * 0.5f, -1000f);
        }

        /// <summary>
        /// GUI pixels (top-left origin) of a point in Unity's screen pixels (bottom-left origin).
        /// </summary>
        public static Vector2 ScreenToGUI(Vector2 screenPoint)
        {
            return new Vector2(screenPoint.x, ScreenSize.height - screenPoint.y);
        }

        /// <summary>
        /// The root of the GUI trees: a layer covering the whole screen.
        /// </summary>
        public class RootNode : Rect
        {
            public RootNode(GUI owner) : base(owner)
            {
                // A touch on no element reaches the root, and is the scene's.
                obstruct3D = false;
            }
        }

        public readonly Environment environment;
        public MainGameCamera camera3d;

        readonly GameObject guiObject;
        readonly List<Element> roots = new List<Element>();
        readonly Dictionary<int, FingerTouchState> fingers = new Dictionary<int, FingerTouchState>();
        IFocusElement focused;

        public bool activated { get; private set; }
        public bool removed { get; private set; }

        public GUI(Environment environment)
        {
            this.environment = environment;
            // The 3D camera of the environment, when it has one already (a race's effect camera):
            // screens capture its frame (RaceResults).
            if (environment != null)
                camera3d = environment.GetCamera();
            PrepareCamera();

            guiObject = new GameObject(GetType().Name);
            guiObject.layer = CashedObject.guiLayer;
            // The flip of y: the elements are placed in GUI pixels that grow downwards.
            guiObject.transform.localScale = new Vector3(1f, -1f, 1f);

            activated = true;
            active = this;
            PushRoot();
        }

        /// <summary>
        /// The current (top) root node; AppendToRoot appends there.
        /// </summary>
        public Element rootNode
        {
            get { return roots.Count > 0 ? roots[roots.Count - 1] : null; }
        }

        public GameObject gameObject
        {
            get { return guiObject; }
        }

        internal bool IsRoot(Element element)
        {
            return roots.Contains(element);
        }

        /// <summary>
        /// Puts a new root over the others: it takes all touches until PopRoot.
        /// </summary>
        public Element PushRoot()
        {
            var root = new RootNode(this);
            root.zIndex = roots.Count * 1000;
            root.gameObject.transform.SetParent(guiObject.transform, false);
            roots.Add(root);
            root.Update();
            return root;
        }

        /// <summary>
        /// Removes the top root with all its elements; the first root stays.
        /// </summary>
        public void PopRoot()
        {
            if (roots.Count <= 1)
                return;
            var root = roots[roots.Count - 1];
            roots.RemoveAt(roots.Count - 1);
            root.Remove();
        }

        internal void ElementRemoved(Element element)
        {
            roots.Remove(element);
            if (focused != null && focused.Element() == element)
                focused = null;
            foreach (var finger in fingers.Values)
            {
                if (finger.downElement == element) finger.downElement = null;
                if (finger.overElement == element) finger.overElement = null;
            }
        }

        public virtual void Activation()
        {
            activated = true;
            active = this;
            if (guiObject != null)
                guiObject.SetActive(true);
        }

        public virtual void Deactivation()
        {
            activated = false;
            fingers.Clear();
            if (guiObject != null)
                guiObject.SetActive(false);
        }

        public virtual void Remove()
        {
            if (removed)
                return;
            removed = true;
            activated = false;
            fingers.Clear();
            focused = null;
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                if (i < roots.Count)
                    roots[i].Remove();
            }

            roots.Clear();
            if (guiObject != null)
                UnityEngine.Object.Destroy(guiObject);
            if (active == this)
                active = null;
        }

        /// <summary>
        /// One frame: lays the trees out (each element's Update, parents first), then handles the
        /// fingers.
        /// </summary>
        public virtual void Update()
        {
            if (removed)
                return;
            PrepareCamera();

            var screen = new StyleRect(0, 0, screenWidth, screenHeight, SUnit.pixel);
            var rootsCopy = roots.ToArray();
            foreach (var root in rootsCopy)
                UpdateTree(root, screen);

            ProcessInput();

            if (focused != null)
            {
                // Typed text goes to the focused element.
                string typed = Input.inputString;
                if (!string.IsNullOrEmpty(typed))
                    focused.InsertString(typed);
                focused.UpdateInput();
            }
        }

        static void UpdateTree(Element element, StyleRect crop)
        {
            if (element.removed)
                return;
            element.Update();
            if (element.removed || !element.visible)
                return;

            var own = CropOf(element, crop);
            element.Crop(own);

            var childCrop = element.clipsChildren ? Intersect(own, element.clientRect) : own;
            var children = element.childList.ToArray();
            foreach (var child in children)
            {
                if (child.parentNode == element)
                    UpdateTree(child, childCrop);
            }
        }

        static StyleRect CropOf(Element element, StyleRect parentCrop)
        {
            if (!element.outer)
                return parentCrop;
            if (element.outerCropElement != null && !element.outerCropElement.removed)
                return element.outerCropElement.cropRect;
            return new StyleRect(float.MinValue / 4, float.MinValue / 4, float.MaxValue / 4, float.MaxValue / 4, SUnit.pixel);
        }

        static StyleRect Intersect(StyleRect a, StyleRect b)
        {
            return new StyleRect(Mathf.Max(a.left, b.left), Mathf.Max(a.top, b.top), Mathf.Min(a.right, b.right), Mathf.Min(a.bottom, b.bottom), SUnit.pixel);
        }

        #region hit testing
        /// <summary>
        /// The top-most element under a point (GUI pixels) that takes events, in the top root only
        /// (a pushed root is modal); null when none. An element with no handler up its parents (a
        /// dark overlay of a training) lets the finger through to one beneath that has, and is the
        /// target only when none has (the scene behind reads its obstruction).
        /// </summary>
        public Element ElementAt(Vector2 point)
        {
            var root = rootNode;
            if (root == null)
                return null;
            var screen = new StyleRect(0, 0, screenWidth, screenHeight, SUnit.pixel);
            Element hit = null, first = null;
            int hitDepth = int.MinValue, firstDepth = int.MinValue;
            HitTest(root, point, screen, 0, ref hit, ref hitDepth, ref first, ref firstDepth);
            return hit ?? first;
        }

        /// <summary>
        /// Tests the element and its children in the order they are drawn: an element lies nearer
        /// the camera by its z-index and its parents' (SyncTransform), so a child of a high z-index
        /// in one branch lies over a child of another branch whatever their parents; at the same
        /// depth the one met first (higher z-index first, later appended first) is on top. Hidden
        /// and removed elements are skipped with their children; an element that ignores events
        /// lets the point through to what lies below, its children still count. Children are cut by
        /// a clipping parent (scrolling zones), outer ones are not. hit keeps the top-most one with a
        /// handler up its parents, first the top-most one met.
        /// </summary>
        static void HitTest(Element element, Vector2 point, StyleRect crop, int depth, ref Element hit, ref int hitDepth, ref Element first, ref int firstDepth)
        {
            if (element == null || element.removed || !element.visible)
                return;

            depth += element.zIndex * 10 + 1;
            var own = CropOf(element, crop);
            var childCrop = element.clipsChildren ? Intersect(own, element.clientRect) : own;
            var ordered = DrawOrder(element);
            for (int i = ordered.Count - 1; i >= 0; i--)
                HitTest(ordered[i], point, childCrop, depth, ref hit, ref hitDepth, ref first, ref firstDepth);

            bool candidate = element.acceptsEvents || (element.parentNode == null && element is RootNode && !element.ignoreEvents);
            if (!candidate || !own.Contains(point.x, point.y) || !element.TestPoint(point))
                return;
            if (depth > firstDepth)
            {
                first = element;
                firstDepth = depth;
            }
            if (depth <= hitDepth)
                return;
            for (Element e = element; e != null && e.parentNode != null; e = e.parentNode)
            {
                if (e.acceptsEvents && e.hasHandlers)
                {
                    hit = element;
                    hitDepth = depth;
                    return;
                }
            }
        }

        /// <summary>
        /// Children by z-index, appended order within one z-index.
        /// </summary>
        static List<Element> DrawOrder(Element element)
        {
            var list = new List<Element>(element.childList);
            var index = new Dictionary<Element, int>(list.Count);
            for (int i = 0; i < list.Count; i++)
                index[list[i]] = i;
            list.Sort((a, b) =>
            {
                int c = a.zIndex.CompareTo(b.zIndex);
                return c != 0 ? c : index[a].CompareTo(index[b]);
            });
            return list;
        }
        #endregion

        #region input
        void ProcessInput()
        {
            if (!activated)
                return;

            int touchCount = Input.touchCount;
            var seen = new HashSet<int>();
            for (int i = 0; i < touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                seen.Add(touch.fingerId);
                Vector2 position = ScreenToGUI(touch.position);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        FingerBegin(touch.fingerId, position);
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        FingerMove(touch.fingerId, position, touch.phase == TouchPhase.Moved);
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        FingerEnd(touch.fingerId, position, touch.phase == TouchPhase.Canceled);
                        break;
                }
            }

            if (touchCount == 0)
            {
                // Without touches the mouse's left button is a finger (the editor's way).
                const int mouseFinger = -1;
                Vector2 mouse = ScreenToGUI(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                if (Input.GetMouseButtonDown(0))
                    FingerBegin(mouseFinger, mouse);
                else if (Input.GetMouseButtonUp(0))
                    FingerEnd(mouseFinger, mouse, false);
                else if (Input.GetMouseButton(0))
                    FingerMove(mouseFinger, mouse, true);
                seen.Add(mouseFinger);
            }

            // A finger that vanished without an end ends here.
            if (fingers.Count > 0)
            {
                var lost = new List<int>();
                foreach (var id in fingers.Keys)
                    if (!seen.Contains(id))
                        lost.Add(id);
                foreach (var id in lost)
                    FingerEnd(id, fingers[id].position, true);
            }
        }

        /// <summary>
        /// A finger went down at a point (GUI pixels): the element under it gets fingerDown and the
        /// focus moves to it (or to its nearest parent that takes focus).
        /// </summary>
        public void FingerBegin(int fingerId, Vector2 position)
        {
            FingerTouchState old;
            if (fingers.TryGetValue(fingerId, out old))
                FingerEnd(fingerId, old.position, true);

            var finger = new FingerTouchState(fingerId, position);
            fingers[fingerId] = finger;

            var target = ElementAt(position);
            finger.downElement = target;
            finger.overElement = target;

            UpdateFocus(target);

            if (target != null)
                Send(target, EventType.fingerDown, finger);
        }

        public void FingerMove(int fingerId, Vector2 position, bool moved)
        {
            FingerTouchState finger;
            if (!fingers.TryGetValue(fingerId, out finger))
                return;

            finger.deltaPosition = position - finger.position;
            finger.position = position;
            finger.time += Time.deltaTime;
            finger.state = moved ? FingerState.touchMoving : FingerState.touchStanding;

            if (moved && !finger.dragging && (position - finger.startPosition).magnitude > dragThreshold * screenHeight)
            {
                finger.dragging = true;
                finger.dragStartPosition = position;
                if (finger.downElement != null && !finger.downElement.removed)
                    Send(finger.downElement, EventType.fingerDragStart, finger);
            }

            var over = ElementAt(position);
            if (over != finger.overElement)
            {
                var previous = finger.overElement;
                finger.overElement = over;
                if (previous != null && !previous.removed)
                    Send(previous, EventType.fingerOut, finger);
                if (over != null)
                    Send(over, EventType.fingerOver, finger);
            }

            if (moved && over != null)
                Send(over, EventType.fingerMove, finger);

            finger.RaiseUpdate();
        }

        /// <summary>
        /// A finger was lifted: the element under it gets fingerUp, and, when the finger did not drag
        /// and is still over the element it went down on (or one of its parents), that element gets
        /// the tap. Then the finger's onEnded.
        /// </summary>
        public void FingerEnd(int fingerId, Vector2 position, bool canceled)
        {
            FingerTouchState finger;
            if (!fingers.TryGetValue(fingerId, out finger))
                return;
            fingers.Remove(fingerId);

            finger.deltaPosition = position - finger.position;
            finger.position = position;
            finger.state = FingerState.touchEnded;

            if (!canceled)
            {
                var up = ElementAt(position);
                if (up != null)
                    Send(up, EventType.fingerUp, finger);

                var down = finger.downElement;
                if (!finger.dragging && down != null && up != null && !down.removed && !up.removed)
                {
                    var tapTarget = CommonAncestor(down, up);
                    if (tapTarget != null)
                        Send(tapTarget, EventType.tap, finger);
                }
            }

            finger.RaiseUpdate();
            finger.RaiseEnded();
            finger.state = FingerState.inactive;
        }

        static Element CommonAncestor(Element a, Element b)
        {
            for (Element x = a; x != null; x = x.parentNode)
            {
                if (x == b || b.IsChildOf(x))
                    return x;
            }

            return null;
        }

        /// <summary>
        /// An event from an element up through its parents until a handler stops it; a parent that
        /// ignores events (a disabled button) takes none from its children either.
        /// </summary>
        static Event Send(Element target, EventType type, FingerTouchState finger)
        {
            var evnt = new Event(type, target, finger);
            for (Element e = target; e != null && !evnt.propagationStopped; e = e.parentNode)
            {
                if (e.removed)
                    break;
                if (!e.ignoreEvents)
                    e.Event(evnt);
            }

            return evnt;
        }

        void UpdateFocus(Element target)
        {
            IFocusElement next = null;
            for (Element e = target; e != null; e = e.parentNode)
            {
                next = e as IFocusElement;
                if (next != null)
                    break;
            }

            SetFocus(next);
        }

        /// <summary>
        /// Moves the focus: the old element loses it (_onBlur), the new one gets it (_onFocus).
        /// </summary>
        public void SetFocus(IFocusElement element)
        {
            if (focused == element)
                return;
            var previous = focused;
            focused = element;
            if (previous != null)
            {
                previous.SetFocus(false);
                var pe = previous.Element();
                if (pe != null && !pe.removed)
                    pe.DispatchEvent(EventType._onBlur);
            }

            if (element != null)
            {
                element.SetFocus(true);
                var ne = element.Element();
                if (ne != null)
                    ne.DispatchEvent(EventType._onFocus);
            }
        }
        #endregion
    }
}
