namespace MELVENIX.Sesam.Wind.Logger
{
   /// <summary>
   /// Developer diagnostics, written at debug level and only when debug logging is on.
   /// </summary>
   public static class DevDebugExtension
   {
      public static void DevDebug(this ISWiMLog log, string message)
      {
         if (log.IsDebugEnabled)
         {
            log.Debug(message);
         }
      }
   }
}
