/*
 * Severity levels for log messages, numbered explicitly from 0 to 4.
 */
namespace RealSpace3DLoggerHandler {
	public enum vsLOGTYPE {
		kLOGTYPE_LOG = 0,
		kLOGTYPE_WARNING = 1,
		kLOGTYPE_ERROR = 2,
		kLOGTYPE_INTERNAL = 3,
		kLOGTYPE_IMPORTANT_WARNING = 4
	}
}
