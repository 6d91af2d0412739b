using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Map.GoogleMap;
using PELDEBEX.Client.Map.IProvider;

namespace MapExample
{
    /// <summary>
    /// The host's part: a window that holds the map provider's control and adds each command-line
    /// argument as a stop once the map has loaded, then shows the route through the added ones.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var provider = new Provider();
            var form = new Form { Text = provider.Name, Width = 800, Height = 600 };
            provider.Ctrl.Dock = DockStyle.Fill;
            form.Controls.Add(provider.Ctrl);

            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                if (provider.IsMapLoaded == false)
                    return;
                timer.Stop();
                var added = new List<Location>();
                for (int i = 0; i < args.Length; i++)
                {
                    var location = new Location { Address = args[i], Label = (i + 1).ToString() };
                    bool isAdded = provider.AddLocation(location);
                    Console.WriteLine("Location {0} '{1}' added: {2}, address: '{3}'", location.Label, args[i], isAdded, location.Address);
                    if (isAdded)
                        added.Add(location);
                }
                provider.ShowRoute(added.ToArray());
            };
            form.Shown += (sender, e) => timer.Start();
            form.FormClosed += (sender, e) => provider.Close();
            Application.Run(form);
        }
    }
}
