namespace DB.PremiumShop.Actions
{
    public enum ActionState
    {
        /// <summary>
        /// Value 1 is unused; bought is 2.
        /// </summary>
        waitTimer = 0,
        /// <summary>
        /// Open for purchase: the same value as waitTimer, the state an offer holds until it is
        /// bought or expires.
        /// </summary>
        avalable = waitTimer,
        bought = 2,
        complited = 3,
        expired = 4
    }
}
