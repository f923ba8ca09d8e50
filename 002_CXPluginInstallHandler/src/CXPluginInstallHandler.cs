/*
 * Runs as a Windows Installer custom action that hands the install and uninstall work to
 * CXPluginInstallHelper.exe, which it expects in the user's local application data folder. Install
 * passes -INSTALL with the quoted source directory and rolls the install back if the helper cannot
 * be started. Uninstall passes -UNINSTALL and ignores the outcome. Whether to ask for elevation
 * comes from a static flag, set once when the type loads, from the current user's group SIDs.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;

namespace CXPluginInstallHandler
{
    [RunInstaller(true)]
    public partial class CXPluginInstallHandler : Installer
    {
        public CXPluginInstallHandler()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            // Quotes are removed so that the value can be wrapped in exactly one pair of quotes
            // below.
            string srcDir = (Context.Parameters["srcDir"] ?? string.Empty).Replace("\"", string.Empty);
            // Trailing backslashes are doubled so they don't escape the closing quote: C:\dir\
            // becomes C:\dir\\, which the helper's command line reads back as C:\dir\.
            srcDir = Regex.Replace(srcDir, @"(\\+)$", "$1$1");
            string arguments = " -INSTALL" + " -srcDir " + '"' + srcDir + '"';
            // Throwing makes the host roll the install back instead of reporting it done.
            if (!ExecuteAppAsAdmin(cxplugintmpfilepath + "\\CXPluginInstallHelper.exe", IsUserAdmin, arguments))
                throw new InstallException("CXPluginInstallHelper.exe -INSTALL could not be run");
            base.Install(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {
            string arguments = " -UNINSTALL";
            // Unlike Install, a helper that fails to start does not stop the uninstall.
            ExecuteAppAsAdmin(cxplugintmpfilepath + "\\CXPluginInstallHelper.exe", IsUserAdmin, arguments);
            base.Uninstall(savedState);
        }

        public static bool IsCurrentlyLoggedinUserIsAdmin(string username)
        {
            var isadmin = false;
            PrincipalContext AccountCtx;
            try
            {
                // Throws ActiveDirectoryObjectNotFoundException when the machine is not joined to
                // a domain, which selects the local machine's accounts.
                Domain.GetComputerDomain();
                try
                {
                    AccountCtx = new PrincipalContext(ContextType.Domain);
                }
                catch (PrincipalServerDownException)
                {
                    // A joined machine whose domain controller can't be reached also falls back to
                    // local accounts.
                    AccountCtx = new PrincipalContext(ContextType.Machine);
                }
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                AccountCtx = new PrincipalContext(ContextType.Machine);
            }

            // An unknown user gives null and so counts as not an admin.
            UserPrincipal u = UserPrincipal.FindByIdentity(AccountCtx, username);
            if (u != null)
            {
                // Checks the user's group memberships, nested ones included, against four
                // well-known administrator SIDs.
                isadmin = u.GetAuthorizationGroups().Any(principal => principal.Sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid) ||
                                                                      principal.Sid.IsWellKnown(WellKnownSidType.AccountDomainAdminsSid) ||
                                                                       principal.Sid.IsWellKnown(WellKnownSidType.AccountAdministratorSid) ||
                                                                       principal.Sid.IsWellKnown(WellKnownSidType.AccountEnterpriseAdminsSid));
            }

            return isadmin;
        }

        bool ExecuteAppAsAdmin(string exe_path, bool isAdmin, string cmdline)
        {
            bool status = false;
            try
            {
                Process cmd = new Process();
                cmd.StartInfo.UseShellExecute = true;
                cmd.StartInfo.FileName = '"' + exe_path + '"';
                if (isAdmin)
                {
                    // The elevation verb is set only when the user was found in an admin group,
                    // and it needs UseShellExecute to be set above.
                    cmd.StartInfo.Verb = "runas";
                }
                cmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                cmd.StartInfo.CreateNoWindow = true;
                cmd.StartInfo.Arguments = cmdline;
                // Success means only that the helper started; the call then blocks until the
                // helper exits, but its exit code is not read.
                status = cmd.Start();

                // Wait for process to exit
                cmd.WaitForExit();

            }
            catch (Exception)
            {
                // Any failure to launch, such as a missing file or a declined elevation prompt, is
                // reported as false rather than thrown.
                return false;
            }
            return status;
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the container made in InitializeComponent is released here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Initializes the component
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }

}
