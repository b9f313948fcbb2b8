namespace Updater
{
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // MainWindow sets Environment.ExitCode (1 error, 2 cancel, 4 success); WPF would return its own 0.
            e.ApplicationExitCode = Environment.ExitCode;
            base.OnExit(e);
        }
    }
}
