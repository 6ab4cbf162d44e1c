using System.Net.NetworkInformation;
using System.Net.Sockets;
using Polly;
using Polly.Retry;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Reachability probes of a licence server and the retry strategies of the Sentinel calls.
/// </summary>
public static class NetworkHelper
{
    // Sentinel statuses of an unreachable licence server (the set LicenseService classifies as
    // NetworkServerUnreachable), and of a busy server or a client library still held by another
    // caller, which clear up by themselves.
    private static readonly int[] NetworkOutageStatusCodes = [210003, 210005, 210014, 214104];
    private static readonly int[] TransientStatusCodes = [210131, CommonConstants.SentinelClientLibraryAlreadyInitializedStatusCode];

    public static bool IsNetworkOutageStatusCode(int statusCode) => NetworkOutageStatusCodes.Contains(statusCode);

    public static bool PingNetworkServer(string server, int timeoutMs)
    {
        try
        {
            using var ping = new Ping();
            return ping.Send(server, timeoutMs).Status == IPStatus.Success;
        }
        catch (Exception ex) when (ex is PingException or SocketException or InvalidOperationException)
        {
            LicenseLogger.Log.Debug("Ping of {server} failed: {message}", server, ex.Message);
            return false;
        }
    }

    public static bool TestNetworkServerConnection(string server, int port, int timeoutMs)
    {
        try
        {
            using var client = new TcpClient();
            return client.ConnectAsync(server, port).Wait(timeoutMs) && client.Connected;
        }
        catch (Exception ex) when (ex is AggregateException or SocketException or ArgumentException)
        {
            LicenseLogger.Log.Debug("Connection to {server}:{port} failed: {message}", server, port, ex.GetBaseException().Message);
            return false;
        }
    }

    /// <summary>
    /// The wait before the next round over all network servers: an exponentially growing delay
    /// (1 s, 2 s, 4 s ... for rounds 1, 2, 3), capped at maxRetryDelayMs and randomised between half
    /// and all of it, so that many clients do not retry in step.
    /// </summary>
    public static int CalculateRandomDelayForNetworkOutage(int round, int maxRetryDelayMs)
    {
        var delay = Math.Min(maxRetryDelayMs, 1000.0 * Math.Pow(2, Math.Max(round - 1, 0)));
        return (int)(delay * (0.5 + Random.Shared.NextDouble() / 2));
    }

    /// <summary>
    /// Retries a Sentinel call while the server is unreachable, busy or the client library is held,
    /// at most maxLoginInternalErrorRetry times.
    /// </summary>
    public static RetryStrategyOptions CreateRetryStrategy(int maxRetryDelayMs, Action<string> retryMessageCallback, int maxLoginInternalErrorRetry) =>
        CreateStrategy(maxRetryDelayMs, retryMessageCallback, maxLoginInternalErrorRetry, retryNetworkOutage: true);

    /// <summary>
    /// Retries only busy-server and held-library statuses; an unreachable server fails at once, so the
    /// caller can move on to the next server.
    /// </summary>
    public static RetryStrategyOptions CreateRetryStrategyWithoutNetworkRetries(int maxRetryDelayMs, Action<string> retryMessageCallback, int maxLoginInternalErrorRetry) =>
        CreateStrategy(maxRetryDelayMs, retryMessageCallback, maxLoginInternalErrorRetry, retryNetworkOutage: false);

    /// <summary>
    /// The cloud licence server is reached over the internet, so an outage is retried like a busy server.
    /// </summary>
    public static RetryStrategyOptions CreateCloudModeRetryStrategy(int maxRetryDelayMs, Action<string> retryMessageCallback, int maxLoginInternalErrorRetry) =>
        CreateStrategy(maxRetryDelayMs, retryMessageCallback, maxLoginInternalErrorRetry, retryNetworkOutage: true);

    private static RetryStrategyOptions CreateStrategy(int maxRetryDelayMs, Action<string> retryMessageCallback, int maxRetries, bool retryNetworkOutage)
    {
        bool ShouldRetry(int statusCode) => TransientStatusCodes.Contains(statusCode) || (retryNetworkOutage && IsNetworkOutageStatusCode(statusCode));

        return new RetryStrategyOptions
        {
            ShouldHandle = new PredicateBuilder().Handle<com.sntl.licensing.LicensingException>(ex => ShouldRetry(ex.getStatusCode())),
            MaxRetryAttempts = Math.Max(maxRetries, 1),
            BackoffType = DelayBackoffType.Exponential,
            UseJitter = true,
            Delay = TimeSpan.FromMilliseconds(Math.Min(1000, Math.Max(maxRetryDelayMs, 0))),
            MaxDelay = TimeSpan.FromMilliseconds(Math.Max(maxRetryDelayMs, 0)),
            OnRetry = args =>
            {
                var message = $"Licence server call failed ({args.Outcome.Exception?.GetType().Name}); retry {args.AttemptNumber + 1} in {args.RetryDelay.TotalSeconds:0.#} s";
                LicenseLogger.Log.Warning(message);
                retryMessageCallback?.Invoke(message);
                return default;
            }
        };
    }
}
