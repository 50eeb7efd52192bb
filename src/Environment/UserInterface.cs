/*
 * Declares an internal contract of read-write user settings, every one typed as a string, covering
 * closing prompts, information and license notices, repository access, credentials, scheduler
 * options and extras.
 */
using System;

namespace Rendavan.Environment
{
	interface UserInterface
	{
		string AskBeforeClosing
		{
			get;
			set;
		}
		string DisplayInformationScreen
		{
			get;
			set;
		}
		string DisplayLicenseNotice
		{
			get;
			set;
		}
		string DisplayLicenseNoticeSU
		{
			get;
			set;
		}
		string RepositoryMode
		{
			get;
			set;
		}
		string LocalRepositoryLocation
		{
			get;
			set;
		}
		/// <summary>
		/// Attempt limits such as this one and CSMaxAttempts are strings too, so conversion to
		/// numbers falls to whoever reads them.
		/// </summary>
		string UNCMaxAttempts
		{
			get;
			set;
		}
		string DebugEnable
		{
			get;
			set;
		}
		string User
		{
			get;
			set;
		}		
		string Password
		{
			get;
			set;
		}
		string CSMaxAttempts
		{
			get;
			set;
		}
		string SchedulerAbility
		{
			get;
			set;
		}
		string SchedulerLock
		{
			get;
			set;
		}
		string SchedulerSearchMode
		{
			get;
			set;
		}
		string SchedulerNotifyOptions
		{
			get;
			set;
		}
		string SchedulerFrecuency
		{
			get;
			set;
		}
		string SchedulerRunOn
		{
			get;
			set;
		}
		string SchedulerRunAt
		{
			get;
			set;
		}
		string Extras
		{
			get;
			set;
		}
		string IgnoreLocalLicense
		{
			get;
			set;
		}
	}
}
