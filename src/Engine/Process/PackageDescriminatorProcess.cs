using System.Collections;
using Rendavan.Beans;
using Rendavan.Engine.DataBaseExceptions;
using Rendavan.Sdk.Event;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Sorts the candidates against the database: each is added as a candidate, then keeps the
	/// DEFERRED or DECLINED status it has there, or else is NEW. The expired and not supported
	/// updates are removed first.
	/// </summary>
	public class PackageDescriminatorProcess : AbstractProcess
	{
		public PackageDescriminatorProcess() : base(new CommonProcessEvent(), "PackageDescriminatorProcess", "DownloadGroup")
		{
		}

		public override void Start()
		{
			DataBase db= DataBase.Instance;
			db.DeleteExpiredAndNotSupportedUpdates();
			IList request= session.UpdateRequest;
			for(int i= 0; i < request.Count && !cancel; i++)
			{
				Update update= (Update)request[i];
				Update known= null;
				try
				{
					known= db.GetUpdate(update);
				}
				catch(UpdateNotFoundException)
				{
				}
				db.Add(update);
				if(known != null && (known.Status == UpdateStatus.DEFERRED || known.Status == UpdateStatus.DECLINED))
				{
					update.Status= known.Status;
					update.DeferredDate= known.DeferredDate;
				}
				else
					update.Status= UpdateStatus.NEW;
				session.UpdateResponse.Add(update);
				processEvent.Progress= (i + 1) * 100 / request.Count;
			}
			session.SessionState= Session.State.APPLICABILITY;
		}
	}
}
