/*
 * Task with a single hello process and empty pre- and post-steps; the base class runs it and
 * copies its response into the task response.
 */
using Rendavan.Engine.Process;


namespace Rendavan.Engine.Task
{
	/// <summary>
	/// Summary description for HelloTask.
	/// </summary>
	public class HelloTask : Task
	{
        private const string NAME = "HelloTask";

		public HelloTask()
		{
			base.ProcessList = new System.Collections.ArrayList();
			base.ProcessList.Add(new HelloProcess());
		}

		public override string Name
		{
			get {return NAME;}
		}
        public override void PreTask(){}
        public override void PostTask(){}

    }
}
