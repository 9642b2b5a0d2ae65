// Stands in for the meeting-room presentation device: starts its UDP discovery answer and its
// https server on 127.0.0.1, prints one line per request or packet, and ends on Ctrl-C or at the
// end of standard input.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Device
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (Array.IndexOf(args, "--help") >= 0)
            {
                Console.WriteLine(DeviceOptions.Usage());
                return 0;
            }
            DeviceOptions options;
            try
            {
                options = DeviceOptions.Parse(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(DeviceOptions.Usage());
                return 2;
            }

            var certificate = SelfSignedCertificate.Create(options.HostName);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel =>
                kestrel.Listen(IPAddress.Loopback, options.HttpsPort, listen => listen.UseHttps(certificate)));
            var app = builder.Build();
            app.UseWebSockets();
            app.Use(async (context, next) =>
            {
                await next(context);
                var request = context.Request;
                Console.WriteLine($"https {request.Method} {request.Path}{request.QueryString} -> {context.Response.StatusCode}");
            });
            new DeviceApi(options).Map(app);

            var stopping = app.Lifetime.ApplicationStopping;
            await app.StartAsync();
            var discovery = new DiscoveryResponder(options).RunAsync(stopping);
            if (discovery.IsFaulted)
            {
                Console.Error.WriteLine($"udp {DiscoveryResponder.Port}: {discovery.Exception.InnerException.Message}");
                await app.StopAsync();
                return 1;
            }
            Console.WriteLine($"device {options.HostName} ({options.PartNumber}, firmware {options.Firmware}) on 127.0.0.1: udp {DiscoveryResponder.Port}, https {options.HttpsPort}");

            // The end of standard input stops the device as Ctrl-C does.
            _ = Task.Run(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                app.Lifetime.StopApplication();
            });

            await app.WaitForShutdownAsync();
            await discovery;
            return 0;
        }
    }
}
