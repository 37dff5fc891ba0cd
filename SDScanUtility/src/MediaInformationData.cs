/*
 * Carries one media query outcome: an error status, a Win32 code, optional card values, and
 * presence and cancel flags; new instances mark media present.
 */
namespace Sony.SDScanUtility
{
    public class MediaInformationData
    {
        public ErrorReason Status;
        public uint Win32Error;
        public SFGSpecificValues? Data;
        public bool IsExist;
        public bool IsCancel;

        public MediaInformationData()
        {
            Status = ErrorReason.Unknown;
            Win32Error = 0;
            IsExist = true;
            IsCancel = false;
        }
    }
}
