// Stand-in for the Service Control Manager of Windows (System.ServiceProcess.ServiceController),
// which Mono does not implement. It is compiled into Rendavan.exe in place of that assembly and
// knows one service, the product's "SUService", whose launcher the product runs itself.
using System;
using System.Collections;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped= 1, StartPending, StopPending, Running
	}

	public class ServiceController
	{
		private static readonly string[] installed= { "SUService" };
		private static Hashtable running= new Hashtable();
		private string name;

		public ServiceController(string name, string machineName)
		{
			if(Array.IndexOf(installed, name) < 0)
				throw new InvalidOperationException("Service " + name + " was not found on computer '" + machineName + "'.");
			this.name= name;
		}

		public ServiceControllerStatus Status
		{
			get{return running.ContainsKey(name) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;}
		}

		public void Start()
		{
			lock(running)
				running[name]= true;
		}

		public void Close()
		{
		}
	}
}
