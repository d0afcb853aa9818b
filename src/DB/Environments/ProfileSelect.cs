using DB.ProfileSelect;
using LanteTra;
using LanteTra.UI;

namespace DB.Environments
{
    /// <summary>
    /// The start screen where the player picks how to sign in: a road rolling under a drifting
    /// camera behind the ProfileSelect GUI. The road moves at velocity (units per second).
    /// </summary>
    public class ProfileSelect : LanteTra.Environment
    {
        const float roadVelocity = 14f;

        SegmentManager segments;

        public ProfileSelect()
        {
            Atlas.LockTemporary("texture/gui/atlas/profileSelect/", "profileSelect");
            velocity = roadVelocity;
            cameraController = new DB.GUI.Cameras.ProfileSelect();
            gui = new DB.GUI.Controllers.ProfileSelect(this);
        }

        /// <summary>
        /// Speed the road segments (and the car's wheels) move at.
        /// </summary>
        public float velocity
        {
            get;
            private set;
        }

        public override void Activation()
        {
            base.Activation();
            if (segments == null)
            {
                BundleManager.LoadBundle("location/road_segments", "roadSegments", null, false);
                segments = new SegmentManager(this);
            }
        }

        public override void Update()
        {
            base.Update();
            if (segments != null)
                segments.Update();
        }

        public override void Remove()
        {
            base.Remove();
            if (segments != null)
            {
                segments.Remove();
                segments = null;
                Segment.Release();
            }
            if (BundleManager.BundleExists("roadSegments"))
                BundleManager.UnloadBundle("roadSegments");
            Atlas.UnlockTemporary("profileSelect");
        }
    }
}
