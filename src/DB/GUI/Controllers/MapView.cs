/*
 * Shows the city map one region at a time. Activity icons for the region sit in a full-screen
 * overlay and are placed by projecting each activity's map position through the map camera. A
 * horizontal drag scrolls the camera and fades the icons, then either springs back or commits to a
 * neighbouring region. Update advances a small routine state machine that drives these animations,
 * and a new drag is accepted only while it is idle. The page switcher follows opened regions
 * through the region-opened event, which Remove unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTra.UI;
using LanteTra.UI.Misc.SpriteAnimation;
using LanteTra.UI.Animations;
// using DB.Player; (no such namespace in this version)
// using LanteTra.Extension; (no such namespace in this version)
using UnityEngine;
namespace DB.GUI.Controllers
{
    public class MapView : LanteTra.UI.GUI
    {

        enum Routine
        {
            idle, drag, slideCanseled, interpolation
        }

        /// <summary>
        /// Selects which animation Update advances; DragStart starts a drag only when this is idle.
        /// </summary>
        Routine currentRoutine;
        /// <summary>
        /// Seconds since the current routine began. Each routine resets it on entry, and Update
        /// adds frame time in every state.
        /// </summary>
        float routineProgress;

        private DB.GUI.TopBar.TopBar topBar;
        public static MapView current;


        public static Atlas viewAtlas;
        private Element iconHolder;
        public List<CityMap.ActivitiIcon> currentIconList;

        private GUI.Cameras.CityMap cameraController;
        DB.Environments.MapViewNew mapEnvironment;
        private PageSwitcher regionSwitcher;

        /// <summary>
        /// Highest region id a swipe may reach, one less than the count of opened regions: with 3
        /// opened, ids 0 to 2 are reachable.
        /// </summary>
        private int maxRegionId;

        /// <summary>
        /// Set only by ShowRegion(int) and at the end of an interpolation. ShowRegion(Region)
        /// leaves it alone, and while it is null drags are ignored.
        /// </summary>
        private Activty.Region currentReigon;
        private Activty.Region targetReigon;


        /// <summary>
        /// Last drag offset, in the range -1 to 1. The spring-back scales from it, and 0 means the
        /// release needs no animation.
        /// </summary>
        private float lastOffset;

        public MapView(DB.Environments.MapViewNew environment)
            : base(environment)
        {
            current = this;
            mapEnvironment = environment;
            topBar = new TopBar.TopBar(environment, false);


            iconHolder = new TexturedRect()
                .Style("width:100%;height:100%;z-index:5;color:#000a;")
                .SetAttribute("allow_swipe")
                .AppendToRoot();


            // Icons of the shown region, kept so they can be repositioned, faded and removed
            // together.
            currentIconList = new List<CityMap.ActivitiIcon>(10);



            cameraController = environment.mapViewCamera;

            iconHolder.OnFingerDrag(DragStart);


            // regionsOpened is a count, giving one switcher page per opened region. The switcher
            // stays hidden while fewer than two are open.
            int maxRegion = Activty.Region.regionsOpened;
            regionSwitcher = new PageSwitcher(maxRegion).Style("center:0.0px;bottom:0.075sh;z-index:15;")
                .AppendToRoot() as PageSwitcher;

            if (maxRegion < 2) regionSwitcher.Hide();

            maxRegionId = maxRegion - 1;
            DB.Events.Manager.onRegionOpened += RegionOpened;
        }

        /// <summary>
        /// The event's regionId is used as a count: a value of 3 gives the switcher three pages and
        /// sets maxRegionId to 2. The switcher is shown only from 2 upward.
        /// </summary>
        private void RegionOpened(DB.Events.Region_Opened evnt)
        {
            if (evnt.regionId > 1)
            {
                regionSwitcher.Show();
                regionSwitcher.SetPageCount(evnt.regionId);
            }
            maxRegionId = evnt.regionId - 1;
        }

        public void ShowRegion(int index)
        {
            // Once the view is removed, further calls do nothing.
            if (removed) return;

            currentReigon = Activty.Region.Get(index);
            ShowRegion(currentReigon);
        }


        public void ShowRegion(Activty.Region region)
        {
            Activty.Region.currentRegion = region.id;

            // Ids below 4 get random, boss, ladder and optional event icons. Any other id gets one
            // under-construction placeholder at a fixed map position.
            if (region.id < 4)
            {
                // New icons are added to whatever currentIconList already holds;
                // PrepareTointerpolation clears it before calling here.
                foreach (Activty.Activity_Random act in region.randomActivityList)
                {
                    CityMap.ActivitiIcon icon = new CityMap.RandomActivityIcon(region, act).AppendTo(iconHolder) as CityMap.ActivitiIcon;
                    currentIconList.Add(icon);
                }

                Activty.Activity_Boss boss = region.bossActivity;
                CityMap.BossActivityIcon bossIcon = new CityMap.BossActivityIcon(region, boss).AppendTo(iconHolder) as CityMap.BossActivityIcon;
                currentIconList.Add(bossIcon);


                Activty.Activity_Ladder ladder = region.ladderActivity;
                CityMap.LadderActivityIcon ladderIcon = new CityMap.LadderActivityIcon(region, ladder).AppendTo(iconHolder) as CityMap.LadderActivityIcon;
                currentIconList.Add(ladderIcon);

                Activty.Events.EventActivity eventActivity = region.eventActivity;
                // A region whose definition has no events has no event icon.
                if (eventActivity != null)
                {
                    CityMap.EventActivityIcon eventIcon = new CityMap.EventActivityIcon(region, eventActivity).AppendTo(iconHolder) as CityMap.EventActivityIcon;
                    currentIconList.Add(eventIcon);
                }
            }

            else
            {
                // A bare Activity whose only role is to carry the placeholder's map position.
                Activty.Activity vezhaActivity = new Activty.Activity() { mapPosition = new UnityEngine.Vector3(-146.7f, 26.6f) };
                var underConstruction = new CityMap.UnderConstruction(vezhaActivity).AppendTo(iconHolder) as CityMap.UnderConstruction;
                currentIconList.Add(underConstruction);

            }



            // Positions use the camera's state at this moment. During a transition Update
            // repositions the icons as the camera moves.
            UpdateIconPosition();
            DB.Events.Manager.Map_RegionPrepareToShow(region);
            regionSwitcher.SwitchPage(region.id);

        }

        public void ClearIcons()
        {
            foreach (CityMap.ActivitiIcon icon in currentIconList)
            {
                icon.Remove();
            }
            currentIconList.Clear();
        }

        public void AddIcon(CityMap.ActivitiIcon icon)
        {
            iconHolder.Append(icon);
            currentIconList.Add(icon);
        }

        /// <summary>
        /// Projects each activity's map position (x, y) onto the ground plane as world point (x, 0,
        /// y), then shifts the icon by its anchor offset. Example: with pixelHeight 1080, width
        /// value 0.1 and offset.x 0.5, the shift is 0.1 × 1080 × 0.5 = 54 px, so left is the screen
        /// x minus 54. The bottom shift uses 1 − offset.y of the height.
        /// </summary>
        private void UpdateIconPosition()
        {
            UnityEngine.Camera camera = cameraController.camera.unityCamera;
            float scale = camera.pixelHeight;


            foreach (CityMap.ActivitiIcon icon in currentIconList)
            {
                UnityEngine.Vector2 worldPos = icon.activity.mapPosition;
                UnityEngine.Vector2 offset = icon.iconPerspectiveSenterOffset;
                UnityEngine.Vector3 sreenPos = camera.WorldToScreenPoint(new UnityEngine.Vector3(worldPos.x, 0, worldPos.y));

                UnityEngine.Vector2 relativeOffset = new UnityEngine.Vector2(icon.width.value * scale * offset.x, icon.height.value * scale * (1 - offset.y));

                icon.left = new Unit(sreenPos.x - relativeOffset.x);
                icon.bottom = new Unit(sreenPos.y - relativeOffset.y);

                UnityEngine.Vector3 newWorldPos = camera.ScreenToWorldPoint(sreenPos);

                if (icon is CityMap.UnderConstruction)
                {

                }
            }
        }

        /// <summary> slide event </summary>
        public void DragStart(Element sender, LanteTra.UI.Event evnt)
        {
            // Drags are ignored until a region has been made current, and while any animation
            // runs.
            if (currentReigon == null)
                return;

            if (currentRoutine != Routine.idle)
                return;

            FingerTouchState touch = evnt.touchState;
            // Set when the swipe commits, so the rest of this touch's updates and its end do
            // nothing.
            bool touchRemoved = false;

            touch.onUpdate += (t) =>
            {
                if (touchRemoved)
                    return;

                // The offset is normalised so that 1/15 of the screen width reaches ±1. On a
                // screen 1080 wide, a 72 px drag gives 15 × 72 / 1080 = 1 and commits.
                float relativeOffset = 15f * (t.dragOffset.x / LanteTra.UI.GUI.screenWidth);

                // A rightward drag in region 0, or a leftward one at the last reachable region,
                // stays at zero and moves nothing.
                if (currentReigon.id == 0 && relativeOffset > 0)
                {
                    lastOffset = 0;
                    return;
                }

                if (currentReigon.id >= maxRegionId && relativeOffset < 0)
                {
                    lastOffset = 0;
                    return;
                }

                // A rightward drag (positive) goes to the previous built region; a leftward one
                // goes to the next.
                if (relativeOffset >= 1)
                {
                    relativeOffset = 1;

                    targetReigon = NextBuiltRegion(currentReigon.id, -1);
                    touchRemoved = true;
                    PrepareTointerpolation();
                }

                else if (relativeOffset <= -1)
                {
                    relativeOffset = -1;

                    targetReigon = NextBuiltRegion(currentReigon.id, 1);
                    touchRemoved = true;

                    PrepareTointerpolation();

                }

                // Still runs on the committing update, so the camera scroll is set to ±1 and the
                // newly built icons are faded by it.
                lastOffset = relativeOffset;

                SetSwipeFade(relativeOffset);
            };

            touch.onEnded += (t) =>
                {
                    if(touchRemoved)
                        return;

                    // A release with no offset returns to idle at once. Any other release starts
                    // the 0.3 s spring-back in Update.
                    if (lastOffset == 0)
                    {
                        currentRoutine = Routine.idle;
                        SetSwipeFade(0);
                        return;
                    }
                    routineProgress = 0;
                    currentRoutine = Routine.slideCanseled;
                };
        }

        /// <summary>
        /// The next region that is built, stepping from that id (this version builds regions 0
        /// and 3: a swipe from region A reaches region D).
        /// </summary>
        static Activty.Region NextBuiltRegion(int id, int step)
        {
            // Steps at least once and keeps stepping past ids where Get returns null, stopping at
            // id 0 or below. From 0 with step 1 it checks ids 1, 2 and 3 and returns region 3 if
            // ids 1 and 2 are null. From 3 with step -1 it passes 2 and 1 and returns Get(0).
            do
                id += step;
            while (id > 0 && Activty.Region.Get(id) == null);
            return Activty.Region.Get(id);
        }

        /// <summary>
        /// The switch happens at once: the routine becomes interpolation, both regions are made
        /// visible, old icons are cleared, bundles are swapped and target icons are built.
        /// currentReigon stays the old region until Update finishes the move.
        /// </summary>
        private void PrepareTointerpolation()
        {
            routineProgress = 0;
            currentRoutine = Routine.interpolation;

            // Visibility is a bitmask of region ids: regions 0 and 3 give 1 | 8 = 9.
            mapEnvironment.map.SetRegionVisibility(1 << currentReigon.id | 1 << targetReigon.id);
            ClearIcons();

            // Bundle names use the region id, matching the load below and the unload in Remove.
            LanteTra.BundleManager.UnloadBundle("boss_r_" + currentReigon.id);

            LanteTra.BundleManager.LoadBundle("textures/gui/bmp_boss_region_" + targetReigon.id, "boss_r_" + targetReigon.id,
                 (bundle) =>
                {

                },
            false);
            ShowRegion(targetReigon);
        }

        /// <summary>
        /// Drag, spring-back and commit all call this. It sets the camera scroll, repositions the
        /// icons, then sets alpha from the offset's magnitude, so drags to either side fade the
        /// icons equally.
        /// </summary>
        private void SetSwipeFade(float offset)
        {
            cameraController.scrollOffset = offset;
            cameraController.Update();
            UpdateIconPosition();



            if (offset < 0)
                offset = -offset;

            foreach (CityMap.ActivitiIcon icon in currentIconList)
            {
                icon.SetIconAlpha(LanteTra.Math.Interpolation.HermiteCubicSimple(1, 0, 1 - offset));
            }
        }

        public override void Update()
        {
            routineProgress += UnityEngine.Time.deltaTime;
            switch (currentRoutine)
            {
                case Routine.slideCanseled:
                    // Spring-back over 0.3 s. lastOffset is scaled by a Hermite curve evaluated at
                    // 1 − progress, and the end sets the offset to exactly 0 and returns to idle.
                    float progress = routineProgress / 0.30f;
                    if (progress >= 1)
                    {
                        currentRoutine = Routine.idle;
                        SetSwipeFade(0);
                    }

                    else
                    {
                        float offset = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 2, 1 - progress);
                        SetSwipeFade(lastOffset * offset);
                    }
                    break;

                case Routine.interpolation:
                    // The camera move to the target takes 0.75 s.
                    progress = routineProgress / 0.75f;
                    if (progress >= 1)
                    {
                        // On completion the target becomes current, the camera snaps to its anchor
                        // with interpolation 0, only that region stays visible, and the icons
                        // return to full alpha.
                        currentReigon = targetReigon;
                        currentRoutine = Routine.idle;
                        cameraController.SetAncher(currentReigon.id);
                        // The interpolation heads for the next anchor: past regions not built here
                        // (region A to D) the camera takes its own region's anchor, and the icons
                        // their places under it.
                        cameraController.interpolation = 0;
                        cameraController.Update();
                        UpdateIconPosition();

                        mapEnvironment.map.SetRegionVisibility(1 << currentReigon.id);
                        foreach (CityMap.ActivitiIcon icon in currentIconList)
                        {
                            icon.SetIconAlpha(1);
                        }
                    }

                    else
                    {
                        cameraController.interpolation = LanteTra.Math.Interpolation.HermiteCubicSimple(2, 0, progress);
                        cameraController.Update();


                        // Icons stay hidden for the first 80 % and fade in over the last 20 %: at
                        // progress 0.9 the alpha is (0.9 − 0.8) / 0.2 = 0.5. Icon positions are
                        // recomputed only once the alpha is positive.
                        float iconAlpha = ((progress - 0.8f) / 0.2f);
                        if (iconAlpha > 0)
                        {
                            foreach (CityMap.ActivitiIcon icon in currentIconList)
                            {
                                icon.SetIconAlpha(iconAlpha);
                            }

                            UpdateIconPosition();
                        }
                    }
                    break;
            }
            base.Update();
        }

        public override void Remove()
        {
            // Unsubscribing keeps the static event from holding on to this view. The boss bundle
            // unloaded is the one for the region that is current at removal.
            base.Remove();
            DB.Events.Manager.onRegionOpened -= RegionOpened;
            if (currentReigon != null) LanteTra.BundleManager.UnloadBundle("boss_r_" + currentReigon.id);
        }
    }
}
