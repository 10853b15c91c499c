/*
 * Meets the logger service contract while discarding every written line.
 */
namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class LoggerServiceMock : ILoggerService
    {
        public void WriteLine(string line)
        {
        }
    }
}
