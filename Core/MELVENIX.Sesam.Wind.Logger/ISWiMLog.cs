/*
 * Defines the logging methods the program calls: a method for each level, format variants, level
 * checks and a shutdown. Only the Debug overloads return the text that was logged.
 */
using System;

namespace MELVENIX.Sesam.Wind.Logger
{
   public interface ISWiMLog
   {
      string Debug(object message);
      string Debug(Exception exception);
      string Debug(object message, Exception exception);
      void DebugFormat(string format, params object[] args);
      void Info(object message);
      void InfoFormat(string format, params object[] args);
      void Warn(object message);
      void Warn(Exception exception);
      void Warn(object message, Exception exception);
      void Error(object message);
      void Error(Exception exception);
      void Error(object message, Exception exception);
      void Shutdown();

      bool IsDebugEnabled { get;}

      bool IsInfoEnabled { get; }

      bool IsWarnEnabled { get; }
   }
}
