/*
 * Implements the map provider on top of the WebView2 map control, keeping its own list of
 * locations in the same order as the stops on the map. Adding a location first checks the list for
 * a duplicate, then asks the control to find it, and adds it only if found. Removing and
 * reordering act on the control and then apply the same change to the list, so an index means the
 * same stop in both. Ctrl creates the control lazily, and the other operations use that control.
 */
using System;
using IO = System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;

using PELDEBEX.Client.Map.IProvider;

using PELDEBEX.Utils.Common;
using Microsoft.Extensions.Logging;

namespace PELDEBEX.Client.Map.GoogleMap
{
    public class Provider : IMapProvider
    {
        private static readonly ILogger log = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Static, so every Provider instance shares this one lock.
        /// </summary>
        private static readonly object lockObject = new object();
        private readonly IList<Location> _locations;
        private CtrlGoogleMap _mapControl;

        public string Name
        {
            get { return Language.LanguageService.GetString("Google Map (Web version)"); }
        }

        public bool IsMapLoaded => this._mapControl?.IsMapLoaded ?? false; 

        /// <summary>
        /// Creates the control on first read. If construction throws, the error is logged, null is
        /// returned and the next read tries again. Methods other than Close and IsMapLoaded use
        /// _mapControl without a null check, so Ctrl must have created it first.
        /// </summary>
        public Control Ctrl
        {
            get
            {
                if (this._mapControl == null)
                {
                    try
                    {
                        this._mapControl = new CtrlGoogleMap();
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, "Could not initialize '{0}'. No internet?");
                    }
                }
                return this._mapControl;
            }
        }

        public Provider()
        {
            this._locations = new List<Location>();
        }

        public void ShowTraffic()
        {
            this._mapControl.ShowTraffic();
        }

        public bool AddLocation(Location location)
        {
            using (TimedLock.Lock(lockObject))
            {
                if (this._locations.Contains(location))
                {
                    // A duplicate is only centred on the map and not added again.
                    this._mapControl.CenterLocation(location);
                    return false;
                }
            }

            // The lookup runs outside the lock because it can block for up to the control's
            // timeout while pumping messages.
            if (this._mapControl.FindLocation(location))
            {
                using (TimedLock.Lock(lockObject))
                {
                    // Checked again because another add may have stored the same location while
                    // the lookup ran.
                    if (this._locations.Contains(location) == false)
                    {
                        this._locations.Add(location);
                        return true;
                    }
                }
            }
            return false;
        }

        public void RemoveLocation(int index)
        {
            // An index at or past the end is ignored; the map stop is removed before the list
            // entry.
            if (index < this._locations.Count)
            {
                this._mapControl.RemoveLocation(index);
                this._locations.RemoveAt(index);
            }
        }

        public void Print()
        {
            this._mapControl.Print();
        }

        public void ShowRoute(Location[] locations)
        {
            // Only the array's length is used; the control routes the stops it already holds.
            if (locations.Length < 2)
                return;

            this._mapControl.ShowRoutes();
        }

        public void ClearRoute()
        {
            if (this._locations.Count < 2)
                return;

            this._mapControl.ClearRoutes();
        }

        public void CenterLocation(Location location)
        {
            if (this._locations.Contains(location) == false)
                return;

            this._mapControl.CenterLocation(location);
        }

        public void Close()
        {
            if (this._mapControl != null)
            {
                // Only the browser is released; the control reference is kept.
                this._mapControl.Release();
            }
        }

        public bool MoveUp(int index)
        {
            // The list is reordered as the map is, so that both keep the same index for each stop.
            if (this._mapControl.MoveUp(index) == false || index < 1 || index >= this._locations.Count)
                return false;
            // For index 2, the stops at 1 and 2 trade places.
            Location location = this._locations[index - 1];
            this._locations[index - 1] = this._locations[index];
            this._locations[index] = location;
            return true;
        }

        public bool MoveDown(int index)
        {
            // The last index cannot move down: with three stops, index 2 is rejected, and index 0
            // swaps with 1.
            if (this._mapControl.MoveDown(index) == false || index < 0 || index >= this._locations.Count - 1)
                return false;
            Location location = this._locations[index + 1];
            this._locations[index + 1] = this._locations[index];
            this._locations[index] = location;
            return true;
        }
    }
}
