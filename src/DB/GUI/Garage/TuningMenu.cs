/*
 * Menu built for an environment, a tuning partition and a submenu item; the constructor looks up
 * the hexoMenu atlas and reads its background sprite.
 */
using System;
using DB.Cars;
using DB.GUI.Controlers;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Garage
{
    public class TuningMenu : Menu
    {
        public TuningMenu(LanteTra.Environment evnironment, TuningPartition partition, SubmenuItem subMenu) : base(evnironment)
        {
            var atlas = Atlas.Get("hexoMenu");

            var back = atlas["background"];
        }

        Element rootNode;



        public void SetAnchorPosition(Vector2 pos)
        {
        }
    }
}
