using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rendavan.Beans;
using Rendavan.Engine.Process;
using Rendavan.Environment;
using Rendavan.Gui.CustomComponents;
using Rendavan.Gui.FlowScreens;
using Rendavan.Gui.Util;
using Rendavan.Nls;
using Rendavan.Sdk;
using Telrevex.FileDownloader;
using Telrevex.Util;

namespace Rendavan.Gui
{
	/// <summary>
	/// The window and its flow: the main screen searches, the pick list installs (or, for the
	/// downloaded updates, installs those), each with its progress, then the results. Its
	/// dialogs may be asked for from any thread; they open on the window's.
	/// </summary>
	public class GUIController
	{
		private Form frame= new Form();
		private GUIModel model= new GUIModel();
		private PickList pickList;
		private ProgressThread progress;

		public GUIController()
		{
			frame.Text= ResourceManager.ProductName;
			frame.Icon= ResourceManager.Icon;
			frame.ClientSize= new Size(505, 404);
			frame.StartPosition= FormStartPosition.CenterScreen;
			frame.FormClosing += new FormClosingEventHandler(Closing);
			ResourceManager.MainFrame= frame;
		}

		public SuSdk Sdk
		{
			get{return SuSdk.Instance;}
		}

		public GUIModel Model
		{
			get{return model;}
		}

		private T OnWindow<T>(Func<T> dialog)
		{
			return frame.InvokeRequired ? (T)frame.Invoke(dialog) : dialog();
		}

		/// <summary>
		/// Shows the screen in the window in place of the one before.
		/// </summary>
		private void Show(Control screen)
		{
			if(!(screen is ProgressPanel))
				progress= null;
			Control[] old= new Control[frame.Controls.Count];
			frame.Controls.CopyTo(old, 0);
			screen.Dock= DockStyle.Fill;
			frame.Controls.Add(screen);
			foreach(Control control in old)
			{
				frame.Controls.Remove(control);
				control.Dispose();
			}
			if(screen is FocusScreen)
				((FocusScreen)screen).SetFocusScreen();
		}

		private void StartProgress(ProgressThread.ProgressType type)
		{
			ProgressThread thread= new ProgressThread(this, type);
			ProgressPanel screen= new ProgressPanel(type);
			thread.ProgressScreen= screen;
			screen.ProgressThread= thread;
			Show(screen);
			progress= thread;
			screen.Start();
			thread.Start();
		}

		/// <summary>
		/// Closing the window ends the program; during a search or an install it asks the work to
		/// stop first, and the program ends when it has.
		/// </summary>
		private void Closing(object sender, FormClosingEventArgs e)
		{
			if(progress != null)
			{
				e.Cancel= true;
				ProgressThread.ThreadStatus status= progress.Stop("EXIT");
				if(status == ProgressThread.ThreadStatus.CancelSuccessful || status == ProgressThread.ThreadStatus.ProcessFinishedAlready)
					ShutdownApplication();
			}
			else
				ShutdownApplication();
		}

		public void ShutdownApplication()
		{
			Sdk.ShutDownApplication();
			System.Environment.Exit(0);
		}

		private void Exit(object sender, EventArgs e)
		{
			ShutdownApplication();
		}

		/// <summary>
		/// The main screen: the welcome text; Next searches.
		/// </summary>
		public void BackToMain()
		{
			NlsResources nls= NlsResources.Instance;
			MessageScreen main= new MessageScreen(EnvironmentManager.Instance.SchedulerLock == "SHOW" ? nls.WelcomeText : nls.WelcomeTextNoScheduler, true, "NEXT_TEXT", "CANCEL_TEXT");
			main.SetActions(new EventHandler[] { delegate { StartProgress(ProgressThread.ProgressType.SEARCH); }, new EventHandler(Exit) });
			Show(main);
		}

		public bool DisplayUserInformation()
		{
			SystemProperties properties= model.SystemProperties;
			string text= "Mtm: " + properties.Mtm + "\r\nOs: " + properties.Os + "\r\nOsLanguage: " + properties.OsLanguage;
			return OnWindow(() => LicenseNotice.ShowText(frame, ResourceManager.ProductName, text, null, true));
		}

		public void ShowErrorMessage(Exception e)
		{
			if(e is RestartNeededException)
			{
				Sdk.ShutDownApplication();
				SuSdk.RestartApplication();
				System.Environment.Exit(0);
			}
			OnWindow(() => MessageBox.Show(frame, e.Message, ResourceManager.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error));
		}

		public void ShowUpToDate()
		{
			MessageScreen upToDate= new MessageScreen(ResourceManager.GetString("UP_TO_DATE_EXP_TEXT"), false, "EXIT_TEXT");
			upToDate.SetActions(new EventHandler[] { new EventHandler(Exit) });
			Show(upToDate);
		}

		/// <summary>
		/// Asks the licence notice when the settings say so; false when it is declined.
		/// </summary>
		public bool DisplayLicenseNotice(bool picklist)
		{
			EnvironmentManager em= EnvironmentManager.Instance;
			if(!StringUtilities.Compare(picklist ? em.DisplayLicenseNotice : em.DisplayLicenseNoticeSU, "yes", true))
				return true;
			LicenseNotice.Choice choice= OnWindow(() => LicenseNotice.ShowLicenseNotice(picklist, frame));
			if(choice == LicenseNotice.Choice.DONOTSHOW)
			{
				if(picklist)
					em.DisplayLicenseNotice= "NO";
				else
					em.DisplayLicenseNoticeSU= "NO";
			}
			return choice != LicenseNotice.Choice.DECLINE;
		}

		public void SetPickList()
		{
			ShowPickList(PickList.PickListMode.NORMAL);
		}

		/// <summary>
		/// The pick list of the updates that were downloaded before.
		/// </summary>
		internal void SetDeferredList()
		{
			ShowPickList(PickList.PickListMode.DEFER);
		}

		private void ShowPickList(PickList.PickListMode mode)
		{
			if(model.PickListUpdates.Length == 0)
			{
				ShowUpToDate();
				return;
			}
			pickList= new PickList(model.PickListUpdates, new EventHandler[] { new EventHandler(ShowDetails), new EventHandler(ShowLicense), delegate {} }, mode);
			pickList.SetActions(new EventHandler[] { new EventHandler(Next), delegate { BackToMain(); }, delegate { frame.BeginInvoke(new MethodInvoker(BackToMain)); } });
			Show(pickList);
		}

		/// <summary>
		/// Installs the chosen updates whose licences are accepted, with their co-requisites, and
		/// downloads those chosen to download only.
		/// </summary>
		private void Next(object sender, EventArgs e)
		{
			ArrayList install= new ArrayList(), defer= new ArrayList();
			int rows= 0;
			foreach(UpdateDetails[] tab in new UpdateDetails[][] { pickList.CriticalDetails, pickList.RecommendedDetails, pickList.OptionalDetails, pickList.ExtraDetails })
				foreach(UpdateDetails details in tab)
				{
					rows++;
					if(details.Type == UpdateDetails.ReviewType.REVIEW)
						install.Add(details.Update);
					else if(details.Type == UpdateDetails.ReviewType.TODEFER)
						defer.Add(details.Update);
				}
			LicenseHandling licenses= new LicenseHandling((Update[])install.ToArray(typeof(Update)), (Update[])defer.ToArray(typeof(Update)), model.PickListUpdates, this);
			licenses.ProcessUpdates();
			if(licenses.InstallDetails.Length + licenses.DeferDetails.Length == 0)
				return;
			model.UpdatesToInstall= licenses.InstallDetails;
			model.UpdatesToDefer= licenses.DeferDetails;
			model.HiddenUpdatesCount= model.PickListUpdates.Length - rows;
			StartProgress(pickList.Mode == PickList.PickListMode.NORMAL ? ProgressThread.ProgressType.INSTALL : ProgressThread.ProgressType.INSTALLDEFERRED);
		}

		/// <summary>
		/// The text of the update's first readme or licence file, fetched first; null when it has none.
		/// </summary>
		private string Document(Update update, bool readme)
		{
			try
			{
				Sdk.DownloadDocuments(new Update[] { update }, readme);
			}
			catch(Exception)
			{
			}
			IList files= readme ? update.GetReadmeFiles() : update.GetLicenseFiles();
			string file= files.Count > 0 ? ((FileToDownloadBean)files[0]).LocalPath : null;
			return file != null && File.Exists(file) ? File.ReadAllText(file) : null;
		}

		private void ShowDetails(object sender, EventArgs e)
		{
			Update update= ((UpdatePanel)((Control)sender).Parent.Parent).Update;
			LicenseNotice.ShowText(frame, update.Title, Document(update, true) ?? update.Summary, null, false);
		}

		private void ShowLicense(object sender, EventArgs e)
		{
			Update update= ((UpdatePanel)((Control)sender).Parent.Parent).Update;
			LicenseNotice.ShowText(frame, update.Title, Document(update, false), null, false);
		}

		public void ShowResults()
		{
			MessageScreen results= new MessageScreen((string)model.InstallationSummary, false, "EXIT_TEXT");
			results.SetActions(new EventHandler[] { new EventHandler(Exit) });
			Show(results);
		}

		/// <summary>
		/// Asks whether the update's licence is accepted.
		/// </summary>
		public bool AskForLicenseAgreement(Update update)
		{
			string text= Document(update, false);
			return OnWindow(() => LicenseNotice.ShowText(frame, update.Title, text, null, true));
		}
	}
}
