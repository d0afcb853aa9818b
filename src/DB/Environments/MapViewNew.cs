using System;
using DB.Activty;
using LanteTra;
using LanteTra.UI;

namespace DB.Environments
{
    /// <summary>
    /// The city map, pushed over the garage by the race button: the map scene, its camera over the
    /// regions and the MapView GUI with the current region's activity icons. Back pops it and
    /// returns to the garage.
    /// </summary>
    public class MapViewNew : LanteTra.Environment
    {
        /// <summary>
        /// The map's sprite atlas, shared by the activity icons and race windows while a map exists.
        /// </summary>
        public static Atlas mapAtlas
        {
            get;
            set;
        }

        /// <summary>
        /// The map's big textures (race window pictures), loaded with the map.
        /// </summary>
        public static BundleDescriptor textureAsset
        {
            get;
            private set;
        }

        public readonly DB.GUI.Cameras.CityMap mapViewCamera;
        readonly DB.GUI.Controllers.MapView mapGUI;
        CityMapScene _map;
        bool regionShown;

        public MapViewNew()
        {
            mapAtlas = Atlas.LockTemporary("texture/gui/atlas/cityMap/", "cityMap");

            mapViewCamera = new DB.GUI.Cameras.CityMap();
            cameraController = mapViewCamera;

            _map = new CityMapScene(null);
            gui = mapGUI = new DB.GUI.Controllers.MapView(this);

            PushEscapeAction(() =>
            {
                LanteTra.Environment.PopEnvironment();
                return true;
            });
        }

        public CityMapScene map
        {
            get { return _map; }
        }

        public override void Activation()
        {
            base.Activation();
            // Back from a race (or another screen) the region's icons stand as they were (an icon
            // may animate what the race changed); its prepare event is raised for this showing, so
            // a quest added during the race takes them, and the scene stands ready as when opened.
            if (regionShown)
            {
                DB.Events.Manager.Map_RegionPrepareToShow(Region.Get(Region.currentRegion));
                SceneReady();
                return;
            }

            BundleManager.LoadBundle("textures/gui/bmp_map", "map_textures", (bundle) =>
            {
                textureAsset = bundle;
            }, false);
            // The small reward and booster icons of the race windows' cards (SmallCard, BoosterSlot).
            BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small", null, false);
            BundleManager.LoadBundle("location/loc_map", "cityMap", (bundle) =>
            {
                if (removed)
                    return;
                SetScene(bundle);
                _map = new CityMapScene(sceneGO);
                SceneReady();
            }, false);
        }

        /// <summary>
        /// Shows the region the player looked at last, once the scene is there.
        /// </summary>
        public override void SceneReady()
        {
            if (!regionShown)
            {
                regionShown = true;
                int region = Region.currentRegion;
                if (Region.Get(region) == null)
                    region = 0;
                // The boss icons' pictures; MapView swaps this bundle when the region changes and
                // unloads it when it is removed.
                BundleManager.LoadBundle("textures/gui/bmp_boss_region_" + region, "boss_r_" + region, null, false);
                mapViewCamera.SetAncher(Math.Min(region, 3));
                // The icons below are placed under the camera's pose, so it takes the anchor first.
                mapViewCamera.Update();
                _map.SetRegionVisibility(1 << region);
                mapGUI.ShowRegion(region);
            }
            base.SceneReady();
        }

        public override void Remove()
        {
            base.Remove();
            Atlas.UnlockTemporary("cityMap");
            if (BundleManager.BundleExists("map_textures"))
                BundleManager.UnloadBundle("map_textures");
            if (BundleManager.BundleExists("icon_small"))
                BundleManager.UnloadBundle("icon_small");
            textureAsset = null;
        }
    }
}
