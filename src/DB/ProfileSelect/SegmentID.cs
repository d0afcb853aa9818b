/*
 * Two profile segment ids, 1 and 2; zero has no member.
 */
namespace DB.ProfileSelect
{
    public enum SegmentID
    {
        test_segment = 1,
        test_segment_2 = 2
    }
}
