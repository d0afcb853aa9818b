/*
 * Shows one popup window describing a resource and, when the resource has an opened recipe, lets
 * the player craft it. ShowResource reuses the live window held in the static current or builds a
 * new one, then points its arrow. SetResource fills the container with recipe slots, a shop button
 * or an unlock hint, and keeps a breadcrumb trail of HeaderNavigation tabs, one per level visited.
 * Tapping a recipe slot goes one level deeper and tapping a tab goes back. Crafting spends
 * materials and silver, then Update runs a three-phase icon animation during which navigation is
 * ignored. Remove unbinds the handlers the constructor added.
 */
namespace DB.GUI.Garage.Tuning {

    using DB.Events;
    using DB.Progress;
    using LanteTra;
    using LanteTra.Math;
    using LanteTra.UI;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using GUI = LanteTra.UI.GUI;
    using Font = LanteTra.UI.Font;
    using Event = LanteTra.UI.Event;
    using Rect = LanteTra.UI.Rect;
    using Environment = LanteTra.Environment;

    public class ResourceDescripter : TileTextureRect {
        /// <summary>
        /// Orange button shown for resources without materials; its tap action opens the resources
        /// section of the premium shop.
        /// </summary>
        public class BuyButton : ButtonShared {
            public BuyButton(Action tapAction) : base(Localization.GetString("tuning.resources.toShop"), tapAction, ButtonShared.TextureSprite.roundBig_Orange) {
                label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).Style("top:0.0185sh;");
                Style("width:0.50sh;height:0.11sh;");
            }
        }

        /// <summary>
        /// Seconds spent in the current animation phase; reset to zero whenever a phase starts.
        /// </summary>
        private float routineProgress;
        private Routine currentRoutine;
        /// <summary>
        /// The live window that ShowResource reuses; Remove clears it.
        /// </summary>
        private static ResourceDescripter current;
        private Border border;
        private Border glow;
        private TexturedRect blot;
        private TexturedRect icon;
        private TexturedRect arrow;
        private TexturedRect header;

        private Label countLabel;

        /// <summary>
        /// Raised from the constructor before the first SetResource, so listeners receive the
        /// window while its content is still empty.
        /// </summary>
        public static event Action<ResourceDescripter> onWindowOpened;
        public event Action onClosed;
        public event Action<ResourceID> onReseourceSelected;

        /// <summary>
        /// True from the constructor until the escape action runs or Remove pops it; this prevents
        /// a second PopEscapeAction.
        /// </summary>
        private bool escapeEventBinded;
        private Element documentRoot;
        private Element container;
        /// <summary>
        /// Breadcrumb tabs indexed by level: entry i is the tab for depth i.
        /// </summary>
        private List<HeaderNavigation> navigation;
        private int currentDeep;
        private HeaderNavigation lastTitle;
        private ResourceID _resID;
        /// <summary>
        /// createArrow is the arrow to the left of the recipe slots; arrowOffset holds its resting
        /// left position while the craft animation moves it.
        /// </summary>
        private Element createArrow;
        private float arrowOffset;

        public ResourceDescripter(ResourceID resID) {
            Atlas shared = Atlas.Get("shared");
            Atlas tuning = Atlas.Get("tuning");

            AtlasSprite sprite = shared["window.background"];
            SetTexture(sprite.texture, sprite.uv, new Vector2(0.75f, 0.0842f) * Screen.height, Vector2.zero)
                .Style("bottom:0.19sh;width:1.12sh;center:-0.07sh;height:0.435sh;z-index:50;")
                .AppendToRoot();

            border = (new Border(new Unit(2.0f))).Style("width:100%;height:100%;z-index:50;").IgnoreEvents(true).AppendTo(this) as Border;
            // Glow drawn outside the window edges and below the background (z-index -10); it and
            // the border ignore events.
            glow = (new Border(new Unit(0.23f, SUnit.screenHeight))).SetSprite(shared["notification.glow"], new Unit(25)).Style("width:100%;height:100%;pixel-correction:-0.14#sh;z-index:-10;").IgnoreEvents(true).SetOuter(true).AppendTo(this) as Border;
            border.color = new Color(0.388f, 0.733f, 0.870f);

            blot = (new TexturedRect()).SetSprite(tuning["resource.blot"]).Style("top:0.085sh;left:0.02sh;color:#c470ac;").AppendTo(this) as TexturedRect;
            icon = (new TexturedRect()).Style("center:0.03sh;middle:0px;width:0.27sh;height:0.27sh;").AppendTo(blot) as TexturedRect;

            // Pointer arrow hanging below the window (top:100%); SetArrowOffset moves it
            // horizontally.
            arrow = (new TexturedRect()).SetSprite(tuning["resource.arrow"]).Style("top:100%;pixel-correction:-2,0,2,0;z-index:70;").IgnoreEvents(true).SetOuter(true).AppendTo(this) as TexturedRect;

            countLabel = (new Label(new Unit(0.053f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)).SDF_Effect_Stroke(Color.black, 0.5f, 0.4f).Style("width:0.32sh;height:0.06sh;left:0.04sh;top:0.005sh;z-index:20;bottom:0.02sh;").AppendTo(this) as Label;

            new StretchVertical(new Unit(6.0f)).SetSprite(tuning["resource.splitter"], new Unit(6.0f)).Style("left:0.3815sh;height:0.3184sh;top:0.095sh;").AppendTo(this);

            header = (new TexturedRect()).Style("color:#000;width:100%;height:0.0802sh;z-index:10;").AppendTo(this) as TexturedRect;
            TexturedRect headerFiled = (new TexturedRect()).Style("width:100%;height:2px;z-index:20;bottom:0px;").AppendTo(header) as TexturedRect;
            headerFiled.color = new Color(0.388f, 0.733f, 0.870f);


            navigation = new List<HeaderNavigation>(10);

            // All resource-specific content goes here; SetResource empties it on each call.
            container = (new Rect()).Style("width:0.705sh;height:0.33sh;left:0.4sh;top:0.09sh;z-index:10;").SetName("container").AppendTo(this);

            //binding escape event
            escapeEventBinded = true;
            // Escape closes the window. The flag is cleared first so Remove does not also call
            // PopEscapeAction on this path.
            Environment.current.PushEscapeAction(() => {
                escapeEventBinded = false;
                Remove();
                return true;
            });
            documentRoot = GUI.active.rootNode;
            // Any press on the document closes the window (see RootFingerDown); presses on the
            // window itself are stopped in ThisFingerDown.
            documentRoot.OnFingerDown(RootFingerDown);
            this.OnFingerDown(ThisFingerDown);


            if (onWindowOpened != null) {
                onWindowOpened(this);
            }

            // Fills the content at depth 0, which creates the first tab; the count subscription is
            // removed in Remove.
            SetResource(resID);
            Manager.onResource_CountChanged += OnResourceCountChanged;
        }

        private void OnResourceCountChanged(Resource_CountChanging changing) {
            // Calls that arrive before the label exists are skipped; only changes to the shown
            // resource refresh the count text.
            if (countLabel == null) {
                return;
            }

            if (changing.resource != _resID) {
                return;
            }

            countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(_resID).count), false);
        }

        /// <summary>
        /// If a window exists and is not removed, it is reused. While a craft animation runs, the
        /// whole call is ignored, arrow included. Otherwise a new window becomes current.
        /// </summary>
        public static void ShowResource(ResourceID resID, float arrowOffset) {
            if (current != null && !current.removed) {
                //resource window already exists
                if (current.currentRoutine != Routine.idle) {
                    return; 
                }

                // Depth 0 resets the trail to a single renamed tab and drops all deeper tabs.
                current.SetResource(resID);
            } else {
                current = new ResourceDescripter(resID);
            }

            //compensation
            float scrWidth = GUI.screenWidth * 0.5f;
            // Converts the screen x in arrowOffset into a position relative to the window. For
            // example, on 1920x1080 startX = 960 - 659.61 = 300.39, so an arrowOffset of 500 gives
            // 500 - 300.39 + 24.84 = 224.45.
            float startX = scrWidth - 0.61075f * GUI.screenHeight;
            current.SetArrowOffset(arrowOffset - startX + (0.023f * GUI.screenHeight));
        }


        private void ThisFingerDown(Element sender, Event evnt) {
            // Keeps presses inside the window from reaching RootFingerDown on the document root.
            evnt.StopPropagation();
        }

        private void RootFingerDown(Element sender, Event evnt) {
            // find a resource element
            for (Element ctrl = evnt.sourceElement; ctrl != null; ctrl = ctrl.parentNode) {
                if (ctrl is ResourceSlot) {
                    return;
                }
            }

            Remove();
        }

        private void UpdateHeader() {

        }

        private void SetArrowOffset(float offset) {
            arrow.left = new Unit(offset);
        }

        /// <summary>
        /// Shows resID at trail level deep and is ignored while a craft animation runs. It either
        /// appends a tab or reuses and renames the tab at deep, then removes every tab past deep.
        /// With tabs A&gt;B&gt;C, SetResource(X, 1) leaves A&gt;X, and tapping tab A leaves only A.
        /// </summary>
        private void SetResource(ResourceID resID, int deep = 0) {
            if (currentRoutine != Routine.idle) {
                return;
            }

            currentDeep = deep;
            _resID = resID;

            if (lastTitle != null) {
                lastTitle.Deselect();
            }

            // Slot taps pass deep + 1, which after the trimming of the previous call equals Count,
            // so they append. Tab taps and ShowResource pass a level that already exists.
            if (navigation.Count == deep) {
                //add hier
                HeaderNavigation title = new HeaderNavigation(this, resID, deep).AppendTo(header) as HeaderNavigation;
                // Earlier tabs get a higher z-index (70, 65, 60, ...), so where neighbours overlap
                // the earlier tab is drawn over the later one.
                title.zIndex = 70 - deep * 5;
                navigation.Add(title);

                // The closure captures this call's deep. Tapping the current level does nothing;
                // tapping an earlier level returns to it and trims the trail.
                title.onTap += (s, e) => {
                    if (deep != currentDeep) {
                        Helpers.PlayClickSound(SoundActionID.tap_common);
                        SetResource(title.resID, title.deep);
                    }
                };
                lastTitle = title;

            } else {
                // A reused tab is renamed and re-selected. A new tab needs no Select because its
                // constructor already sets the active sprite.
                HeaderNavigation setuped = navigation[deep];
                setuped.SetResource(resID);
                lastTitle = setuped;
                lastTitle.Select();
            }

            // Drops every tab deeper than the new level, working from the end so the indexes stay
            // valid.
            for (int index = navigation.Count - 1; index >= deep + 1; index--) {
                HeaderNavigation remore = navigation[index];
                remore.Remove();
                navigation.RemoveAt(index);
            }

            //recalc
            float left = 0.0f;
            for (int index = 0; index < navigation.Count; index++) {
                HeaderNavigation nav = navigation[index];
                nav.left = new Unit(left);
                left += nav.buttonWidth;
            }
            countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(resID).count), false);

            // The big icon loads asynchronously. The callback bails if the window was removed in
            // the meantime, and keeps the previous icon when the bundle lacks the texture.
            BundleManager.GetBundle("icon_big", (bundle) => {
                if (removed) {
                    return;
                }

                var texture = bundle.GetObjectOrNull<Texture>("res_" + ((int)resID));
                if (texture != null) {
                    icon.SetTexture(texture);
                }
            });

            Resource resource = Resource.GetResource(resID);

            // Clears old content before one of three layouts: no materials (base resource with
            // shop button), opened recipe (craft UI), or locked recipe (hint about how it opens).
            container.Empty();

            if (resource.materials == null) {
                new Label(new Unit(0.048f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.bottom)
                    .SetText(Localization.GetString("resource.gui.base"))
                    .Style("width:100%;height:0.14sh;color:#bbb;")
                    .AppendTo(container);

                new BuyButton(() => {
                    PremiumShop.Shop.OpenShop(PremiumShop.ShopPartition.resources);
                }).Style("bottom:0.00sh;center:0px;width:0.6sh;").AppendTo(container);

            } else {
                bool opened = resource.opened;
                if (opened) {
                    Atlas atlasTuning = Atlas.Get("tuning");

                    int resCount = resource.materials.Length;
                    float screenHeight = GUI.screenHeight;

                    // Layout in screen heights: slots sit 0.166 apart and are 0.1053 wide, centred
                    // in the 0.705-wide container, then shifted 0.035 right. For 3 materials the
                    // row is 0.4373 wide, offsetLeft is 0.16885, and the slots start at 0.16885,
                    // 0.33485 and 0.50085.
                    float sloatToSlot = 0.166f * screenHeight;
                    float allRsourecesWitdh = sloatToSlot * (resCount - 1) + 0.1053f * screenHeight;
                    float offsetLeft = (0.705f * screenHeight - allRsourecesWitdh) * 0.5f;
                    offsetLeft += 0.035f * screenHeight;

                    for (int i = 0; i < resCount; i++) {
                        // mat is declared inside the loop, so each slot's tap closure captures its
                        // own material.
                        ResourceNeed mat = resource.materials[i];
                                                     
                        // Tapping a slot opens that material one level deeper in the trail.
                        ResourceSlot res = new ResourceSlot((ResourceSlot slot) => {
                            Helpers.PlayClickSound(SoundActionID.tap_common);
                            SetResource(mat.resource, deep + 1);
                        }).AppendTo(container) as ResourceSlot;
                        res.top = new Unit(0.075f, SUnit.screenHeight);
                        res.SetResource(mat).Show().left = new Unit(offsetLeft + i * sloatToSlot);

                        if (i > 0) {
                            // A plus sign sits 0.04 heights left of every slot after the first.
                            new TexturedRect().SetSprite(atlasTuning["resource.plus"]).Style("top:0.115sh;").AppendTo(container).left = new Unit(offsetLeft + i * sloatToSlot - screenHeight * 0.04f);
                        }
                    }


                    createArrow = new TexturedRect().SetSprite(atlasTuning["resource.create_arrow"]).Style("top:0.105sh;").AppendTo(container);
                    // Places the arrow left of the first slot, for example 0.084425 - 0.03468 =
                    // 0.049745 heights for 3 materials; PrepareAnimation later stores this as the
                    // rest position.
                    createArrow.left = new Unit(offsetLeft * 0.5f - 0.03468f * screenHeight);

                    // Craft action. It needs enough silver, otherwise it shows a popup for the
                    // shortfall. Every material must also pass Resource.CheckResource, otherwise
                    // it returns with nothing changed. It then adds one unit, decrements each
                    // material, deducts the price and starts animation phase 1.
                    CreateButton createButton = new CreateButton(() => {
                        if (resource.price > PlayerState.silver) {
                            new Popup.NeedMoreSilver(resource.price - PlayerState.silver);
                            return;
                        }

                        // resource and resCount are captured from this SetResource call, so the
                        // button keeps acting on the resource it was built for.
                        int count = resCount;
                        for (int i = 0; i < count; i++) {
                            ResourceNeed need = resource.materials[i];
                            if (!Resource.CheckResource(need)) {
                                return;
                            }
                        }

                        string sound = "shared.craft";
                        float paramVolume = UnityEngine.Random.Range(0.8f, 0.9f);
                        float random_PitchScale = UnityEngine.Random.Range(0.95f, 1.05f);
                        SoundManager.PlayIntarface(sound, paramVolume, false, 0, random_PitchScale);

                        //Execute craft
                        resource.AddCount(1, ResourceSource.craft);
                        for (int i = 0; i < count; i++) {
                            ResourceNeed need = resource.materials[i];
                            Resource.Decrement(need);
                        }

                        PlayerState.AddSilver(-resource.price, CurrencyStream.out_resource_craft);

                        // PrepareAnimation runs before phase 1 starts because Update animates from
                        // the arrow rest position and the perspective mode it sets up.
                        PrepareAnimation();
                        currentRoutine = Routine.createPhase_1;
                        routineProgress = 0.0f;
                    }, resource.price)
                        .Style("bottom:0.01sh;center:0.04sh;")
                        .SetName("createButton")
                        .AppendTo(container) as CreateButton;

                    new Label(new Unit(0.045f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
                        .SetText(Localization.GetString("tuning.resources.create.info"))
                        .Style("width:0.5263sh;height:0.09sh;left:0.125sh;color:#aaa;")
                        .AppendTo(container);
                } else {
                    // regionFilter picks an entry from this array by index (0 to 4) as the
                    // argument of the hint text.
                    string[] mask = { string.Empty, "A", "B", "C", "D" };

                    // Each known open event picks its own hint key inside the shared base text;
                    // any other value gets a generic hint.
                    switch (resource.condition.openEvent) {
                        case OpenEvent.ladderRace:
                            new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle)
                                .SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.ladder", mask[resource.condition.regionFilter])))
                                .Style("width:100%;height:0.26sh;color:#bbb;")
                                .AppendTo(container);
                            break;

                        case OpenEvent.randomRace:
                            new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle)
                                .SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.random", mask[resource.condition.regionFilter])))
                                .Style("width:100%;height:0.26sh;color:#bbb;")
                                .AppendTo(container);
                            break;

                        case OpenEvent.bossRace:
                            new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle)
                                .SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.boss", mask[resource.condition.regionFilter])))
                                .Style("width:100%;height:0.26sh;color:#bbb;")
                                .AppendTo(container);
                            break;

                        case OpenEvent.quest:
                            new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle)
                                .SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.quest", mask[resource.condition.regionFilter])))
                                .Style("width:100%;height:0.26sh;color:#bbb;")
                                .AppendTo(container);
                            break;

                        default:
                            new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle)
                                .SetText(Localization.GetString("resource.gui.recipe.defailt"))
                                .Style("width:100%;height:0.26sh;color:#bbb;")
                                .AppendTo(container);
                            break;


                    }

                }
            }

            // Raised after the content is rebuilt, for every accepted call, including tab and slot
            // navigation.
            if (onReseourceSelected != null) {
                onReseourceSelected(resID);
            }
        }

        /// <summary>
        /// Switches the icon to perspective mode with an overlay tint that starts transparent, and
        /// records the arrow's current left for Update to animate from.
        /// </summary>
        private void PrepareAnimation() {
            icon.PrepareToPerspective();
            icon.Render_Tint(RMode_TintColor.overlay).color = new Color(1f, 1f, 1f, 0f);

            arrowOffset = createArrow.left.value;
        }

        /// <summary>
        /// Undoes PrepareAnimation: returns to a multiply tint with opaque white, which leaves the
        /// icon's own colours unchanged.
        /// </summary>
        private void RemoveCreateAnimation() {
            icon.RemoveParspective();
            icon.Render_Tint(RMode_TintColor.multiplay).color = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Craft animation with 0.15 s per phase. Phase 1 drives the last perspective parameter
        /// from 1 to 1.1, fades a yellowish overlay to 0.3 alpha and slides the arrow 0.05 heights
        /// left. Phase 2 holds. Phase 3 reverses these and returns to idle. routineProgress also
        /// grows while idle, but each phase resets it at its start.
        /// </summary>
        public override void Update() {
            base.Update();
            routineProgress += Time.deltaTime;
            switch (currentRoutine) {
                case Routine.createPhase_1: {
                        float t = routineProgress / 0.15f;
                        if (t >= 1.0f) {
                            t = 1.0f;
                            currentRoutine = Routine.createPhase_2;
                            routineProgress = 0.0f;
                            // The count text refreshes at the end of phase 1, after the button has
                            // already added the crafted unit.
                            countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(_resID).count), false);
                        }
                        t = Interpolation.HermiteCubicSimple(0, 0f, t);

                        icon.SetPerspectiveRotation(new PerspectiveParams(icon.v2Position + icon.v2Size * 0.5f, Vector2.zero, 0.0f, 1.0f + t * 0.1f));
                        icon.color = new Color(1.0f, 1.0f, 0.7f, t * 0.3f);

                        createArrow.left = new Unit(arrowOffset - t * 0.05f * LanteTra.UI.GUI.screenHeight);
                    }
                    break;

                case Routine.createPhase_2: {
                        float t = routineProgress / 0.15f;
                        if (t >= 1.0f) {
                            currentRoutine = Routine.createPhase_3;
                            routineProgress = 0.0f;
                        }
                    }
                    break;

                case Routine.createPhase_3: {
                        float t = routineProgress / 0.15f;
                        if (t >= 1.0f) {
                            t = 1.0f;
                            // On the last frame the overlay is not faded further;
                            // RemoveCreateAnimation replaces the tint instead.
                            currentRoutine = Routine.idle;
                            routineProgress = 0.0f;

                            RemoveCreateAnimation();
                        } else {
                            icon.color = new Color(1.0f, 1.0f, 0.7f, (1f - t) * 0.3f);
                        }
                        t = Interpolation.HermiteCubicSimple(0, 0f, t);

                        icon.SetPerspectiveRotation(new PerspectiveParams(icon.v2Position + icon.v2Size * 0.5f, Vector2.zero, 0.0f, 1.1f - t * 0.1f));

                        createArrow.left = new Unit(arrowOffset - (1f - t) * 0.05f * LanteTra.UI.GUI.screenHeight);
                    }
                    break;
            }
        }

        /// <summary>
        /// Undoes what the constructor bound: the count subscription, the escape action (only if
        /// still bound), the static current and the root press handler. It then raises onClosed.
        /// </summary>
        public override void Remove() {
            base.Remove();

            Manager.onResource_CountChanged -= OnResourceCountChanged;

            if (escapeEventBinded) {
                Environment.current.PopEscapeAction();
                escapeEventBinded = false;
            }

            if (current != null) {
                current = null;
            }

            documentRoot.OnFingerDown_Remove(RootFingerDown);

            if (onClosed != null) {
                onClosed();
            }
        }


        /// <summary>
        /// SetResource and ShowResource proceed only in idle; the three create phases block them.
        /// </summary>
        private enum Routine {
            idle,
            createPhase_1,
            createPhase_2,
            createPhase_3
        }
    }
}
