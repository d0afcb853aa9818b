/*
 * Orbit camera controller that keeps a tilt angle and a distance, and places the camera each
 * Update looking just above the origin.
 */
using DB.GUI;
using DB.GUI.ChangeCarDialog;
using DB.GUI.Windows;
using DB.Physic.Car;
using LanteTra;
using LanteTra.Preferences;
using LanteTra.UI;
using UnityEngine;


namespace DB.Environments.PhotoStudio
{
    public class SimpleAR: CameraController
	{
		float angle;
		float zoom;

		public SimpleAR()
		{
			BaseInits();
		}
		
		void BaseInits()
		{	
			angle = 45;
			zoom = 6;
		}
		
		public void ChangeAngle(float delta)
        {
            angle += delta;

            // Tilt stays between 3 and 85 degrees.
            if(angle < 3)
                angle = 3;
            if(angle > 85)
                angle = 85;
            
        }

        public void ChangeZoom(float delta)
        {
            // Zoom is multiplicative and kept between 3 and 10 units.
            zoom *= delta;

            if(zoom < 3)
                zoom = 3;
            if(zoom > 10)
                zoom = 10;
        }

        public override void Update()
        {
            base.Update();
            
            Vector3 initPosition = Vector3.back * zoom;
            Quaternion r = Quaternion.Euler(angle,0,0);

            // At angle 45 and zoom 6, the camera sits at about (0, 4.24, -4.24).
            Vector3 cameraPosition = r * initPosition;

            _camera.position = cameraPosition;
            // Faces from the camera toward the point (0, 0.5, 0).
            _camera.rotation = Quaternion.LookRotation(-cameraPosition + new Vector3(0,0.5f,0));
        }

    }
}
