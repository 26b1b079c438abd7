/*
 * Extension IsDirectory is true for a non-null zip entry whose Name is empty or whose FullName
 * ends in a backslash.
 */
using System;
using System.IO.Compression;
namespace VocomDevices.Compression
{
    public static class ZipArchiveEntryExtensions
    {
        public static bool IsDirectory(this ZipArchiveEntry entry)
        {
            return entry != null && (String.IsNullOrEmpty(entry.Name) || entry.FullName.EndsWith("\\"));
        }
    }
}
