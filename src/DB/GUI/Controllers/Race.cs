/*
 * GUI screen whose root node only gets the allow_swipe attribute.
 */
using LanteTra;

namespace DB.GUI.Controllers
{
    public class Race : LanteTra.UI.GUI
    {
        public Race(Environment environment) : base(environment)
        {
            rootNode.SetAttribute("allow_swipe");
        }
    }
}
