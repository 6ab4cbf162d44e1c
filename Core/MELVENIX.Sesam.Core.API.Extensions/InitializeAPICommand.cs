/*
 * Defines a hidden command-line command that starts the web API host. When it runs, it builds an
 * ASP.NET Core application with gRPC, gRPC-Web and Swagger services. It registers a proxy bound to
 * the imported object container as the IObjectContainer singleton. It then lets every exported
 * application extension add its endpoints, and blocks in app.Run until the host stops.
 */
using Grpc.AspNetCore.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using System.ComponentModel.Composition;
using MELVENIX.Sesam.Core.API.Core;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.DependencyInjection;
using Sesam.Connector.Interfaces;
using ICommand = Sesam.Connector.Interfaces.ICommand;

namespace MELVENIX.Sesam.Core.API.Extensions;
using MELVENIX.Sesam.Core.CLI.Commands;

[Export(typeof(global::Sesam.Connector.Interfaces.ICommand))]
public class InitializeAPICommand : SesamCoreCommandBase
{
    private readonly IConsole console;
    private readonly McMaster.Extensions.CommandLineUtils.CommandOption urlOption;
    private readonly IObjectContainer objectContainer;
    private string Url => urlOption.Value();

    /// <summary>
    /// The container import is optional, so objectContainer is null when no matching export exists.
    /// </summary>
    [ImportingConstructor]
    public InitializeAPICommand(IConsole console, [Import(AllowDefault = true)] IObjectContainer objectContainer) : base(console)
    {
        this.console = console;
        this.objectContainer = objectContainer;
        Name = "openapi";
        Description = "Loads the API extensions.";
        ShowInHelpText = false;
        urlOption = Option("-url|--url <URL>", "The root URL to be used for the API. Should be http(s)://localhost:<port>.", CommandOptionType.SingleValue);
        urlOption.ShowInHelpText = false;
        // Attaching the handler here makes running the command invoke ExecuteAsync.
        this.OnExecuteAsync(async ct => await ExecuteAsync(ct));
    }

    protected async Task<int> ExecuteAsync(CancellationToken ct)
    {
        await Task.CompletedTask;
        Execute();
        System.Console.WriteLine("Starting Sesam Core API...");
        var bld = WebApplication.CreateBuilder();
        // When no URL is given, the host keeps the addresses chosen by its default configuration.
        if (!string.IsNullOrEmpty(Url))
        {
            bld.WebHost.UseUrls(Url);
        }

        bld.Services.AddGrpc();
        bld.Services.AddEndpointsApiExplorer();
        bld.Services.AddSwaggerGen();

        // Services receive the proxy rather than the container itself, and the proxy forwards each
        // lookup to the bound container.
        var proxy = new ObjectContainerProxy();
        proxy.Bind(objectContainer);
        bld.Services.AddSingleton<IObjectContainer>(proxy);

        // prepare for the running
        var app = bld.Build();

        // DefaultEnabled turns on gRPC-Web for every gRPC endpoint, so no service needs its own
        // opt-in.
        app.UseGrpcWeb(new GrpcWebOptions() { DefaultEnabled = true });
        if(app.Environment.IsDevelopment())
        {
            app.UseSwagger();
            app.UseSwaggerUI();
        }

        // Extensions run after Build and before Run, because they map endpoints onto the built
        // application.
        foreach(var extension in objectContainer.GetObjects<IApplicationExtension>())
        {
            Console.WriteLine($"Found application extension {extension.GetType().Name}");
            extension.Initialize(app);
        }   

        foreach(var c in objectContainer.GetObjects<ICommand>().ToList())
        {
            Console.WriteLine($"Found command {c.GetType().Name}");
        }
        // app.Run blocks until the host shuts down, so the method returns 0 only after that.
        app.Run();
        return 0;
    }
}
