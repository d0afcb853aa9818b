/*
 * Car wash building whose reward text shows a fixed 2000 silver; its reward timer restarts 45
 * ahead of Application.localTime each time the ready reward is taken.
 */
using System.Text;
using DB.GUI.Immovables;
using LanteTra;
using LanteTra.Common;

namespace DB.Immovables
{
    public class CarWash : Immovable
    {
        /// <summary>
        /// _nextReward is left at 0 here, so unless a save sets it, the first Update finds it
        /// already passed and marks the reward ready.
        /// </summary>
        public CarWash()
        {
            _icon = @"icon.carWash";
        }

        public override RightMenu ShowMenu()
        {
            return new DB.GUI.Immovables.CarWash(this);
        }

        public override string GetLevelDescription(int level)
        {
            return Localization.GetString("immovable.carWash.levelDesc." + level);
        }

        private int GetSumm()
        {
            return 2000;
        }

        public override string GetRevardString()
        {
            return string.Format("<* e=silver;> {0}", GetSumm());
        }

        public override void Update()
        {
            base.Update();
            //Blocking watch for reward 
            if (!_ready)
            {
                if (_nextReward <= Application.localTime)
                {
                    _ready = true;
                }
            }
        }

        public override void TakeReward()
        {
            if (_ready)
            {
                _ready = false;
                // Taking the reward clears ready, and Update sets it again once localTime reaches
                // this time.
                _nextReward = Application.localTime + 45;
            }
        }
    }
}
