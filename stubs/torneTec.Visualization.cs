// Stand-in for the host's visualization attributes (torneTec.Visualization); they only hold their values.
using System;

namespace torneTec.Visualization
{
    public class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int helpID) { HelpID = helpID; }

        public int HelpID { get; private set; }
    }

    public class ConfigureAttribute : Attribute
    {
        public ConfigureAttribute(bool configure) { Configure = configure; }

        public bool Configure { get; private set; }
    }
}
