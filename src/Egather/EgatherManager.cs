/*
 * Caches one EgatherParser per gather type, running the gatherer only on the first request for
 * that type after startup or after InvalidateEgather. All reads and writes of the cached parsers
 * happen under completeLock, so concurrent callers wait while a gather runs and then receive the
 * same parser.
 */
using System;
using Rendavan.Util.Log;
using Telrevex.Util.Log;

namespace Rendavan.Egather
{
	public class EgatherManager
	{
		private const string EGATHER_COMPLETE= "COMPLETE";
		private const string EGATHER_MINIMAL= "MINIMAL";
		private static EgatherExecutor eExecutor= null;
		private static EgatherParser eParser= null;
		private static EgatherParser eParserMinimal= null;
		private static RendavanLogger logger= RendavanLogger.Instance;

		private static object completeLock = new object();

		public static EgatherParser Egather
		{
			get
			{
				return GetEgatherParser(EGATHER_COMPLETE);
			}
		}
		public static EgatherParser EgatherMinimal
		{
			get
			{
				return GetEgatherParser(EGATHER_MINIMAL);
			}
		}
		

		static EgatherManager()
		{
			eExecutor= new EgatherExecutor();
			eParser= null;
			eParserMinimal= null;
		}
		
		private static EgatherParser GetEgatherParser(string type)
		{
			EgatherParser parser = null;
			lock(completeLock)
			{
				if (eExecutor == null)
					eExecutor= new EgatherExecutor();

				try
				{
					// String.IsInterned returns the interned instance for the two constants, which
					// the switch then matches; any other type matches no case and yields null.
					switch(String.IsInterned(type))
					{
						case EGATHER_MINIMAL:
							if(eParserMinimal != null)
								return eParserMinimal;
							logger.Logger.Log(Level.DEBUG, "Running egather minimal.....");
							eParserMinimal= eExecutor.ExecuteEgatherMinimal();
							parser = eParserMinimal;
							break;
						case EGATHER_COMPLETE:
							if(eParser != null)
								return eParser;
							logger.Logger.Log(Level.DEBUG, "Running egather complete.....");
							// A failed run throws before the field is set, so the next request
							// tries the gather again.
							parser = eParser = eExecutor.ExecuteEgatherComplete();
							break;
					}
				}
				catch(Exception e)
				{
					logger.Logger.Log(Level.SEVERE, "Unable to execute egather");
					throw e;
				}
			}
			return parser;
		}

		/// <summary>
		/// Clears both cached parsers so that the next Egather or EgatherMinimal access reruns the
		/// gatherer.
		/// </summary>
		public static void InvalidateEgather()
		{
			lock(completeLock)
			{
				if (eParser != null)
					eParser= null;
				if (eParserMinimal != null)
					eParserMinimal= null;
			}
		}
		
		/// <summary>
		/// Prints fields from the minimal gather, then the product codes from the complete gather;
		/// the repeated property reads return the cached parsers without another run.
		/// </summary>
		public static void Main()
		{
			EgatherParser eparser= EgatherMinimal;
			Console.WriteLine(eparser.MTM);
			Console.WriteLine(eparser.OS);
			Console.WriteLine(eparser.OSLanguage);
			Console.WriteLine(eparser.OSServiceLevel);
			Console.WriteLine(eparser.SystemVendor);

			eparser= EgatherMinimal;

			eparser= Egather;
			string[] productCodes= eparser.AddRemoveProgramsProductCodes;

			for(long i=0; i < productCodes.LongLength; i++)
				Console.WriteLine("\tProduct Code: " + productCodes[i]);
			eparser= Egather;
			eparser = Egather;
		}
	}
}
