/*
 * Three sound action ids: tap_common (0), escapeButton and money_spend.
 */
namespace DB.GUI
{
    public enum SoundActionID
    {
        tap_common,
        escapeButton,
        money_spend
    }
}
