namespace DB.PremiumShop.Actions
{
    public enum ActionState
    {
        /// <summary>
        /// Value 1 is unused; bought is 2.
        /// </summary>
        waitTimer = 0,
        bought = 2,
        complited = 3,
        expired = 4
    }
}
