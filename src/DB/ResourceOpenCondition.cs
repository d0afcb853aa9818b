/*
 * Two small value types: ResourceNeed, a resource id with a count that can be unpacked from one
 * int, and ResourceOpenCondition, an OpenEvent paired with an integer region filter.
 */
namespace DB
{
    public struct ResourceNeed
    {
        public ResourceID resource;
        public int count;


        /// <summary>
        /// The low 8 bits give the resource id and the higher bits give the count. For example, 773
        /// = 3 * 256 + 5 unpacks to count 3 and (ResourceID)5. A negative source gives a negative
        /// count, because &gt;&gt; on int keeps the sign.
        /// </summary>
        public ResourceNeed(int source)
        {
            count = source >> 8;
            resource = (ResourceID)(source & byte.MaxValue);
        }

        public ResourceNeed(ResourceID resource, int count)
        {
            this.resource = resource;
            this.count = count;
        }
    }

    public struct ResourceOpenCondition
    {
        public readonly OpenEvent openEvent;
        public int regionFilter;

        public ResourceOpenCondition(OpenEvent openEvent, int regionFilter)
        {
            this.openEvent = openEvent;
            this.regionFilter = regionFilter;
        }
    }
}
