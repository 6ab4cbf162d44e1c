/*
 * Runs an external program as a task. It starts the program hidden with redirected output, sets
 * its priority, then posts a progress event every second until the process exits. Each event
 * reports the handle count, average CPU use and private memory, with progress given as memory use
 * in percent of total capacity.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Threading;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution
{
  public class ExecuteProgram : Allegro.TaskExecution.Executors.Task
  {
    private string _Program;
    private string _Directory;
    private string _ProgramName;
    private string _WorkingDirectory;
    private string _Arguments;
    private ProcessPriorityClass _PriorityClass = ProcessPriorityClass.Normal;

    public string Program
    {
      get => _Program;
      set
      {
        _Program = value;
        // Only forward slashes split the path: "bin/tool" gives Directory "bin" and ProgramName
        // "tool", while a path with no slash leaves both unchanged.
        var lastIndex = value.LastIndexOf("/");
        if (lastIndex != -1)
        {
          _Directory = _Program.Substring(0, lastIndex);
          _ProgramName = _Program.Substring(lastIndex+1);
        }
      }
    }

    public string Directory
    {
      get => _Directory;
      set { _Directory = value; }
    } 

    public string ProgramName
    {
      get => _ProgramName;
      set { _ProgramName = value; }
    }
    public string Arguments
    {
      get => _Arguments;
      set { _Arguments = value; }
    }

    public string WorkingDirectory
    {
      get => _WorkingDirectory;
      set { _WorkingDirectory = value; }
    }

    public ProcessPriorityClass PriorityClass
    {
      get { return _PriorityClass; }
      set { _PriorityClass = value; }
    }

    protected override void ExecuteTask(IExecutionContext context)
    {
      ProcessStartInfo startInfo = new ProcessStartInfo();
      startInfo.WindowStyle = ProcessWindowStyle.Hidden;
      startInfo.UseShellExecute = false;
      startInfo.RedirectStandardOutput = true;
      startInfo.FileName = Program;
      startInfo.WorkingDirectory = WorkingDirectory;
      startInfo.Arguments = Arguments;

      Process process = Process.Start(startInfo);
      // Reading the redirected output asynchronously drains the pipe, so the child does not stall
      // on a full buffer.
      process.BeginOutputReadLine();

      var capacity = ProcessorUsage.GetTotalCapacity();
      System.Timers.Timer timer = new System.Timers.Timer(1000);
      CpuUsageMonitor monitor = new CpuUsageMonitor(process);
      try
      {
        // Setting the priority of a process that has already exited throws
        // InvalidOperationException, which is ignored here.
        process.PriorityClass = PriorityClass;
      }
      catch (System.InvalidOperationException)
      {
      }

      
      // Refresh discards cached process data before each read. Dividing by 1048576 gives
      // megabytes: 524288000 bytes used of 8589934592 reports 500 MB of 8192 MB and progress 6.1.
      // A capacity of zero reports progress 0.
      timer.Elapsed += (sender, e) => { process.Refresh(); PostProgress(context, $"Process running, {process.HandleCount} handles open, {monitor.GetCpuUsage()} CPU used, {getMemoryUsage(process)/1048576} MB RAM used out of a total of {capacity/1048576} MB RAM.", capacity > 0 ? 100.0* getMemoryUsage(process)/capacity : 0); };
      timer.Enabled = true;
      timer.Start();
      // Timer ticks run on other threads while this call blocks, so progress events are posted
      // during the wait.
      process.WaitForExit();
      timer.Stop();
    }

    private double getMemoryUsage(Process p)
    {
      return p.PrivateMemorySize64;
    }


    public double ReadProgress(string folder)
    {
      return 0;
    }

    public void PostMessage(IExecutionContext context, TaskExecutionEvent eventMessage)
    {
      context.Event.Raise(eventMessage);
    }

    public void PostProgress(IExecutionContext context, string status, double progress)
    {
      PostMessage(context, new TaskProgressEvent("Progress", status, progress));
    }

    public void PostOtherMessage(IExecutionContext context, string type, string message)
    {
      PostMessage(context, new TaskExecutionEvent(type, message));
    }
  }

}
