/*
 * Watches the GPS once for the ad request. StartWatchLocation starts a GeoCoordinateWatcher; the first
 * position raises Done with "latitude,longitude" in the invariant culture, a status of Disabled or
 * NoData raises Done with null. Either way the watcher is stopped then, so Done is raised once.
 */
using System;
using System.Globalization;
using System.Device.Location;

namespace InneractiveAdLocation
{
    public class IaLocationClass
    {
        public event EventHandler<IaLocationEventArgs> Done;

        private GeoCoordinateWatcher watcher;

        public void StartWatchLocation()
        {
            watcher = new GeoCoordinateWatcher();
            watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChanged);
            watcher.Start();
        }

        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            if (e.Status == GeoPositionStatus.Disabled || e.Status == GeoPositionStatus.NoData)
                Finish(null);
        }

        void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            GeoCoordinate c = e.Position.Location;
            Finish(c.Latitude.ToString(CultureInfo.InvariantCulture) + "," + c.Longitude.ToString(CultureInfo.InvariantCulture));
        }

        private void Finish(string location)
        {
            watcher.Stop();

            if (Done != null)
                Done(this, new IaLocationEventArgs(location));
        }
    }
}
