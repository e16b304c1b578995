using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;
using Photino.NET;
using Velopack;

namespace FensaTor.Desktop
{
  public static partial class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      // Velopack must run first: install and update hooks may end the process here.
      VelopackApp.Build().Run();

      var builder = WebApplication.CreateBuilder(new WebApplicationOptions
      {
        Args = args,
        ContentRootPath = AppContext.BaseDirectory,
      });
      builder.Logging.SetMinimumLevel(LogLevel.Warning);
      var app = builder.Build();
      app.UseDefaultFiles();
      app.UseStaticFiles();

      var url = Hosting.startOnFreePort(app);

      var window = new PhotinoWindow()
        .SetTitle("FensaTor");
      window.Load(url);
      window.WaitForClose();

      app.StopAsync().GetAwaiter().GetResult();
      return 0;
    }
  }
}
