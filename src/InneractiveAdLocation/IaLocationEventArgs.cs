/*
 * Event data for the Done event; MainPage adds a non-null location to its ad request as GPS
 * coordinates.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Device.Location;

namespace InneractiveAdLocation
{
    public class IaLocationEventArgs : EventArgs
    {
        public string location;
        public IaLocationEventArgs(string location)
        {
            this.location = location;
        }
    }
}
