/*
 * Builds the screen that lists five immovables. It has a full-screen background texture, an icon
 * layer with one button per entry of Immovable.list, and a right-hand menu for the chosen entry.
 * Activation selects the first button, and SetImmovable swaps the menu so at most one sits in the
 * icon layer. The atlas is locked when the screen is built and unloaded last in Remove.
 */
using System.Collections.Generic;
using System.Linq;
using LanteTra.UI;
using LanteTra.UI.Misc.SpriteAnimation;
using LanteTra.UI.Animations;
// using DB.Player; (no such namespace in this version)
// using LanteTra.Extension; (no such namespace in this version)
using DB.Immovables.Missions;

namespace DB.GUI.Controllers
{
    public class ImmovableGUI:LanteTra.UI.GUI
    {
        private DB.Environments.Immovable mapEnvironment; 

        private DB.GUI.TopBar.TopBar topBar;
        private Element iconHolder;
        private DB.GUI.Immovables.RightMenu rightMenu;

        /// <summary>
        /// Static and reassigned by every constructor call; Remove unloads whichever atlas the
        /// field holds at that moment.
        /// </summary>
        public static Atlas atlas;
        DB.GUI.Immovables.Botton[] icons;




        public ImmovableGUI(DB.Environments.Immovable environment)
            : base(environment)
        {
            mapEnvironment = environment;
            topBar = new TopBar.TopBar(environment, false);

            new TexturedRect()
                .SetTexture(UnityEngine.Resources.Load("mapBack") as UnityEngine.Texture2D)
                .Style("width:100%;height:100%;z-index:0;")
                .AppendToRoot();
            iconHolder = new Rect().Style("width:100%;height:100%;z-index:1;").AppendToRoot();

            atlas = Atlas.LockTemporary("texture/gui/atlas/immovable/","immovable");
            // Both coordinates are fractions of screen height, not of width. The x of 0.87 places
            // a button 0.87 screen heights from the left.
            UnityEngine.Vector2[] positions = new UnityEngine.Vector2[5]
            {
                new UnityEngine.Vector2(0.18f,0.26f),
                new UnityEngine.Vector2(0.753f,0.18f),
                new UnityEngine.Vector2(0.48f,0.48f),
                new UnityEngine.Vector2(0.20f,0.70f),
                new UnityEngine.Vector2(0.87f,0.66f)
            };

            icons = new Immovables.Botton[5];
            for (int i = 0; i < 5; i++)
            {
                // Needs at least five entries in Immovable.list; button i shows entry i at
                // position i.
                DB.Immovables.Immovable immo = DB.Immovables.Immovable.list[i];
                var botton = new Immovables.Botton(immo);
                botton.AppendTo(iconHolder);

                UnityEngine.Vector2 pos = positions[i];
                botton.left = new Unit(pos.x, SUnit.screenHeight);
                botton.top = new Unit(pos.y, SUnit.screenHeight);

                icons[i] = botton;
            }

        }


        public override void Activation()
        {
            base.Activation();
            // Runs on every activation, not only the first. icons is filled in the constructor, so
            // it is set by this point.
            icons[0].Select();
        }

        public void SetImmovable(DB.Immovables.Immovable immovable)
        {
            // The previous menu is removed first, so the icon layer never holds two menus.
            if (rightMenu != null)
                rightMenu.Remove();

            // The immovable builds its own menu, which goes into the icon layer at z-index 1 above
            // the background.
            rightMenu = immovable.ShowMenu();
            rightMenu.AppendTo(iconHolder);
        }

        public override void Remove()
        {
            if(rightMenu!=null)
            {
                rightMenu.Remove();
                rightMenu = null;
            }
            base.Remove();
            // The atlas is unloaded only after the menu and the base elements are gone.
            atlas.Unload();
        }
    }

}
