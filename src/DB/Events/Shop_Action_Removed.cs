/*
 * Carries a ShopAction as this GameEvent's payload; the constructor stores it without any
 * validation.
 */
using DB.PremiumShop.Actions;

namespace DB.Events
{
    public class Shop_Action_Removed : GameEvent
    {
        public readonly ShopAction action;
        public Shop_Action_Removed(ShopAction action)
        {
            this.action = action;
        }
    }
}
