// Stand-in for Ionic.Tar (the tar reader FirmwareFlashProgram unpacks firmware bundles with), which
// no package serves: it hands on to SharpZipLib's tar reader.
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

namespace Ionic
{
    public static class Tar
    {
        /// <summary>
        /// The names of the entries in the tar stream; data that is no tar throws (a bad header
        /// checksum) or gives no entries. The stream is left open.
        /// </summary>
        public static IList<string> List(Stream stream)
        {
            List<string> names = new List<string>();
            using (TarInputStream tar = new TarInputStream(stream, Encoding.UTF8) { IsStreamOwner = false })
            {
                for (TarEntry entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
                    names.Add(entry.Name);
            }
            return names;
        }

        /// <summary>
        /// Writes the entries of the tar stream under directory; an entry whose path leads out of
        /// it throws.
        /// </summary>
        public static void Extract(Stream stream, string directory)
        {
            using (TarArchive archive = TarArchive.CreateInputTarArchive(stream, Encoding.UTF8))
            {
                archive.IsStreamOwner = false;
                archive.ExtractContents(directory);
            }
        }
    }
}
