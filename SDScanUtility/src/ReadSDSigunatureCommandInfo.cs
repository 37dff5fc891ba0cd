namespace Sony.SDScanUtility
{
    /// <summary>
    /// The cast of the UInt64 command ID to int is a constant conversion, so a value outside the
    /// int range fails at compile time. In area 4 the product name spans bytes 192 to 207.
    /// </summary>
    class ReadSDSigunatureCommandInfo
    {
        /// <summary>
        /// Drive check command (Read SD signature)
        /// </summary>
        public const int CommandIDReadSDSignature = (int)DriveCheckCommandInfo.CommandIDReadSDSigunature;
        /// <summary>
        /// Result code of SD signature
        /// </summary>
        public const int ResultCodeSize = 1;
        /// <summary>
        /// Length of SD signature
        /// </summary>
        public const int LengthSignatureData = 80;
        /// <summary>
        /// Equals the 16 characters of CharacterCode; keep the two in step.
        /// </summary>
        public const int LengthCharacterCode = 16;

        /// <summary>
        /// Result code offset of SD signature
        /// </summary>
        public const int Data3OffsetResult = 0;
        /// <summary>
        /// Character code offset of SD signature
        /// </summary>
        public const int Data3OffsetCode = 8;
        /// <summary>
        /// Win32 error (UInt32) offset of SD signature
        /// </summary>
        public const int Data3OffsetWin32Error = 4;
        /// <summary>
        /// Result code meaning "no answer yet": the tool fills area 3 with it before the request and waits until the
        /// helper overwrites it
        /// </summary>
        public const byte ResultWaiting = 0xFE;

        /// <summary>
        /// Character code offset of SDSignatureData
        /// </summary>
        public const int Data4OffsetCharacterCode = 0;
        /// <summary>
        /// Life information 1 offset of SDSignatureData
        /// </summary>
        public const int Data4OffsetLifeInformation1 = 16;
        /// <summary>
        /// Life information 2 offset of SDSignatureData
        /// </summary>
        public const int Data4OffsetLifeInformation2 = 24;
        /// <summary>
        /// SpareBlockRate offset of SDSignatureData
        /// </summary>
        public const int Data4OffsetSpareBlockRate = 84;
        /// <summary>
        /// ProductName offset of SDSignatureData
        /// </summary>
        public const int Data4OffsetProductName = 192;
        /// <summary>
        /// ProductName size of SDSignatureData
        /// </summary>
        public const int Data4SizeProductName = 16;

        /// <summary>
        /// If this text changes length, LengthCharacterCode must change with it.
        /// </summary>
        public const string CharacterCode = "SDZ FOR SONY V03";
    }
}
