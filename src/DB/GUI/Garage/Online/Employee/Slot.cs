/*
 * Builds one row of the employee selection list and keeps it in step with that employee's state. A
 * Slot owns an icon, a Button, the Content text area, a hidden BuyPanel and an ExpireTimer nested
 * inside Content. CheckState derives a SlotState from the expiry time, the unlimited flag and the
 * hire status, then pushes it to the button, content and timer. The row subscribes to
 * employee.onChanged and unsubscribes in Remove. The static sizes from CalculateSizes are read by
 * Slot, Content and BuyPanel, so they must be computed before any Slot is built.
 */
using System;
using System.Collections.Generic;
using DB.Online;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DB.GUI.Garage.Online.Employee
{
    public class Slot : TexturedRect
    {
        public readonly EmployeeID employeeID;
        public readonly int        vacancyIndex;
        
        public readonly DB.Online.Employee employee;
        private Atlas        atlasOnline;
        private Button       botton;
        private Content      container;
        private BuyPanel     buyPanel;
        private ExpireTimer  expireTimer;
        private SlotState    currentState;
        
        
        /// <summary>
        /// CheckState runs after CreateContent because it writes to botton, container and
        /// expireTimer; it runs before BindEvents, so the first state is set directly.
        /// </summary>
        public Slot(EmployeeID employeeID, int vacancyIndex) 
        {
            this.employeeID = employeeID;
            this.vacancyIndex = vacancyIndex;
            
            employee = DB.Online.Employee.Get(this.employeeID);
            
            BaseInit();
            CreateContent();
            
            CheckState();
            BindEvents();
        }
        
        private void BindEvents()
        {
            employee.onChanged += EmployeeStateCnanged;
        }

        private void UnbindEvents()
        {
            employee.onChanged -= EmployeeStateCnanged;
        }

        /// <summary>
        /// Ignores change notices that arrive after the row has been removed.
        /// </summary>
        private void EmployeeStateCnanged(DB.Online.Employee employee)
        {
            if (removed)
            {
                return;
            }
            CheckState();
        }

        /// <summary>
        /// Pixel sizes shared by every slot; they stay zero until CalculateSizes runs.
        /// </summary>
        public static  int containerHeight, contantHeight, buttonWidth, containerBorder;
        /// <summary>
        /// Adding 0.5 before the int cast rounds positive values to the nearest pixel; at sh = 1080
        /// this gives containerHeight 169, containerBorder 4, contantHeight 161 and buttonWidth
        /// 293.
        /// </summary>
        public static void CalculateSizes()
        {
            float sh = LanteTra.UI.GUI.screenHeight;
            containerHeight = (int)(sh * 0.1565f + 0.5f);
            containerBorder = (int)(sh * 0.0039f + 0.5f);
            contantHeight = containerHeight - containerBorder - containerBorder;
            buttonWidth = (int)(sh * 0.271f + 0.5f);
        }
        
        private void BaseInit()
        {
            height = new Unit(containerHeight);
            Style("width:1.2828sh;center:0px;");
            atlasOnline = Atlas.Get("online");
        }
        
        private void CreateContent()
        {
            TexturedRect icon = new TexturedRect()
                .SetSprite(atlasOnline["employee." + (int) employeeID + ".icon"], SpriteSetMode.textureAndSize)
                .AppendTo(this) as TexturedRect;

            // The icon is a square of contantHeight, inset by one border from the top-left corner.
            icon.left = new Unit(containerBorder);
            icon.top  = new Unit(containerBorder);
            icon.width  = new Unit(contantHeight);
            icon.height = new Unit(contantHeight);
            
            botton = new Button(employeeID, ButtonAction)
                            .AppendTo(this) as Button;
            
            container = new Content(employeeID)
                            .AppendTo(this) as Content;

            // Created hidden; ButtonAction shows it through Enable when the employee is not
            // available.
            buyPanel = new BuyPanel(employeeID)
                            .Hide()
                            .AppendTo(this) as BuyPanel;
            
            // Appended to Content rather than to the slot, so it is positioned within Content's
            // area.
            expireTimer = new ExpireTimer(employeeID)
                             .AppendTo(container) as ExpireTimer;
        }

        private void CheckState()
        {
            // Example: expireTime 1000 at server time 900 counts as active; at server time 1000 it
            // counts as expired unless the employee is unlimited.
            if (employee.unlimited || employee.expireTime > ServerConnection.serverTime)
            {
                if (employee.unlimited)
                {
                    // An unlimited employee needs no further purchase, so the buy panel is closed.
                    buyPanel.Desable();
                }
                
                if (DB.Online.Employee.IsHired(employeeID))
                {
                    currentState = SlotState.hired;
                }
                else
                {
                    currentState = SlotState.available;
                }
                // The row colour is green while the employee is active and dark grey otherwise.
                Style("color:#7FBD28;");
            }
            else
            {
                currentState = SlotState.notAvailable;
                Style("color:#283236;");
            }
            
            botton.UpdateState(currentState);
            container.UpdateState(currentState);
            expireTimer.UpdateState(currentState);
        }

        /// <summary>
        /// notAvailable opens the buy panel; available appoints the employee to this window's
        /// vacancy and, on success, closes the window through TeamSelectWindow.current; hired does
        /// nothing.
        /// </summary>
        private void ButtonAction()
        {
            switch (currentState)
            {
                case SlotState.notAvailable:
                    buyPanel.Enable();
                    break;
                case SlotState.available:
                    DB.Online.Employee.Appoint(employeeID, vacancyIndex, success =>
                                                               {
                                                                   if (success)
                                                                   {
                                                                       TeamSelectWindow.current.Close();
                                                                   }
                                                               });
                    break;
                case SlotState.hired:
                    break;
            }
        }

        public override void Remove()
        {
            UnbindEvents();
            base.Remove();
        }
    }
    
    /// <summary>
    /// Action button anchored at the right edge, whose text and sprite follow the SlotState passed
    /// in by Slot.
    /// </summary>
    public class Button : ButtonShared
    {
        private DB.Online.Employee employee;

        public Button(EmployeeID employeeID, Action onTap)
            : base(string.Empty, onTap, TextureSprite.roundBig_Blue)
        {
            Style("height:100%;width:0.2713sh;right:0.00sh;");
            
            employee = DB.Online.Employee.Get(employeeID);
        }

        internal void UpdateState(SlotState currentState)
        {
            switch (currentState)
            {
                case SlotState.notAvailable:
                    SetLabelText(Localization.GetString("online.employee.buy"));
                    ChangeSprite(TextureSprite.roundBig_Blue);
                    break;
                case SlotState.hired:
                    SetLabelText(Localization.GetString("online.employee.select"));
                    ChangeSprite(TextureSprite.roundBig_Orange);
                    break;
                case SlotState.available:
                    SetLabelText(Localization.GetString("online.employee.hire"));
                    ChangeSprite(TextureSprite.roundBig_Green);
                    break;
            }
        }
    }

    /// <summary>
    /// notAvailable means neither unlimited nor before expiry, available means active but not
    /// hired, and hired means active and reported by IsHired.
    /// </summary>
    public enum SlotState
    {
        notAvailable,
        available,
        hired
    }
}
