/*
 * Sends System.Diagnostics trace output to a log4net logger at Info level. Empty messages and two
 * kinds of noise, matched by prefix, are dropped.
 */
using System.Diagnostics;
using System.Reflection;
using log4net;

namespace MELVENIX.Sesam.Wind.Logger
{
   public class Log4NetTraceListener : TraceListener
   {
      private readonly ILog log;

      /// <summary>
      /// With no argument, it logs under a logger named after this class.
      /// </summary>
      public Log4NetTraceListener() : this(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType))
      {
      }

      public Log4NetTraceListener(ILog log)
      {
         this.log = log;
      }

      public override void Write(string message)
      {
         // Write goes through WriteLine, so partial writes become separate entries and pass the
         // same filters.
         WriteLine(message);
      }

      public override void WriteLine(string message)
      {
         if (string.IsNullOrEmpty(message))
         {
            return;
         }

         //filter out exit trace
         if (message.StartsWith("SesamWindManager.exe") && message.EndsWith("0 : "))
         {
            return;
         }

         if (message.StartsWith("OBBEBEX.One.TaskExecution"))
         {
            return;
         }

         // If the logger passed in is null, every message is ignored.
         log?.Info(message);
      }
   }
}
