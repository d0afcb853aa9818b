/*
 * Base for race maps: Create picks the subclass by MapID, the map loads its scene bundle and hands
 * it to the race environment, and subclasses override the per-frame updates, lane positions,
 * heating places and start animations. LoadScene needs SetEnvironment to have run first, because
 * the load callback passes the bundle to environment and reads its sceneGO before MapAssetPrepare
 * and MapAssetReady run.
 */
using DB.GUI;
using LanteTra;
using LanteTra.JSON;
using System;
using UnityEngine;

namespace DB.Race
{

    public abstract class Map
    {
        public readonly MapID mapID;

        protected Race race;

        protected Environments.Race environment;
        protected string assetName;

        protected GameObject sceneGO;

        public Vector3 lightAnchor;
        protected MapLightsData mapLightData;

        public Map(MapID id)
        {
            mapID = id;
        }

        public virtual void SetRace(Race race)
        {
            this.race = race;
        }


        public void SetEnvironment(Environments.Race environment)
        {
            this.environment = environment;
        }

        public void LoadScene()
        {
            // assetName is set by the subclass constructor; the bundle is stored under the
            // "currentMap" key, and SceneLoaded runs once it has loaded.
            BundleManager.LoadBundle("maps/" + assetName, "currentMap", SceneLoaded, false);
        }

        /// <summary>
        /// The order matters: environment.sceneGO is read only after SetScene, subclass preparation
        /// (Docks uses sceneGO) runs next, and MapAssetReady is signalled last.
        /// </summary>
        void SceneLoaded(BundleDescriptor bundle)
        {
            environment.SetScene(bundle);
            sceneGO = environment.sceneGO;
            MapAssetPrepare(bundle);
            environment.MapAssetReady();
        }

        public virtual void MapAssetPrepare(BundleDescriptor bundle)
        { }


        public virtual void Update(float dT)
        {
            
            // mapLightData stays null unless a subclass assigns it; the lights are driven only by
            // the z coordinate of lightAnchor.
            if (mapLightData != null)
            {
                mapLightData.UpdateLights(lightAnchor.z);
            }
        }

        public virtual void Remove()
        {

        }

        public virtual void DidableAmbient()
        {
        }


        public virtual void SetSlowmotion(float speed)
        {
        }


        /// <summary>
        /// Default lane layout: position.z is the distance along the track and forward is +z; index
        /// 0 sits at x = 2.3, index 1 at x = -2.3, and any other index is not given an x offset.
        /// </summary>
        public virtual PathPoint GetPathPoint(int index, float distance)
        {
            PathPoint p = new PathPoint();
            p.forward = Vector3.forward;
            p.position.z = distance;
            switch (index)
            {
                case 0: p.position.x = 2.3f; break;
                case 1: p.position.x = -2.3f; break;
            }
            return p;
        }


        public virtual AnimationSet GetStartAnimation()
        {
            throw new Exception("map have not start animation");
        }


        public virtual PathPoint GetHeatingPlace(int index)
        {
            return default(PathPoint);
        }



        /// <summary>
        /// An unknown id throws, and the message includes both the enum name and its numeric value.
        /// </summary>
        public static Map Create(MapID id)
        {
            switch (id)
            {
                case MapID.region_1_Docks: return new Maps.Region_1.Docks();
                case MapID.region_1_DragStrip: return new Maps.Region_1.DragStrip();
                case MapID.region_1_Illegal: return new Maps.Region_1.Illegal();
                case MapID.region_2_MountinRoad: return new DB.Race.Maps.Region_2.MountinRoad();
            }
            throw new Exception("Карта отсутсвует " + id + "#" + (int)id);
        }
    }
}
