using System;

namespace DB.Cars
{
    /// <summary>
    /// Marks a static method that reads one section of the saved game (the JSON object under
    /// section); version is the lowest save version it reads, -1 for any.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class DataLoaderAttribute : Attribute
    {
        public readonly string section;
        public readonly int version;

        public DataLoaderAttribute(string section, int version = -1)
        {
            this.section = section;
            this.version = version;
        }
    }
}
