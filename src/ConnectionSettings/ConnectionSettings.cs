/*
 * Supplies connection settings per host through GetConnectionForURL, which builds and configures a
 * library settings object the first time a host is asked for. That object gets translated dialog
 * texts, the stored user and password, and a retry limit taken from configuration. The result is
 * cached in a static table keyed by host, so later URLs on the same host reuse it. Credentials
 * obtained for one host become the defaults for the next new host, and they are written back to
 * configuration only when the result asks for it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Rendavan.Environment;
using Rendavan.Gui;
using Rendavan.Gui.Util;
using Rendavan.Nls;
using Rendavan.Util.Log;
using Telrevex;
using Telrevex.ConnectionSettings;
using Telrevex.FileDownloader;
using Telrevex.Util.Log;
using LogLevel = Telrevex.Util.Log.Level;

namespace Rendavan.ConnectionSettings
{
    /// <summary>
    /// 
    /// </summary>
    public class ConnectionSettings : IConnectionSettings
    {
        /// <summary>
        /// 
        /// </summary>
        private static System.Drawing.Icon icon = ResourceManager.Icon;
        
        /// <summary>
        /// 
        /// </summary>
        private static string DIALOG_TITLE = NlsResources.Instance.TranslatedStrings.GetString("CS_DIALOG_TITLE");
        
        /// <summary>
        /// 
        /// </summary>
        private static string DIALOG_HEADING = NlsResources.Instance.TranslatedStrings.GetString("CS_DIALOG_HEADING");
        
        /// <summary>
        /// 
        /// </summary>
        private static string DIALOG_USER = NlsResources.Instance.TranslatedStrings.GetString("DIALOG_USER");
        
        /// <summary>
        /// 
        /// </summary>
        private static string DIALOG_PASSWORD = NlsResources.Instance.TranslatedStrings.GetString("DIALOG_PSSWORD");
        
        /// <summary>
        /// 
        /// </summary>
        private static string DIALOG_SAVE_PASSWORD = NlsResources.Instance.TranslatedStrings.GetString("DIALOG_SAVE_PSSWORD");
        
        /// <summary>
        /// 
        /// </summary>
        private static string DIALOG_OK = NlsResources.Instance.TranslatedStrings.GetString("OK_TEXT");
        
        /// <summary>
        /// 
        /// </summary>
        private static string DIALOG_CANCEL = NlsResources.Instance.TranslatedStrings.GetString("CANCEL_TEXT");
        
        
        /// <summary>
        /// 
        /// </summary>
        
        private static int maxAttempts = 3;

        /// <summary>
        /// 
        /// </summary>
        private static string user = EnvironmentManager.Instance.User.Trim();
        
        /// <summary>
        /// 
        /// </summary>
        private static string password = EnvironmentManager.Instance.Password.Trim();
        
        /// <summary>
        /// 
        /// </summary>
        private static RendavanLogger logger = RendavanLogger.Instance;

        /// <summary>
        /// 
        /// </summary>
        private static Hashtable connectionList = new Hashtable();

        /// <summary>
        /// 
        /// </summary>
        public ConnectionSettings(){}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public ConnectionSettingsBean GetConnectionForURL(string url)
        {
            ConnectionSettingsBean csb = null;

            try
            {
                // This is read again on every call, whether or not the host is cached; a missing
                // or non-numeric CSMaxAttempts falls back to 3 and logs a warning.
                maxAttempts = Int32.Parse(EnvironmentManager.Instance.CSMaxAttempts);
            }
            catch (Exception)
            {
                maxAttempts = 3;
                logger.Logger.Log(LogLevel.WARNING, "Error ocurred reading from Environment Manager property CSMaxAttempts");
            }

            try
            {
                Uri uri = new Uri(url);
                // The cache is keyed by host name only, so URLs that differ only in scheme, port
                // or path share one bean.
                csb = (ConnectionSettingsBean)connectionList[uri.Host];

                if (null == csb)
                {
                    logger.Logger.Log(LogLevel.INFO, String.Format("Creating a new Connection Settings Bean instance to Host: {0}",uri.Host));
                
                    // A fresh library settings object is made for each uncached host and given the
                    // owner window, icon, dialog texts, retry limit, current credentials and the
                    // custom HTTP header as its user agent.
                    Telrevex.ConnectionSettings.ConnectionSettings cs = new Telrevex.ConnectionSettings.ConnectionSettings();
                    cs.Logger = logger.Logger;
                    cs.Owner = ResourceManager.MainFrame;
                    cs.DialogIcon = icon;
                    cs.DialogTitle = DIALOG_TITLE;
                    cs.DialogHeading = DIALOG_HEADING;
                    cs.DialogUser = DIALOG_USER;
                    cs.DialogPassword = DIALOG_PASSWORD;
                    cs.DialogSavePassword = DIALOG_SAVE_PASSWORD;
                    cs.DialogOk = DIALOG_OK;
                    cs.DialogCancel = DIALOG_CANCEL;
                    cs.MaxFail = maxAttempts;
                    cs.User = user;
                    cs.Password = password;
                    cs.UserAgent = EnvironmentManager.Instance.HTTPCustomHeader;
                    
                    // The returned user and password replace the static defaults, so the next
                    // uncached host starts from them, and they are written to configuration only
                    // when StoreCredentials is set on the bean.
                    csb = cs.GetConnectionForURL(url);
                    user = csb.User;
                    password = csb.Password;
                    if (csb.StoreCredentials)
                    {
                        EnvironmentManager.Instance.User = csb.User;
                        EnvironmentManager.Instance.Password = csb.Password;
                    }

                    // Entries are never removed, so each host is configured once for the life of
                    // the process.
                    connectionList.Add(uri.Host, csb);
                }
                else
                    logger.Logger.Log(LogLevel.INFO, String.Format("Connection settings bean found for {0}",uri.Host));


            }
            catch (Exception e)
            {
                logger.Logger.Log(LogLevel.ERROR, "An error ocurred getting a connection settings bean: ", e);
                // A NullReferenceException, such as one from a null bean at the credential copy,
                // is turned into a ConnectException, and every other failure is rethrown; either
                // way the host is not cached.
                if ( e is NullReferenceException )
                    throw new ConnectException("An error ocurred trying to get a Connection Settings bean.");

                throw e;
            }

            return csb;
        }
        
    }
}
