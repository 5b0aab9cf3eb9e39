/*
 * Wraps UnityEngine.Debug logging in four levels, and each level is compiled in only when its own
 * symbol (ENABLE_DEBUG_INFO, ENABLE_DEBUG_LOG, ENABLE_DEBUG_WARN, ENABLE_DEBUG_ERROR) is defined
 * in the calling build. Info and Log both end in Debug.Log and differ only in which symbol keeps
 * them. Init sets one shared flag, and while it is true every message is prefixed with the time
 * elapsed since the first timed message.
 */
using System;
using System.Diagnostics;
using UnityEngine;
namespace EvtaTix.Utilities
{
	public static class DebugLog
    {
        /// <summary>
        /// Stays at its default value until GetTimer first runs, so the clock starts at the first
        /// timed message rather than at Init.
        /// </summary>
        private static DateTime _startTime;
        private static bool _includeTimeOffset;

        /// <summary>
        /// Without a call to Init the flag stays false and messages carry no time prefix.
        /// </summary>
        public static void Init(bool includeTimeOffset)
        {
            _includeTimeOffset = includeTimeOffset;
        }
    
        /// <summary>
        /// When the symbol is absent, the compiler drops the whole call at the call site, including
        /// evaluation of its arguments.
        /// </summary>
        [Conditional("ENABLE_DEBUG_INFO")]
        public static void Info(object message)
        {
            if (_includeTimeOffset)
            {
                // String concatenation turns a null message into an empty string, so only the
                // prefix is logged.
                UnityEngine.Debug.Log(GetTimer() + message);
            }
            else
            {
                UnityEngine.Debug.Log(message);
            }
        }

        [Conditional("ENABLE_DEBUG_INFO")]
        public static void Info(object message, UnityEngine.Object context)
        {
            if (_includeTimeOffset)
            {
                UnityEngine.Debug.Log(GetTimer() + message, context);
            }
            else
            {
                UnityEngine.Debug.Log(message, context);
            }
        }

        [Conditional("ENABLE_DEBUG_LOG")]
        public static void Log(object message)
        {
            if (_includeTimeOffset)
            {
                UnityEngine.Debug.Log(GetTimer() + message);
            }
            else
            {
                UnityEngine.Debug.Log(message);
            }
        }

        [Conditional("ENABLE_DEBUG_LOG")]
        public static void Log(object message, UnityEngine.Object context)
        {
            if (_includeTimeOffset)
            {
                UnityEngine.Debug.Log(GetTimer() + message, context);
            }
            else
            {
                UnityEngine.Debug.Log(message, context);
            }
        }

        [Conditional("ENABLE_DEBUG_WARN")]
        public static void LogWarning(object message)
        {
            if (_includeTimeOffset)
            {
                UnityEngine.Debug.LogWarning(GetTimer() + message);
            }
            else
            {
                UnityEngine.Debug.LogWarning(message);
            }
        }

        [Conditional("ENABLE_DEBUG_WARN")]
        public static void LogWarning(object message, UnityEngine.Object context)
        {
            if (_includeTimeOffset)
            {
                UnityEngine.Debug.LogWarning(GetTimer() + message, context);
            }
            else
            {
                UnityEngine.Debug.LogWarning(message, context);
            }
        }

        [Conditional("ENABLE_DEBUG_ERROR")]
        public static void LogError(object message)
        {
            if (_includeTimeOffset)
            {
                UnityEngine.Debug.LogError(GetTimer() + message);
            }
            else
                UnityEngine.Debug.LogError(message);
        }

        [Conditional("ENABLE_DEBUG_ERROR")]
        public static void LogError(object message, UnityEngine.Object context)
        {
            if (_includeTimeOffset)
            {
                UnityEngine.Debug.LogError(GetTimer() + message, context);
            }
            else
            {
                UnityEngine.Debug.LogError(message, context);
            }
        }

        private static string GetTimer()
        {
            // Checks for the default DateTime value to find the first timed call.
            if (_startTime == default)
            {
                _startTime = DateTime.UtcNow;
            }
            // Uses the default TimeSpan format, so a message 1.5 seconds after the first gets the
            // prefix "00:00:01.5000000: ".
            return DateTime.UtcNow.Subtract(_startTime) + ": ";
        }
    }
}
