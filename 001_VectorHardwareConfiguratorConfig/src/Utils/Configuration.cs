/*
 * The static constructor sets the name and number limits and regex patterns once, and private
 * setters keep them fixed for the rest of the class's use.
 */
namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    internal static class Configuration
    {
        static Configuration()
        {
            NAME_LENGTH = 31;
            // With NAME_LENGTH 31 the quantifier becomes {0,30}, so a name is one letter plus up
            // to 30 letters, digits or underscores; the pattern is unanchored, so callers must
            // check that the match covers the whole text.
            MASK_NAME   = @"[a-zA-Z][0-9a-zA-Z_]{0," + (NAME_LENGTH-1) + "}";
            // Longer ranges come first because alternation takes the first branch that matches;
            // with the 1-999 branch first, "4094" would match only "409".
            MASK_1_4094 = @"409[0-4]"      // 4090 - 4094
                       + @"|40[0-8][0-9]"  // 4000 - 4089
                       + @"|[1-3][0-9]{3}" // 1000 - 3999
                       + @"|[1-9][0-9]{0,2}"; // 1 - 999

            PORT_HEIGHT = 27;
        }
        public static int NAME_LENGTH { get; private set; }
        public static double PORT_HEIGHT { get; private set; }
        public static string MASK_NAME { get; private set; }
        public static string MASK_1_4094
        {
            get;
            private set;
        }
    }
}
