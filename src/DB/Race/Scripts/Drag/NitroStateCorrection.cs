/*
 * Nitro correction: noChange (0), needEnable or needDisable.
 */
namespace DB.Race.Scripts.Drag
{
    public enum NitroStateCorrection
    {
        noChange =0,
        needEnable =1,
        needDisable =2
    }
}
