/*
 * The static Metrics class resolves IMetrics from DependencyContainer on every call.
 * AppCenterMetrics, registered as a single instance, sends events to App Center Analytics and
 * exceptions to Crashes.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Valnovik.Mobile.Services
{
    /// <summary>
    /// Reports through the registered IMetrics.
    /// </summary>
    public static class Metrics
    {
        /// <summary>
        /// Not cached here; the SingleInstance registration hands back the same object each time.
        /// </summary>
        private static IMetrics Instance => DependencyContainer.Get<IMetrics>();

        public static void ReportEvent(string eventName, Dictionary<string, string> properties = null)
        {
            Instance.ReportEvent(eventName, properties);
        }

        public static void ReportException(Exception ex, Dictionary<string, string> properties = null)
        {
            Instance.ReportException(ex, properties);
        }
    }

    public class AppCenterMetrics : IMetrics
    {
        public void ReportEvent(string eventName, Dictionary<string, string> properties = null)
        {
            Analytics.TrackEvent(eventName, properties);
        }

        public void ReportException(Exception ex, Dictionary<string, string> properties = null)
        {
            // TrackError records the exception as a handled error, not as a crash.
            Crashes.TrackError(ex, properties);
        }
    }
}
