/*
 * Stand-in for System.Device.Location of the Windows Phone 7.1 SDK: a plain GPS stand-in. The
 * environment variable PHONE_GPS ("latitude,longitude") is the position; without it location is off
 * and the status is Disabled. Events come later, through the dispatcher, while the watcher runs.
 */
using System;
using System.Globalization;
using System.Windows.Threading;

namespace System.Device.Location
{
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoCoordinate
    {
        /// <summary>
        /// This stub has no range check, while the real GeoCoordinate throws
        /// ArgumentOutOfRangeException for a latitude outside -90 to 90 or a longitude outside -180
        /// to 180.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location) { Location = location; }
        public T Location { get; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; }
    }

    public class GeoCoordinateWatcher
    {
        bool started;

        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public void Start()
        {
            started = true;
            string gps = Environment.GetEnvironmentVariable("PHONE_GPS");
            Later(() => StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(gps == null ? GeoPositionStatus.Disabled : GeoPositionStatus.Ready)));
            if (gps == null) return;
            string[] at = gps.Split(',');
            var position = new GeoCoordinate(double.Parse(at[0], CultureInfo.InvariantCulture), double.Parse(at[1], CultureInfo.InvariantCulture));
            Later(() => PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(position))));
        }

        public void Stop() => started = false;

        void Later(Action raise) => Dispatcher.Current.BeginInvoke(() => { if (started) raise(); });
    }
}
