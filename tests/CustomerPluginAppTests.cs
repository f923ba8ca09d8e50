/*
 * Covers two pieces of app code with xUnit. One test checks that Unzip writes nested files over an
 * existing one, skips folder entries and reports progress per file. The other checks how the
 * ErrorCodeHandler singleton formats its message with and without an error code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using CustomerPluginApp;
using CustomerPluginApp.Internals;
using Xunit;

namespace ClientTests
{
    public class CustomerPluginAppTests
    {
        [Fact]
        public void UnzipExtractsEveryFileUnderItsFoldersAndReportsEach()
        {
            // A random folder name keeps runs from colliding with each other or with earlier
            // leftovers.
            string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string zip_path = Path.Combine(work, "update.zip");
            string dest = Path.Combine(work, "dest");
            Directory.CreateDirectory(Path.Combine(dest, "EvdezaMeeting"));
            // A file already in place proves that extraction overwrites rather than fails.
            File.WriteAllText(Path.Combine(dest, "EvdezaMeeting", "CustomerPluginApp.exe"), "old build");
            using (ZipArchive zip = new ZipArchive(File.Create(zip_path), ZipArchiveMode.Create))
            {
                // A folder entry has an empty Name, so Unzip skips it; that is why the total is 2
                // and not 3.
                zip.CreateEntry("EvdezaMeeting/");
                foreach (string name in new[] { "EvdezaMeeting/CustomerPluginApp.exe", "EvdezaMeeting/lang/en.txt" })
                    using (Stream s = zip.CreateEntry(name).Open())
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes("bytes of " + name);
                        s.Write(bytes, 0, bytes.Length);
                    }
            }

            var progress = new List<string>();
            using (Unzip unzip = new Unzip(zip_path))
            {
                unzip.ExtractProgress += (s, e) => progress.Add(e.CurrentFile + " of " + e.TotalFiles + ": " + e.FileName);
                unzip.ExtractToDirectory(dest);
            }

            Assert.Equal("bytes of EvdezaMeeting/CustomerPluginApp.exe", File.ReadAllText(Path.Combine(dest, "EvdezaMeeting", "CustomerPluginApp.exe")));
            Assert.Equal("bytes of EvdezaMeeting/lang/en.txt", File.ReadAllText(Path.Combine(dest, "EvdezaMeeting", "lang", "en.txt")));
            // Progress follows entry order, counts from 1 and reports the full path inside the
            // archive.
            Assert.Equal(new[] { "1 of 2: EvdezaMeeting/CustomerPluginApp.exe", "2 of 2: EvdezaMeeting/lang/en.txt" }, progress);
        }

        [Fact]
        public void ErrorMessageShowsTheCodeOnlyWhenThereIsOne()
        {
            ErrorCodeHandler handler = ErrorCodeHandler.GetErrorCodeHandlerInstance();
            // The handler is a shared singleton, so each set replaces the previous message; only
            // this call passes the code 404 that produces the " - error:404" suffix.
            handler.setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.HTTP_ERROR, "System.Net.WebException", "Not Found", 404);
            Assert.Equal("[HTTP_ERROR] (System.Net.WebException): Not Found - error:404", handler.getErrorCodeAndMsgAsStr());
            // Without a code argument the string ends at the message with no error suffix.
            handler.setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, "System.IO.IOException", "Disk full");
            Assert.Equal("[WIN_ERROR] (System.IO.IOException): Disk full", handler.getErrorCodeAndMsgAsStr());
        }
    }
}
