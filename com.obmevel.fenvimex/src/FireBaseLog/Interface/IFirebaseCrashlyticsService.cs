/*
 * Declares crash reporting: log text, record an exception string, set keys, send reports.
 */
namespace com.obmevel.fenvimex.FireBaseLog.Interface
{
    public interface IFirebaseCrashlyticsService
    {
        void LogEvent(string strEvent);

        void RecordException(string e);

        void SetCustomKey(string key, string strValue);

        void SendUnsentReports();

    }
}
