/*
 * Cars tab of the photo studio and the slot panels it shows. CarsTap subscribes in SetMenu to the
 * studio's bind and remove events and keeps one CarSlot per bound car in binding order. After
 * every change it lays them out in a row with the add button after the last slot. Tapping a slot
 * opens the edit tool for that binding, and tapping the add button opens AddCarTools.
 */
using LanteTra;
using LanteTra.UI;

using System.Collections.Generic;

using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class AddCarButton : Panel
    {
        Atlas atlas;
        /// <summary>
        /// Uses the same bordered sprite and size as CarSlot, with a plus icon centred on it.
        /// </summary>
        public AddCarButton(): base(new ScreenHeight(0.0078f))
        {
            BaseInit();
            CreateGUI();
        }

        void BaseInit()
        {
            atlas = Atlas.Get("photoStudio");

            this.SetSprite(atlas["carSlor.border"], new Unit(6.0f)).Style("width:0.2723sh;height:0.1460sh;middle:0px;");

           

            new TexturedRect().SetSprite(atlas["carSlor.plus"]).Style("center:0px;middle:0px;z-index:10;").AppendTo(this);
        }

        void CreateGUI()
        {
            
        }
    }

    public class CarSlot : Panel
    {
        public readonly StudioCarBinding binding;
        readonly DB.Cars.Car car;
        Atlas atlas;

        /// <summary>
        /// Chains to the car constructor, so the binding is assigned only after the slot's GUI is
        /// built; a slot built from a bare car keeps a null binding.
        /// </summary>
        public CarSlot(StudioCarBinding binding) : this(binding.car)
        {
            this.binding = binding;
        }
        public CarSlot(DB.Cars.Car car): base(new ScreenHeight(0.0078f))
        {
            this.car = car;
            BaseInit();
            CreateGUI();
        }

        void BaseInit()
        {
            atlas = Atlas.Get("photoStudio");

            this.SetSprite(atlas["carSlor.border"], new Unit(6.0f)).Style("width:0.2723sh;height:0.1460sh;middle:0px;");
        }

        void CreateGUI()
        {
            Texture2D carTex = car.GetThumbTexture();
            // The thumbnail is sized to 0.2176 by 0.1168 screen heights inside the 0.2723 by
            // 0.1460 border.
            Element carIcon = new TexturedRect().SetTexture(carTex).Style("center:0px;middle:0px;").AppendTo(this);
            carIcon.width = new ScreenHeight(0.2176f);
            carIcon.height = new ScreenHeight(0.1168f);
        }
    }

    public class CarsTap : StackedTab
    {
        List<CarSlot> slots;
        AddCarButton addButton;
        public CarsTap() : base()
        {
            slots = new List<CarSlot>(10);
        }

        public override void SetMenu(StackMenu menu)
        {
            base.SetMenu(menu);
            // StackMenu.PushTab calls CreateContentGUI before SetMenu, so addButton exists before
            // any bind event arrives.
            menu.toolkit.studio.onCarBinded += CarBinded;
            menu.toolkit.studio.onCarRemoved += CarRemoved;
        }

        void CarBinded(StudioCarBinding newCar)
        {
            CarSlot slot = new CarSlot(newCar);
            slot.AppendTo(contentHolder);
            slots.Add(slot);

            slot.onTap += (s, e) => { CarTap(newCar); };

            RepositionSlots();
        }

        void CarRemoved(StudioCarBinding removedCar)
        {
            Debug.Log("RCar removed " + removedCar.car.prefab.model);
            // Slots are matched to the removed binding by reference, and each match is removed
            // from the UI as well as from the list.
            slots.RemoveAll((slot) => {
                Debug.Log("Check " + slot.binding.car.prefab.model);
                if (slot.binding == removedCar)
                {
                    Debug.Log("Removed ");
                    slot.Remove();
                    return true;
                }
                return false;
            });

            RepositionSlots();
        }

        void RepositionSlots()
        {
            float height = LanteTra.UI.GUI.screenHeight;

            // Uses the same spacing as AddCarTools: at a height of 1000 px, two slots sit at 15
            // and 315 and the add button at 615.
            int xStep = (int)(0.30f * height);

            int offset = (int)(0.015f * height);

            foreach (CarSlot slot in slots)
            {
                slot.left = new Unit(offset);
                offset += xStep;
            }

            addButton.left = new Unit(offset);
        }

        protected override void CreateBaseGUI()
        {
            base.CreateBaseGUI();
            icon.SetIconData("photoStudio.tabs.cars.name", "menu.icon.cars");
        }

        public override void CreateContentGUI()
        {
            base.CreateContentGUI();

            addButton = new AddCarButton();
            addButton.Style("middle:0px;left:0.015sh;").AppendTo(contentHolder);
            addButton.onTap += AddCarTap;
        }

        StudioCarBinding editedCar;

        void CarTap(StudioCarBinding newCar)
        {
            // A tap reopens the edit tool only when no edit tool is open or the tapped binding is
            // different; tapping the car being edited does nothing.
            if(activeTool is EditCarTool == false || editedCar != newCar)
            {
                editedCar = newCar;
                SetActiveTool(new EditCarTool(ownerMenu.toolkit.studio, newCar));
            }
        }

        void AddCarTap(Element sender, LanteTra.UI.Event evnt)
        {
            if(activeTool is AddCarTools == false)
            {
                SetActiveTool(new AddCarTools(ownerMenu.toolkit.studio));
            }
        }

        internal override void Activate()
        {
            base.Activate();
            // Returning to this tab clears the studio's active car.
            ownerMenu.toolkit.studio.SetActiveCar(null);
        }
    }


}
