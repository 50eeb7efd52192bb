using System.Collections;

namespace Rendavan.Engine
{
	/// <summary>
	/// Shared by all processes of one Task. Each process reads UpdateRequest and writes
	/// UpdateResponse.
	/// </summary>
	public class Session
	{
		#region Attributes
		public enum State
		{
			/// <summary>
			/// VIEW_README and VIEW_LICENSE take the implicit values 3 and 4.
			/// </summary>
			CANDIDATE = 0, APPLICABILITY = 1, INSTALLATION = 2, VIEW_README, VIEW_LICENSE
		};
        
		private IList updateRequest;
		private IList updateResponse;
        /// <summary>
        /// When the session has been initialized it is always in CANDIDATE status.
        /// </summary>
		private State state = State.CANDIDATE;
		private IList deferredUpdates;
		#endregion

		#region Constructors
		public Session()
		{
		}
		#endregion

		#region Properties


		/// <summary>
		/// The update request is a list of URL to execute and install
		/// </summary>
		public IList UpdateRequest
		{
			get { return updateRequest;}
			set { updateRequest = value; }
		}

		/// <summary>
		/// The response is a list of updates.
		/// </summary>
		public IList UpdateResponse
		{
			get { return updateResponse;}
			set { updateResponse = value; }
		}
		/// <summary>
		/// Indicates the actual state of the session
		/// </summary>
		public State SessionState
		{
			get { return state;}
			set { state = value; }
		}
	
		public IList DeferredUpdates
		{
			get {return deferredUpdates;}
			set { deferredUpdates = value; }
		}
		#endregion
	}
}
