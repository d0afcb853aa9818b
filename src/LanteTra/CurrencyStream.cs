namespace LanteTra
{
    /// <summary>
    /// Where a currency change comes from (in_*) or goes to (out_*), for the game service's
    /// currency events.
    /// </summary>
    public enum CurrencyStream
    {
        unknown_In,
        unknown_Out,
        in_silver_convert,
        in_level_up,
        in_quest,
        out_car_upgrade_install,
        out_resource_craft,
        out_car_styling_open,
        out_rims_buy
    }
}
