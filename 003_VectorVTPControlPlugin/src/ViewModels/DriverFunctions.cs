/*
 * Names two driver-state functions: a state setter and a state getter.
 */
namespace Vector.VTP.ControlPlugin.ViewModels
{
    public enum DriverFunctions
    {
        DriverStateSetter,
        DriverStateGetter
    }
}
