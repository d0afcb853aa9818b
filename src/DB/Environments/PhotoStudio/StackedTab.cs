/*
 * Base tab of the photo studio's stack menu, with its header icon. The constructor builds the icon
 * and an empty childHolder; CreateContentGUI adds the contentHolder later, and the menu nests the
 * next tab in childHolder. Activate, Deactivate and SlideAway run the slide animations and close
 * any active tool. SetActiveTool keeps at most one tool open per tab, attached to the toolkit.
 */
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;

using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public abstract class StackedTab : LanteTra.UI.Rect
    {
        public StackedTab() : base()
        {
            BaseInits();
            CreateBaseGUI();
        }

        void BaseInits()
        {
            this.Style("width:100%;height:100%;");
            toolsList = new List<ToolIcon>();
        }

        public Element childHolder
        {
            get;
            private set;
        }

        public const float iconWidth = 0.200f;
        protected StackedTabIcon icon;

        List<ToolIcon> toolsList;

        protected virtual void CreateBaseGUI()
        {
            icon = new StackedTabIcon(this).AppendTo(this) as StackedTabIcon;

            this.childHolder = new LanteTra.UI.Rect().Style("width:100%;height:100%;").SetName("childHolder").AppendTo(this);
            // The correction uses iconWidth, which matches the icon's width of 0.2 screen heights.
            this.childHolder.pixelSizeCorrect = new StyleRect(iconWidth, 0.0f, 0.0f, 0.0f, SUnit.screenHeight);
        }

        public Element contentHolder
        {
            get;
            private set;
        }

        public virtual void CreateContentGUI()
        {
            this.contentHolder = new LanteTra.UI.Rect().Style("width:100%;height:100%;").AppendTo(childHolder);
        }

        internal virtual void Deactivate()
        {
            this.icon.Deactivate();
            // The content slides out to the right over 0.25 s and is hidden once the animation
            // finishes.
            this.contentHolder.right = new Percent(0.0f);
            this.contentHolder.Animate(0.25f, ()=> {
                this.contentHolder.Hide();
            }, new KeyFrame[] { new Right(100.0f) });

            if(activeTool != null)
            {
                activeTool.Deactivate();
                activeTool = null;
            }
        }

        bool firstInit = true;
        internal virtual void Activate()
        {
            this.icon.Activate();

            // The first activation slides the whole tab in from the right; later activations bring
            // back only the content that Deactivate slid out.
            if (firstInit)
            {
                firstInit = false;

                left = new Percent(100);

                this.contentHolder.Show();

                Animate(0.25f, new KeyFrame[] { new Left(0.0f) });
            }
            else
            {
                this.contentHolder.right = new Percent(100.0f);
                this.contentHolder.Show();
                this.contentHolder.Animate(0.25f, new KeyFrame[] { new Right(0.0f) });
            }
        }

        public virtual void SlideAway()
        {
            left = new Percent(0);
            // The tab removes itself once its slide-out finishes.
            Animate(0.25f, () => { Remove(); }, new KeyFrame[] { new Left(100.0f) });
  
            if(activeTool != null)
            {
                activeTool.Deactivate();
                activeTool = null;
            }
        }

        public virtual void SetMenu(StackMenu menu)
        {
            this.ownerMenu = menu;
        }

        protected void RegisterTool(ToolIcon tool)
        {
            tool.AppendTo(this.contentHolder);
            // Icons are 0.2184 screen heights apart from 0.025 onward, so the third icon sits at
            // 0.4618.
            tool.left = new ScreenHeight(0.0250f + toolsList.Count * 0.218400f);
            toolsList.Add(tool);
        }

        public StackMenu ownerMenu;

        public Tool activeTool { get; private set; }

        public void SetActiveTool(Tool tool)
        {
            // The previous tool is deactivated before the reference is replaced.
            if (activeTool != null) activeTool.Deactivate();

            activeTool = tool;

            if (tool == null) return;

            tool.zIndex = 30;
            tool.AppendTo(ownerMenu.toolkit);
            // SetTab runs before Activate because tools such as CameraTool take their controllers
            // in SetTab.
            tool.SetTab(this);

            tool.Activate();
        }
    }

    /// <summary>
    /// Header icon of a tab. Its background and splitter colours animate between the active and
    /// inactive shades, and a tap pops the menu back to its tab.
    /// </summary>
    public class StackedTabIcon : TexturedRect
    {
        readonly StackedTab ownerTab;

        Atlas atlas;
        Label title;
        TexturedRect splitter;
        TexturedRect icon;

        public StackedTabIcon(StackedTab owner)
        {
            this.ownerTab = owner;
            BaseInit();
            CreateGUI();
            BindEvents();
        }

        void BaseInit()
        {
            Style("height:100%;color:#20353d;").SetName("TabIcon");
            width = new ScreenHeight(0.2f);
            atlas = Atlas.Get("photoStudio");
        }

        void CreateGUI()
        {
            title = new Label(new ScreenHeight(0.035f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).Style("width:100%;height:0.058sh;bottom:0px;").AppendTo(this) as Label;
            splitter = new TexturedRect().SetSprite(atlas["menu.tap.splitter"]).Style("right:-0.0131sh;color:#2d4f5f;z-index:30;").IgnoreEvents(true).SetOuter(true).AppendTo(this) as TexturedRect;
            icon = new TexturedRect().Style("center:0sh;middle:-0.015sh;").AppendTo(this) as TexturedRect;
        }

        public void SetIconData(string titleLocal, string iconName)
        {
            title.SetText(Localization.GetString(titleLocal));
            icon.SetSprite(atlas[iconName]);
        }

        void BindEvents()
        {
            onTap += IconTap;
        }

        void IconTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            ownerTab.ownerMenu.PopTo(ownerTab);
        }

        internal void Deactivate()
        {
            Animate(0.2f, new KeyFrame[] { new LanteTra.UI.Animations.Color(0.152f, 0.207f, 0.239f) });
            splitter.Animate(0.2f, new KeyFrame[] { new LanteTra.UI.Animations.Color(0.176f, 0.309f, 0.372f) });
        }

        internal void Activate()
        {
            Animate(0.2f, new KeyFrame[] { new LanteTra.UI.Animations.Color(0.094f, 0.262f, 0.337f) });
            splitter.Animate(0.2f, new KeyFrame[] { new LanteTra.UI.Animations.Color(0.592f, 0.87f, 0.984f) });
        }
    }
}
