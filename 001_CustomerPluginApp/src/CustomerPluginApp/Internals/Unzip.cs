using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace CustomerPluginApp.Internals
{
    /// <summary>
    /// Reads a zip archive and extracts its files, raising ExtractProgress once for each file.
    /// </summary>
    public class Unzip : IDisposable
    {
        private readonly ZipArchive archive;

        public event EventHandler<FileProgressEventArgs> ExtractProgress;

        public Unzip(string zipFilePath)
        {
            archive = ZipFile.OpenRead(zipFilePath);
        }

        /// <summary>
        /// Extracts every file entry under directoryName, keeping its folders and overwriting what
        /// is there; folder entries (with no file name) only make their folder.
        /// </summary>
        public void ExtractToDirectory(string directoryName)
        {
            List<ZipArchiveEntry> files = archive.Entries.Where(entry => entry.Name.Length > 0).ToList();
            for (int i = 0; i < files.Count; ++i)
            {
                string file_path = Path.Combine(directoryName, files[i].FullName);
                Directory.CreateDirectory(Path.GetDirectoryName(file_path));
                files[i].ExtractToFile(file_path, true);
                ExtractProgress?.Invoke(this, new FileProgressEventArgs(i + 1, files.Count, files[i].FullName));
            }
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }

    public class FileProgressEventArgs : EventArgs
    {
        public FileProgressEventArgs(int currentFile, int totalFiles, string fileName)
        {
            CurrentFile = currentFile;
            TotalFiles = totalFiles;
            FileName = fileName;
        }

        public int CurrentFile { get; private set; }
        public int TotalFiles { get; private set; }
        public string FileName { get; private set; }
    }
}
