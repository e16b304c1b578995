namespace FensaTor.Desktop;

using Microsoft.AspNetCore.Builder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static partial class Hosting
{
    internal static bool canBind(IPAddress address, int port)
    {
        var listener = new TcpListener(address, port);

        try
        {
            listener.Start();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            // Stop runs even after a failed Start, so a probe never keeps the port.
            listener.Stop();
        }
    }

    internal static bool portIsFree(int port) => canBind(IPAddress.Loopback, port);

    // Starts the app on the first free port and returns its loopback URL. Probing and binding
    // happen under one machine-wide lock, so two instances starting together do not both take the
    // port found free: a WebApplication whose start failed cannot be started again.
    internal static string bindFreePort(IEnumerable<int> ports, WebApplication app)
    {
        using var portGate = new Mutex(false, "FensaTor.Hosting.bindFreePort");
        // An abandoned mutex is still acquired, so the wait counts as success and the finally
        // still releases it.
        try { portGate.WaitOne(); }
        catch (AbandonedMutexException) { }
        try
        {
            // ports is lazy, so each portIsFree probe runs here inside the lock, and no other
            // instance can bind between probe and start.
            foreach (var port in ports)
            {
                var url = $"http://127.0.0.1:{port}";
                app.Urls.Clear();
                app.Urls.Add(url);
                // Only the first free port is tried; a start failure propagates, since this app
                // cannot be started again.
                app.StartAsync().GetAwaiter().GetResult();
                return url;
            }
        }
        finally
        {
            portGate.ReleaseMutex();
        }
        throw new InvalidOperationException("No free loopback port in 8000-8099.");
    }

    public static string startOnFreePort(WebApplication app)
    {
        var ports = Enumerable.Range(8000, 100)
            .Where(port => portIsFree(port));
        return bindFreePort(ports, app);
    }

    internal static Random portRng { get; } = Random.Shared;

    public static string startOnRandomFreePort(WebApplication app)
    {
        var ports = Enumerable.Range(8000, 100)
            .Where(port => portIsFree(port))
            .OrderBy(_ => portRng.Next());
        return bindFreePort(ports, app);
    }
}
