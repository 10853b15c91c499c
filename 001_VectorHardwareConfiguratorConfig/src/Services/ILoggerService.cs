namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{

    public interface ILoggerService
    {
        /// <summary>
        /// Writes the line.
        /// </summary>
        /// <param name="line">The line.</param>
        void WriteLine(string line);
    }
}
