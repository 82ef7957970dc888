using System;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics
{
	/// <summary>
	/// Turns the errors of Dcl into GeneralException and traces the handled ones.
	/// </summary>
	public static class ExceptionHelp
	{
		#region Public methods

		/// <summary>
		/// Throws a GeneralException for a system exception; a GeneralException is thrown on unchanged.
		/// </summary>
		/// <param name="sender">The object, or the file name, that failed.</param>
		/// <param name="method">Method that failed.</param>
		/// <param name="ex">The exception caught.</param>
		public static void GenerateException(object sender, string method, Exception ex)
		{
			GeneralException generalException = ex as GeneralException;
			if (generalException != null)
			{
				ReThrowException(sender, method, generalException);
			}
			NetTrace.Write("[Dcl] {0}.{1}: {2}\n", ClassName(sender), method, ex.ToString());
			throw new GeneralException(ex.HResult, method, ClassName(sender), ex.Message);
		}

		/// <summary>
		/// Throws a GeneralException with a return code of the controller's client library.
		/// </summary>
		/// <param name="sender">The object, or the file name, that failed.</param>
		/// <param name="method">Method that failed.</param>
		/// <param name="code">The return code.</param>
		/// <param name="expected">The codes the method expects, or null.</param>
		/// <param name="message">Description of the error.</param>
		public static void GenerateException(object sender, string method, ReturnCodeRobAPI code, ReturnCodeRobAPI[] expected, string message)
		{
			if (expected != null && Array.IndexOf(expected, code) < 0)
			{
				NetTrace.Write("[Dcl] {0}.{1}: unexpected return code {2}: {3}\n", ClassName(sender), method, code, message);
			}
			throw new GeneralException((int)code, method, ClassName(sender), message);
		}

		/// <summary>
		/// Throws a GeneralException with a return code of the controller's client library for a path.
		/// </summary>
		/// <param name="sender">The object, or the file name, that failed.</param>
		/// <param name="method">Method that failed.</param>
		/// <param name="code">The return code.</param>
		/// <param name="expected">The codes the method expects, or null.</param>
		/// <param name="message">Description of the error.</param>
		/// <param name="path">The path the method worked on.</param>
		public static void GenerateException(object sender, string method, ReturnCodeRobAPI code, ReturnCodeRobAPI[] expected, string message, string path)
		{
			GenerateException(sender, method, code, expected, string.Format("{0} Path: '{1}'", message, path));
		}

		/// <summary>
		/// Throws a GeneralException on.
		/// </summary>
		/// <param name="sender">The object, or the file name, that failed.</param>
		/// <param name="method">Method that caught it.</param>
		/// <param name="ex">The exception caught.</param>
		public static void ReThrowException(object sender, string method, GeneralException ex)
		{
			throw ex;
		}

		/// <summary>
		/// Traces an exception that is handled.
		/// </summary>
		/// <param name="sender">The object, or the file name, that caught it.</param>
		/// <param name="method">Method that caught it.</param>
		/// <param name="ex">The exception caught.</param>
		public static void HandleException(object sender, string method, Exception ex)
		{
			NetTrace.Write("[Dcl] {0}.{1} handled: {2}\n", ClassName(sender), method, ex.Message);
		}

		/// <summary>
		/// Traces a system exception that is handled, with a note on how.
		/// </summary>
		/// <param name="sender">The object, or the file name, that caught it.</param>
		/// <param name="method">Method that caught it.</param>
		/// <param name="ex">The exception caught.</param>
		/// <param name="text">How it was handled.</param>
		public static void TraceHandledSystemExceptions(object sender, string method, Exception ex, string text)
		{
			NetTrace.Write("[Dcl] {0}.{1} handled: {2} {3}\n", ClassName(sender), method, ex.Message, text);
		}

		/// <summary>
		/// Traces a system exception that is not thrown on.
		/// </summary>
		/// <param name="sender">The object, or the file name, that caught it.</param>
		/// <param name="method">Method that caught it.</param>
		/// <param name="ex">The exception caught.</param>
		public static void TraceUnhandledSystemExceptions(object sender, string method, Exception ex)
		{
			NetTrace.Write("[Dcl] {0}.{1} unhandled: {2}\n", ClassName(sender), method, ex.ToString());
		}

		#endregion

		#region Private methods

		private static string ClassName(object sender)
		{
			string className = sender as string;
			if (className == null)
			{
				className = (sender == null) ? string.Empty : sender.GetType().ToString();
			}
			return className;
		}

		#endregion
	}
}
