/*
 * Passes each written line to a Logger's AddLogInput, getting the Logger from the supplied
 * delegate on every call.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.View;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class LoggerService : ILoggerService
    {
        private System.Func<Logger> mLogger;

        public LoggerService(System.Func<Logger> logger)
        {
            mLogger = logger;
        }

        public void WriteLine(string line)
        {
            mLogger().AddLogInput(line);
        }
    }
}
