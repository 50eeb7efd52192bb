using Rendavan.Sdk.Event;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Base interface for all package managing.
	/// </summary>
	public interface IProcess
	{
		/// <summary>
		/// Where the progress changes are notified: hooks for progress bar update
		/// and Log updates
		/// </summary>
		IEvent progress
		{
			// Read-only here, so an implementation decides which event object receives progress,
			// and callers can only update that object's members.
			get;
		}

		/// <summary>
		/// Descriptive man process name
		/// </summary>
		string processName
		{
			get;
		}

		/// <summary>
		/// The currently session, session is the contextual information
		/// for a managing operations.
		/// </summary>
		Session session
		{
			get;
			// Settable so a caller can assign the session context after construction and before
			// Start is called.
			set;
		}

		/// <summary>
		/// Unlike the other members this has no setter in the contract, while IEvent exposes a
		/// settable GroupProcessName of the same name.
		/// </summary>
		string GroupProcessName
		{
			get;
		}

		/// <summary>
		/// Actions prior to the main process. (normally not necessary to implement)
		/// </summary>
		void PreProcess();

		/// <summary>
		/// Actions after main process. (normally not necessary to implement)
		/// </summary>
		void PostProcess();

		/// <summary>
		/// Starts the main process.
		/// </summary>
		void Start();

		/// <summary>
		/// Cancels the current process.
		/// </summary>
		void Cancel();
	}

	/// <summary>
	/// Used to identify any vendor.
	/// </summary>
	public enum Vendor
	{ INVALID = 0, EVRITRA, THINK };
}
