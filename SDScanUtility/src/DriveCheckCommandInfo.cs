using System;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// Both version bounds are 0, so version 0 is the only one in range. The command ID sits at
    /// offset 8, one UInt64 after the version at offset 0.
    /// </summary>
    class DriveCheckCommandInfo
    {
        /// <summary>
        /// Minimum communication version supported by this software
        /// </summary>
        public const UInt64 SupportMinVersion = 0;
        /// <summary>
        /// Maximum communication version supported by this software
        /// </summary>
        public const UInt64 SupportMaxVersion = 0;

        /// <summary>
        /// Drive check command (Read SD signature)
        /// </summary>
        public const UInt64 CommandIDReadSDSigunature = 1;

        /// <summary>
        /// Data1 offset of various versions
        /// </summary>
        public const int Data1OffsetVersion = 0;
        /// <summary>
        /// Data1 offset of commands
        /// </summary>
        public const int Data1OffsetCommandID = 8;
        /// <summary>
        /// Data1 offset of the drive letter (one ASCII byte, e.g. 'E')
        /// </summary>
        public const int Data1OffsetDrive = 16;

        /// <summary>
        /// Service custom command of the drive check (Windows custom commands are 128 to 255)
        /// </summary>
        public const int CustomCommandDriveCheck = 128;
    }
}
