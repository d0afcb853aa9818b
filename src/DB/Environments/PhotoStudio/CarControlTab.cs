/*
 * Tab of tools for one car binding in the photo studio. The XR variant offers the environment tool
 * where the normal one offers the camera tool. The wheel, effect and turn tools follow, and
 * RegisterTool places the icons left to right in registration order. Each tap handler opens its
 * tool when another tool or none is active. The camera, wheel, effect and turn handlers close
 * their tool when it is already open, while the environment handler only ever opens it.
 */
using LanteTra.UI;

namespace DB.Environments.PhotoStudio
{
    public class CarControlTab : StackedTab
    {
        public readonly StudioCarBinding targetCar;
        /// <summary>
        /// Chosen at construction; it decides which of the environment and camera icons
        /// CreateContentGUI registers.
        /// </summary>
        readonly bool isXR;


        public CarControlTab(StudioCarBinding targetCar, bool isXR)
        {
            this.targetCar = targetCar;
            this.isXR = isXR;
        }

        protected override void CreateBaseGUI()
        {
            base.CreateBaseGUI();
            icon.SetIconData("photoStudio.tabs.carcfg.name", "menu.icon.carConfig");
        }

        public override void CreateContentGUI()
        {
            base.CreateContentGUI();

            if (isXR)
            {
                ToolIcon envTool = new ToolIcon().SetIconData("photoStudio.icon.environment", "tools.icon.environment").BindAction(EnvTap);
                RegisterTool(envTool);
            }
            else
            {
                ToolIcon cameraTool = new ToolIcon().SetIconData("photoStudio.icon.camera", "tools.icon.camera").BindAction(CameraTap);
                RegisterTool(cameraTool);
            }
           
            ToolIcon wheelTool = new ToolIcon().SetIconData("photoStudio.icon.wheels", "tools.icon.wheels").BindAction(WheelTap);
            RegisterTool(wheelTool);

            ToolIcon effectTool = new ToolIcon().SetIconData("photoStudio.icon.effects", "tools.icon.effects").BindAction(EffectTap);
            RegisterTool(effectTool);

            ToolIcon turnTool = new ToolIcon().SetIconData("photoStudio.icon.incline", "tools.icon.turn").BindAction(TurnTap);
            RegisterTool(turnTool);
        }

        void EnvTap(ToolIcon icon)
        {
            // A second tap while the environment tool is open does nothing.
            if (activeTool is EnvironmentTool == false)
            {
                SetActiveTool(new EnvironmentTool(targetCar, ownerMenu.toolkit.studio.environment));
            }
        }

        void CameraTap(ToolIcon icon)
        {
            if(activeTool is CameraTool == false)
            {
                SetActiveTool(new CameraTool());
            }
            else
            {
                SetActiveTool(null);
            }
        }

        void WheelTap(ToolIcon icon)
        {
            if (activeTool is WheelsTool == false)
            {
                SetActiveTool(new WheelsTool(targetCar));
            }
            else
            {
                SetActiveTool(null);
            }
        }

        void EffectTap(ToolIcon icon)
        {
            if (activeTool is EffectTools == false)
            {
                SetActiveTool(new EffectTools(targetCar));
            }
            else
            {
                SetActiveTool(null);
            }
        }

        void TurnTap(ToolIcon icon)
        {
            if (activeTool is TurnTool == false)
            {
                SetActiveTool(new TurnTool(targetCar));
            }
            else
            {
                SetActiveTool(null);
            }
        }
    }
}
