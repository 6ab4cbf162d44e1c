/*
 * Lets log4net patterns insert the current LoggerFactory.LogOutputDirectory, so log paths follow
 * the directory in effect.
 */
using System.IO;
using log4net.Util;

namespace MELVENIX.Sesam.Wind.Logger
{
   public class SpecialFolderPatternConverter : PatternConverter
   {
      public override void Convert(TextWriter writer, object state)
      {
         writer.Write(LoggerFactory.LogOutputDirectory);
      }
   }
}
