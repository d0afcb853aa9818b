/*
 * Wraps one ShopAction in a GameEvent; the field is set by the constructor and never reassigned.
 */
using DB.PremiumShop.Actions;

namespace DB.Events
{
    public class Shop_Action_Started : GameEvent
    {
        public readonly ShopAction action;
        public Shop_Action_Started(ShopAction action)
        {
            this.action = action;
        }
    }
}
