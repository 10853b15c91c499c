using System;
using System.Linq;
using System.Windows;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Main;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;

namespace Vector.HardwareConfigurator.ConfigurationInterface
{
    /// <summary>
    /// The program: checks the launcher's arguments, then builds and shows the main window, or the
    /// configuration-set dialog for a set of files.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App { ShutdownMode = ShutdownMode.OnExplicitShutdown }.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            StartArguments arguments = StartArguments.Parse(e.Args, hwType => new XlApiService().ToHwTypeNum(hwType) != XL_HWTYPE.XlHwTypeUndefined);
            if (arguments.Error != null)
            {
                Stop(arguments.Error);
                return;
            }

            IXlApiService xlApiService = CreateStandInDevices(arguments);
            if (arguments.Mode == StartArguments.StartMode.ConfigurationSet)
            {
                new SelectDevice(CompositionRoot.CreateConfigurationSetMapping(xlApiService, arguments.Files), xlApiService).ShowDialog();
                Shutdown();
                return;
            }

            var window = new View.MainWindow();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();

            var compositionRoot = new CompositionRoot(xlApiService, new SelectionService(), new DialogService(() => window), new LoggerService(() => window.LoggerView));
            // The device watcher is a thread of its own: it ends with the program.
            Exit += (sender, args) => compositionRoot.MainViewModel?.StopWatching();
            string error = compositionRoot.CreateMainViewModel(arguments);
            if (error != null)
            {
                Stop(error);
                return;
            }
            window.DataContext = compositionRoot.MainViewModel;
        }

        /// <summary>
        /// Tells why the program cannot run, then ends it.
        /// </summary>
        private void Stop(string error)
        {
            new DialogService(() => null).ShowErrorPopUp(error);
            Shutdown();
        }

        /// <summary>
        /// The XL driver is a stand-in here (stubs/): the devices the arguments name are the ones connected.
        /// </summary>
        private static IXlApiService CreateStandInDevices(StartArguments arguments)
        {
            var xlApiService = new XlApiService();
            switch (arguments.Mode)
            {
                case StartArguments.StartMode.Device:
                    return new XlApiService(new XlDevice(xlApiService.ToHwTypeNum(arguments.HardwareType), arguments.HardwareIndex, arguments.SerialNumber));
                case StartArguments.StartMode.DeviceWithFile:
                    return new XlApiService(new XlDevice(XL_HWTYPE.VN5640, 0, arguments.SerialNumber));
                default:
                    return new XlApiService(arguments.Files.Select(CompositionRoot.ReadInterfaceConfiguration)
                                                           .Where(configuration => configuration != null)
                                                           .Select((configuration, index) => new XlDevice(xlApiService.ToHwTypeNum(configuration.GetType().Name), index, configuration.SerialNumber))
                                                           .ToArray());
            }
        }
    }
}
