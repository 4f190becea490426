// Stand-in for System.ServiceProcess.ServiceController off Windows: an "installed" service is a
// file named after it in the folder named by SERVICE_CONTROL_DIR, holding its status name.
using System.IO;

namespace System.ServiceProcess
{
    public class ServiceController : IDisposable
    {
        private readonly string _serviceName;
        private readonly string _stateFile;

        public ServiceController(string name)
        {
            _serviceName = name;
            _stateFile = Path.Combine(Environment.GetEnvironmentVariable("SERVICE_CONTROL_DIR") ?? string.Empty, name);
        }

        public ServiceControllerStatus Status => Enum.Parse<ServiceControllerStatus>(ReadState());

        public void Start()
        {
            ReadState();
            File.WriteAllText(_stateFile, nameof(ServiceControllerStatus.Running));
        }

        public void Dispose()
        {
        }

        private string ReadState()
        {
            if (!File.Exists(_stateFile))
                throw new InvalidOperationException($"The service '{_serviceName}' is not installed.");
            return File.ReadAllText(_stateFile).Trim();
        }
    }
}
