/*
 * Auto service building with its icon, menu and localized level text; its reward becomes ready
 * once Application.localTime reaches a time set 60*60*3 = 10800 ahead at construction.
 */
using System.Text;
using DB.GUI.Immovables;
using LanteTra;
using LanteTra.Common;
using LanteTra.Sounds;

namespace DB.Immovables
{
    public class AutoService : Immovable
    {
        public AutoService()
        {
            _icon = @"icon.carService";
            // A loaded save overwrites this value through Immovable.ParceJSON.
            _nextReward = Application.localTime + 60 * 60 * 3;
        }

        public override RightMenu ShowMenu()
        {
            return new DB.GUI.Immovables.AutoService(this);
        }

        public override string GetLevelDescription(int level)
        {
            return Localization.GetString("immovable.service.levelDesc." + level);
        }

        public override void Update()
        {
            base.Update();
            if (!_ready)
            {
                if (_nextReward <= Application.localTime)
                {
                    _ready = true;
                }
            }
        }
    }
}
