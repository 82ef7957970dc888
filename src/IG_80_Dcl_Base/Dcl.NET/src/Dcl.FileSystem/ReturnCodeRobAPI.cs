namespace DRAVEVIO.Robotics.Dcl
{
	/// <summary>
	/// Return codes of the controller's client library (AdaptFileSystem.dll).
	/// A negative code is an error; stubs/AdaptFileSystem.c returns the same numbers.
	/// </summary>
	public enum ReturnCodeRobAPI
	{
		NO_DATA = -1001,
		FILE_NOT_FOUND = -1002,
		PATH_NOT_FOUND = -1003,
		TARGET_NOT_AVAILABLE = -1004,
		TARGET_NOT_SUPPORTED = -1005,
		ERR_NO_SUCH_DEVICE = -1006,
		ERR_FILE_ALREADY_EXIST = -1007,
		ERR_SYNTAX = -1008,
		ERR_ROBAPI_NO_DIRDATA = -1009,
		DEVICE_FULL = -1010,
		FILESYSTEM_FULL = -1011,
		ERR_NO_SEMAPHORE = -1012,
		ERR_PATH_ACCESS_VIOLATION = -1013,
		SET_PATH_ERROR = -1014,
		ERR_PATH_LOOKUP = -1015,
		ALREADY_EXISTS = -1016,
		ERR_FILE_COPY_FAILED = -1017,
		ERR_NO_SPACE_LEFT_ON_DEVICE = -1018,
		ERR_ROBAPI_MEMORY_ALLOC_FAIL = -1019,
		ERR_NO_DSP_MEM = -1020
	}
}
