/*
 * Tests the Google map provider end to end. Each test builds a MapHost, which shows the provider's
 * control in a form, waits for the configured map page to load and captures everything written to
 * the console. Assertions read that capture as lines, along with the texts of message windows,
 * which a timer records and then closes. Calls whose effect appears only after the message loop
 * runs are followed by Pump, which loops until the expected line shows. Tests that change the
 * static map settings restore them in a finally block, because every host reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client.Map.GoogleMap;
using PELDEBEX.Client.Map.IProvider;
using Xunit;
using Config = PELDEBEX.Client.Config;

namespace PELDEBEX.Tests
{
    /// <summary>
    /// Each test hosts the provider as the client does, in a shown form with the shipped map page. What
    /// the map drew is read from the lines that the Google Maps stand-in writes.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// An address with a quote, a backslash and a CRLF must reach the page unbroken. A success
        /// also rewrites Address to the map's form, with the line break folded into a space, and
        /// the marker line keeps the label exactly as given.
        /// </summary>
        [Fact]
        public void AddLocation_AddsAFoundAddressInTheMapsForm()
        {
            using (var host = new MapHost())
            {
                // Quotes, backslashes and line breaks reach the page whole; the map folds the white space.
                var location = new Location { Address = "O'Brien's Lane\\2\r\nDublin", Label = "Joe's\\" };

                Assert.True(host.Provider.AddLocation(location));
                Assert.Equal("O'Brien's Lane\\2 Dublin", location.Address);
                Assert.Contains("Marker placed: Joe's\\ at O'Brien's Lane\\2 Dublin", host.Lines);
            }
        }

        [Fact]
        public void AddLocation_OfAListedLocationOnlyCentresIt()
        {
            using (var host = new MapHost())
            {
                Location paris = host.Add("Paris");

                // Adding a listed Location again returns false and centres the map on it instead.
                // The centring line appears only after the message loop runs, so the test pumps
                // for it.
                Assert.False(host.Provider.AddLocation(paris));
                host.Pump(() => host.Lines.Contains("Map centred on Paris"));
                Assert.Contains("Map centred on Paris", host.Lines);
                // Exactly one marker line proves that the second call placed no marker.
                Assert.Single(host.Lines, line => line.StartsWith("Marker placed"));
            }
        }

        [Fact]
        public void AddLocation_OfABlankAddressSaysItCouldNotBeFound()
        {
            using (var host = new MapHost())
            {
                // A blank address fails before any marker is placed, and the message shows it as
                // '', so the spaces were trimmed. The message is already recorded when AddLocation
                // returns, which means the closer ran during the call.
                Assert.False(host.Provider.AddLocation(new Location { Address = "  ", Label = "1" }));
                Assert.Equal(new[] { "Address '' could not be found" }, host.Messages);
                Assert.DoesNotContain(host.Lines, line => line.StartsWith("Marker placed"));
            }
        }

        [Fact]
        public void AddLocation_FailsWhenThePageNeverAnswers()
        {
            // The map URL is static, so it is saved here and restored in the finally block.
            string url = Config.Map.GoogleMapURL;
            string page = Path.Combine(Path.GetTempPath(), "SilentMap.html");
            // This page loads and answers clearRoutes, but its findLocation never calls back, so
            // the lookup ends only through the provider's failure path.
            File.WriteAllText(page, "<script>var Map = { clearRoutes: function () { chrome.webview.hostObjects.ctrlmap.ScriptDone(); }, " +
                "findLocation: function () { } }; chrome.webview.hostObjects.ctrlmap.MapLoaded();</script>");
            Config.Map.GoogleMapURL = new Uri(page).AbsoluteUri;
            try
            {
                using (var host = new MapHost())
                {
                    Assert.False(host.Provider.AddLocation(new Location { Address = "Paris", Label = "1" }));
                    Assert.Equal(new[] { "Locations request has failed" }, host.Messages);
                }
            }
            finally
            {
                Config.Map.GoogleMapURL = url;
                File.Delete(page);
            }
        }

        [Fact]
        public void RemoveLocation_TakesTheStopAwaySoItCanBeAddedAgain()
        {
            using (var host = new MapHost())
            {
                Location paris = host.Add("Paris");
                Location rome = host.Add("Rome");

                // With two stops the valid indexes are 0 and 1, so index 2 removes nothing and
                // writes no line.
                host.Provider.RemoveLocation(2);
                Assert.DoesNotContain(host.Lines, line => line.StartsWith("Marker removed"));

                host.Provider.RemoveLocation(0);
                Assert.Contains("Marker removed: Paris at Paris", host.Lines);
                // Once removed, Paris is no longer listed, so adding it again succeeds.
                Assert.True(host.Provider.AddLocation(paris));
                host.Provider.ShowRoute(new[] { rome, paris });
                Assert.Equal("Route: Rome > Paris (METRIC)", host.Lines.Last());
            }
        }

        [Fact]
        public void MoveUpAndMoveDown_TheRouteFollowsTheNewOrder()
        {
            using (var host = new MapHost())
            {
                Location[] stops = { host.Add("Paris"), host.Add("Rome"), host.Add("Vienna") };

                // MoveUp(2) swaps Vienna with Rome. The stops array keeps its first order, yet the
                // route reads Paris > Vienna > Rome, so the route follows the provider's order.
                Assert.True(host.Provider.MoveUp(2));
                host.Provider.ShowRoute(stops);
                Assert.Equal("Route: Paris > Vienna > Rome (METRIC)", host.Lines.Last());

                // MoveDown(0) then moves Paris below Vienna, giving Vienna > Paris > Rome.
                Assert.True(host.Provider.MoveDown(0));
                host.Provider.ShowRoute(stops);
                Assert.Equal("Route: Vienna > Paris > Rome (METRIC)", host.Lines.Last());

                // The provider's list follows the map: the stop removed at an index is the one moved there.
                Assert.False(host.Provider.MoveUp(0));
                // The first stop cannot move up and the last cannot move down; both calls return
                // false and leave the order as it was.
                Assert.False(host.Provider.MoveDown(2));
                // Index 0 now holds Vienna, so Vienna's marker is removed, and Vienna can then be
                // added again.
                host.Provider.RemoveLocation(0);
                Assert.Contains("Marker removed: Vienna at Vienna", host.Lines);
                Assert.True(host.Provider.AddLocation(stops[2]));
            }
        }

        [Fact]
        public void ShowRoute_NeedsTwoStopsAndIsInTheSetUnit()
        {
            // The unit is static, so it is saved here for the finally block to restore.
            var unit = Config.Map.DistanceUnit;
            try
            {
                using (var host = new MapHost())
                {
                    Location[] stops = { host.Add("Paris"), host.Add("Rome") };
                    // A single stop produces no route line at all.
                    host.Provider.ShowRoute(new[] { stops[0] });
                    Assert.DoesNotContain(host.Lines, line => line.StartsWith("Route"));

                    // Kilometers is drawn as METRIC and Miles as IMPERIAL. The unit is read each
                    // time a route is shown.
                    Config.Map.DistanceUnit = Config.Map.DistanceUnits.Kilometers;
                    host.Provider.ShowRoute(stops);
                    Assert.Equal("Route: Paris > Rome (METRIC)", host.Lines.Last());

                    Config.Map.DistanceUnit = Config.Map.DistanceUnits.Miles;
                    host.Provider.ShowRoute(stops);
                    Assert.Equal("Route: Paris > Rome (IMPERIAL)", host.Lines.Last());
                }
            }
            finally
            {
                Config.Map.DistanceUnit = unit;
            }
        }

        [Fact]
        public void ClearRoute_TakesTheRouteAway()
        {
            using (var host = new MapHost())
            {
                Location[] stops = { host.Add("Paris"), host.Add("Rome") };
                host.Provider.ShowRoute(stops);

                // The cleared line is written by the time the call returns, so no pumping is
                // needed.
                host.Provider.ClearRoute();
                Assert.Equal("Route cleared", host.Lines.Last());
            }
        }

        [Fact]
        public void CenterLocation_CentresOnAListedLocationOnly()
        {
            using (var host = new MapHost())
            {
                Location paris = host.Add("Paris");

                // A new Location with the same address that was never added is not centred. Only
                // the listed one is, and Single proves there was one centring.
                host.Provider.CenterLocation(new Location { Address = "Paris" });
                host.Provider.CenterLocation(paris);
                host.Pump(() => host.Lines.Contains("Map centred on Paris"));
                Assert.Single(host.Lines, line => line.StartsWith("Map centred"));
            }
        }

        [Fact]
        public void ShowTraffic_ShowsTheTrafficLayer()
        {
            using (var host = new MapHost())
            {
                host.Provider.ShowTraffic();
                Assert.Equal("Traffic shown", host.Lines.Last());
            }
        }

        [Fact]
        public void Print_PrintsThePage()
        {
            using (var host = new MapHost())
            {
                // The print line is seen only after the message loop runs, so the test pumps for
                // it.
                host.Provider.Print();
                host.Pump(() => host.Lines.Contains("Page printed"));
                Assert.Contains("Page printed", host.Lines);
            }
        }

        /// <summary>
        /// Owns one provider hosted in a shown form for a single test; disposing it restores the
        /// console and stops the closer.
        /// </summary>
        private sealed class MapHost : IDisposable
        {
            /// <summary>
            /// The real console writer, kept so that Dispose can restore it.
            /// </summary>
            private readonly TextWriter _console = Console.Out;
            private readonly StringWriter _output = new StringWriter();
            private readonly Form _form;
            /// <summary>
            /// Checks for open message windows every 50 ms, but fires only while a message loop
            /// runs.
            /// </summary>
            private readonly System.Windows.Forms.Timer _closer = new System.Windows.Forms.Timer { Interval = 50 };

            /// <summary>
            /// The texts of the message windows that opened; each is closed once it is seen.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            /// <summary>
            /// Created by the field initializer, before the constructor redirects the console.
            /// </summary>
            public readonly Provider Provider = new Provider();

            public MapHost()
            {
                Console.SetOut(_output);
                _closer.Tick += (sender, e) =>
                {
                    // ToList copies the open forms first, because closing a dialog changes
                    // Application.OpenForms during the loop.
                    foreach (FrmDialog dialog in Application.OpenForms.OfType<FrmDialog>().ToList())
                    {
                        Messages.Add(dialog.Message);
                        dialog.Close();
                    }
                };
                _closer.Start();
                _form = new Form { Text = Provider.Name };
                Provider.Ctrl.Dock = DockStyle.Fill;
                _form.Controls.Add(Provider.Ctrl);
                // Showing the form gives the control a handle. The page then loads through queued
                // calls that run only in Pump's message loop.
                _form.Show();
                Pump(() => Provider.IsMapLoaded);
                // If loading timed out, the captured output, including any script errors, becomes
                // the failure message.
                Assert.True(Provider.IsMapLoaded, _output.ToString());
            }

            /// <summary>
            /// Rebuilt from the whole capture on every read, with empty lines dropped, so Last() is
            /// always the latest line written.
            /// </summary>
            public string[] Lines => _output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            /// <summary>
            /// The label equals the address, which is why lines read "Marker placed: Paris at
            /// Paris". The helper also asserts that each add succeeds.
            /// </summary>
            public Location Add(string address)
            {
                var location = new Location { Address = address, Label = address };
                Assert.True(Provider.AddLocation(location));
                return location;
            }

            /// <summary>
            /// Runs the message loop until the condition holds, for ten seconds at the most.
            /// </summary>
            public void Pump(Func<bool> condition)
            {
                // Pump returns quietly after ten seconds. Callers assert afterwards, so a timeout
                // shows up as that assertion failing.
                Stopwatch timer = Stopwatch.StartNew();
                while (condition() == false && timer.Elapsed < TimeSpan.FromSeconds(10))
                {
                    Application.DoEvents();
                    // The short sleep keeps the wait from spinning a core between message batches.
                    Thread.Sleep(10);
                }
            }

            public void Dispose()
            {
                // The closer is disposed first and the console restored last, so anything written
                // while the provider closes still lands in the capture.
                _closer.Dispose();
                Provider.Close();
                _form.Dispose();
                Console.SetOut(_console);
            }
        }
    }
}
