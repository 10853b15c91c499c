/*
 * Ranks options from kHighest (0) to kLowest (3), so a smaller value ranks higher.
 */
namespace Vector.HardwareConfigurator.ConfigurationInterface.Resource.Template
{
    internal enum OptionPriority
	{
		kHighest = 0,
        kHigher = 1,
        kLower = 2,
        kLowest = 3,
    }
}
