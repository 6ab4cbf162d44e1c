/*
 * Sends debug, warning and error calls to the matching log4net level through the shared Log
 * overloads, taking a message, an exception or both. Only the Debug overloads pass Log's result
 * back to the caller.
 */
using System;

namespace MELVENIX.Sesam.Wind.Logger
{
   /// <summary>
   /// The Debug, Warn and Error members of the logger, through the same cleansing as Info.
   /// </summary>
   public partial class SWiMLogger
   {
      public string Debug(object message) => Log(message, log4NetLogger.Debug);

      public string Debug(Exception exception) => Log(exception, log4NetLogger.Debug);

      public string Debug(object message, Exception exception) => Log(message, exception, log4NetLogger.Debug);

      /// <summary>
      /// Warn and Error return nothing, so a caller that needs the logged text has only the Debug
      /// overloads.
      /// </summary>
      public void Warn(object message) => Log(message, log4NetLogger.Warn);

      public void Warn(Exception exception) => Log(exception, log4NetLogger.Warn);

      public void Warn(object message, Exception exception) => Log(message, exception, log4NetLogger.Warn);

      public void Error(object message) => Log(message, log4NetLogger.Error);

      public void Error(Exception exception) => Log(exception, log4NetLogger.Error);

      public void Error(object message, Exception exception) => Log(message, exception, log4NetLogger.Error);
   }
}
