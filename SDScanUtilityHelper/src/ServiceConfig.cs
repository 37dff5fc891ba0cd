using System;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// サービスの設定
    /// </summary>
    class ServiceConfig
    {
        /// <summary>
        /// Mutexの名前
        /// </summary>
        public const string MutexName = @"Global\SonySDScanUtilityHelperMutex";

        /// <summary>
        /// サービスで共有するメモリのファイル名
        /// </summary>
        public const string MappedFileName = @"Global\SonySDScanUtilityHelperMappedFile";

        /// <summary>
        /// Service Description
        /// </summary>
        public const string Description = "SD Memory Card will be checked. Sony SD Memory Card Lifespan Application cannot be used unless this service is running.";

        /// <summary>
        /// Service Display Name
        /// </summary>
        public const string DisplayName = "Sony SD Scan Utility Application Helper";

        /// <summary>
        /// Service Name
        /// </summary>
        public const string ServiceName = "SDScanUtilityHelper";
    }
}
