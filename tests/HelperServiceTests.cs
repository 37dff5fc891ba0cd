extern alias helper;

using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using Xunit;
using Service = helper::Sony.SDScanUtility.SDScanUtilityHelperService;
using MemoryMappedFileLib = helper::Sony.SDScanUtility.MemoryMappedFileLib;
using TraceLib = helper::Sony.SDScanUtility.TraceLib;

namespace Sony.SDScanUtility.Tests
{
    /// <summary>
    /// The helper service as Windows (or the tool's stand-in) drives it: a request in the shared memory under the
    /// mutex, the custom command, the result read back.
    /// </summary>
    public class HelperServiceTests : IDisposable
    {
        private const string MappedFileName = @"Global\SonySDScanUtilityHelperMappedFile";
        private const string MutexName = @"Global\SonySDScanUtilityHelperMutex";
        private const int DriveCheck = 128;

        private readonly Service service = new Service();

        public HelperServiceTests()
        {
            Call("OnStart", new object[] { new string[0] });
        }

        public void Dispose()
        {
            Call("OnStop");
        }

        private void Call(string name, params object[] args)
        {
            typeof(ServiceBase).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        /// <summary>Writes data area 1, runs the command, returns data areas 3 and 4.</summary>
        private byte[][] Request(ulong version, ulong commandID, char drive, int command = DriveCheck)
        {
            using (var mutex = Mutex.OpenExisting(MutexName))
            using (var file = MemoryMappedFile.OpenExisting(MappedFileName))
            using (var view = file.CreateViewAccessor())
            {
                mutex.WaitOne();
                view.Write(0, version);
                view.Write(8, commandID);
                view.Write(16, (byte)drive);
                for (int i = 0; i < 4096; i++)
                {
                    view.Write(8192 + i, (byte)0xFE);
                }
                mutex.ReleaseMutex();

                Call("OnCustomCommand", command);

                var result = new byte[4096];
                var data = new byte[4096];
                view.ReadArray(8192, result, 0, result.Length);
                view.ReadArray(12288, data, 0, data.Length);
                return new[] { result, data };
            }
        }

        [Fact]
        public void ReadsTheSignatureOfTheCard()
        {
            CardImage.Write('S', "CARD-64G", 3, 40, 97);

            byte[][] answer = Request(0, 1, 'S');

            Assert.Equal(0, answer[0][0]);
            Assert.Equal("SDZ FOR SONY V03", Encoding.ASCII.GetString(answer[0], 8, 16));
            Assert.Equal("CARD-64G", Encoding.ASCII.GetString(answer[1], 192, 16).TrimEnd('\0'));
            Assert.Equal(3UL, BitConverter.ToUInt64(answer[1], 16));
            Assert.Equal(40UL, BitConverter.ToUInt64(answer[1], 24));
            Assert.Equal(97, answer[1][84]);
        }

        [Fact]
        public void ACardWithAnotherCharacterCodeIsNotSupported()
        {
            CardImage.Write('T', "OTHER", 1, 1, 100, "SOMETHING ELSE  ");

            Assert.Equal((byte)20, Request(0, 1, 'T')[0][0]);
        }

        [Fact]
        public void ADriveWithNoImageGivesTheFailingCallAsReason()
        {
            CardImage.Remove('U');

            byte[] result = Request(0, 1, 'U')[0];

            Assert.Equal((byte)1, result[0]);
            Assert.Equal(2U, BitConverter.ToUInt32(result, 4));
        }

        [Theory]
        [InlineData(1UL, 1UL, DriveCheck)]
        [InlineData(0UL, 2UL, DriveCheck)]
        [InlineData(0UL, 1UL, 129)]
        public void UnsupportedVersionCommandIDOrCommandGives255(ulong version, ulong commandID, int command)
        {
            CardImage.Write('S', "CARD-64G", 3, 40, 97);

            byte[] result = Request(version, commandID, 'S', command)[0];

            Assert.All(result, b => Assert.Equal(255, b));
        }

        [Fact]
        public void EachDataAreaKeepsItsOwnBytes()
        {
            var lib = new MemoryMappedFileLib();
            for (int area = 0; area < 4; area++)
            {
                lib.MMFDataList[area].Fill((byte)(area + 1));
            }
            lib.SetMemoryMappedFileData();
            lib.GetMemoryMappedFileData();

            for (int area = 0; area < 4; area++)
            {
                Assert.All(lib.MMFDataList[area], b => Assert.Equal(area + 1, b));
            }
        }

        [Fact]
        public void AFullLogIsMovedToTheBackupEvenWhenThereIsNoBackupYet()
        {
            string log = Path.Combine(CardImage.Folder, "log.txt");
            string backup = Path.Combine(CardImage.Folder, "log.bk.txt");
            File.WriteAllBytes(log, new byte[512 * 1024]);

            typeof(TraceLib).GetMethod("FileBackup", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { log, backup });

            Assert.False(File.Exists(log));
            Assert.Equal(512 * 1024, new FileInfo(backup).Length);
        }
    }
}
