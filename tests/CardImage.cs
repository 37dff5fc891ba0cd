using System;
using System.IO;
using System.Text;

namespace Sony.SDScanUtility.Tests
{
    /// <summary>
    /// Writes card images for the kernel32 stand-in (stubs/kernel32.c) into a folder of the test's own.
    /// </summary>
    internal static class CardImage
    {
        /// <summary>Polls until the condition holds, for at most ten seconds.</summary>
        public static bool Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            return condition();
        }

        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "sdscan-tests-" + Guid.NewGuid().ToString("N"));

        static CardImage()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("SDSCAN_CARD_DIR", Folder);
        }

        /// <summary>Page 1 holds the signature, as the helper reads it.</summary>
        public static void Write(char letter, string product, ulong life1, ulong life2, byte spare, string code = "SDZ FOR SONY V03")
        {
            byte[] image = new byte[512 * 4];
            Encoding.ASCII.GetBytes(code.PadRight(16).Substring(0, 16)).CopyTo(image, 512);
            BitConverter.GetBytes(life1).CopyTo(image, 512 + 16);
            BitConverter.GetBytes(life2).CopyTo(image, 512 + 24);
            image[512 + 84] = spare;
            Encoding.ASCII.GetBytes(product).CopyTo(image, 512 + 192);

            // A new image is written beside the folder and moved in whole, so that its arrival is seen complete.
            string path = Path.Combine(Folder, letter + ".img");
            if (File.Exists(path))
            {
                File.WriteAllBytes(path, image);
                return;
            }
            string temporary = Folder + "-" + letter + ".tmp";
            File.WriteAllBytes(temporary, image);
            File.Move(temporary, path);
        }

        public static void Remove(char letter)
        {
            File.Delete(Path.Combine(Folder, letter + ".img"));
        }
    }
}
