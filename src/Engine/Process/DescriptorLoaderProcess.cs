/*
 * Turns each requested update's fetched descriptor, read from LocalPath plus FileName, into a full
 * update that keeps the server URL and descriptor size, and adds it to the response.
 */
using System;
using System.Collections;
using Rendavan.Beans;
using Rendavan.Sdk.Event;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Loads the fetched descriptors into updates; a descriptor that cannot be read is left out.
	/// </summary>
	public class DescriptorLoaderProcess : AbstractProcess
	{
		public DescriptorLoaderProcess() : base(new CommonProcessEvent(), "DescriptorLoaderProcess", "DownloadGroup")
		{
		}

		public override void Start()
		{
			IList request= session.UpdateRequest;
			for(int i= 0; i < request.Count && !cancel; i++)
			{
				Update bean= (Update)request[i];
				try
				{
					Update update= new Update(bean.LocalPath + "\\" + bean.FileName);
					update.ServerURL= bean.ServerURL;
					update.XMLFileSize= bean.XMLFileSize;
					session.UpdateResponse.Add(update);
				}
				catch(Exception e)
				{
					logger.Warning("The descriptor " + bean.FileName + " could not be loaded; the update is left out", e);
				}
				// Failed loads still count toward progress: with 4 requests, the second gives
				// 2*100/4 = 50.
				processEvent.Progress= (i + 1) * 100 / request.Count;
			}
		}
	}
}
