// Stand-in for the game's content and survey server: a tiny ASP.NET Core app on 127.0.0.1 that serves a content
// folder's files (ranges included) and takes the survey's form posts. Requests sent to it as a proxy (absolute-form)
// reach the same paths. `dotnet run --project stubs/server -- <port> <content folder>`; port 0 picks a free port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public sealed class ServerApp : IDisposable
{
    readonly WebApplication app;

    /// <summary>The server's address, ending with '/'.</summary>
    public string Url { get; private set; }

    /// <summary>One line a request as it arrives: method, path and range.</summary>
    public readonly List<string> Requests = new List<string>();

    /// <summary>The fields of each survey post.</summary>
    public readonly List<Dictionary<string, string>> Surveys = new List<Dictionary<string, string>>();

    public static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: dotnet run --project stubs/server -- <port> <content folder>");
            return;
        }
        using (ServerApp server = Start(int.Parse(args[0]), args[1]))
        {
            Console.WriteLine("server: " + server.Url + " serving " + Path.GetFullPath(args[1]) + " (Ctrl+C stops)");
            server.app.WaitForShutdown();
        }
    }

    public static ServerApp Start(int port, string contentFolder)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        var server = new ServerApp(builder.Build(), Path.GetFullPath(contentFolder));
        server.app.StartAsync().GetAwaiter().GetResult();
        server.Url = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
        return server;
    }

    ServerApp(WebApplication app, string contentFolder)
    {
        this.app = app;
        app.Use(async (context, next) =>
        {
            string range = context.Request.Headers.Range;
            string line = context.Request.Method + " " + context.Request.Path + (string.IsNullOrEmpty(range) ? "" : " " + range);
            lock (Requests) Requests.Add(line);
            await next();
            Console.WriteLine("server: " + line + " -> " + context.Response.StatusCode);
        });
        app.MapPost("/Feedback/UploadSurveyResult.php", async context =>
        {
            IFormCollection form = await context.Request.ReadFormAsync();
            Dictionary<string, string> fields = form.ToDictionary(f => f.Key, f => f.Value.ToString());
            lock (Surveys) Surveys.Add(fields);
            Console.WriteLine("server: survey " + string.Join(", ", fields.Select(f => f.Key + "=" + f.Value)));
            await context.Response.WriteAsync("survey saved");
        });
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(contentFolder),
            ServeUnknownFileTypes = true,
        });
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)app).Dispose();
    }
}
