using System;
using System.ServiceProcess;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// The Global\ prefix puts the mutex and the mapped file in the machine-wide namespace, so a
    /// service in session 0 and the tool in a user session open the same objects.
    /// </summary>
    class ServiceConfig
    {
        /// <summary>
        /// Mutex name
        /// </summary>
        public const string MutexName = @"Global\SonySDScanUtilityHelperMutex";
        /// <summary>
        /// Memory-mapped file name
        /// </summary>
        public const string MappedFileName = @"Global\SonySDScanUtilityHelperMappedFile";

        /// <summary>
        /// Service Description
        /// </summary>
        public const string Description = "SD Memory Card will be checked. Sony SD Memory Card Lifespan Application cannot be used unless this service is running.";
        /// <summary>
        /// Display name of the service
        /// </summary>
        public const string DisplayName = "Sony SD Scan Utility Application Helper";
        /// <summary>
        /// Service name
        /// </summary>
        public const string ServiceName = "SDScanUtilityHelper";
    }
}
