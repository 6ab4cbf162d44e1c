using System.Diagnostics;
using System.Net.Sockets;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Utilities.CodeCheckGrpcAPI
{
    /// <summary>
    /// Starts the member-check tool as a child process listening on the given address (its --urls
    /// argument) and stops it on Dispose. The first EnsureStarted starts it and waits until the port
    /// accepts connections; later calls find it running.
    /// </summary>
    public class CodeCheckServiceHost : ICodeCheckServiceHost
    {
        private readonly string toolPath;
        private readonly Uri serviceUri;
        private Process? process;

        public CodeCheckServiceHost(string toolPath, string serviceUrl)
        {
            this.toolPath = toolPath;
            serviceUri = new Uri(serviceUrl);
        }

        public void EnsureStarted()
        {
            if (process is { HasExited: false })
            {
                return;
            }

            process = Process.Start(new ProcessStartInfo(toolPath, $"--urls {serviceUri}")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            })!;

            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline && !process.HasExited)
            {
                try
                {
                    using var probe = new TcpClient(serviceUri.Host, serviceUri.Port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }

            throw new InvalidOperationException($"The code check service {toolPath} did not start listening on {serviceUri}.");
        }

        public void Dispose()
        {
            if (process is { HasExited: false })
            {
                process.Kill(true);
            }

            process?.Dispose();
            process = null;
        }
    }
}
