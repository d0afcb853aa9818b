/*
 * Gearbox correction: noChange (0), switchUp or switchDown.
 */
namespace DB.Race.Scripts.Drag
{
    public enum GearboxStateCorrection
    {
        noChange =0,
        switchUp = 1,
        switchDown =2
    }
}
