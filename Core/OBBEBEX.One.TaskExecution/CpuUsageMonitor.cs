using System;
using System.Diagnostics;

namespace OBBEBEX.One.TaskExecution
{
  public class CpuUsageMonitor
  {
    Process _process;

    private int nProcessors;

    public CpuUsageMonitor(Process p) { _process = p; nProcessors = Environment.ProcessorCount; }

    /// <summary>
    /// Retrieves the average CPU usage of the process in percent since it started.
    /// </summary>
    /// <returns></returns>
    public double GetCpuUsage()
    {
      double retVal = 0;

      double elapsed = (DateTime.Now - _process.StartTime).TotalMilliseconds;
      if (elapsed > 0)
      {
        // Dividing by the core count gives a whole-machine percentage. Example: 8000 ms CPU over
        // 4000 ms on 4 cores gives 100*8000/4000/4 = 50.
        retVal = 100 * _process.TotalProcessorTime.TotalMilliseconds / elapsed / nProcessors;
      }
      return retVal;
    }
  }
}
