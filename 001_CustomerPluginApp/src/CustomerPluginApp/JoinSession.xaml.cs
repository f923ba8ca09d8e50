/*
 * Lets a user join a remote-support session and lets AboutWindow check for a newer build of this
 * app. A click validates the name and session ID, shows the loading overlay and hands both trimmed
 * values to a BackgroundWorker that runs Join. Join checks the ID with the server, downloads and
 * unpacks the support package if needed, and starts Connect.exe. Its JOIN_STATUS comes back to the
 * UI thread in RunWorkerCompleted. Failures are recorded in the ErrorCodeHandler singleton on
 * whichever thread they happen, and RunWorkerCompleted reads that singleton back to show the
 * message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace CustomerPluginApp
{
    /// <summary>
    /// Interaction logic for JoinSession.xaml
    /// </summary>
    public partial class JoinSession : UserControl
    {
        /// <summary>
        /// Public because the public Check_update returns it; UPDATED_AND_RESTART is returned only
        /// when a newer version was found and DownloadAndUnpack reported success.
        /// </summary>
        public enum UPDATE_STATUS
        {
            UPTODATE,
            UPDATED_AND_RESTART,
            UPDATE_FAILED
        }

        /// <summary>
        /// Carried boxed in the worker's e.Result from Join on the worker thread to
        /// RunWorkerCompleted on the UI thread.
        /// </summary>
        private enum JOIN_STATUS
        {
            JOINED,
            INVALID_SESSIONID,
            JOIN_FAILED
        }

        /// <summary>
        /// Replaced by a new worker on every accepted click.
        /// </summary>
        private BackgroundWorker join_bgworker;

        public JoinSession()
        {
            InitializeComponent();
        }

        private void OnClickJoinSession(object sender, RoutedEventArgs e)
        {
            try
            {
                // Whitespace-only input is rejected here; the values passed on are trimmed.
                if (String.IsNullOrWhiteSpace(txt_name.Text))
                {
                    MessageBox.Show(Properties.Resources.STR_WARNING_MSG_VALID_NAME);
                    return;
                }
                if (String.IsNullOrWhiteSpace(txt_sessionid.Text))
                {
                    MessageBox.Show(Properties.Resources.STR_WARNING_MSG_VALID_SESSIONID);
                    return;
                }
                // Hidden again in RunWorkerCompleted, or in the catch below if starting the worker
                // fails.
                grid_loading.Visibility = Visibility.Visible;

                App.log.Info("Join session trigerred. Backgroundworker initiated for join task");
                join_bgworker = new BackgroundWorker();
                join_bgworker.DoWork += new DoWorkEventHandler(joinBackgroundWorker_DoWork);
                join_bgworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(joinBackgroundWorker_RunWorkerCompleted);
                // The text is read here on the UI thread because DoWork runs on a pool thread and
                // must not touch the text boxes; index 0 is the name and index 1 is the session
                // ID.
                join_bgworker.RunWorkerAsync(new String[] { txt_name.Text.Trim(), txt_sessionid.Text.Trim() });
            }
            catch (Exception exp)
            {
                grid_loading.Visibility = Visibility.Hidden;
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
        }

        void joinBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            String[] name_and_sessionid = (String[])e.Argument;
            e.Result = Join(name_and_sessionid[0], name_and_sessionid[1]);
        }

        void joinBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                grid_loading.Visibility = Visibility.Hidden;
                // Error is checked first because reading Result when DoWork threw raises an
                // exception instead of returning a value.
                JOIN_STATUS join_status = (e.Error == null) ? (JOIN_STATUS)e.Result : JOIN_STATUS.JOIN_FAILED;
                // JOINED needs no message; the overlay is already hidden.
                if (join_status == JOIN_STATUS.INVALID_SESSIONID)
                {
                    MessageBox.Show(Properties.Resources.STR_WARNING_MSG_VALID_SESSIONID);
                }
                else if (join_status == JOIN_STATUS.JOIN_FAILED)
                {
                    // Shows whatever was last stored in the singleton, such as the message a catch
                    // in Join recorded on the worker thread.
                    MessageBox.Show(ErrorCodeHandler.GetErrorCodeHandlerInstance().getErrorCodeAndMsgAsStr());
                }
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
        }

        /// <summary>
        /// Runs on the join worker thread, so it touches no control. Checks the session ID with the
        /// server, fetches the remote-support package when Connect.exe is missing or the server asks
        /// for an update, and starts Connect.exe for the session.
        /// </summary>
        private JOIN_STATUS Join(String name, String session_id)
        {
            // Stays JOIN_FAILED for any non-200 reply and for any exception caught below.
            JOIN_STATUS status = JOIN_STATUS.JOIN_FAILED;
            try
            {
                int http_status_code = 0;
                // The session ID goes to HttpGetReq under the key "sessionid".
                Dictionary<string, string> data = new Dictionary<string, string> { { "sessionid", session_id } };
                String response = HTTPUtils.HttpGetReq(new Uri(GetServerUrl() + Globals.CHECKSESSIONID_URL), data, ref http_status_code);
                // Any other status code skips parsing and returns JOIN_FAILED.
                if (http_status_code == 200)
                {
                    // A body of "null" deserializes to null, so the null-conditionals turn it, or
                    // a reply missing result or meeting, into INVALID_SESSIONID rather than an
                    // exception.
                    Response session_reply = JsonConvert.DeserializeObject<CheckSessionIDRootobject>(response)?.response;
                    Meeting meeting = session_reply?.result?.meeting;
                    if ((session_reply?.error != null) || (meeting == null))
                    {
                        App.log.Info(String.Format("Session ID:{0} is not valid", session_id));
                        status = JOIN_STATUS.INVALID_SESSIONID;
                    }
                    else
                    {
                        // DownloadAndUnpack unpacks into LocalApplicationData itself, so the
                        // package must hold this EvdezaMeeting folder for Connect.exe to appear at
                        // this path.
                        String connect_exe_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\EvdezaMeeting\\" + Globals.CONNECT_EXE_NAME;
                        // update_needed is compared to the exact string "true", so "True" or a
                        // JSON boolean rendered differently does not trigger a download.
                        if (!File.Exists(connect_exe_path) || (meeting.update_needed == "true"))
                        {
                            // If the file is still absent afterwards, Process.Start below throws
                            // and the catch turns that into JOIN_FAILED.
                            DownloadAndUnpack(Globals.WEB_RS_ZIPDOWNLOAD_PAGE_7Z, Globals.WEB_RS_ZIPDOWNLOAD_PAGE_ZIP, false);
                        }
                        // Example: name "A B", session ID 42 and web_server "srv" give: -sessionid
                        // 42 -name "A B" -wsn srv. The name is quoted so that spaces stay in one
                        // argument.
                        String arguments = String.Format("-sessionid {0} -name \"{1}\" -wsn {2}", session_id, name, meeting.web_server);
                        App.log.Info(String.Format("Starting:{0} - cmd_line:{1}", connect_exe_path, arguments));
                        // Process.Start returns without waiting, so JOINED means only that
                        // Connect.exe was launched.
                        Process.Start(connect_exe_path, arguments);
                        status = JOIN_STATUS.JOINED;
                    }
                }
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
            return status;
        }

        private void OnClickAbout(object sender, RoutedEventArgs e)
        {
            try
            {
                App.log.Info("About clicked");
                // AboutWindow gets this control so it can call Check_update from its own worker
                // thread.
                AboutWindow about_wndw = new AboutWindow(this);
                about_wndw.Owner = Window.GetWindow(this);
                // Modal: the click handler does not return until the About window closes.
                about_wndw.ShowDialog();
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
        }

        /// <summary>
        /// The server named by -wsn, for the session check and the update; without it the requests
        /// fail like any other.
        /// </summary>
        private static String GetServerUrl()
        {
            return "https://" + App.webserver_name;
        }

        /// <summary>
        /// Runs on AboutWindow's worker thread, so it touches no control.
        /// </summary>
        public UPDATE_STATUS Check_update()
        {
            UPDATE_STATUS status = UPDATE_STATUS.UPDATE_FAILED;
            try
            {
                int http_status_code = 0;
                // No query parameters are sent for the version request.
                String response = HTTPUtils.HttpGetReq(new Uri(GetServerUrl() + Globals.EXE_VERSION_URL), null, ref http_status_code);
                if (http_status_code == 200)
                {
                    AgentVersionRootObject versions = JsonConvert.DeserializeObject<AgentVersionRootObject>(response);
                    // A missing or malformed version string throws here, and the catch leaves
                    // UPDATE_FAILED.
                    Version latest_version = new Version(versions.representation.CX_PLUGIN_EXE_VERSION);
                    Version current_version = Assembly.GetExecutingAssembly().GetName().Version;
                    App.log.Info(String.Format("Check update - current_version:{0} - latest_version:{1}", current_version, latest_version));
                    if (latest_version <= current_version)
                    {
                        status = UPDATE_STATUS.UPTODATE;
                    }
                    else if (DownloadAndUnpack(Globals.WEB_CX_PLUGIN_DOWNLOAD_7z, Globals.WEB_CX_PLUGIN_DOWNLOAD_ZIP, true))
                    {
                        status = UPDATE_STATUS.UPDATED_AND_RESTART;
                    }
                }
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
            return status;
        }

        /// <summary>
        /// Downloads a package into the temp folder, the .7z when 7za.exe stands beside the exe, else
        /// the .zip, and unpacks it into LocalApplicationData. With replace_running_exe the running
        /// exe is first renamed to CX_PLUGIN_TEMP_EXE_NAME, so that the package's one can be written.
        /// </summary>
        private static bool DownloadAndUnpack(String url_path_7z, String url_path_zip, bool replace_running_exe)
        {
            bool status = false;
            try
            {
                String exe_path = Process.GetCurrentProcess().MainModule.FileName;
                // The archive format follows from whether 7za.exe sits in the running exe's
                // folder, not from anything the server says.
                bool use_7z = File.Exists(Path.GetDirectoryName(exe_path) + "\\7za.exe");
                String download_url = GetServerUrl() + (use_7z ? url_path_7z : url_path_zip);
                // The temp file takes its name from the last URL segment, so a second download of
                // the same package overwrites the first.
                String archive_path = Path.Combine(Path.GetTempPath(), Path.GetFileName(download_url));
                App.log.Info(String.Format("Downloading url:{0} - to:{1}", download_url, archive_path));
                using (WebClient client = new WebClient())
                {
                    // The download runs before any rename, so a failed download throws into the
                    // catch with the running exe left in place and false returned.
                    client.DownloadFile(download_url, archive_path);
                }

                if (replace_running_exe)
                {
                    String temp_exe_path = Path.Combine(Path.GetDirectoryName(exe_path), Globals.CX_PLUGIN_TEMP_EXE_NAME);
                    // File.Move throws when the target exists, so a leftover copy from an earlier
                    // update is removed first.
                    if (File.Exists(temp_exe_path))
                        File.Delete(temp_exe_path);
                    File.Move(exe_path, temp_exe_path);
                    App.log.Info(String.Format("Renamed running exe:{0} - to:{1}", exe_path, temp_exe_path));
                }

                String dest_folder_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The result depends only on the unpack call; an exception anywhere above leaves
                // false.
                status = use_7z ? ZipUtils.unzip7z(archive_path, dest_folder_path) : ZipUtils.unzipgenzip(archive_path, dest_folder_path);
                App.log.Info(String.Format("Unpacked:{0} - to:{1} - status:{2}", archive_path, dest_folder_path, status));
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
            return status;
        }
    }
}
