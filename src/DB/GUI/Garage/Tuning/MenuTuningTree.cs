/*
 * Runs the car tuning screen. The constructor locks two temporary atlases into the static fields
 * and publishes itself through current before building the icon holder, top menu and bottom menu,
 * because those children read the atlases and TopMenu subscribes through current. SelectUpgrade
 * looks up an id on the selected car's prefab and broadcasts the result on onElementSelect.
 * UpgradeInstalled passes an installed id to all three children. Remove tears the children down
 * before the base menu, then releases the atlases and bundles by the names used to load them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra;
using LanteTra.UI;

using DB.Cars;

using Environment = LanteTra.Environment;

namespace DB.GUI.Garage.Tuning
{
	using Progress;
    using DB.GUI.Controllers;

    public class MenuTuningTree : Menu
    {       
		/// <summary>
		/// Static so that ParamSlot, TopMenu and TuningIcon can fetch sprites without a menu
		/// reference; they are assigned in the constructor and unlocked in Remove.
		/// </summary>
		public  static Atlas textureAtlas;
		public  static Atlas iconsAtlas;
		
		public static MenuTuningTree current;

		TopMenu topMenu;

        public event Action<UpgradeDesc>  onElementSelect;
        
        public BottomMenu bottomMenu
        {
            get;
            protected set;
        }
        public IconHolder iconHolder
        {
            get;
            protected set;
        }

        public MenuTuningTree(Environment environment, int partition) : base(environment)
        {
           
            textureAtlas = Atlas.LockTemporary("texture/gui/atlas/tuning/", "tuning");
            iconsAtlas = Atlas.LockTemporary("texture/gui/atlas/tuningIcons/", "tuningIcons");

            current = this;
       
            iconHolder = new IconHolder(this);
          
            topMenu = new TopMenu(this);

            bottomMenu = new BottomMenu(this);

			BundleManager.LoadBundle("textures/gui/bmp_icons_small","icon_small");
			BundleManager.LoadBundle("textures/gui/bmp_icons_big","icon_big");
        }


		public override void Activation(Action onComplited)
		{
			base.Activation(onComplited);

			// Activation and Deactivation work as a pair: the garage top bar's middle section is
			// hidden while this menu is shown. The null check lets the menu run without an owner
			// garage.
			if(OwnerGarage.current != null)
			{
				OwnerGarage.current.topBar.HideMiddle();
			}
		}

		public override void Deactivation(Action onComplited)
		{
			base.Deactivation(onComplited);

			if(OwnerGarage.current != null)
			{
				OwnerGarage.current.topBar.ShowMiddle();
			}
		}
	

        public void SelectUpgrade(int id)
        {
            UpgradeDesc desc = Car.selected.prefab.GetUpgrade(id);

            if (onElementSelect != null)
                onElementSelect.Invoke(desc);
        }

        public void UpgradeInstalled(int id)
        {          
            iconHolder.UpgradeInstalled(id);            
            topMenu.UpdateScores();

            UpgradeDesc desc = Car.selected.prefab.GetUpgrade(id);

            bottomMenu.SetUpgrade(desc);
        }

        public override void Remove()
        {          
            iconHolder.Remove();
            topMenu.Remove();           
            bottomMenu.Remove();

            base.Remove();

			Atlas.UnlockTemporary("tuning");
			Atlas.UnlockTemporary("tuningIcons");

			BundleManager.UnloadBundle("icon_small");					
			BundleManager.UnloadBundle("icon_big");	
        }

    }
}
