/*
 * Exposes a command, exported through MEF as an ICommand, that derives a swagger JSON address from
 * the configured base URL and finishes at once with exit code 0.
 */
using McMaster.Extensions.CommandLineUtils;
using MELVENIX.Sesam.Core.CLI.Commands;
using MELVENIX.Sesam.Core.API.Contracts;
using Sesam.Connector.Interfaces;
using System.ComponentModel.Composition;
using MELVENIX.Sesam.Core.API.Core;

namespace MELVENIX.Sesam.Core.API.Extensions;

[Export(typeof(ICommand))]
public class InitializeAPICommand : SesamCoreCommandBase
{
    /// <summary>
    /// Trailing slashes are trimmed first, so a base URL ending in "/" still gives a single slash
    /// before "swagger/v1/swagger.json".
    /// </summary>
    private string Url => $"{Config.BaseUrl.TrimEnd('/')}/swagger/v1/swagger.json";

    protected async Task<int> ExecuteAsync(CancellationToken ct)
    {
        await Task.CompletedTask;
        return 0;
    }
}
