// Stand-in for the Cymetec analytics SDK: CymetecPlatform, CymetecPlatformEnums and AnalyticsService keep what
// they are told (profile, device properties and every call, readable through properties) and log each call.
// Nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace Cymetec
{
    // One recorded SDK call.
    public sealed class CymetecCall
    {
        public readonly string Service;
        public readonly string Method;
        public readonly object[] Args;
        public readonly DateTime Time;

        public CymetecCall(string service, string method, object[] args)
        {
            Service = service; Method = method; Args = args ?? new object[0]; Time = DateTime.UtcNow;
        }

        public override string ToString()
        {
            string[] parts = new string[Args.Length];
            for (int i = 0; i < Args.Length; i++) parts[i] = Args[i] == null ? "null" : Args[i].ToString();
            return Service + "." + Method + "(" + string.Join(", ", parts) + ")";
        }

        internal static void Record(List<CymetecCall> into, string service, string method, params object[] args)
        {
            CymetecCall call = new CymetecCall(service, method, args);
            into.Add(call);
            UnityEngine.Debug.Log("[Cymetec] " + call);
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

        readonly List<CymetecCall> _calls = new List<CymetecCall>();

        public string ProfileUserId { get; private set; }
        public string ProfileFacebookId { get; private set; }

        public void SetProfileUserId(string userId)
        {
            ProfileUserId = userId;
            CymetecCall.Record(_calls, "CymetecPlatform", "SetProfileUserId", userId);
        }

        public void SetProfileFacebookId(string facebookId)
        {
            ProfileFacebookId = facebookId;
            CymetecCall.Record(_calls, "CymetecPlatform", "SetProfileFacebookId", facebookId);
        }

        public void RemoveProfileFacebookId()
        {
            ProfileFacebookId = null;
            CymetecCall.Record(_calls, "CymetecPlatform", "RemoveProfileFacebookId");
        }

        public void TrackConnect(string network, string firstName, string lastName, CymetecPlatformEnums.Gender gender,
            int birthYear, int birthMonth, int birthDay, string networkUserId, string email)
        {
            CymetecCall.Record(_calls, "CymetecPlatform", "TrackConnect", network, firstName, lastName, gender,
                birthYear, birthMonth, birthDay, networkUserId, email);
        }
    }

    public sealed class AnalyticsService
    {
        static AnalyticsService _instance;
        public static AnalyticsService Instance { get { return _instance ?? (_instance = new AnalyticsService()); } }

        readonly List<CymetecCall> _calls = new List<CymetecCall>();
        readonly Dictionary<string, object> _deviceProperties = new Dictionary<string, object>();

        public void SetDeviceProperty(string name, object value)
        {
            _deviceProperties[name] = value;
            CymetecCall.Record(_calls, "AnalyticsService", "SetDeviceProperty", name, value);
        }

        public void ClearDeviceProperty(string name)
        {
            _deviceProperties.Remove(name);
            CymetecCall.Record(_calls, "AnalyticsService", "ClearDeviceProperty", name);
        }
    }
}
