using System.Collections;
using Rendavan.Beans;
using Rendavan.Coreq;
using Rendavan.Sdk;
using Rendavan.Sdk.Event;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Keeps the updates that apply to this machine, as the co-requisite processor decides for
	/// the SDK's application id; the new ones become PICK_LIST.
	/// </summary>
	public class PackageRecognizerProcess : AbstractProcess
	{
		private CoreqProcessor coreq;

		public PackageRecognizerProcess() : base(new CommonProcessEvent(), "PackageRecognizerProcess", "RecognizerGroup")
		{
		}

		public override IEvent progress
		{
			get
			{
				if(coreq != null)
					processEvent.Progress= coreq.Progress.Progress;
				return processEvent;
			}
		}

		public override void Start()
		{
			coreq= new CoreqProcessor(SuSdk.Instance.ApplicationId);
			if(cancel)
				coreq.Cancel();
			Update[] applicable= coreq.ProcessUpdates((Update[])new ArrayList(session.UpdateRequest).ToArray(typeof(Update)));
			if(applicable != null)
				foreach(Update update in applicable)
					session.UpdateResponse.Add(update);
		}

		public override void Cancel()
		{
			base.Cancel();
			if(coreq != null)
				coreq.Cancel();
		}
	}
}
