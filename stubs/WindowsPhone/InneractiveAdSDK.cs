/*
 * Stand-in for the Inneractive ad SDK: a plain ad with no network. DisplayAd puts a text into the
 * given grid that shows the app id, the ad type and the optional parameters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace InneractiveAdSDK
{
    public class InneractiveAd
    {
        public enum IaAdType { IaAdType_Banner }

        public enum IaOptionalParams { Key_GPS_Coordinates }

        public static bool DisplayAd(string appId, IaAdType adType, Grid adGrid, int reloadTime, Dictionary<IaOptionalParams, string> optionalParams)
        {
            adGrid.Children.Add(new TextBlock { Text = "ad " + appId + " " + adType + string.Concat(optionalParams.Select(p => " " + p.Key + "=" + p.Value)) });
            return true;
        }
    }
}
