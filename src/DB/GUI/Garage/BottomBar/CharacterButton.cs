/*
 * Bottom-bar button that opens the character menu and carries a badge shown while perk skills are
 * available. The badge is re-evaluated whenever perk points change and whenever the garage menu is
 * toggled on, and it fades out when the menu is toggled off.
 */
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using DB.Chest;
using DB.Events;
using DB.MenusStatic;
using DB.GUI.StorageMenu;
using Pelvera;
// using DB.Logic.Cars; (no such namespace in this version)
using DB.Initialize;
using DB.GUI.SpinUpdate;
using DB.Global;
// using DB.Achievement; (no such namespace in this version)
using DB.GUI.Controllers;
// using DB.Social.Shop; (no such namespace in this version)
// using DB.Automatizator.Controllers; (no such namespace in this version)
// using DB.GUI.Garage.Premium.CharacterPerks; (no such namespace in this version)

namespace DB.GUI.Garage.BottomBar
{
    public class CharacterButton : BottomBarButton
    {
        public CharacterButton(GarageMainMenu bottomMenu) : base(bottomMenu, "bottom.icon.character", "bottomBar.lables.character")
        {
            this.left = new ScreenHeight(0.0157f);
            // Must come after the base constructor: the BindEvents override already ran there, and
            // sign only exists after this call.
            CreateSimpleSign();
        }

        public override void ActivateAction()
        {
            base.ActivateAction();
            // When the garage forbids a toolkit change, the tap has no effect.
            if (bottomMenu.garageGui.allowToolkitChange)
            {
                bottomMenu.garageGui.PushToolkit(new Menu_Character(bottomMenu.garageGui.environment));
            }
        }

        protected override void CheckSign()
        {
            base.CheckSign();
            var isSign = false;

            // HaveAvailableSkills is the only condition; when it is false the badge fades out over
            // 0.2 s, quicker than the 0.4 s fade-in.
            if (DB.Progress.Perk.HaveAvailableSkills())
                isSign = true;


            if (isSign)
                sign.FadeIn(0.4f);

            else
                sign.FadeOut(0.2f);

        }

        protected override void BindEvents()
        {
            base.BindEvents();

            Manager.onCharacterPerkPointsChanged += CheracterPerksPointChanged;
            // Ties the badge to the menu's visibility: it is hidden quickly when the bar slides
            // away and rechecked on return, so it matches the current perk state.
            bottomMenu.onMenuToggle += (menu, state) =>
                                                       {
                                                           if (state)
                                                           {
                                                               CheckSign();
                                                           }
                                                           else
                                                           {
                                                               sign.FadeOut(0.1f);
                                                           }
                                                       };
        }

        private void CheracterPerksPointChanged(Character_Perk_PointsChanged obj)
        {
            CheckSign();
        }

        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            // Only the perk-points handler is detached here.
            Manager.onCharacterPerkPointsChanged -= CheracterPerksPointChanged;
        }


    }
}
