/*
 * Builds and scrolls the tuning tree: an icon for each initialized upgrade of the selected car,
 * placed on a grid around a fixed center slot, with a connector line for each link between
 * upgrades. Construction places the icons, gathers the scroll bounds from their positions and
 * creates each link once. It then sets each connector's geometry and derives the starting element
 * states and link colors from install state and readiness. Dragging moves the icon layer with
 * rubber-band overscroll and snaps back on release, and UpgradeInstalled later marks an upgrade
 * installed and opens or recolors its neighbors. IconBorderRing builds a textured ring mesh once
 * and gives each instance its own copy.
 */
using System;
using System.Collections.Generic;
using DB.Cars;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using Color = UnityEngine.Color;
using Event = LanteTra.UI.Event;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Tuning {
    public class IconHolder : Rect {
        /// <summary>
        /// Indexed like the car's upgrade list; slot 0 and uninitialized upgrades stay null.
        /// Connector ids and UpgradeInstalled use upgrade ids as indexes here, so an id must match
        /// its position in the list.
        /// </summary>
        public TreeElement[] treeElements;
        List<Connector> connectors;

        Element iconsHolder;
        Vector2 middlePosition;
        /// <summary>
        /// Radius of a tree icon and of the center slot, in pixels; connectors are trimmed by them
        /// so lines run from edge to edge.
        /// </summary>
        float circleRatius, centerCircleRadius;
        /// <summary>
        /// Scroll offset range; the constructor keeps min &lt;= 0 &lt;= max so the starting offset
        /// lies inside it.
        /// </summary>
        Vector2 scrollMax, scrollMin;
        /// <summary>
        /// Scroll offset that follows the finger without limits; the shown scroll is derived from
        /// it and bent by scrollMarginCurve past the bounds.
        /// </summary>
        Vector2 virtualScrolling;
        AnimationCurve scrollMarginCurve;
        MenuTuningTree tunigTool;

        /// <summary>
        /// Link colors used below; which one a connector gets depends on the states of its two
        /// ends.
        /// </summary>
        static Color color_link_unavailable = new Color(0.7f, 0.7f, 0.7f);
        static Color color_link_available = new Color(0.541f, 0.541f, 0.98f);
        static Color color_link_installed = new Color(0f, 1f, 0f);

        public IconHolder (MenuTuningTree parent) {

            Atlas atlas = MenuTuningTree.textureAtlas;

            iconsHolder = (new Rect())
                .Style("color:#fff2;width:100%;height:100%;pixel-correction:0.21,0,0.15,0#sh;")
                .AppendTo(parent.container)
                .OnFingerDown(OnHolderFingerDown)
                .SetName("icon holder");

            
            // Id 0 stands for the center: links to it are drawn from middlePosition and it gets no
            // icon, so the loop below starts at 1.
            UpgradeDesc[] availUpgrade = Car.selected.prefab.GetUpgradesList();
            treeElements = new TreeElement[availUpgrade.Length];

            float screenHeight = Screen.height;
            float screenWidth = Screen.width;

            // The tree is laid out in pixels: the center sits at half the screen width and 32% of
            // the screen height, and one grid step is 0.17 screen heights on both axes.
            float holderHeight = screenHeight * 0.64f;
            float holderWidth = screenWidth * 0.5f;
            float holderHalfHeight = holderHeight * 0.5f;

            float hDelta = screenHeight * 0.17f;
            float vDelta = hDelta;

            circleRatius = screenHeight * 0.085f;
            centerCircleRadius = screenHeight * 0.11f;

            middlePosition = new Vector2(holderWidth, holderHalfHeight);

            HashSet<int> createdLinks = new HashSet<int>();
            connectors = new List<Connector>(50);

            scrollMax = new Vector2(-9999f, -9999f);
            scrollMin = new Vector2(9999f, 9999f);

            var selectedCar = Car.selected;
            for (int i = 1; i < treeElements.Length; i++) {

                UpgradeDesc tree = availUpgrade[i];
                if (tree.initialiazed) {
                    TreeElement treeElement = new TreeElement(iconsHolder, tree);

                    if (selectedCar.GetUpgradeState(tree.id)) {
                        treeElement.state = ElementState.installed;
                    }

                    treeElements[i] = treeElement;
                    // E.g. on a 1920x1080 screen a grid position of (2, -1) lands at (960 + 2 *
                    // 183.6, 345.6 - 183.6) = (1327.2, 162).
                    Vector2 iconPosition = new Vector2(holderWidth + hDelta * tree.positionX, holderHalfHeight + vDelta * tree.positionY);
                    treeElement.SetPosition(iconPosition);
                    
                    // Bounding box of all icons, widened later into the scroll range.
                    if (iconPosition.x > scrollMax.x)
                        scrollMax.x = iconPosition.x;

                    if (iconPosition.x < scrollMin.x)
                        scrollMin.x = iconPosition.x;

                    if (iconPosition.y > scrollMax.y)
                        scrollMax.y = iconPosition.y;

                    if (iconPosition.y < scrollMin.y)
                        scrollMin.y = iconPosition.y;

                    int[] linkIndexes = tree.links;
                    if (linkIndexes != null) {
                        for (int p = 0; p < linkIndexes.Length; p++) {

                            // A link can be listed by both upgrades it joins; the
                            // order-independent key makes sure only one connector is created per
                            // pair.
                            int hash = GetHash(tree.id, linkIndexes[p]);
                            if (!createdLinks.Contains(hash)) {
                                Connector connector =
                                    (new Connector(tree.id, linkIndexes[p]))
                                        .SetLength(250f)
                                        .Style("middle:0px;center:0px;")
                                        .AppendTo(iconsHolder) as Connector;

                                connectors.Add(connector);
                                createdLinks.Add(hash);
                            }
                        }
                    }
                }
            }

            // Adds a 0.15 sh margin around the icons. The max is shifted by the viewport size
            // (screen width across, holder height down) so it becomes the offset at which the
            // farthest icon plus margin reaches the far edge, e.g. icons up to x = 2000 on a
            // 1920x1080 screen give 2000 + 162 - 1920 = 242.
            float screenOffset = screenHeight * 0.15f;
            scrollMin.x -= screenOffset;
            scrollMin.y -= screenOffset;

            scrollMax.x += screenOffset - screenWidth;
            scrollMax.y += screenOffset - holderHeight;

            // Clamping keeps zero inside the range, so a tree that fits on the screen gets the
            // range [0, 0] and shows only rubber-band movement.
            if (scrollMin.x > 0f)
                scrollMin.x = 0f;
            
            if (scrollMin.y > 0f)
                scrollMin.y = 0f;

            if (scrollMax.x < 0f)
                scrollMax.x = 0f;

            if (scrollMax.y < 0f)
                scrollMax.y = 0f;

            for (int i = 0; i < connectors.Count; i++) {

                var connector = connectors[i];

                // Connector stores the smaller id first, so a link to the center always has source
                // 0 and starts at middlePosition.
                Vector2 sourcePosition = connector.linkSource == 0 ? middlePosition : treeElements[connector.linkSource].position;
                Vector2 destPosition = treeElements[connector.linkDest].position;
                Vector2 delta = destPosition - sourcePosition;

                float magnitude = delta.magnitude;
                Vector2 normlaized = delta.normalized;

                // For links from the center, the line starts on the center circle's edge and ends
                // on the icon's edge. The linked upgrade is opened, ready if CheckReady passes and
                // available otherwise, unless it is already installed.
                if (connector.linkSource == 0) {
                    sourcePosition += (normlaized * centerCircleRadius);
                    connector.SetLength(magnitude - circleRatius - centerCircleRadius);

                    var positionedElement = treeElements[connector.linkDest];
                    if (positionedElement.state != ElementState.installed) {
                        if (positionedElement.upgrade.CheckReady()) {
                            positionedElement.state = ElementState.ready;
                        }
                        else {
                            positionedElement.state = ElementState.available;
                        }
                    }
                        
                    if (positionedElement.state == ElementState.available)
                        connector.SetConnectorColor(color_link_available);

                    if (positionedElement.state == ElementState.ready)
                        connector.SetConnectorColor(color_link_available);

                    if (positionedElement.state == ElementState.installed)
                        connector.SetConnectorColor(color_link_installed);
                }
                else {
                    // Between two upgrades the line is trimmed by one icon radius at each end.
                    sourcePosition += (normlaized * circleRatius);
                    connector.SetLength(magnitude - circleRatius * 2f);

                    var availableElement = treeElements[connector.linkDest];
                    var unavailableElement = treeElements[connector.linkSource];

                    // If one end is installed and the other still locked, the locked one is
                    // opened. States change while this loop runs, so connectors handled later see
                    // the upgrades that earlier ones opened.
                    if (availableElement.state == ElementState.installed && unavailableElement.state == ElementState.unavailable) {
                        if (unavailableElement.upgrade.CheckReady()) {
                            unavailableElement.state = ElementState.ready;
                        }
                        else {
                            unavailableElement.state = ElementState.available;
                        }

                        connector.SetConnectorColor(color_link_available);
                    }

                    if (availableElement.state == ElementState.unavailable && unavailableElement.state == ElementState.installed) {
                        if (availableElement.upgrade.CheckReady()) {
                            availableElement.state = ElementState.ready;
                        }
                        else {
                            availableElement.state = ElementState.available;
                        }
                        connector.SetConnectorColor(color_link_available);
                    }

                    // Later checks overwrite the color: gray if either end is locked, green if
                    // both are installed, blue if both are open. An installed end next to an open
                    // one matches none of these and keeps any color set above.
                    if (availableElement.state == ElementState.unavailable || unavailableElement.state == ElementState.unavailable)
                        connector.SetConnectorColor(color_link_unavailable);

                    if (availableElement.state == ElementState.installed && unavailableElement.state == ElementState.installed)
                        connector.SetConnectorColor(color_link_installed);

                    if (availableElement.state == ElementState.available || availableElement.state == ElementState.ready) {
                        if (unavailableElement.state == ElementState.available || unavailableElement.state == ElementState.ready)
                            connector.SetConnectorColor(color_link_available);
                    }
                }

                // The connector's anchor sits at the trimmed start and is turned toward the
                // destination; e.g. a delta of (0, 100) gives 90 degrees.
                connector.left = new Unit(sourcePosition.x);
                connector.top = new Unit(sourcePosition.y);

                float angle = Mathf.Atan2(normlaized.y, normlaized.x);
                connector.rotationAngle = angle * Mathf.Rad2Deg;
            }

            Element middleElement = new TexturedRect()
                .SetSprite(atlas["slot.middle"])
                .AppendTo(iconsHolder);

            // Centers the middle slot sprite on middlePosition; its size value is scaled by screen
            // height, and half of that in pixels is subtracted.
            middleElement.left = new Unit(holderWidth - middleElement.width.value * screenHeight * 0.5f);
            middleElement.top = new Unit(holderHalfHeight - middleElement.height.value * screenHeight * 0.5f);

            // Maps how far the drag has gone past a bound to how far the layer actually moves,
            // giving the resistance felt when overscrolling.
            scrollMarginCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0.2795609:0:0.674729:0.674729;298.202:99.64097:0.04715107:0.04715107");
            tunigTool = parent;
        }

        /// <summary>
        /// Set while a finger drives scrolling or while the snap-back runs, so a second finger, or
        /// a new touch during the snap, is ignored.
        /// </summary>
        bool scrollLocked = false;
        void OnHolderFingerDown (Element sender, Event evnt) {
            FingerTouchState touchState = evnt.touchState;
            if (scrollLocked)
                return;

            scrollLocked = true;

            // Dragging right lowers the scroll offset. Inside the range the layer follows exactly;
            // beyond it only the curve of the overshoot is applied, e.g. 50 px past scrollMax.x
            // shows scrollMax.x plus the curve's value at 50.
            touchState.onUpdate += (FingerTouchState f) => {
                virtualScrolling -= f.deltaPosition;

                if (virtualScrolling.x < scrollMin.x) {
                    iconsHolder.scrollX = scrollMin.x - scrollMarginCurve.Evaluate(scrollMin.x - virtualScrolling.x);
                }
                else if (virtualScrolling.x > scrollMax.x) {
                    iconsHolder.scrollX = scrollMax.x + scrollMarginCurve.Evaluate(virtualScrolling.x - scrollMax.x);
                }
                else {
                    iconsHolder.scrollX = virtualScrolling.x;
                }

                if (virtualScrolling.y < scrollMin.y) {
                    iconsHolder.scrollY = scrollMin.y - scrollMarginCurve.Evaluate(scrollMin.y - virtualScrolling.y);
                }
                else if (virtualScrolling.y > scrollMax.y) {
                    iconsHolder.scrollY = scrollMax.y + scrollMarginCurve.Evaluate(virtualScrolling.y - scrollMax.y);
                }
                else {
                    iconsHolder.scrollY = virtualScrolling.y;
                }
            };
            // On release an overshoot is clamped back into the range and animated there over 0.18
            // s; the lock is released when the animation ends, or at once if no snap is needed.
            touchState.onEnded += (FingerTouchState f) => {
                bool animate = false;
                if (virtualScrolling.x < scrollMin.x) {
                    virtualScrolling.x = scrollMin.x;
                    animate = true;
                }
                if (virtualScrolling.x > scrollMax.x) {
                    virtualScrolling.x = scrollMax.x;
                    animate = true;
                }
                if (virtualScrolling.y < scrollMin.y) {
                    virtualScrolling.y = scrollMin.y;
                    animate = true;
                }
                if (virtualScrolling.y > scrollMax.y) {
                    virtualScrolling.y = scrollMax.y;
                    animate = true;
                }

                if (animate) {
                    iconsHolder.Animate(0.18f, () => {
                        scrollLocked = false;
                    }, new Scrolling(virtualScrolling));
                }
                else {
                    scrollLocked = false;
                }
            };
        }

        /// <summary>
        /// The upgrade id indexes treeElements, and ids with no element are ignored. Each connector
        /// touching the upgrade is recolored and a locked neighbor is opened. Afterwards every
        /// ready element is checked again and drops to available if CheckReady now fails.
        /// </summary>
        public void UpgradeInstalled (int upgrade) {
            Debug.Log("Installed! " + upgrade);
            if (treeElements[upgrade] == null)
                return;

            treeElements[upgrade].state = ElementState.installed;

            for (int i = 0; i < connectors.Count; i++) {
                var connector = connectors[i];
                
                bool target = false;
                TreeElement other = null;

                if (connector.linkSource == upgrade) {
                    target = true;
                    other = treeElements[connector.linkDest];
                }
                else if (connector.linkDest == upgrade) {
                    target = true;
                    other = treeElements[connector.linkSource];
                }


                if (target) {
                    // A neighbor with no element, such as the center at slot 0, turns the link
                    // green.
                    if (other == null) {
                        connector.SetConnectorColor(color_link_installed);
                        continue;
                    }
                    else if (other.state == ElementState.unavailable) {
                        if (other.upgrade.CheckReady()) {
                            other.state = ElementState.ready;
                        }
                        else {
                            other.state = ElementState.available;
                        }
                        connector.SetConnectorColor(color_link_available);
                    }
                    else if (other.state == ElementState.installed) {
                        connector.SetConnectorColor(color_link_installed);
                    }
                    else {
                        continue;
                    }
                }
            }

            for (int i = 0; i < treeElements.Length; i++) {
                var element = treeElements[i];
                if (element != null && element.state == ElementState.ready && !element.upgrade.CheckReady()) {
                    element.state = ElementState.available;
                }
            }
        }

        /// <summary>
        /// Order-independent key for a pair: e.g. (5, 3) and (3, 5) both give (3 &lt;&lt; 8) | 5 =
        /// 773. Keys stay distinct while the larger id is below 256.
        /// </summary>
        int GetHash (int id1, int id2) {
            if (id2 < id1) {
                int temp = id1;
                id1 = id2;
                id2 = temp;
            }
            return (id1 << 8) | id2;
        }

        /// <summary>
        /// Removing through TreeElement also clears the shared selection if it pointed at one of
        /// these icons.
        /// </summary>
        public override void Remove () {
            for (int i = 0; i < treeElements.Length; i++) {
                var element = treeElements[i];
                if (element != null)
                    element.Remove();
            }
            base.Remove();
        }
    }

    public class IconBorderRing : MeshRendererElement {
        /// <summary>
        /// Template built by the first instance; every instance gets its own copy, and the radii
        /// come from the screen height at that first build.
        /// </summary>
        static Mesh sMesh;

        public IconBorderRing () {
            if (sMesh == null)
                InitValues();

            var meshRenderer = this.cashedObject.meshRenderer;
            meshRenderer.sharedMaterial = material = Element.GetMaterial(Element.shaderNormal);

            // Object.Instantiate copies the template, so changes to this instance's mesh leave the
            // shared one untouched.
            this.cashedObject.ChangeMesh(UnityEngine.Object.Instantiate(sMesh), false);
            RenderMode_Reset();

            material.SetTexture("_MainTex", Atlas.Get("tuning")["slot.ring.tick"].texture);
            center = new Unit(0f);
            middle = new Unit(0f);
        }

        /// <summary>
        /// Builds a flat ring of 30 quads between radii of 0.071 and 0.079 screen heights, e.g.
        /// 76.68 and 85.32 px at 1080 high. Each quad spans from the previous angle to the current
        /// one, starting at angle 0, and maps the whole tick sprite, so the tick repeats 30 times
        /// around the ring.
        /// </summary>
        void InitValues () {
            int segments = 30;
            Vector3[] vertices = new Vector3[segments * 4];
            Vector3[] normals = new Vector3[segments * 4];
            Vector2[] uvs = new Vector2[segments * 4];
            int[] triangles = new int[segments * 6];
            float prevSin = 0f;
            float prevCos = 1f;
            float outerRadius = UnityEngine.Screen.height * 0.158f / 2f;
            float innerRadius = UnityEngine.Screen.height * 0.142f / 2f;
            StyleRect uv = Atlas.Get("tuning")["slot.ring.tick"].uv;
            for (int i = 1; i <= segments; i++) {
                float angle = (float)i / (float)segments * 6.28318548f;
                float sin = Mathf.Sin(angle);
                float cos = Mathf.Cos(angle);
                int vertexIndex = (i - 1) * 4;
                vertices[vertexIndex] = new Vector3(prevCos * innerRadius, prevSin * innerRadius, 0f);
                vertices[vertexIndex + 1] = new Vector3(prevCos * outerRadius, prevSin * outerRadius, 0f);
                vertices[vertexIndex + 2] = new Vector3(cos * innerRadius, sin * innerRadius, 0f);
                vertices[vertexIndex + 3] = new Vector3(cos * outerRadius, sin * outerRadius, 0f);
                uvs[vertexIndex] = new Vector2(uv.left, uv.top);
                uvs[vertexIndex + 1] = new Vector2(uv.right, uv.top);
                uvs[vertexIndex + 2] = new Vector2(uv.left, uv.bottom);
                uvs[vertexIndex + 3] = new Vector2(uv.right, uv.bottom);
                // Two triangles per quad: inner-previous, outer-current, inner-current and
                // inner-previous, outer-previous, outer-current.
                int triangleIndex = (i - 1) * 6;
                triangles[triangleIndex] = vertexIndex;
                triangles[triangleIndex + 1] = vertexIndex + 3;
                triangles[triangleIndex + 2] = vertexIndex + 2;
                triangles[triangleIndex + 3] = vertexIndex;
                triangles[triangleIndex + 4] = vertexIndex + 1;
                triangles[triangleIndex + 5] = vertexIndex + 3;
                prevSin = sin;
                prevCos = cos;
            }
            // The mesh of the first instance's own object becomes the template; the constructor
            // then gives that object a copy in its place.
            sMesh = this.cashedObject.mesh;
            sMesh.vertices = vertices;
            sMesh.triangles = triangles;
            sMesh.uv = uvs;
            sMesh.normals = normals;
        }
    }
}
