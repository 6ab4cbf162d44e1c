/*
 * Converts a Bladed result file into a wind interface file and gathers readable outcome messages.
 * ConvertToInterfaceFile does this synchronously. Start runs the same conversion on a thread-pool
 * task and returns at once. When the task ends, the messages go to NotifyCompleteEvent on that
 * worker thread, so subscribers should attach before calling Start.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MELVENIX.Sesam.Wind.Bladed.LoadFileConverter;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.Bladed.BladedToSesamBackgroundWorkers;

public class ConverterThreadStarter
{
    public delegate void NotifyComplete(List<string> messages);

    public event NotifyComplete NotifyCompleteEvent;

    public void Start(BladedFile bladedFile, string windFile, Tuple<int, int> memberEndTuple, string bladedProjectFile)
    {
        // The local function captures the four arguments of this call, so the task converts
        // exactly what was passed here.
        Task.Run(MainThread);

        return;

        void MainThread()
        {
            var logMessages = ConvertToInterfaceFile(bladedFile, windFile, memberEndTuple, bladedProjectFile);
            NotifyCompleteEvent?.Invoke(logMessages);
        }
    }

    public static List<string> ConvertToInterfaceFile(BladedFile bladedFile, string windFile, Tuple<int, int> memberEndTuple, string bladedProjectFile)
    {
        var logMessages = new List<string>();
        try
        {
            // windFile is passed by ref, so the success message reports the path as ConvertLoads
            // left it, which can differ from the path passed in.
            var converted = bladedFile.ConvertLoads(memberEndTuple, ref windFile, bladedProjectFile, true);

            var message = converted
                ? $"Converted to: {windFile}  (From file: {bladedFile.BladedResultFile})"
                : $"The selected node {memberEndTuple.Item1} on end {memberEndTuple.Item2} cannot be found in the file: {bladedFile.BladedResultFile}";

            logMessages.Add(message);
        }
        catch (Exception ex)
        {
            // Log.Debug returns the formatted exception text, which goes both into the returned
            // list and to the error log.
            var message = "Exception in:ConvertToInterfaceFile => " + Log.Debug(ex);
            logMessages.Add(message);
            Log.Error(message);
        }

        return logMessages;
    }

    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(
        MethodBase.GetCurrentMethod()?.DeclaringType);
}
