namespace DB.Cars
{
    /// <summary>
    /// Body-kit slots of a car, in the order of the prefab data, the saved "currentVariants" array
    /// and StylingVariantDescription.GetSlotName. The garage camera names (paint, vynil, bone, tint,
    /// headlights, wheels) are other names of the slots whose part they look at.
    /// </summary>
    public enum StylingSlots
    {
        _undefined = -1,

        frontBumber = 0,
        frontLight = 1,
        hood = 2,
        skirt = 3,
        backBumber = 4,
        backLight = 5,
        spoiler = 6,
        decor = 7,

        _Count = 8,
        _count = _Count,
        max = _Count,

        // The car body itself is no styling slot: no slot index equals it.
        body = 9,

        // Garage camera views, named after what they show.
        tint = frontBumber,
        headlights = frontLight,
        wheels = skirt,
        paint = backBumber,
        vynil = backLight,
        bone = spoiler,
    }
}
