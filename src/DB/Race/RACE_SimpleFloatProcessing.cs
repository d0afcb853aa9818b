/*
 * A delegate that takes a float by ref, so it can change the caller's value in place.
 */
namespace DB.Race
{
    public delegate void SimpleFloatProcessing(ref float value);
}
