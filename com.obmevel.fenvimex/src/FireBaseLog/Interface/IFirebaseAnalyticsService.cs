/*
 * Declares analytics logging: events with none, one or many string parameters, a user id and
 * screen views.
 */
using System.Collections.Generic;

namespace com.obmevel.fenvimex.FireBaseLog.Interface
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);

        void LogEvent(string eventId, string paramName, string value);

        void LogEvent(string eventId, IDictionary<string, string> parameters);

        void SetUserId(string userId);

        void LogScreenViewEvent(string screenName, string className);
    }
}
