// STAND-IN for the Photino.NET webview window (built with -p:PhotinoStandIn=true).
// The real native window cannot open on this machine, so this class plays the host's part and no
// more: Load requests the page once and prints its status, SendWebMessage prints the message,
// WaitForClose hands each line of standard input to the web-message handler as a message from the
// page and closes at end of input, ShowOpenFolder takes the next input line as the chosen folder.
// It holds only the members the program calls, with the signatures of Photino.NET 4.0.16.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;

namespace Photino.NET
{
    /// <summary> A display: its whole area and the part left for windows. </summary>
    public readonly struct Monitor
    {
        public readonly Rectangle MonitorArea;
        public readonly Rectangle WorkArea;
        public readonly double Scale;

        public Monitor(Rectangle monitorArea, Rectangle workArea, double scale)
        {
            MonitorArea = monitorArea;
            WorkArea = workArea;
            Scale = scale;
        }
    }

    public class PhotinoWindow
    {
        public delegate bool NetClosingDelegate(object sender, EventArgs e);

        private readonly List<EventHandler<string>> messageHandlers = new();
        private readonly List<NetClosingDelegate> closingHandlers = new();
        private readonly List<EventHandler> createdHandlers = new();
        private readonly List<EventHandler<Size>> sizeHandlers = new();
        private readonly List<EventHandler<Point>> locationHandlers = new();
        private readonly List<EventHandler> maximizedHandlers = new();
        private readonly List<EventHandler> restoredHandlers = new();
        private Point location = new(0, 0);
        private Size size = new(960, 600);
        private bool maximized;

        public PhotinoWindow(PhotinoWindow parent = null) { }

        /// <summary> One display with a fixed 1920 x 1040 work area. </summary>
        public IReadOnlyList<Monitor> Monitors { get; } =
            new[] { new Monitor(new Rectangle(0, 0, 1920, 1080), new Rectangle(0, 0, 1920, 1040), 1.0) };

        public Point Location { get => location; set => SetLocation(value); }
        public Size Size { get => size; set => SetSize(value); }
        public bool Maximized { get => maximized; set => SetMaximized(value); }
        public bool Minimized { get; set; }

        public PhotinoWindow SetTitle(string t) => this;

        public PhotinoWindow SetLocation(Point p)
        {
            location = p;
            foreach (var h in locationHandlers) h(this, p);
            return this;
        }

        public PhotinoWindow SetSize(Size s)
        {
            size = s;
            foreach (var h in sizeHandlers) h(this, s);
            return this;
        }

        public PhotinoWindow SetMaximized(bool value)
        {
            maximized = value;
            foreach (var h in value ? maximizedHandlers : restoredHandlers) h(this, EventArgs.Empty);
            return this;
        }

        public PhotinoWindow RegisterWebMessageReceivedHandler(EventHandler<string> h) { messageHandlers.Add(h); return this; }
        public PhotinoWindow RegisterWindowClosingHandler(NetClosingDelegate h) { closingHandlers.Add(h); return this; }
        public PhotinoWindow RegisterWindowCreatedHandler(EventHandler h) { createdHandlers.Add(h); return this; }
        public PhotinoWindow RegisterSizeChangedHandler(EventHandler<Size> h) { sizeHandlers.Add(h); return this; }
        public PhotinoWindow RegisterLocationChangedHandler(EventHandler<Point> h) { locationHandlers.Add(h); return this; }
        public PhotinoWindow RegisterMaximizedHandler(EventHandler h) { maximizedHandlers.Add(h); return this; }
        public PhotinoWindow RegisterRestoredHandler(EventHandler h) { restoredHandlers.Add(h); return this; }

        /// <summary> Requests the page once, as the webview would, and prints the status. </summary>
        public PhotinoWindow Load(string url)
        {
            using var http = new HttpClient();
            try
            {
                var response = http.GetAsync(url).GetAwaiter().GetResult();
                Console.WriteLine($"window: loaded {url} -> {(int)response.StatusCode}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"window: load of {url} failed: {ex.Message}");
            }
            return this;
        }

        public void SendWebMessage(string message) => Console.WriteLine("window <- " + message);

        /// <summary> Prints the title and takes the next input line as the folder; an empty line cancels. </summary>
        public string[] ShowOpenFolder(string title = "Choose file", string defaultPath = null, bool multiSelect = false)
        {
            Console.WriteLine("window: folder picker: " + title);
            var line = Console.In.ReadLine();
            return string.IsNullOrWhiteSpace(line) ? Array.Empty<string>() : new[] { line.Trim() };
        }

        /// <summary> Hands each input line to the page-message handlers; closes at end of input. </summary>
        public void WaitForClose()
        {
            foreach (var h in createdHandlers) h(this, EventArgs.Empty);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Length == 0) continue;
                foreach (var h in messageHandlers) h(this, line);
            }
            foreach (var h in closingHandlers) h(this, EventArgs.Empty);
            Console.WriteLine("window: closed");
        }
    }
}
