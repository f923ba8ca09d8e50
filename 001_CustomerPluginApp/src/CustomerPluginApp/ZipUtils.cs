/*
 * Extracts an archive into a folder, either by running the 7za.exe found next to the running
 * executable or through the Unzip type. Both methods report success only when
 * CustomerPluginApp.exe exists in the expected subfolder of the destination afterwards. Any
 * exception is logged, recorded with the shared error handler and reported as false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CustomerPluginApp.Internals;

namespace CustomerPluginApp
{
    class ZipUtils
    {
        public static bool unzip7z(String src_file_name, String dest_folder_path)
        {
            bool status = false;
            try
            {
                Process appl = new Process();
                string full_path = Process.GetCurrentProcess().MainModule.FileName;
                // The tool must sit in the same folder as the running executable.
                appl.StartInfo.FileName = Path.GetDirectoryName(full_path) + "\\7za.exe";
                // x extracts with folder paths kept, -o sets the output folder with no space after
                // it, and -aoa overwrites existing files without prompting.
                appl.StartInfo.Arguments = "x \"" + src_file_name + "\" -o\"" + dest_folder_path + "\" -aoa";
                appl.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                status = appl.Start();


                App.log.Info(String.Format("unzip7z using 7za.exe - path:{0} - cmd_line:{1} - status:{2}, Waiting for unzipping to complete...", appl.StartInfo.FileName, appl.StartInfo.Arguments, status));
                // Wait (block) for the child process to terminate
                appl.WaitForExit();

                // This replaces the result of Start. The exit code is not read, so success depends
                // only on the expected file being present.
                status = File.Exists(dest_folder_path + "\\EvdezaMeeting\\CustomerPluginApp.exe");
                App.log.Info(String.Format("Unzip 7z source completed - time_taken:{0} - status:{1}", appl.ExitTime.ToString(), status));
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
            return status;
        }

        public static bool unzipgenzip(String src_file_name, String dest_folder_path)
        {
            bool retVal = false;
            try
            {
                using (CustomerPluginApp.Internals.Unzip unzip = new Unzip(src_file_name))
                {
                    App.log.Info("Extracting files from the archive:");

                    // Logs one line per extracted entry, such as "3 of 10: name".
                    unzip.ExtractProgress += (s, e) =>
                    {
                        App.log.Info(String.Format("{0} of {1}: {2}", e.CurrentFile, e.TotalFiles, e.FileName));
                    };

                    unzip.ExtractToDirectory(dest_folder_path);
                }
                // Checked after the using block, so the archive is disposed before the result is
                // decided.
                if (File.Exists(dest_folder_path + "\\EvdezaMeeting\\CustomerPluginApp.exe"))
                    retVal = true;
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
            return retVal;
        }
    }
}
