// Stand-in for System.ServiceProcess.ServiceController and the Windows service control manager, compiled into the
// tool only when not building on Windows (Mono's ServiceController throws NotImplementedException, and Mono shares
// named memory-mapped files and mutexes only inside one process). It stands in the tool's namespace, so the tool's
// code uses it in place of System.ServiceProcess's. It starts the helper's real service class (SDScanUtilityHelper.exe
// from SDSCAN_HELPER_DIR, else from the tool's folder) inside the tool's process, once, and hands ExecuteCommand to
// its OnCustomCommand on another thread, as Windows does. A missing or failing helper reads as Stopped.
namespace Sony.SDScanUtility
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Threading.Tasks;

    public class ServiceController : IDisposable
    {
        private const string HelperFileName = "SDScanUtilityHelper.exe";

        private const BindingFlags Protected = BindingFlags.Instance | BindingFlags.NonPublic;

        private static ServiceBase Service;

        private static readonly object ServiceLock = new object();

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public ServiceControllerStatus Status
        {
            get { return StartService() ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void ExecuteCommand(int command)
        {
            if (!StartService())
            {
                throw new InvalidOperationException(ServiceName + " is not running.");
            }
            ServiceBase service = Service;
            Task.Run(() => typeof(ServiceBase).GetMethod("OnCustomCommand", Protected).Invoke(service, new object[] { command }));
        }

        public void Dispose()
        {
        }

        private bool StartService()
        {
            lock (ServiceLock)
            {
                if (Service != null)
                {
                    return true;
                }

                try
                {
                    string folder = Environment.GetEnvironmentVariable("SDSCAN_HELPER_DIR") ?? AppDomain.CurrentDomain.BaseDirectory;
                    string path = Path.Combine(folder, HelperFileName);
                    if (!File.Exists(path))
                    {
                        return false;
                    }

                    ServiceBase service = Assembly.LoadFrom(path).GetTypes()
                        .Where(type => typeof(ServiceBase).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                        .Select(type => (ServiceBase)Activator.CreateInstance(type))
                        .FirstOrDefault(item => item.ServiceName == ServiceName);
                    if (service == null)
                    {
                        return false;
                    }

                    typeof(ServiceBase).GetMethod("OnStart", Protected).Invoke(service, new object[] { new string[0] });
                    Service = service;
                    return true;
                }
                catch (Exception exp)
                {
                    TraceLib.Warn(exp);
                    return false;
                }
            }
        }
    }
}
