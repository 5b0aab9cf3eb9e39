// Stand-in for the AWS SDK for Unity, Cognito Identity part (Amazon, Amazon.CognitoIdentity, Amazon.Runtime;
// sign-in service, plain stand-in): CognitoAWSCredentials makes an identity id ("<region>:<guid>") once and keeps it
// on this machine, and links a Facebook login (the user behind the token) to one identity, so signing in again,
// even after the identity cache is cleared, gives the same identity. No network: the device's identity cache is kept
// in <Application.persistentDataPath>/cognito.json, the pool's login links in the file that EVTATIX_COGNITO_POOL
// names (default <local application data>/EvtaTix/cognito-pool.json). Callbacks arrive on a
// later frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PluginStandIns;

namespace Amazon
{
    public sealed class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

        public string SystemName { get; private set; }

        RegionEndpoint(string systemName) { SystemName = systemName; }

        public override string ToString() { return SystemName; }
    }
}

namespace Amazon.Runtime
{
    public class AmazonClientException : Exception
    {
        public AmazonClientException(string message) : base(message) { }
        public AmazonClientException(string message, Exception inner) : base(message, inner) { }
    }

    public class AmazonServiceException : Exception
    {
        public string ErrorCode { get; private set; }

        public AmazonServiceException(string message, string errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    // Temporary credentials for the identity; the game reads none of their keys.
    public class ImmutableCredentials
    {
    }
}

namespace Amazon.CognitoIdentity.Model
{
    public class NotAuthorizedException : Amazon.Runtime.AmazonServiceException
    {
        public NotAuthorizedException(string message) : base(message, "NotAuthorizedException") { }
    }
}

namespace Amazon.CognitoIdentity
{
    public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);

    // The options that the game passes (null) to the asynchronous calls.
    public class AsyncOptions
    {
    }

    public class AmazonCognitoIdentityResult<T>
    {
        public T Response { get; private set; }
        public Exception Exception { get; private set; }

        public AmazonCognitoIdentityResult(T response, Exception exception)
        {
            Response = response;
            Exception = exception;
        }
    }

    public class CognitoAWSCredentials
    {
        public class IdentityChangedArgs : EventArgs
        {
            public string OldIdentityId { get; private set; }
            public string NewIdentityId { get; private set; }

            public IdentityChangedArgs(string oldIdentityId, string newIdentityId)
            {
                OldIdentityId = oldIdentityId;
                NewIdentityId = newIdentityId;
            }
        }

        static readonly TimeSpan CredentialsLifetime = TimeSpan.FromHours(1);

        readonly string _poolId;
        readonly RegionEndpoint _region;
        readonly Dictionary<string, string> _logins = new Dictionary<string, string>();
        string _identityId;
        Amazon.Runtime.ImmutableCredentials _credentials;
        DateTime _credentialsExpire;

        public event EventHandler<IdentityChangedArgs> IdentityChangedEvent;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            if (string.IsNullOrEmpty(identityPoolId)) throw new ArgumentNullException(nameof(identityPoolId));
            if (region == null) throw new ArgumentNullException(nameof(region));
            _poolId = identityPoolId;
            _region = region;
            _identityId = Store.Load(_poolId).CachedIdentityId;
        }

        // Adds (or replaces) the token of a login provider, e.g. "graph.facebook.com"; credentials are fetched
        // again on the next request.
        public void AddLogin(string providerName, string token)
        {
            _logins[providerName] = token;
            ClearCredentials();
        }

        public void RemoveLogin(string providerName)
        {
            _logins.Remove(providerName);
            ClearCredentials();
        }

        // Forgets the identity id, the logins and the credentials held in memory (not the identity cache on disk).
        public void Clear()
        {
            _identityId = null;
            _logins.Clear();
            ClearCredentials();
        }

        public void ClearCredentials()
        {
            _credentials = null;
        }

        // Forgets the identity id kept on this machine.
        public void ClearIdentityCache()
        {
            PoolRecord pool = Store.Load(_poolId);
            pool.CachedIdentityId = null;
            Store.Save(_poolId, pool);
        }

        public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback)
        {
            PluginDriver.Later(() =>
            {
                string id = null;
                Exception error = null;
                try { id = ResolveIdentity(); }
                catch (Exception e) { error = e; }
                if (callback != null) callback(new AmazonCognitoIdentityResult<string>(id, error));
            });
        }

        public void GetCredentialsAsync(AmazonCognitoIdentityCallback<Amazon.Runtime.ImmutableCredentials> callback, AsyncOptions options = null)
        {
            PluginDriver.Later(() =>
            {
                Amazon.Runtime.ImmutableCredentials creds = null;
                Exception error = null;
                try { creds = GetCredentials(); }
                catch (Exception e) { error = e; }
                if (callback != null) callback(new AmazonCognitoIdentityResult<Amazon.Runtime.ImmutableCredentials>(creds, error));
            });
        }

        Amazon.Runtime.ImmutableCredentials GetCredentials()
        {
            if (_credentials != null && DateTime.UtcNow < _credentialsExpire) return _credentials;
            ResolveIdentity();
            _credentials = new Amazon.Runtime.ImmutableCredentials();
            _credentialsExpire = DateTime.UtcNow + CredentialsLifetime;
            return _credentials;
        }

        // What the Cognito service would answer for the current logins: the identity linked to the login if there
        // is one, else the identity held (linking the login to it), else a new identity.
        string ResolveIdentity()
        {
            PoolRecord pool = Store.Load(_poolId);
            string current = _identityId ?? pool.CachedIdentityId;

            List<string> loginKeys = new List<string>();
            foreach (KeyValuePair<string, string> login in _logins)
            {
                string user = login.Key == "graph.facebook.com" ? FacebookTokens.UserIdOf(login.Value) : null;
                if (user == null)
                    throw new Amazon.CognitoIdentity.Model.NotAuthorizedException("Invalid login token for provider " + login.Key + ".");
                loginKeys.Add(login.Key + ":" + user);
            }

            string target = null;
            foreach (string key in loginKeys)
            {
                string linked;
                if (!pool.Logins.TryGetValue(key, out linked)) continue;
                if (target != null && target != linked)
                    throw new Amazon.CognitoIdentity.Model.NotAuthorizedException("The logins belong to different identities.");
                target = linked;
            }
            if (target == null)
            {
                target = current;
                // An identity already linked to another user of the same provider is not taken over.
                if (target != null)
                    foreach (string key in loginKeys)
                        if (LinkedUser(pool, target, ProviderOf(key)) != null) { target = null; break; }
                if (target == null) target = _region.SystemName + ":" + Guid.NewGuid().ToString("D");
            }
            foreach (string key in loginKeys) pool.Logins[key] = target;

            string old = _identityId;
            _identityId = target;
            pool.CachedIdentityId = target;
            Store.Save(_poolId, pool);
            if (old != target)
            {
                Debug.Log("[Cognito] identity " + (old ?? "(none)") + " -> " + target);
                if (IdentityChangedEvent != null) IdentityChangedEvent(this, new IdentityChangedArgs(old, target));
            }
            return target;
        }

        static string ProviderOf(string loginKey) { return loginKey.Substring(0, loginKey.IndexOf(':')); }

        static string LinkedUser(PoolRecord pool, string identity, string provider)
        {
            foreach (KeyValuePair<string, string> link in pool.Logins)
                if (link.Value == identity && ProviderOf(link.Key) == provider) return link.Key;
            return null;
        }

        // ---- the local file ----

        sealed class PoolRecord
        {
            public string CachedIdentityId;
            public Dictionary<string, string> Logins = new Dictionary<string, string>();   // "provider:user" -> identity
        }

        static class Store
        {
            // The device's identity cache goes with the install; the pool's login links stay on this machine
            // (the setting EVTATIX_COGNITO_POOL names their file), as the real pool keeps them on its server.
            static string DeviceFile { get { return Path.Combine(Application.persistentDataPath, "cognito.json"); } }

            static string PoolFile
            {
                get
                {
                    string setting = Environment.GetEnvironmentVariable("EVTATIX_COGNITO_POOL");
                    return !string.IsNullOrEmpty(setting) ? setting
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvtaTix", "cognito-pool.json");
                }
            }

            static Dictionary<string, object> ReadAll(string path)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        Dictionary<string, object> all = Json.Parse(File.ReadAllText(path)) as Dictionary<string, object>;
                        if (all != null) return all;
                    }
                }
                catch (Exception e) { Debug.LogError("Cognito stand-in: cannot read " + path + ": " + e.Message); }
                return new Dictionary<string, object>();
            }

            internal static PoolRecord Load(string poolId)
            {
                PoolRecord rec = new PoolRecord();
                object v;
                if (ReadAll(DeviceFile).TryGetValue(poolId, out v)) rec.CachedIdentityId = v as string;
                if (ReadAll(PoolFile).TryGetValue(poolId, out v) && v is Dictionary<string, object>)
                    foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>)v)
                        if (kv.Value is string) rec.Logins[kv.Key] = (string)kv.Value;
                return rec;
            }

            internal static void Save(string poolId, PoolRecord rec)
            {
                Dictionary<string, object> device = ReadAll(DeviceFile);
                device[poolId] = rec.CachedIdentityId;
                File.WriteAllText(DeviceFile, Json.Write(device));

                Dictionary<string, object> pools = ReadAll(PoolFile);
                Dictionary<string, object> logins = new Dictionary<string, object>();
                foreach (KeyValuePair<string, string> kv in rec.Logins) logins[kv.Key] = kv.Value;
                pools[poolId] = logins;
                Directory.CreateDirectory(Path.GetDirectoryName(PoolFile));
                File.WriteAllText(PoolFile, Json.Write(pools));
            }
        }
    }
}
