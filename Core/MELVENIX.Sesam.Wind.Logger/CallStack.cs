/*
 * Cuts exception text that carries a stack trace with file and line info down to its first line.
 * Other text is only trimmed at the end, and null or empty input gives an empty string.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MELVENIX.Sesam.Wind.Logger
{
   internal static class CallStack
   {
      public static string Remove(string exceptionText)
      {
         if (string.IsNullOrEmpty(exceptionText))
         {
            return string.Empty;
         }
         var storedValueSearchPattern = @"(.*Exception\s*:\s*.+?)(?=[\s\S]*at\s+.+ in .+:line \d+)";
         if(!Regex.Match(exceptionText, storedValueSearchPattern).Success) //'nor it has a stack'
         {
            return exceptionText.TrimEnd();
         }
         return GetFirstLineOfString(exceptionText).Trim();
      }

      public static string Remove(Exception exception)
      {
         // A null exception passes a null message, which the check above turns into an empty
         // string.
         return Remove(exception?.Message);
      }

      private static string GetFirstLineOfString(string text)
      {
         try
         {
            // Splitting on the last newline character ('\n' for both "\r\n" and "\n") and then
            // removing '\r' gives the first line on either platform.
            return text.Split(Environment.NewLine.Last()).First().Replace("\r", string.Empty).Trim(' ');
         }
         catch (Exception)
         {
            return string.Empty;
         }
      }
   }
}
