using System;
using System.Text;
using Rendavan.Beans;
using Rendavan.Egather;
using Rendavan.Environment;
using Rendavan.Sdk.Event;
using Telrevex;

namespace Rendavan.Engine.Process
{
	/// <summary>
	/// Gathers this machine's properties (model, system and its language) into the settings and
	/// the response; in any mode but LOCAL it also greets the update server, which answers with
	/// its client level.
	/// </summary>
	public class HelloProcess : AbstractProcess
	{
		public HelloProcess() : base(new CommonProcessEvent(), "HelloProcess", "HelloGroup")
		{
		}

		public override void Start()
		{
			EnvironmentManager em;
			try
			{
				em= EnvironmentManager.Instance;
			}
			catch(EnvManRebootException e)
			{
				throw new RestartNeededException("The settings were restored; the application starts again", e);
			}
			EgatherParser facts;
			try
			{
				facts= EgatherManager.EgatherMinimal;
			}
			catch(Exception e)
			{
				throw new EgatherException("The system properties could not be gathered", e);
			}
			em.MTM= facts.MTM;
			em.NLSOS= em.QOS= facts.OS;
			em.NLSOSLang= em.QOSLang= facts.OSLanguage;
			processEvent.Progress= 50;

			if(em.RepositoryMode != "LOCAL")
			{
				try
				{
					em.HelloClientLevel= Encoding.UTF8.GetString(Fetch(em.HTTPSHelloServerName, em.HTTPSHelloBlockSize, em.HTTPSHelloRetryLimit, em.HTTPSHelloRetryWaitTime, null)).Trim();
				}
				catch(Exception e) when (!(e is ConnectException))
				{
					throw new HelloProcessException("The update server " + em.HTTPSHelloServerName + " did not answer", e);
				}
			}

			SystemProperties properties= new SystemProperties();
			properties.Mtm= facts.MTM;
			properties.Os= facts.OS;
			properties.OsLanguage= facts.OSLanguage;
			session.UpdateResponse.Add(properties);
			processEvent.Progress= 100;
		}
	}
}
