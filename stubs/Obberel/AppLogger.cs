// Stand-in for the Obberel analytics SDK: there is no analytics or online config service here. It
// prints what it is told when the debug mode is LOGCAT or ALL, at or above the debug level.
using System;

namespace Obberel {
    public static class AppLogger {
        static DEBUG_LOG_MODE mode = DEBUG_LOG_MODE.OFF;
        static DEBUG_LOG_LEVEL level = DEBUG_LOG_LEVEL.VERBOSE;

        public static void setDebugLog(DEBUG_LOG_MODE debugMode, DEBUG_LOG_LEVEL debugLevel) {
            mode = debugMode;
            level = debugLevel;
        }

        public static void init(string appKey, string channel) {
            log(DEBUG_LOG_LEVEL.INFO, "init " + appKey + " " + channel);
        }

        public static void enableOnlineConfig() {
            log(DEBUG_LOG_LEVEL.INFO, "enableOnlineConfig");
        }

        /// <summary>There is no config service: the caller's default is the answer.</summary>
        public static string getOnlineConfig(string key, string defaultValue) {
            log(DEBUG_LOG_LEVEL.VERBOSE, "getOnlineConfig " + key);
            return defaultValue;
        }

        public static void onSubStart(string name) {
            log(DEBUG_LOG_LEVEL.INFO, "onSubStart " + name);
        }

        public static void onSubEnd(string name) {
            log(DEBUG_LOG_LEVEL.INFO, "onSubEnd " + name);
        }

        static void log(DEBUG_LOG_LEVEL messageLevel, string message) {
            if ((mode == DEBUG_LOG_MODE.LOGCAT || mode == DEBUG_LOG_MODE.ALL) && messageLevel >= level) {
                Console.Error.WriteLine("AppLogger: " + message);
            }
        }
    }
}
