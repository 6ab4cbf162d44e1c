using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Tests;

/// <summary>
/// One Azurite storage emulator (npm package azurite, command azurite-table or azurite-blob), started on a free
/// port of this machine's loopback address (an address, so that the Azure clients read the account from the path),
/// in memory, with the emulator's documented development account.
/// </summary>
internal sealed class AzuriteEmulator : IDisposable
{
    public const string Account = "devstoreaccount1";
    public const string AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    private readonly Process process;

    public AzuriteEmulator(string service)
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        try
        {
            process = Process.Start(new ProcessStartInfo($"azurite-{service}", $"--{service}Host {IPAddress.Loopback} --{service}Port {port} --inMemoryPersistence --skipApiVersionCheck")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetTempPath(),
            }) ?? throw new InvalidOperationException($"azurite-{service} did not start");
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            throw new InvalidOperationException($"The emulator azurite-{service} is not installed (npm install -g azurite@3.37.0).", e);
        }
        while (!(process.StandardOutput.ReadLine() ?? throw new InvalidOperationException($"azurite-{service} stopped")).Contains("successfully "))
        {
        }
        Uri = new Uri($"http://{IPAddress.Loopback}:{port}/{Account}");
    }

    /// <summary>The account's address on the emulator.</summary>
    public Uri Uri { get; }

    public void Dispose()
    {
        process.Kill(true);
        process.Dispose();
    }
}
