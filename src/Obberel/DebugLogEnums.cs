/*
 * Levels and output modes passed to AppLogger.setDebugLog.
 */
namespace Obberel {
	public enum DEBUG_LOG_LEVEL {
		VERBOSE = 0,
		INFO = 1,
		WARN = 2,
		ERROR = 3,
	}

	public enum DEBUG_LOG_MODE {
		OFF = 0,
		LOGCAT = 1,
		FILE = 2,
		ALL = 3,
	}
}
