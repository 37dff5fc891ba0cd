namespace Sony.SDScanUtility
{
    using System.ServiceProcess;

    /// <summary>
    /// Helperのエントリポイント
    /// </summary>
    static class Program
    {
        /// <summary>
        /// サービスを実行する
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new SDScanUtilityHelperService() });
        }
    }
}
