/*
 * Analytics reporting for named events and exceptions. The properties dictionary is optional and
 * defaults to null.
 */
using System;
using System.Collections.Generic;

namespace Valnovik.Mobile.Services
{
    public interface IMetrics
    {
        void ReportEvent(string eventName, Dictionary<string, string> properties = default(Dictionary<string, string>));
        void ReportException(Exception ex, Dictionary<string, string> properties = default(Dictionary<string, string>));
    }
}
