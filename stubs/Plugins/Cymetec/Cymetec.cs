// Stand-in for the Cymetec analytics SDK: CymetecPlatform, CymetecPlatformEnums and AnalyticsService log each call.
// Nothing is kept or sent anywhere.

namespace Cymetec
{
    internal static class CymetecLog
    {
        internal static void Call(string service, string method, params object[] args)
        {
            string[] parts = new string[args.Length];
            for (int i = 0; i < args.Length; i++) parts[i] = args[i] == null ? "null" : args[i].ToString();
            UnityEngine.Debug.Log("[Cymetec] " + service + "." + method + "(" + string.Join(", ", parts) + ")");
        }
    }

    public static class CymetecPlatformEnums
    {
        public enum Gender { Unknown, Male, Female }
    }

    public sealed class CymetecPlatform
    {
        static CymetecPlatform _instance;
        public static CymetecPlatform Instance { get { return _instance ?? (_instance = new CymetecPlatform()); } }

        public void SetProfileUserId(string userId)
        {
            CymetecLog.Call("CymetecPlatform", "SetProfileUserId", userId);
        }

        public void SetProfileFacebookId(string facebookId)
        {
            CymetecLog.Call("CymetecPlatform", "SetProfileFacebookId", facebookId);
        }

        public void RemoveProfileFacebookId()
        {
            CymetecLog.Call("CymetecPlatform", "RemoveProfileFacebookId");
        }

        public void TrackConnect(string network, string firstName, string lastName, CymetecPlatformEnums.Gender gender,
            int birthYear, int birthMonth, int birthDay, string networkUserId, string email)
        {
            CymetecLog.Call("CymetecPlatform", "TrackConnect", network, firstName, lastName, gender,
                birthYear, birthMonth, birthDay, networkUserId, email);
        }
    }

    public sealed class AnalyticsService
    {
        static AnalyticsService _instance;
        public static AnalyticsService Instance { get { return _instance ?? (_instance = new AnalyticsService()); } }

        public void SetDeviceProperty(string name, object value)
        {
            CymetecLog.Call("AnalyticsService", "SetDeviceProperty", name, value);
        }

        public void ClearDeviceProperty(string name)
        {
            CymetecLog.Call("AnalyticsService", "ClearDeviceProperty", name);
        }
    }
}
