/*
 * Shows a panel for one resource: its icon, owned count and, depending on the resource, a shop
 * link, unlock conditions with an optional blueprint purchase, or a crafting recipe. ShowResource
 * reuses the window held in a static field while it is not removed. Tapping a material slot drills
 * into that material and adds a header crumb; tapping an earlier crumb rebuilds that level and
 * drops deeper ones. Crafting spends materials and silver, then Update plays a three-phase icon
 * animation, and the resource cannot change until it ends.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Progress;
using System;
using DB.Events;
using DB.GUI.PremiumShop;
using Shared.Data;
using DB;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI.Font;
using LanteTra.Math;

namespace DB.GUI.Garage.Tuning {

    public enum LabelType
    {
        full,
        small,
        medium
    }

    public class ResourceWindow : TileTextureRect
    {

        public static event Action<ResourceWindow> onWindowOpened;

        public event Action onClosed;

        public event Action<ResourceID> onReseourceSelected;

        /// <summary>
        /// States run idle, createPhase_1, createPhase_2, createPhase_3, then back to idle. Any
        /// state other than idle makes SetResource and ShowResource ignore requests.
        /// </summary>
        enum Routine
        {
            idle,
            createPhase_1,
            createPhase_2,
            createPhase_3
        }

        /// <summary>
        /// Seconds spent in the current phase. Update adds deltaTime every frame, and it is reset
        /// to zero on each phase change.
        /// </summary>
        float routineProgress;
        Routine currentRoutine;

        static ResourceWindow current;

        Border border, glow;
        TexturedRect blot, icon, arrow, header;

        Label countLabel;
        /// <summary>
        /// True while this window's escape action is still on the environment's stack, so Remove
        /// pops it at most once.
        /// </summary>
        bool escapeEventBinded;

        Element documentRoot ,container;

        public ResourceWindow(ResourceID resID)
        {
            Atlas shared = Atlas.Get("shared");
            Atlas tuning = Atlas.Get("tuning");
            

            var bg = shared["window.background"];
            // The bottom offset adds 0.85 of the safe area's bottom inset, in screen-height
            // fractions, on top of 0.19.
            SetTexture(bg.texture, bg.uv, new Vector2(0.75f, 75f / 890f) * Screen.height, Vector2.zero).Style("width:1.25sh;center:-0.00sh;height:0.435sh;z-index:50;").Bottom(new ScreenHeight(0.19f + LanteTra.UI.GUI.safeAreaOffsets_byHeight.bottom * 0.85f)).AppendToRoot();

            border = new Border(2f).Style("width:100%;height:100%;z-index:50;").IgnoreEvents(true).AppendTo(this) as Border;
            glow = new Border(0.23f).SetSprite(shared["notification.glow"], link: 25f).Style("width:100%;height:100%;pixel-correction:-0.14#sh;z-index:-10;").IgnoreEvents(true).SetOuter(true).AppendTo(this) as Border;
            border.color = new Color(99f / 255f, 187f / 255f, 222f / 255f);
            blot = new TexturedRect().SetSprite(tuning["resource.blot"], SpriteSetMode.textureAndSize).Style("top:0.085sh;left:0.02sh;color:#c470ac;").AppendTo(this) as TexturedRect;
            icon = new TexturedRect().Style("center:0.03sh;middle:0px;width:0.27sh;height:0.27sh;").AppendTo(blot) as TexturedRect;
            arrow = new TexturedRect().SetSprite(tuning["resource.arrow"], SpriteSetMode.textureAndSize).Style("top:100%;pixel-correction:-2,0,2,0;z-index:70;").IgnoreEvents(true).SetOuter(true).AppendTo(this) as TexturedRect;


            countLabel = new Label(0.053f, TextAlign.center, TextVAlign.top).SDF_Effect_Stroke(Color.black, 0.5f, 0.4f).Style("width:0.32sh;height:0.06sh;left:0.04sh;top:0.005sh;z-index:20;bottom:0.02sh;").AppendTo(this) as Label;
            var spliter = new StretchVertical(6f).SetSprite(tuning["resource.splitter"], 6f).Style("left:0.3815sh;height:0.3184sh;top:0.095sh;").AppendTo(this);

            header = new TexturedRect().Style("color:#000;width:100%;height:0.0802sh;z-index:10;").AppendTo(this) as TexturedRect;
            var headerBorder = new TexturedRect().Style("width:100%;height:2px;z-index:20;bottom:0px;").AppendTo(header) as TexturedRect;
            headerBorder.color = new Color(99f / 255f, 187f / 255f, 222f / 255f);

            navigation = new List<HeaderNavigation>(10);

            container = new LanteTra.UI.Rect().Style("width:0.835sh;height:0.33sh;left:0.4sh;top:0.09sh;z-index:10;").SetName("container").AppendTo(this);
            
            

            escapeEventBinded = true;
            LanteTra.Environment.current.PushEscapeAction(() =>
            {
                // The flag is cleared before Remove, so Remove does not also call PopEscapeAction
                // for this entry.
                escapeEventBinded = false;
                Remove();
                

                return true;
            });
            
            

            documentRoot = LanteTra.UI.GUI.active.rootNode;
            // Any finger down on the GUI root can close the window. ThisFingerDown stops
            // propagation, so touches inside the window do not reach this handler.
            documentRoot.OnFingerDown(RootFingerDown);
            OnFingerDown(ThisFingerDown);


            // Fires before SetResource, so handlers get the window before its content is built.
            if (onWindowOpened != null)
                onWindowOpened(this);

            // Runs inside the constructor, so the first onReseourceSelected call happens before
            // any outside code can subscribe to this instance's event.
            SetResource(resID);
            Manager.onResource_CountChanged += OnResourceCountChanged;
        }


        /// <summary>
        /// arrowOffset is a screen-space x position. The window is either reused or created, and
        /// the arrow is then moved to point at that position.
        /// </summary>
        public static void ShowResource(ResourceID resID, float arrowOffset)
        {
            if (current != null && !current.removed)
            {
                // A running craft animation blocks the switch, and the arrow is left where it was.
                if (current.currentRoutine != Routine.idle)
                    return;


                current.SetResource(resID);
            }
            else
                current = new ResourceWindow(resID);


            float screenCenter = LanteTra.UI.GUI.screenWidth * 0.5f;
            float windowCenter = screenCenter - 0.61075f * LanteTra.UI.GUI.screenHeight;
            // Converts the screen x to the arrow's left inside the window. At 1920x1080 the window
            // reference is 960 - 659.6 = 300.4, so an arrowOffset of 500 gives 500 - 300.4 + 24.8
            // = 224.4.
            current.SetArrowOffset(arrowOffset - windowCenter + 0.023f * LanteTra.UI.GUI.screenHeight);
        }


        /// <summary>
        /// Refreshes the owned-count label only for the resource on display. Changes after removal,
        /// and changes to other resources, are ignored.
        /// </summary>
        void OnResourceCountChanged(Resource_CountChanging changing)
        {
            if (removed)
                return;

            if (countLabel == null)
                return;

            if (changing.resource != this._resID)
                return;
            

            countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(this._resID).count));
        }

        void ThisFingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            evnt.StopPropagation();
        }
        
        /// <summary>
        /// Walks up the parents from the touched element. A touch inside any ResourceSlot keeps the
        /// window open; any other touch outside the window closes it.
        /// </summary>
        void RootFingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            for (Element item = evnt.sourceElement; item != null; item = item.parentNode)
                    if (item is ResourceSlot)
                        return;

            Remove();
        }

        void UpdateHeader()
        {

        }

        void SetArrowOffset(float offset)
        {
            arrow.left = offset;
        }

        /// <summary>
        /// Saves createArrow's current left as the rest position for the slide in Update.
        /// createArrow only exists once craft content is built, which is the only place this is
        /// called.
        /// </summary>
        void PrepareAnimation()
        {
            icon.PrepareToPerspective();
            icon.Render_Tint(RMode_TintColor.overlay).color = new Color(1f, 1f, 1f, 0f);
            arrowOffset = createArrow.left.value;
        }

        void RemoveCreateAnimation()
        {
            icon.RemoveParspective();
            icon.Render_Tint(RMode_TintColor.multiplay).color = new Color(1f, 1f, 1f, 1f);
        }

        float arrowOffset;

        /// <summary>
        /// Drives the craft animation. Phase 1 (0.15 s) scales the icon up to 1.1, fades in a
        /// yellow tint up to alpha 0.3 and slides the create arrow left by up to 0.05 of screen
        /// height. Phase 2 holds for 0.15 s, and phase 3 (0.15 s) reverses phase 1.
        /// </summary>
        public override void Update()
        {
            base.Update();



            routineProgress += Time.deltaTime;

            switch (currentRoutine)
            {
                case Routine.createPhase_1:

                    float createPhase_1_progress = routineProgress / 0.15f;

                    // On the frame phase 1 ends, progress is clamped to 1, so this frame draws the
                    // full pose before phase 2 starts.
                    if (createPhase_1_progress >= 1f)
                    {
                        createPhase_1_progress = 1f;

                        currentRoutine = Routine.createPhase_2;
                        routineProgress = 0f;

                        // The label is refreshed here to show the count after crafting, which was
                        // added when the craft started.
                        countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(this._resID).count));
                    }

                    // The linear progress is passed through HermiteCubicSimple before it drives
                    // scale and the arrow slide. The tint above used the raw value.
                    createPhase_1_progress = Interpolation.HermiteCubicSimple(0f, 0f, createPhase_1_progress);

                    icon.SetPerspectiveRotation(new PerspectiveParams(icon.v2Position + icon.v2Size * 0.5f, Vector2.zero, 0f, 1f + createPhase_1_progress * 0.1f));
                    icon.color = new Color(1f, 1f, 0.7f, createPhase_1_progress * 0.3f);

                    createArrow.left = arrowOffset - createPhase_1_progress * 0.05f * LanteTra.UI.GUI.screenHeight;
                    break;

                case Routine.createPhase_2:



                    float createPhase_2_progress = routineProgress / 0.15f;

                    if (createPhase_2_progress >= 1f)
                    {
                        currentRoutine = Routine.createPhase_3;
                        routineProgress = 0f;
                    }

                    break;

                case Routine.createPhase_3:

                    float createPhase_3_progress = routineProgress / 0.15f;

                    if (createPhase_3_progress >= 1f)
                    {
                        createPhase_3_progress = 1f;

                        currentRoutine = Routine.idle;
                        routineProgress = 0f;

                        // Restores the multiply tint and removes perspective. On this final frame
                        // the tint is not set from progress.
                        RemoveCreateAnimation();
                    }
                    else
                    {
                        icon.color = new Color(1f, 1f, 0.7f, (1f - createPhase_3_progress) * 0.3f);
                    }

                    createPhase_3_progress = Interpolation.HermiteCubicSimple(0f, 0f, createPhase_3_progress);

                    icon.SetPerspectiveRotation(new PerspectiveParams(icon.v2Position + icon.v2Size * 0.5f, Vector2.zero, 0f, 1.1f - createPhase_3_progress * 0.1f));
                    // At progress 1 the arrow returns to arrowOffset, the position saved in
                    // PrepareAnimation.
                    createArrow.left = arrowOffset - (1f - createPhase_3_progress) * 0.05f * LanteTra.UI.GUI.screenHeight;
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes from resource counts, pops the escape action if still bound, clears the
        /// static reference, detaches the root touch handler and then raises onClosed.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            Manager.onResource_CountChanged -= OnResourceCountChanged;

            if (escapeEventBinded)
            {
                LanteTra.Environment.current.PopEscapeAction();
                escapeEventBinded = false;
            }


            if (current != null)
                current = null;

            documentRoot.OnFingerDown_Remove(RootFingerDown);

            if (onClosed != null)
                onClosed();
        }

        ResourceID _resID;

        Element createArrow;

        /// <summary>
        /// Breadcrumb headers, one per depth. After SetResource, navigation.Count equals
        /// currentDeep + 1.
        /// </summary>
        List<HeaderNavigation> navigation;

        int currentDeep;
        HeaderNavigation lastTitle;
       
        
        /// <summary>
        /// Only one level deeper than the current chain (deep == Count) or an existing level can be
        /// given. A deeper value would index past the list.
        /// </summary>
        void SetResource(ResourceID resID, int deep = 0)
        {
            if (currentRoutine != Routine.idle)
                return;

            currentDeep = deep;

            _resID = resID;

            // устанавливаем текущий ресурс
            if (lastTitle != null)
            {
                lastTitle.Deselect();
            }

            // Drilling one level deeper appends a new crumb. Any other allowed depth reuses the
            // crumb already at that index.
            if (navigation.Count == deep)
            {
                HeaderNavigation newTitle = (new HeaderNavigation(this, resID, deep)).AppendTo(header) as HeaderNavigation;

                // Shallower crumbs get a higher z-index: depth 0 is 70 and depth 2 is 60.
                newTitle.zIndex = 70 - deep * 5;
                navigation.Add(newTitle);

                newTitle.onTap += (s, e) =>
                {

                    // The captured deep is compared with currentDeep, so tapping the active crumb
                    // does nothing.
                    if (deep != currentDeep)
                    {
                        Helpers.PlayClickSound(SoundActionID.tap_common);
                        SetResource(newTitle.resID, newTitle.deep);
                    }
                };

                lastTitle = newTitle;
            }
            else
            {
                var aktivTitle = navigation[deep];
                aktivTitle.SetResource(resID);
                lastTitle = aktivTitle;

                lastTitle.Select();
            }



            // удаляем лишние заголовки

            for (int i = navigation.Count - 1; i >= deep + 1; i--)
            {
                // Example: with crumbs at depths 0, 1 and 2, going to depth 0 removes index 2 and
                // then index 1, leaving one crumb.
                var title = navigation[i];
                title.Remove();

                navigation.RemoveAt(i);
            }
            



            // выставляем заголовки по сетке

            float buttonPosition = 0f;

            for (int i = 0; i < navigation.Count; i++)
            {
                var title = navigation[i];
                title.left = buttonPosition;
                // Crumbs sit side by side: each left is the sum of the buttonWidth of the crumbs
                // before it.
                buttonPosition += title.buttonWidth;
            }


            countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(resID).count));
            // The icon loads asynchronously from the icon_big bundle under "res_" plus the numeric
            // ID. The removed check drops results that arrive after the window closes, and a
            // missing texture keeps the previous icon.
            BundleManager.GetBundle("icon_big", (bundle) =>
            {
                if(removed)
                    return;

                var iconTexture = bundle.GetObjectOrNull<Texture>("res_" + (int)resID);

                if (iconTexture != null)
                    icon.SetTexture(iconTexture);
            });


            UpdateContainer(resID, deep);
        }

        ResourceID lastResID;
        int lastDeep;
        /// <summary>
        /// Rebuilds the content area for a resource and remembers resID and deep, so
        /// BlueprintOpened can redraw the same view.
        /// </summary>
        void UpdateContainer(ResourceID resID, int deep)
        {
            lastResID = resID;
            lastDeep = deep;

            Resource resource = Resource.GetResource(resID);

            container.Empty();

            // Resources with no materials list get the base layout. Others show the recipe if
            // opened, or the unlock conditions if not.
            if (resource.materials == null)
            {
                Content_BaseResource(resource);
            }
            else
            {
                var open = resource.opened;

                if (open)
                {
                    Content_AvailableToCraft(deep, resource);
                    
                }
                else
                {
                    NotOppened(resource);
                }
            }


            if (onReseourceSelected != null)
                onReseourceSelected(resID);
            
        }

        void Content_BaseResource(Resource resource)
        {
            // base
            new Label(0.04f, TextAlign.center, TextVAlign.bottom).SetText(Localization.GetString("resource.gui.base")).Style("width:100%;height:0.14sh;color:#bbb;pixel-correct:0,0.01#sh;").AppendTo(container);
            // The buy button only opens the shop's resources section; nothing is bought here.
            new BuyBaseResourceButton(() => 
            {
                Shop.OpenShop(ShopPartition.resources);
            }).Style("bottom:0.00sh;center:0px;width:0.6sh;").AppendTo(container);
        }

        void NotOppened(Resource resource)
        {
            string[] mode =
            {
                        string.Empty,
                        "A",
                        "B",
                        "C",
                        "D"
            };

            var recipeText = new Label(0.04f, TextAlign.center, TextVAlign.middle).Style("width:100%;height:0.14sh;color:#bbb;pixel-correct:0,0.01#sh;").AppendTo(container) as Label;

            // openEvent picks the localization key, and regionFilter indexes mode. A regionFilter
            // outside 0 to 4 throws IndexOutOfRangeException.
            switch (resource.condition.openEvent)
            {
                case OpenEvent.ladderRace:
                    recipeText.SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.ladder", mode[resource.condition.regionFilter])));
                    break;

                case OpenEvent.randomRace:
                    recipeText.SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.random", mode[resource.condition.regionFilter])));
                    break;

                case OpenEvent.bossRace:
                    recipeText.SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.boss", mode[resource.condition.regionFilter])));
                    break;

                case OpenEvent.quest:
                    recipeText.SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.quest", mode[resource.condition.regionFilter])));
                    break;

                default:
                    recipeText.SetText(Localization.GetString("resource.gui.recipe.defailt"));
                    break;
            }


            // The A/B flag decides whether a gold blueprint purchase is offered. Without it, the
            // condition text takes a 0.3 screen-height box.
            if (Progress.MetaData.GameMetaData.abTesting.enableRecieptOpening)
            {
                new OpenBlueprintButton(resource, BlueprintOpened).Style("bottom:0.00sh;center:0px;width:0.6sh;").AppendTo(container);
            }
            else
            {
                recipeText.Height(new ScreenHeight(0.3f));
            }
        }

        /// <summary>
        /// Rebuilds with the saved resource and depth, so the now-opened resource shows its
        /// crafting view.
        /// </summary>
        void BlueprintOpened()
        {
            UpdateContainer(lastResID, lastDeep);
        }

        void Content_AvailableToCraft(int deep, Resource resource)
        {
            Atlas tuning = Atlas.Get("tuning");


            int resCount = resource.materials.Length;

            float screenHeight = LanteTra.UI.GUI.screenHeight;
            float slotStep = 0.166f * screenHeight;


            float complecteStackWidth = slotStep * (resCount - 1) + 0.1053f * screenHeight;
            // The slot row is centred in the 0.835-screen-height container and shifted right by
            // 0.035. At height 1000 with 3 materials, the stack is 166*2 + 105.3 = 437.3 wide and
            // firstOffset is (835 - 437.3)/2 + 35 = 233.85, so slots sit at 233.85, 399.85 and
            // 565.85.
            float firstOffset = (0.835f * screenHeight - complecteStackWidth) * 0.5f + 0.035f * screenHeight;

            for (int i = 0; i < resCount; i++)
            {
                var need = resource.materials[i];
                var resSlot = new ResourceSlot((res) =>
                {
                    Helpers.PlayClickSound(SoundActionID.tap_common);
                    // Tapping a material slot drills into that material one level deeper, adding a
                    // new crumb.
                    this.SetResource(need.resource, deep + 1);
                }).AppendTo(container) as ResourceSlot;
                resSlot.top = new ScreenHeight(0.075f);
                resSlot.SetResource(need).Show().left = firstOffset + i * slotStep;

                if (i > 0)
                {
                    // A plus sign sits 0.04 of screen height left of every slot after the first:
                    // 359.85 and 525.85 in the example above.
                    new TexturedRect().SetSprite(tuning["resource.plus"], SpriteSetMode.textureAndSize).Style("top:0.115sh;").AppendTo(container).left = firstOffset + i * slotStep - screenHeight * 0.04f;
                }
            }



            createArrow = new TexturedRect().SetSprite(tuning["resource.create_arrow"], SpriteSetMode.textureAndSize).Style("top:0.105sh;").AppendTo(container);
            // The arrow's rest position is half of firstOffset minus 0.0578 of screen height:
            // 116.9 - 57.8 = 59.1 in the example.
            createArrow.left = firstOffset / 2f - 0.0394f * screenHeight - 0.0184f * screenHeight;



            CreateResourceButton createButton = new CreateResourceButton(() =>
            {
                // Silver is checked first and a popup shows the shortfall. A failed material check
                // then stops the craft silently, before anything is spent.
                if (resource.price > PlayerState.silver)
                {
                    new Popup.NeedMoreSilver(resource.price - PlayerState.silver);
                    return;
                }

                for (int i = 0; i < resCount; i++)
                {
                    var need = resource.materials[i];

                    if (!Resource.CheckResource(need))
                        return;
                }

                const string sfxName = "shared.craft";
                float pitch = UnityEngine.Random.Range(0.8f, 0.9f);
                float volume = UnityEngine.Random.Range(0.95f, 1.05f);
                SoundManager.PlayIntarface(sfxName, pitch, false, 0, volume);


                // Only after every check passes is one unit added, each material decremented and
                // the silver price deducted.
                resource.AddCount(1, ResourceSource.craft);


                for (int i = 0; i < resCount; i++)
                {
                    var need = resource.materials[i];

                    Resource.Decrement(need);
                }
                PlayerState.AddSilver(-resource.price, CurrencyStream.out_resource_craft);




                // Starting phase 1 locks resource switching until the animation returns to idle.
                PrepareAnimation();

                currentRoutine = Routine.createPhase_1;
                routineProgress = 0f;
            }, resource.price).Style("bottom:0.01sh;center:0.04sh;").SetName("createButton").AppendTo(container) as CreateResourceButton;


            // create info

            new Label(0.045f, TextAlign.center, TextVAlign.top).SetText(Localization.GetString("tuning.resources.create.info")).Style("width:0.5263sh;height:0.09sh;left:0.125sh;color:#aaa;").AppendTo(container);
        }
    }
}
