/*
 * Wraps a named log4net logger and sends each message through CallStack, so stack-trace text is
 * cut to its first line before it is written. The private Log helpers clean the message, pass it
 * to the given log4net method and return the cleaned text.
 */
using System;
using log4net;

namespace MELVENIX.Sesam.Wind.Logger
{
   public partial class SWiMLogger : ISWiMLog
   {
      private readonly ILog log4NetLogger;

      public SWiMLogger(string loggerName)
      {
         log4NetLogger = LogManager.GetLogger(loggerName);
      }

      public void DebugFormat(string format, params object[] args)
      {
         // string.Format throws FormatException when the format refers to more arguments than were
         // given.
         Debug(string.Format(format, args));
      }

      public void Info(object message)
      {
         Log(message, log4NetLogger.Info);
      }

      public void InfoFormat(string format, params object[] args)
      {
         Info(string.Format(format, args));
      }
      
      public void Shutdown()
      {
         // Shuts down the whole log4net repository this logger belongs to, so every logger in it
         // stops writing.
         log4NetLogger.Logger.Repository.Shutdown();
      }

      public bool IsDebugEnabled => log4NetLogger.IsDebugEnabled;

      public bool IsInfoEnabled => log4NetLogger.IsInfoEnabled;

      public bool IsWarnEnabled => log4NetLogger.IsWarnEnabled;
      
      private static string Log(object message, Action<object> logFunc)
      {
         var finalMessage = CleansedMessage(message);
         logFunc(finalMessage);
         return finalMessage;
      }
      private static string Log(object message, Exception exception, Action<object> logFunc)
      {
         var finalMessage = CleansedMessage(message, exception);
         logFunc(finalMessage);
         return finalMessage;
      }
      private static string CleansedMessage(object message)
      {
         if (message == null)
         {
            // A null message is logged as the literal text "null".
            return "null";
         }
         var textMessage = message.ToString();
         return CallStack.Remove(textMessage); //for 'StackTrace'-like messages
      }
      private static string CleansedMessage(object message, Exception exception)
      {
         // Only the exception message is trimmed, and no separator is added: "Save failed: " with
         // "Disk full" gives "Save failed: Disk full".
         return $"{message}{CallStack.Remove(exception)}";
      }
   }
}
