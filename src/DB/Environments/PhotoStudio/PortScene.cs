/*
 * Sets up the docks photo scene with one car area whose origin is (0, 20) on the ground plane,
 * with half-extents 6 by 10 and a camera height cap of 7; the load and remove hooks only call the
 * base.
 */
using DB.Tools;
using LanteTra;
using LanteTra.Tools.Unity;
using System.Collections.Generic;
using UnityEngine;
namespace DB.Environments.PhotoStudio
{
    public class PortScene : SceneStudio
    {
        public PortScene(StudioEnvironment environment):base("maps/map_docks", environment)
        {
            SetAreasList(
                new SceneArea(new Vector2(0, 20), new Vector2(6, 10),7)
            );
        }

        protected override void SceneLoaded(BundleDescriptor bundle)
        {
            base.SceneLoaded(bundle);
            
        }

        public override void Remove()
        {
            base.Remove();

        }
    }
}
