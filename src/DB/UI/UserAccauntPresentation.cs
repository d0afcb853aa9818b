using DB.Progress;

namespace DB.UI
{
    /// <summary>
    /// The player's account kinds as the interface names them: a free account is the simple one,
    /// the premium ones are silver and gold.
    /// </summary>
    public static class UserAccauntPresentation
    {
        public static class Type
        {
            public const AccauntType free = AccauntType.simple;
            public const AccauntType silver = AccauntType.silver;
            public const AccauntType gold = AccauntType.gold;
        }
    }
}
