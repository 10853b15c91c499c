using System;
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

            IXlApiService xlApiService = new XlApiService();
            StartArguments arguments = StartArguments.Parse(e.Args, hwType => xlApiService.ToHwTypeNum(hwType) != XL_HWTYPE.XlHwTypeUndefined);
            if (arguments.Error != null)
            {
                Stop(arguments.Error);
                return;
            }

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
    }
}
