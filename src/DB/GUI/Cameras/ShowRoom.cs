/*
 * Fixed showroom camera that uses a narrower field of view and a slightly shifted pose on screens
 * wider than 1.58:1, so 16:9 (about 1.78) gets 50 degrees and 4:3 (about 1.33) gets 60.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class ShowRoom : CameraController
    {
        float aspect;

        public ShowRoom()
        {
            // Read once here, so a later resolution change does not switch the branch taken in
            // Update.
            aspect = CameraGUI.width / CameraGUI.height;
            if (aspect > 1.58f) {
                this._fov = 50f;
            } else {
                this._fov = 60f;
            }
        }

        public override void Update()
        {
            base.Update();
            if (aspect > 1.58f)
            {
                camera.position = new Vector3(-1.978f, 1.053f, -4.007f);
                camera.rotation = Quaternion.Euler(6f, 25f, 0f);
            }
            else
            {
                camera.position = new Vector3(-1.9f, 1.053f, -4.007f);
                camera.rotation = Quaternion.Euler(6f, 26f, 0f);
            }
            camera.focusDistance = 4f;
        }
    }
}
