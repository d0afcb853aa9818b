/*
 * Navigation bar that holds the photo studio's tabs as a stack. The tab in front is kept in
 * currentTab and is not in the stack; each push deactivates it and stacks it below the new tab. A
 * pushed tab is placed inside the previous tab's childHolder, so the tabs nest on screen. Popping
 * slides tabs away and activates whichever one becomes current.
 */
using System.Collections.Generic;

using LanteTra.UI;

using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public class StackMenu : TexturedRect
    {
        public StackMenu(StudioToolkit toolkit)
        {
            this.toolkit = toolkit;
            BaseInit();
        }
        Stack<StackedTab> tabs;

        public readonly StudioToolkit toolkit;
        StackedTab currentTab;


        void BaseInit()
        {
            tabs = new Stack<StackedTab>(10);
            Style("width:100%;height:0.1578sh;bottom:0px;color:#0009;z-index:30;"); 
        }

        public void PushTab(StackedTab newTab)
        {
            Element holder = null;

            if (currentTab != null)
            {
                currentTab.Deactivate();
                tabs.Push(currentTab);
                holder = currentTab.childHolder;
            }

            currentTab = newTab;

            // Content is built before SetMenu, which subclasses use to subscribe to studio events,
            // and before Activate, which animates the content holder.
            currentTab.CreateContentGUI();
            currentTab.SetMenu(this);
            currentTab.Activate();

            if (holder != null)
            {
                currentTab.AppendTo(holder);
            }
            else
            {
                currentTab.AppendTo(this);
                // The first tab is placed without its slide-in animation.
                currentTab.StopAnimation(true);
            }
        }

        public void PopTo(StackedTab targetTab)
        {
            if (currentTab == null) return;
            if (currentTab == targetTab) return;

            // Slides away each tab above the target; if the stack empties before the target is
            // reached, the method returns without activating a tab.
            while(currentTab != targetTab)
            {
                currentTab.SlideAway();
                if (tabs.Count == 0) return;
                currentTab = tabs.Pop();
            }

            if(currentTab != null)
                currentTab.Activate();
        }

        public void PopTab()
        {
            // The bottom tab is never popped.
            if (tabs.Count == 0) return;

            currentTab.SlideAway();

            currentTab = tabs.Pop();
            currentTab.Activate();
        }

        /// <summary>
        /// Closes the open tool first, and pops the tab only when no tool is open.
        /// </summary>
        public void TryPopTab()
        {
            if (currentTab != null)
            {
                if (currentTab.activeTool == null)
                {
                    PopTab();
                }
                else
                {
                    currentTab.SetActiveTool(null);
                }
            }
        }

        public int stackSize
        {
            get
            {
                return tabs.Count;
            }
        }
    }
}
