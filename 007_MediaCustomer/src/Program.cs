/*
 * Builds a generic host that runs as the Windows service "ValneZa Media Customer" when started by
 * the service manager, registers Worker as a hosted service and blocks in Run until the host shuts
 * down.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using ValneZa.MediaCustomer;

internal class Program
{
    private static void Main(string[] args)
    {
        var builder = Host.CreateApplicationBuilder(args);

        IHost host = Host.CreateDefaultBuilder(args)
            .ConfigureServices(services => services.AddHostedService<ValneZa.MediaCustomer.Worker>())
            .UseWindowsService(options =>
            {
                options.ServiceName = "ValneZa Media Customer";
            })
            .ConfigureServices((hostContext, services) =>
            {
                services.AddHostedService<ValneZa.MediaCustomer.Worker>();
            })
            .Build();

        host.Run();
    }
}
