/*
 * Sets up a garage photo scene with one car area and a flat mirror on the floor. Once the scene
 * bundle is loaded, a mirror plane is created at world height zero and its reflection texture is
 * wired into the material of the floor object. Remove tears down the base studio first and then
 * the mirror.
 */
using DB.Tools;
using LanteTra;
using LanteTra.Tools.Unity;
using System.Collections.Generic;
using UnityEngine;
namespace DB.Environments.PhotoStudio
{
    public class GarageScene : SceneStudio
    {
        FlatMirror flatMirror;

        public GarageScene(StudioEnvironment environment) : base("location/loc_garage", environment)
        {            
            SetAreasList(
                new SceneArea(new Vector2(0.64f, 0), new Vector2(6, 6), 4.5f)
                );
        }

        protected override void SceneLoaded(BundleDescriptor bundle)
        {
            base.SceneLoaded(bundle);

            // The mirror must exist before its first mip level can be bound to the material below.
            flatMirror = new FlatMirror(1, 1);
            flatMirror.SetViewCamera(environment.GetCamera());
            GameObject sceneGo = environment.sceneGO;
            Transform target = sceneGo.transform.Find("Plane001");
            // The shared material is changed, so the new shader and texture apply to every
            // renderer that uses this material.
            Material material = target.GetComponent<Renderer>().sharedMaterial;
            material.shader = Shader.Find("LanteTra/FlatMirror/Flat");
            material.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels[0]);
            flatMirror.SetMirrorPlane(new Plane(Vector3.up, 0)).SetLayerMask(18432);
        }

        public override void Remove()
        {
            base.Remove();

            if (flatMirror != null)
            {
                flatMirror.Remove();
                flatMirror = null;
            }
        }
    }
}
