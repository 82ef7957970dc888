using System;

namespace DRAVEVIO.Robotics
{
	/// <summary>
	/// Exception raised by Dcl for every error. HResult holds the error code,
	/// a ReturnCodeRobAPI code when the controller's client library failed.
	/// </summary>
	public class GeneralException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="hResult">Error code.</param>
		/// <param name="method">Method that failed.</param>
		/// <param name="className">Class of the method.</param>
		/// <param name="description">Description of the error.</param>
		public GeneralException(int hResult, string method, string className, string description)
			: base(description)
		{
			HResult = hResult;
			Source = string.Format("{0}.{1}", className, method);
		}
	}
}
