namespace FensaTor.Desktop;

using Microsoft.AspNetCore.Builder;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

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
            listener.Stop();
        }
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
