using System;
using System.IO;
using System.Net;
using System.Threading;
using Rendavan.Environment;
using Rendavan.Sdk.Event;
using Rendavan.Util.Log;
using Telrevex.ConnectionSettings;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// The common part of the processes: one progress event, kept and updated, with the process
	/// and group names; the session; the cancel flag, which each process reads before its next
	/// item.
	/// </summary>
	public abstract class AbstractProcess : IProcess
	{
		protected static RendavanLogger logger = RendavanLogger.Instance;
		protected IEvent processEvent;
		protected bool cancel = false;
		private Session currentSession;

		protected AbstractProcess(IEvent processEvent, string processName, string groupProcessName)
		{
			this.processEvent = processEvent;
			processEvent.ProcessName = processName;
			processEvent.GroupProcessName = groupProcessName;
		}

		public virtual IEvent progress
		{
			get { return processEvent; }
		}

		public string processName
		{
			get { return processEvent.ProcessName; }
		}

		public Session session
		{
			get { return currentSession; }
			set { currentSession = value; }
		}

		public string GroupProcessName
		{
			get { return processEvent.GroupProcessName; }
		}

		public virtual void PreProcess() {}

		public virtual void PostProcess() {}

		public abstract void Start();

		public virtual void Cancel()
		{
			cancel = true;
		}

		protected static int ToInt(string setting, int otherwise)
		{
			int value;
			return Int32.TryParse(setting, out value) ? value : otherwise;
		}

		/// <summary>
		/// Reads url from the update server, with the credentials the connection settings give
		/// for it, in blocks of blockSize bytes, each counted to fetched (when given); trying up to
		/// retryLimit times, retryWaitTime seconds apart.
		/// </summary>
		protected static byte[] Fetch(string url, string blockSize, string retryLimit, string retryWaitTime, Action<long> fetched)
		{
			ConnectionSettingsBean login= new Rendavan.ConnectionSettings.ConnectionSettings().GetConnectionForURL(url);
			for(int attempt= 1; ; attempt++)
			{
				try
				{
					using(WebClient client= new WebClient())
					{
						client.Headers[HttpRequestHeader.UserAgent]= EnvironmentManager.Instance.HTTPCustomHeader;
						if(!string.IsNullOrEmpty(login.User))
							client.Credentials= new NetworkCredential(login.User, login.Password);
						using(Stream input= client.OpenRead(url))
						{
							MemoryStream content= new MemoryStream();
							byte[] block= new byte[Math.Max(1, ToInt(blockSize, 32768))];
							for(int read; (read= input.Read(block, 0, block.Length)) > 0; )
							{
								content.Write(block, 0, read);
								if(fetched != null)
									fetched(read);
							}
							return content.ToArray();
						}
					}
				}
				catch(WebException e)
				{
					logger.Warning("Attempt " + attempt + " to read " + url + " failed", e);
					if(attempt >= ToInt(retryLimit, 1))
						throw;
					Thread.Sleep(ToInt(retryWaitTime, 0) * 1000);
				}
			}
		}
	}
}
