/*
 * Runs an unattended update pass from the command line and reports the result through a tray
 * balloon. Main either diverts a lone continue-install argument to the post-reboot path or drops a
 * leading scheduler prefix, then hands the rest to StartCommandLineParameters. That method
 * validates the search and action arguments, asks the SDK for applicable updates, filters them by
 * severity, reboot type and license, and downloads or installs them. The static sdk and updates
 * fields carry state from the search through the filter and the action to the balloon and GUI
 * handlers, and searchMode and notifyMethod, set during validation, steer every later switch.
 * Clicking the balloon either opens the matching GUI on a new thread or, when nothing was found,
 * exits the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Telrevex;
using Telrevex.ConnectionSettings;
using Telrevex.Notification;
using Telrevex.Util;
using Rendavan.Beans;
using Rendavan.Coreq;
using Rendavan.Engine.Process;
using Rendavan.Environment;
using Rendavan.GenericPackageInstaller;
using Rendavan.Gui;
using Rendavan.Gui.FlowScreens;
using Rendavan.Gui.Util;
using Rendavan.Nls;
using Rendavan.Sdk;
using Rendavan.Sdk.Exceptions;
using Rendavan.Util.Log;

namespace Rendavan.CommandLine
{
    /// <summary>
    /// summary
    /// </summary>
    public class CommandLineParameters
    {
        /// <summary>
        /// summary
        /// </summary>
        private static SuSdk sdk = null;
        
        /// <summary>
        /// summary
        /// </summary>
        private RendavanLogger rendavanLogger = RendavanLogger.Instance;
        
        /// <summary>
        /// summary
        /// </summary>
        private static Rendavan.Beans.Update[] updates = null;

        /// <summary>
        /// summary
        /// </summary>
        private string searchMode = null;
        
        /// <summary>
        /// summary
        /// </summary>
        private string notifyMethod = null;
        
        /// <summary>
        /// summary
        /// </summary>
        private bool showSchedulerLic = false;

        /// <summary>
        /// summary
        /// </summary>
        private string repositoryLocation = null;
        /// <summary>
        /// summary
        /// </summary>
        private NotificationIcon notifyIcon = null;
        
        /// <summary>
        /// summary
        /// </summary>
        private ContextMenu contextMenu = null;
        
        /// <summary>
        /// summary
        /// </summary>
        private MenuItem menuItemExit = null;
        
        /// <summary>
        /// summary
        /// </summary>
        private MenuItem menuItemLaunch = null;
        
        /// <summary>
        /// summary
        /// </summary>
        private const string SEARCH = "-search";
        
        /// <summary>
        /// summary
        /// </summary>
        private const string CRITICAL = "C";
        
        /// <summary>
        /// summary
        /// </summary>
        private const string RECOMMENDED = "R";
        
        /// <summary>
        /// summary
        /// </summary>
        private const string ACTION = "-action";
        
        /// <summary>
        /// summary
        /// </summary>
        private const string LIST = "LIST";
        
        /// <summary>
        /// summary
        /// </summary>
        private const string DOWNLOAD = "DOWNLOAD";
        
        /// <summary>
        /// summary
        /// </summary>
        private const string INSTALL = "INSTALL";
        /// <summary>
        /// summary
        /// </summary>
        /// 
        private const string REPOSITORY = "-repository";

        /// <summary>
        /// summary
        /// </summary>
        /// 
        private const string SCHEDULER = "-scheduler";
        /// <summary>
        /// Prefix that Main drops from the front of the arguments before they are validated.
        /// </summary>
        private const string COMMAND_LINE = "/CM";
        /// <summary>
        /// When this is the only argument, Main hands the run to ContinueAfterReboot and skips the
        /// search entirely.
        /// </summary>
        private const string CONTINUE_INSTALL = "CONTINUEINSTALL";
        /// <summary>
        /// summary
        /// </summary>
        private const string SEVERITY_CRITICAL = "Critical";
        
        /// <summary>
        /// summary
        /// </summary>
        private const string SEVERITY_OPTIONAL = "Optional";

        /// <summary>
        /// summary
        /// </summary>
        private const string SEVERITY_EXTRA = "Extra";
        
        /// <summary>
        /// summary
        /// </summary>
        private string appId = null;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineParameters" /> class.
        /// </summary>
        public CommandLineParameters()
        {
        }
        /// <summary>
        /// Gets or sets the ApplicationId property value.
        /// </summary>
        public string ApplicationId
        {
            // The value is copied onto the SDK in SearchForUpdates before the SDK is queried; Main
            // never sets it, so a run started from Main passes null.
            get
            {
                return this.appId;
            }

            set
            {
                this.appId = value;
            }
        }

        /// <summary>
        /// Starts the command line parameters.
        /// </summary>
        /// <param name="arguments">summary</param>
        public void StartCommandLineParameters(string[] arguments)
        {
            try
            {
                // The GUI layer is initialized before the arguments are checked, so it runs even
                // when validation then rejects them.
                GUIManager.InitializeGUI();
                // A false result ends the run here with no balloon and no search; see
                // ValidateArguments for the accepted layout.
                if (!this.ValidateArguments(arguments))
                {
                    return;
                }

                Telrevex.ConnectionSettings.ConnectionSettings.ShowDialog = false;
                // Fills the static updates array that FilterUpdates, the actions, the balloons and
                // the GUI all read.
                this.SearchForUpdates();
                if (updates.Length == 0) 
                {
                    // LaunchBallonNoResultsFound enters a message loop with Application.Run, and
                    // its click handlers end the process with Environment.Exit, so the run stops
                    // here when nothing applies unless the loop ends some other way.
                    LaunchBallonNoResultsFound();
                }
                this.FilterUpdates();
                // notifyMethod was upper-cased at the end of ValidateArguments, so these
                // exact-case constants match it; LIST performs no action and leaves the filtered
                // list for the balloon and the pick list.
                switch (this.notifyMethod)
                {
                    case LIST:
                        break;
                    case DOWNLOAD:
                        this.DownloadUpdates();
                        break;
                    case INSTALL:
                        this.DownloadAndInstallUpdates();
                        break;
                }
            
                // By now updates holds the action's result, or an empty array when the action
                // failed, so a failed download or install shows the up-to-date message instead of
                // the action message.
                if (updates.Length > 0)
                {
                    LaunchBallon();
                }
                else
                {
                    LaunchBallonNoResultsFound();
                }
            }
            catch (RestartNeededException)
            {
                // The SDK is shut down before the restart is requested; the finally block below
                // runs afterwards as well.
                sdk.ShutDownApplication();
                SuSdk.RestartApplication();
            }
            catch (AnotherInstanceRunningException)
            {
            }
            catch (Exception e)
            {               
                // Any other failure, including one rethrown by FilterUpdates, is logged and
                // reported to the user as the no-updates balloon.
                rendavanLogger.Severe("Error on command line parameters", e);
                this.LaunchBallonNoResultsFound(); 
            }           
            finally
            {
                // sdk is static and is assigned only in SearchForUpdates, so it stays null when
                // validation failed before any search.
                if (null != sdk)
                    sdk.ShutDownApplication();
            }
        }

        /// <summary>
        /// Searches for updates.
        /// </summary>
        private void SearchForUpdates()
        {
            // Both values are logged after ValidateArguments has upper-cased them.
            rendavanLogger.Info("Searching for Updates: " + searchMode);
            rendavanLogger.Info("Notify method: " + notifyMethod);
            // The SDK instance is kept in a static field so the handlers and the shutdown in
            // StartCommandLineParameters reach the same object.
            sdk = SuSdk.Instance;
            sdk.ApplicationId = this.ApplicationId;
            SystemProperties sp = sdk.GetSystemProperties();
            rendavanLogger.Info("The System Properties are:\n" + sp.Mtm + "\n" + sp.Os + "\n" + sp.OsLanguage);
            // Replaces any earlier contents of the static array with every update the SDK reports
            // as applicable, before any filtering.
            updates = sdk.GetApplicableUpdates();
        }

        /// <summary>
        /// Check if object is null
        /// </summary>
        private bool isNull(object val)
        {
            if (val == null) return true;
            return false;
        }
        /// <summary>
        /// Filters the updates.
        /// </summary>
        private void FilterUpdates()
        {
            // Built as an ArrayList because ArrayListToUpdate takes that type; the cast at the end
            // of the method depends on it.
            IList listUpdates = new ArrayList();
            string reboot = "";

            try
            {
                bool scheduledOptional = false;

                // True only when the repository is in LOCAL mode and IgnoreLocalLicense is YES; in
                // that case the DOWNLOAD and INSTALL branches keep updates without checking
                // LicenseAvailable, and otherwise an update needs LicenseAvailable to be kept for
                // those actions.
                bool isLocalLicense = StringUtilities.Compare(
                    EnvironmentManager.Instance.RepositoryMode, "LOCAL", true) && 
                    StringUtilities.Compare(EnvironmentManager.Instance.IgnoreLocalLicense, "YES", true);

                foreach (Rendavan.Beans.Update update in updates)                    
                {
                    // After ValidateArguments, searchMode is C or R; any other value matches no
                    // case and adds nothing, leaving an empty result.
                    switch (searchMode)
                    {
                        case CRITICAL:
                            // An update without reboot data gets "default", which the INSTALL
                            // branch compares against "Default" with the same Compare call used
                            // for real reboot types; reboot is reassigned for every update, so no
                            // value carries over from the previous one.
                            if (isNull(update.Package.Reboot)) reboot = "default";
                            else reboot = update.Package.Reboot.Type.ToString();

                            // Worked case for C: an Extra update is kept only by LIST; a Critical
                            // one is kept by LIST, by DOWNLOAD when licensed, and by INSTALL only
                            // when licensed and its reboot value matches "Default"; any other
                            // severity is dropped by all three actions.
                            if (notifyMethod == LIST)
                            {
                                if (StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_CRITICAL, true) ||
                                    StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_EXTRA, true))
                                {
                                    listUpdates.Add(update);
                                }
                            }
                            else if (notifyMethod == DOWNLOAD)
                            {
                                // The right side of the OR matters only when isLocalLicense is
                                // false, so the test reads as: the local license override, or
                                // LicenseAvailable on the update.
                                if (isLocalLicense || !isLocalLicense && update.LicenseAvailable)
                                    if (StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_CRITICAL, true))
                                        listUpdates.Add(update);
                            }
                            else if (notifyMethod == INSTALL)
                            {
                                if (isLocalLicense || !isLocalLicense && update.LicenseAvailable)
                                    if (StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_CRITICAL, true)
                                    && StringUtilities.Compare(reboot, "Default", true))
                                        listUpdates.Add(update);
                            }
                            break;
                        case RECOMMENDED:
                            if (isNull(update.Package.Reboot)) reboot = "default";
                            else reboot = update.Package.Reboot.Type.ToString();

                            // scheduledOptional marks Optional updates when run with -scheduler, so
                            // scheduled recommended runs skip them.
                            scheduledOptional = showSchedulerLic && StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_OPTIONAL, true);

                            // Worked case for R with -scheduler: an Optional update is dropped by
                            // LIST, DOWNLOAD and INSTALL, while a Critical one is kept by LIST and
                            // by DOWNLOAD when licensed; without -scheduler an Optional update is
                            // treated like the Critical one.
                            if (notifyMethod == LIST)
                            {
                                // Extra updates are listed even when scheduledOptional would drop them,
                                // but download and install never take Extra ones.
                                if (!scheduledOptional || StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_EXTRA, true))
                                    listUpdates.Add(update);
                            }
                            else if (notifyMethod == DOWNLOAD)
                            {
                                if (isLocalLicense || !isLocalLicense && update.LicenseAvailable)
                                    if (!scheduledOptional && !StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_EXTRA, true))
                                        listUpdates.Add(update);
                            }
                            else if (notifyMethod == INSTALL)
                            {
                                // INSTALL adds the reboot requirement to the DOWNLOAD rule, so
                                // only updates whose reboot value matches "Default" are kept.
                                if (isLocalLicense || !isLocalLicense && update.LicenseAvailable)
                                    if (!scheduledOptional && StringUtilities.Compare(reboot, "Default", true) &&
                                        !StringUtilities.Compare(update.Package.Severity.Type.ToString(), SEVERITY_EXTRA, true))
                                        listUpdates.Add(update);
                            }
                            break;
                    }
                }
                // The filtered array, which may be empty, goes through OrderOfInstallProcessor,
                // and its result replaces the static updates array used by the action, the balloon
                // and the GUI; ArrayListToUpdate never returns null here.
                updates = new OrderOfInstallProcessor().ProcessUpdates(ArrayListToUpdate((ArrayList)listUpdates));
            }
            catch (Exception e)
            {
                rendavanLogger.Severe("Error on filtering updates process", e);
                // Rethrown so that StartCommandLineParameters logs it again and shows the
                // no-updates balloon.
                throw e;
            }
        }

        /// <summary>
        /// Converts ArrayList to Update array
        /// </summary>
        /// <param name="alist">ArrayList with Updates</param>
        /// <returns>Update array</returns>
        private Update[] ArrayListToUpdate(ArrayList alist)
        {
            // Builds a typed Update array; a null list gives an empty array, so callers always
            // receive a non-null result.
            return (alist != null) ? (Update[])alist.ToArray(typeof(Update)) : (Update[])new ArrayList().ToArray(typeof(Update));
        }

        /// <summary>
        /// Downloads the updates.
        /// </summary>
        private void DownloadUpdates()
        {
          try
          {
            // The license notice is offered only when there is something to download, the
            // configuration value is yes, and the run is not a -scheduler run, so scheduled runs
            // go ahead without this notice.
            if (updates.Length > 0 && StringUtilities.Compare(EnvironmentManager.Instance.DisplayLicenseNotice, "yes", true) && !showSchedulerLic)
            {
                rendavanLogger.Info("Display pick list license notice? " + EnvironmentManager.Instance.DisplayLicenseNotice);
                if (!ShowLicense(true))
                {
                  if (null != sdk)
                    sdk.ShutDownApplication();
                  // Declining shuts down the SDK and ends the whole process with exit code 0;
                  // nothing is downloaded and no balloon appears.
                  System.Environment.Exit(0);
                }
            }
            // The updates go in the second argument here and in the first in
            // DownloadAndInstallUpdates; that position is the only difference between the two SDK
            // calls, and the returned array replaces the list.
            updates = sdk.InstallUpdates(null, updates);
          }
          catch(Exception e)
          {
            // A failed action leaves no updates, so the balloon does not report the action as
            // done.
            rendavanLogger.Severe("Error on download updates process", e);
            updates = new Rendavan.Beans.Update[0];
          }
        }
    
        /// <summary>
        /// Downloads the and install updates.
        /// </summary>
        private void DownloadAndInstallUpdates()
        {
          try
          {
            // This is the same license gate as in DownloadUpdates, so a decline exits before
            // anything is installed.
            if (updates.Length > 0 && StringUtilities.Compare(EnvironmentManager.Instance.DisplayLicenseNotice, "yes", true) && !showSchedulerLic)
            {
                rendavanLogger.Info("Display pick list license notice? " + EnvironmentManager.Instance.DisplayLicenseNotice);
                if (!ShowLicense(true))
                {
                  if (null != sdk)
                    sdk.ShutDownApplication();
                  System.Environment.Exit(0);
                }
            }

            updates = sdk.InstallUpdates(updates, null);
          }
          catch(Exception e)
          {
            rendavanLogger.Severe("Error on download updates process", e);
            updates = new Rendavan.Beans.Update[0];
          }
        }
        /// <summary>
        /// Validates the arguments.
        /// </summary>
        /// <param name="args">summary</param>
        /// <returns>summary</returns>
        private bool ValidateArguments(string[] args)
        {
            rendavanLogger.Info("Validating arguments: " + args);
            // Expected layout is -search C|R -action LIST|DOWNLOAD|INSTALL, optionally followed by
            // -scheduler and/or -repository with a path; fewer than four entries fails.
            if (args == null || args.Length < 4)
            {
                return false;
            }

            // The switch names sit at fixed positions 0 and 2, and their values are read from
            // positions 1 and 3.
            if (! StringUtilities.Compare(args[0], SEARCH, true) || 
                ! StringUtilities.Compare(args[2], ACTION, true))
            {
                return false;
            }

            if (StringUtilities.Compare(args[1], CRITICAL, true) ||
                StringUtilities.Compare(args[1], RECOMMENDED, true))
            {
                // The value is stored as typed and is upper-cased only at the end of validation,
                // after the optional switches have been read.
                this.searchMode = args[1];
            }
            else
            {
              return false;
            }

            if (StringUtilities.Compare(args[3], LIST, true) ||
                StringUtilities.Compare(args[3], DOWNLOAD, true) ||
                StringUtilities.Compare(args[3], INSTALL, true))
            {
                this.notifyMethod = args[3];
            }
            else
            {
              return false;
            }
            
            // Options start at position 4: -scheduler may sit there, and -repository may sit at 4
            // or, after -scheduler, at 5.
            if (args.Length >= 5){
                       
                if (StringUtilities.Compare(args[4], SCHEDULER, true))
                {                 
                    // This is the only place it is set; it suppresses the license notice before
                    // DOWNLOAD and INSTALL, and drops Optional updates in R mode.
                    this.showSchedulerLic = true;
                }
                if (StringUtilities.Compare(args[4], REPOSITORY, true))
                {     
                    // Every argument after -repository is appended with a trailing space, so a
                    // path the shell split on spaces is rebuilt; starting from null works because
                    // C# concatenates null as an empty string.
                    for( int i = 5; i < args.Length; i++ )
                    {
                        this.repositoryLocation = this.repositoryLocation + args[i] + " ";
                    }                 
                }
                
                // A -repository at position 5 is the form that follows -scheduler; when
                // -repository sat at position 4, the path starts at 5 and this check sees the path
                // instead.
                if (args.Length > 5)
                {
                    if (StringUtilities.Compare(args[5], REPOSITORY, true))
                    {              
                        for( int i = 6; i < args.Length; i++ )
                        {
                            this.repositoryLocation = this.repositoryLocation + args[i] + " ";
                        }                 
                    }
                }
                // It stays null when no -repository was given or nothing followed it, so local
                // repository mode is switched on only when a path is supplied.
                if (this.repositoryLocation != null)
                {
                    // Example: -repository C:\my repo gives "C:\my " and then "C:\my repo ";
                    // removing the last character yields "C:\my repo".
                    this.repositoryLocation = this.repositoryLocation.Remove(this.repositoryLocation.Length - 1, 1);
                
                    // FilterUpdates later reads RepositoryMode "LOCAL" from here as part of its
                    // license override.
                    EnvironmentManager.Instance.RepositorySwitch = true;
                    EnvironmentManager.Instance.LocalRepositoryLocation = this.repositoryLocation;
                    EnvironmentManager.Instance.RepositoryMode = "LOCAL";
                }
            }

            // Typed "install" becomes "INSTALL" for the exact-case switches that follow, and the
            // fixed culture keeps that mapping the same whatever the machine's locale.
            this.notifyMethod = this.notifyMethod.ToUpper(new CultureInfo("en-US", false));
            this.searchMode = this.searchMode.ToUpper(new CultureInfo("en-US", false));
            return true;
        }

       
       
      
        /// <summary>
        /// Shows the result of an action that had updates: it picks the translated text for the
        /// action, shuts the SDK down, builds the tray icon with Launch and Exit items, and waits
        /// in a message loop.
        /// </summary>
        private void LaunchBallon()
        {
            string balloonText = "";
            string balloonTitle = ResourceManager.ProductName ;
            switch (this.notifyMethod)
            {
                case LIST:
                    balloonText = NlsResources.Instance.TranslatedStrings["CMD_LINE_LIST"];
                    break;
                case DOWNLOAD:
                    balloonText = NlsResources.Instance.TranslatedStrings["CMD_LINE_DOWNLOAD"];
                    break;
                case INSTALL:
                    balloonText = NlsResources.Instance.TranslatedStrings["CMD_LINE_INSTALL"];
                    break;
            }
      // The SDK is shut down before the message loop starts; the later handlers only read the
      // updates array already held.
      if (null != sdk)
        sdk.ShutDownApplication();
            InitializeComponents();

            this.notifyIcon.ShowBalloon(balloonTitle,
                balloonText,
                NotificationIcon.NotifyInfoFlags.Info,
                10000);
            // Application.Run without a form keeps this thread in a message loop so the icon stays
            // responsive; the handlers wired in InitializeComponents decide what happens next.
            Application.Run();
        }

        /// <summary>
        /// This is the same balloon flow for the case where nothing applies or a step failed, and
        /// it offers only an Exit choice.
        /// </summary>
        private void LaunchBallonNoResultsFound()
        {
            string balloonText = "";
            string balloonTitle = ResourceManager.ProductName;            
            balloonText = NlsResources.Instance.TranslatedStrings["UP_TO_DATE_EXP_TEXT"];

            if (null!=sdk)
                sdk.ShutDownApplication();

            InitializeNoResultsComponents();
            this.notifyIcon.ShowBalloon(balloonTitle,
                balloonText,
                NotificationIcon.NotifyInfoFlags.Info,
                10000);
            Application.Run();
        }

        private void InitializeComponents()
        {    
            this.contextMenu = new ContextMenu();
            this.menuItemExit = new MenuItem();
            this.menuItemLaunch = new MenuItem();

            // Launch gets Index 0 and Exit gets Index 1, so Launch appears first in the menu.
            this.contextMenu.MenuItems.AddRange(new MenuItem[] { this.menuItemExit, this.menuItemLaunch});
                       
            this.menuItemExit.Index = 1;
            this.menuItemExit.Text = NlsResources.Instance.TranslatedStrings["EXIT_TEXT"];
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);

            this.menuItemLaunch.Index = 0;
            this.menuItemLaunch.Text = NlsResources.Instance.TranslatedStrings["TRAY_ICON_LAUNCH"];
            this.menuItemLaunch.Click += new System.EventHandler(this.menuItemLaunch_Click);

            this.notifyIcon = new NotificationIcon();
            this.notifyIcon.Text = ResourceManager.ProductName;
            this.notifyIcon.Icon = ResourceManager.Icon;
            this.notifyIcon.Visible = true;
            this.notifyIcon.ContextMenu = this.contextMenu;
            // Click, balloon click and the Launch item all lead to ShowUpdates, while double-click
            // is wired to an empty handler.
            this.notifyIcon.Click += new System.EventHandler(this.NotifyIcon_Click);
            this.notifyIcon.DoubleClick += new System.EventHandler(this.NotifyIcon_DoubleClick);
            this.notifyIcon.BalloonClick += new System.EventHandler(this.NotifyIcon_BalloonClick);

        }

        private void InitializeNoResultsComponents()
        {
            this.contextMenu = new ContextMenu();
            this.menuItemExit = new MenuItem();          

            this.contextMenu.MenuItems.AddRange(new MenuItem[] { this.menuItemExit});

            this.menuItemExit.Index = 0;
            this.menuItemExit.Text = NlsResources.Instance.TranslatedStrings["EXIT_TEXT"];
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);

            this.notifyIcon = new NotificationIcon();
            this.notifyIcon.Text = ResourceManager.ProductName;
            this.notifyIcon.Icon = ResourceManager.Icon;
            this.notifyIcon.Visible = true;
            this.notifyIcon.ContextMenu = this.contextMenu;
            // Here a click or balloon click ends the process, and double-click does nothing.
            this.notifyIcon.Click += new System.EventHandler(this.NotifyIconNoResults_Click);
            this.notifyIcon.DoubleClick += new System.EventHandler(this.NotifyIconNoResults_DoubleClick);
            this.notifyIcon.BalloonClick += new System.EventHandler(this.NotifyIconNoResults_BalloonClick);
        }
        
        private void ShowUpdates()
        {
            // The tray icon is disposed before the license check and the GUI, so it is gone even
            // when the license is then declined.
            this.notifyIcon.Dispose();
            if (this.notifyMethod == LIST)
            {
                rendavanLogger.Info("Display pick list license notice? " + EnvironmentManager.Instance.DisplayLicenseNotice);
                // Only LIST offers the notice here, because DOWNLOAD and INSTALL already offered
                // it before their action; a decline at this point exits with code 0 before the
                // pick list opens, and this check does not look at -scheduler.
                if (StringUtilities.Compare(EnvironmentManager.Instance.DisplayLicenseNotice, "yes", true) && !ShowLicense(true)) System.Environment.Exit(0);
            }
            
            // StartGUI runs on a new thread while this handler returns to the tray message loop.
            Thread guiThread = new Thread( new ThreadStart( StartGUI ) );
            guiThread.Name = "Command line start GUI";
            guiThread.Start();
        }

        /// <summary>
        /// Starts the GUI.
        /// </summary>
        private void StartGUI()
        {
            // LIST and INSTALL open views built from the updates array, which holds the filtered
            // list or the action's result; DOWNLOAD opens the deferred view without it.
            switch (this.notifyMethod)
            {
                case LIST:
                    GUIManager.StartPickListGUI(updates);
                    break;
                case DOWNLOAD:
                    GUIManager.StartDeferredGUI();
                    break;
                case INSTALL:
                    GUIManager.StartResultsGUI(updates);
                    break;
            }
        }
        private static IWin32Window Parent
        {
            get
            {
                // Created once, on first use, as a topmost form, and then reused as the owner of
                // every license dialog.
                if (null == parent)
                {
                    parent = new Form();
                    ((Form)parent).TopMost = true;
                }
                return parent;
            }
        }
        private static IWin32Window parent = null;
        /// <summary>
        /// Returns false only for DECLINE; ACCEPT, DONOTSHOW and any other choice return true, and
        /// picklist selects which setting DONOTSHOW turns off: DisplayLicenseNotice when true,
        /// DisplayLicenseNoticeSU otherwise.
        /// </summary>
        private bool ShowLicense(bool picklist)
        {
            LicenseNotice.Choice choice = LicenseNotice.ShowLicenseNotice(picklist, Parent);
            switch (choice)
            {
                case LicenseNotice.Choice.DECLINE:
                    rendavanLogger.Info("The license was declined");
                    return false;
                case LicenseNotice.Choice.DONOTSHOW:
                    rendavanLogger.Info("The license was acepted and will not show again");
                    // Setting "NO" makes later comparisons with "yes" fail, so this notice is not
                    // offered again.
                    if (picklist) EnvironmentManager.Instance.DisplayLicenseNotice = "NO"; else EnvironmentManager.Instance.DisplayLicenseNoticeSU = "NO";
                    break;
                case LicenseNotice.Choice.ACCEPT:
                    rendavanLogger.Info("The license was acepted");
                    break;
            }
            return true;
        }
       

        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            this.ShowUpdates();
        }
        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            
        }
        
        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void NotifyIcon_BalloonClick(object sender, EventArgs e)
        {            
            this.ShowUpdates();
        }
       
        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void menuItemExit_Click(object sender, EventArgs e)
        {
            // Exits at once with code 0; LaunchBallon shut the SDK down before the menu was shown.
            System.Environment.Exit(0);
        }
        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void menuItemLaunch_Click(object sender, EventArgs e)
        {
            this.ShowUpdates();
        }
       /// <summary>
       /// summary
       /// </summary>
       /// <param name="sender">summary</param>
       /// <param name="e">summary</param>
      
        private void NotifyIconNoResults_Click(object sender, EventArgs e)
        {
            System.Environment.Exit(0);
        }
        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void NotifyIconNoResults_DoubleClick(object sender, EventArgs e)
        {
            
        }
        
        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void NotifyIconNoResults_BalloonClick(object sender, EventArgs e)
        {            
            System.Environment.Exit(0);
        }
        /// <summary>
        /// summary
        /// </summary>
        /// <param name="sender">summary</param>
        /// <param name="e">summary</param>
        private void menuItemExitNoResults_Click(object sender, EventArgs e)
        {
            System.Environment.Exit(0);
        }

        /// <summary>
        /// summary
        /// </summary>
        /// <param name="args">summary</param>
        /// <returns>summary</returns>
        [STAThread]        
        public static int Main(string[] args) 
        {
            // The arguments are kept for a restart and for the header the update server is sent.
            EnvironmentManager.Instance.LastLaunchedArgs = String.Join(" ", args);
            // A lone CONTINUEINSTALL argument takes the reboot-continuation path and never reaches
            // the normal validation.
            if (args.Length == 1 && StringUtilities.Compare(args[0], CONTINUE_INSTALL, true))
            {
                new ContinueAfterReboot().StartAfterReboot(args);
                return 0;
            }
            // "/CM" comes before the arguments in the form the scheduler registers.
            if (args.Length > 0 && StringUtilities.Compare(args[0], COMMAND_LINE, true))
                args = new List<string>(args).GetRange(1, args.Length - 1).ToArray();
            // After stripping, /CM -search C -action LIST has become the four entries -search C
            // -action LIST; Main returns 0 on every path, whatever the outcome.
            CommandLineParameters cmd = new CommandLineParameters();
            cmd.StartCommandLineParameters(args);
            return 0;
        }
    }
}
