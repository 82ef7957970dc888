using System;
using System.IO;
using Xunit;

// DclBase's settings are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRAVEVIO.Robotics.Dcl.Tests
{
	/// <summary>
	/// The folder that stands for the controller's storage, one for the whole run.
	/// </summary>
	static class ControllerFolder
	{
		public static readonly string Root = Create();

		static string Create()
		{
			// The process id keeps two runs on one machine from sharing a folder.
			string root = Path.Combine(Path.GetTempPath(), "dcl-tests-" + Environment.ProcessId);
			foreach (string device in new string[] { "HOME", "SYSTEM", "RELEASE", "INTERNAL" })
			{
				Directory.CreateDirectory(Path.Combine(root, device));
			}
			// Deleting the whole tree only at process exit means files from one test stay for the
			// next, so each test writes below a subfolder of its own.
			AppDomain.CurrentDomain.ProcessExit += delegate { Directory.Delete(root, true); };
			return root;
		}

		/// <summary>
		/// Writes a file below the controller folder, or at an absolute path, and returns its path.
		/// </summary>
		public static string Write(string path, string text)
		{
			// Path.Combine returns path alone when it is rooted, which is how absolute paths
			// bypass Root.
			string fullPath = Path.Combine(Root, path);
			Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
			File.WriteAllText(fullPath, text);
			return fullPath;
		}

		/// <summary>
		/// Connects as a calling program does, with the settings at their defaults.
		/// </summary>
		public static FileSystem Connect(ControllerType controllerType = ControllerType.IRC5)
		{
			// The settings are static. Every connect sets all three, so a value changed by an
			// earlier test does not carry over.
			DclBase.ControllerUrl = Root;
			DclBase.ControllerType = controllerType;
			DclBase.WarmStart = false;
			return new FileSystem();
		}

		/// <summary>
		/// The HResult of the GeneralException that the action raises.
		/// </summary>
		public static int CodeOf(Action action)
		{
			// Assert.Throws passes only for exactly GeneralException, not for a type derived from
			// it.
			return Assert.Throws<GeneralException>(action).HResult;
		}
	}
}
