/*
 * Relays crash-reporting calls to the IFirebaseCrashlyticsService implementation DependencyService
 * resolves on each call: logged messages, exceptions given as strings, custom keys and the request
 * to send pending reports. It adds no logic of its own.
 */
using com.obmevel.fenvimex.FireBaseLog.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace com.obmevel.fenvimex.FireBaseLog.Class
{
    [Preserve(AllMembers = true)]
    public class FirebaseCrashlyticsService : IFirebaseCrashlyticsService
    {
        public void LogEvent(string strEvent)
        {
            DependencyService.Get<IFirebaseCrashlyticsService>().LogEvent(strEvent);
        }

        public void RecordException(string e)
        {
            DependencyService.Get<IFirebaseCrashlyticsService>().RecordException(e);
        }

        public void SetCustomKey(string key, string strValue)
        {
            DependencyService.Get<IFirebaseCrashlyticsService>().SetCustomKey(key, strValue);
        }

        public void SendUnsentReports()
        {
            DependencyService.Get<IFirebaseCrashlyticsService>().SendUnsentReports();
        }
    }
}
