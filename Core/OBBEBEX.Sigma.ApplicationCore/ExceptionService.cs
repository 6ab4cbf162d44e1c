/*
 * Reports an exception in three ways: it writes it through EventLogFacade, publishes it as an
 * ExceptionMessage on the event aggregator for subscribers, and traces each message along the
 * inner-exception chain.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace OBBEBEX.Sigma.ApplicationCore;

public class ExceptionMessage
{
    public Exception Exception { get; set; }
}

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public class ExceptionService : IExceptionService
{
    private readonly IEventAggregator eventAggregator;

    public ExceptionService(IEventAggregator eventAggregator)
    {
        this.eventAggregator = eventAggregator;
    }

    public void Trace(Exception ex)
    {
        EventLogFacade.WriteException(ex);
        this.eventAggregator.Publish(new ExceptionMessage
        {
            Exception = ex
        });

        // The outermost message comes first, and only the InnerException chain is followed.
        while (ex != null)
        {
            System.Diagnostics.Trace.WriteLine(ex.Message);
            ex = ex.InnerException;
        }
    }
}
