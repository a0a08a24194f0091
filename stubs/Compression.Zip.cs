// Stand-in for the instrument framework's zip compressor: one zip entry, named by the caller, through
// System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace Agilent.B1500.Compression.Zip
{
    public class ZipCompressor
    {
        public void Compress(Stream source, Stream destination, string entryName)
        {
            using (var zip = new ZipArchive(destination, ZipArchiveMode.Create, true))
            {
                ZipArchiveEntry entry = zip.CreateEntry(entryName);
                // A fixed time makes the same data give the same bytes.
                entry.LastWriteTime = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);
                using (var s = entry.Open()) { source.CopyTo(s); }
            }
        }

        public void Decompress(Stream source, string entryName, Stream destination)
        {
            using (var zip = new ZipArchive(source, ZipArchiveMode.Read, true))
            {
                ZipArchiveEntry entry = zip.GetEntry(entryName);
                if (entry == null) { throw new InvalidDataException("No zip entry " + entryName); }
                using (var s = entry.Open()) { s.CopyTo(destination); }
            }
        }
    }
}
