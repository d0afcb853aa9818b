using System;

namespace DB.Cars
{
    /// <summary>
    /// Marks a static method that writes one section of the saved game as a JSON object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class DataSaverAttribute : Attribute
    {
        public readonly string section;

        public DataSaverAttribute(string section)
        {
            this.section = section;
        }
    }
}
