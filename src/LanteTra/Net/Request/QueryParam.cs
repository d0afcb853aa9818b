/*
 * Holds one query parameter whose value is turned into a string at construction; Execute escapes
 * it later.
 */
namespace LanteTra.Net.Request
{
    public struct QueryParam
    {
        public string name, val;

        public QueryParam(string name, object val)
        {
            this.name = name;
            this.val = val.ToString();
        }
    }

}
