/*
 * Keeps the arguments passed at startup so other code can read them later through
 * CommandLineArguments.
 */
using System.Windows;

namespace Pritara.SimpleHostMonitor.Desktop
{
    public partial class App
    {
        private string[] _commandLineArguments;
        public string[] CommandLineArguments
        {
            get { return _commandLineArguments; }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Until this handler runs, CommandLineArguments returns null.
            _commandLineArguments = e.Args;
        }
    }
}
