/*
 * Provides a full-screen base toolkit for photo studios. It creates a touch TransformController
 * inside itself, a hidden capture button and a stack menu attached to the GUI root. The
 * controller's translate, rotate and scale events go to virtual hooks that do nothing here, so
 * subclasses decide what gestures mean.
 */
using System.Collections.Generic;
using DB.GUI;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.Environments.PhotoStudio
{
    public class StudioToolkit : Rect
    {
        public readonly Studio studio;
        protected StackMenu bottomMenu;
        

        public StudioToolkit(Studio studio)
        {
            this.studio = studio;
            BaseInit();
            CreateComponent();
            
        }

        /// <summary>
        /// Returns true when the menu stack is empty, meaning escape was not consumed here.
        /// Otherwise it pops a tab and returns false.
        /// </summary>
        internal bool EscapeAction()
        {
            if (bottomMenu.stackSize == 0)
                return true;

            bottomMenu.TryPopTab();
            return false;
        }

        private void BaseInit()
        {
            Style("width:100%;height:100%;").AppendToRoot();
        }

        public TransformController transformController { get; private set; }
        protected PhotoCaptureButton capturePhotoButton { get; private set; }

        /// <summary>
        /// The controller is created as a child of this full-screen rect, so it receives touches
        /// across the whole screen. The capture button stays hidden until a subclass shows it.
        /// </summary>
        private void CreateComponent()
        {
            transformController = new TransformController(this);
            transformController.onTranslate += Transform_Translate;
            transformController.onRotate += Transform_Rotate;
            transformController.onScale += Transform_Scale;

            capturePhotoButton = new PhotoCaptureButton(studio);
            capturePhotoButton.Hide();

            bottomMenu = new StackMenu(this);
            bottomMenu.AppendToRoot();
        }

        protected virtual void Transform_Rotate(float rotation)
        {
            
        }

        protected virtual void Transform_Scale(float scale)
        {
            
        }

        protected virtual void Transform_Translate(Vector3 translate)
        {
            
        }

        /// <summary>
        /// The bottom menu and the capture button are attached to the root, not to this element,
        /// so they are removed explicitly.
        /// </summary>
        public override void Remove()
        {
            bottomMenu.Remove();
            capturePhotoButton.Remove();
            base.Remove();
        }
    }
}
