/*
 * Passes analytics calls to the IFirebaseAnalyticsService implementation that DependencyService
 * resolves again on every call: events with no, one or several parameters, the user id and screen
 * views. Nothing is cached, checked or returned here, so all behavior, including what reaches
 * Firebase, comes from that platform implementation.
 */
using System.Collections.Generic;
using com.obmevel.fenvimex.FireBaseLog.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace com.obmevel.fenvimex.FireBaseLog.Class
{
    [Preserve(AllMembers = true)]
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId)
        {
            DependencyService.Get<IFirebaseAnalyticsService>().LogEvent(eventId);
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            DependencyService.Get<IFirebaseAnalyticsService>().LogEvent(eventId, paramName, value);
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            DependencyService.Get<IFirebaseAnalyticsService>().LogEvent(eventId, parameters);
        }

        public void SetUserId(string userId)
        {
            DependencyService.Get<IFirebaseAnalyticsService>().SetUserId(userId);
        }

        public void LogScreenViewEvent(string screenName, string className)
        {
            DependencyService.Get<IFirebaseAnalyticsService>().LogScreenViewEvent(screenName, className);
        }
    }
}
