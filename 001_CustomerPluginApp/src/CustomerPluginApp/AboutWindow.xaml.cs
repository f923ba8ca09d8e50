/*
 * Shows the running assembly's version and lets the user check for and apply an update. Clicking
 * the check link hides the link, shows a busy state and starts a BackgroundWorker. The worker's
 * work step asks the owning JoinSession window for an update and stores the result in
 * update_status_value. When the worker completes, the completion handler reads that same field on
 * the UI thread and shows the matching message. Closing the window asks a busy worker to cancel,
 * and the restart handler shuts the app down and starts the same executable again with the current
 * command-line arguments.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CustomerPluginApp
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Null until the first check starts, so OnClosing tests for null before touching it.
        /// </summary>
        private BackgroundWorker check_update_bgworker;
        /// <summary>
        /// Owner that performs the actual check; if it is null, no check runs and the status keeps
        /// its previous value.
        /// </summary>
        private JoinSession parent_wndw;
        /// <summary>
        /// Written by check_for_update on the worker thread and read by the completion handler on
        /// the UI thread. It starts as UPTODATE, so a run that never sets it reports up to date.
        /// </summary>
        private JoinSession.UPDATE_STATUS update_status_value;

        public AboutWindow(JoinSession joinSession_wndw)
        {
            parent_wndw = joinSession_wndw;
            InitializeComponent();
            check_update_bgworker = null;
            update_status_value = JoinSession.UPDATE_STATUS.UPTODATE;
            lbl_version.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString() + " (32-bit)";
        }

        /// <summary>
        /// The link is hidden here and never shown again in this window, so only one check can
        /// start per window instance.
        /// </summary>
        private void CheckUpdate_Navigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                hyperlnk_checkupdate.Visibility = System.Windows.Visibility.Hidden;
                LoadingIcon.Visibility = System.Windows.Visibility.Visible;
                lbl_updatestatus_txt.Visibility = System.Windows.Visibility.Visible;

                App.log.Info("CheckUpdate trigerred. Backgroundworker initiated for update task");
                check_update_bgworker = new BackgroundWorker();
                check_update_bgworker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                check_update_bgworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                // Needed so OnClosing can call CancelAsync; without it, CancelAsync throws
                // InvalidOperationException.
                check_update_bgworker.WorkerSupportsCancellation = true;
                check_update_bgworker.RunWorkerAsync();

            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it must not touch controls; its only output is the
        /// update_status_value field.
        /// </summary>
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                check_for_update();
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }

        }

        /// <summary>
        /// Returns true for UPDATED_AND_RESTART or UPTODATE and false otherwise, including when no
        /// parent window is set; DoWork discards this result.
        /// </summary>
        private bool check_for_update()
        {
            bool status = false;
            try
            {
                if (parent_wndw != null)
                {
                    update_status_value = parent_wndw.Check_update();
                    if (update_status_value == JoinSession.UPDATE_STATUS.UPDATED_AND_RESTART)
                    {
                        App.log.Info("App updated successfully, waiting for cx input to restart & apply new changes");
                        status = true;
                    }
                    else if (update_status_value == JoinSession.UPDATE_STATUS.UPTODATE)
                    {
                        App.log.Info("App is upto date.");
                        status = true;
                    }
                    else if (update_status_value == JoinSession.UPDATE_STATUS.UPDATE_FAILED)
                    {
                        App.log.Info("Check update failed");
                    }
                }

            }
            catch (Exception exp)
            {
                status = false;
                // Forcing UPDATE_FAILED here makes the completion handler show the failure text
                // instead of an earlier status.
                update_status_value = JoinSession.UPDATE_STATUS.UPDATE_FAILED;
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }

            return status;
        }

        /// <summary>
        /// Runs on the UI thread because the worker was created there, so controls can be changed
        /// directly.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // After a cancelled run nothing is changed. Exceptions inside the work step are
                // caught there, so they do not reach e.Error.
                if ((e.Error == null) && !e.Cancelled)
                {
                    LoadingIcon.Visibility = System.Windows.Visibility.Hidden;
                    lbl_updatestatus_txt.Visibility = System.Windows.Visibility.Hidden;
                    if (update_status_value == JoinSession.UPDATE_STATUS.UPDATED_AND_RESTART)
                    {
                        // In this case only the restart label is shown, and the status label stays
                        // hidden.
                        lbl_restartupdatestatus_txt.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (update_status_value == JoinSession.UPDATE_STATUS.UPTODATE)
                    {
                        Img_updatetick.Visibility = System.Windows.Visibility.Visible;
                        lbl_updatestatus_txt.Content = Properties.Resources.STR_APP_IS_UPTO_DATE;
                        lbl_updatestatus_txt.Visibility = System.Windows.Visibility.Visible;
                        // The status label is reused for the result text and moved to the same
                        // position in both the up-to-date and failed cases.
                        lbl_updatestatus_txt.Margin = new Thickness(162.394, 97.605, 81.605, 43.394);

                    }
                    else if (update_status_value == JoinSession.UPDATE_STATUS.UPDATE_FAILED)
                    {
                        lbl_updatestatus_txt.Content = Properties.Resources.STR_APP_UPDATE_FAILED_MSG;
                        lbl_updatestatus_txt.Visibility = System.Windows.Visibility.Visible;
                        lbl_updatestatus_txt.Margin = new Thickness(162.394, 97.605, 81.605, 43.394);
                    }
                }
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
        }

        /// <summary>
        /// Only a worker that exists and is still busy gets a cancel request, and e.Cancel is never
        /// set, so the window still closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                if ((check_update_bgworker != null) && (check_update_bgworker.IsBusy == true))
                {
                    App.log.Info("Close triggerred during update process. Force killing update thread");
                    check_update_bgworker.CancelAsync();
                }
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
        }

        private void OnClickAppRestart(object sender, RoutedEventArgs e)
        {
            try
            {
                String[] cmdline_args = Environment.GetCommandLineArgs();
                // Element zero of the command-line array is the program path, which is started
                // again below.
                String exeDir = cmdline_args[0];
                // The flags (-org, -wsn) are handed on, each quoted, so the new build keeps the title
                // and the server.
                String arguments = String.Join(" ", cmdline_args.Skip(1).Select(arg => "\"" + arg + "\""));

                // With the arguments -org and My Org, the new process gets the program path plus
                // "-org" "My Org".
                App.log.Info(String.Format("Restarting app after update with cmd_line:{0} {1}", exeDir, arguments));
                // Shutdown only asks the app to end and then returns, so the next line still
                // starts the new process.
                App.Current.Shutdown();
                Process.Start(exeDir, arguments);
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
        }
    }
}
