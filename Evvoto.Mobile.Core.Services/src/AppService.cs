/*
 * Holds the running app's assembly and data directory path, set through the setters below; both
 * stay null until set.
 */
using System.Reflection;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Services
{
    public class AppService : IAppService
    {
        public Assembly CurrentApp { get; private set; }
        public string AppDataDirectory { get; private set; }
        public void SetCurrentApp(Assembly currentApp) => CurrentApp = currentApp;
        public void SetDataDirectory(string path) => AppDataDirectory = path;
    }
}
