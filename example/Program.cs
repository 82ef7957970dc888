using System;
using System.IO;

namespace DRAVEVIO.Robotics.Dcl.Example
{
	/// <summary>
	/// Example of a program that uses Dcl.FileSystem: lists the home directory of the controller,
	/// saves a local file to it and fetches the file back into the local directory.
	/// Usage: Example CONTROLLER_URL LOCAL_FILE
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("Usage: Example CONTROLLER_URL LOCAL_FILE");
				return 2;
			}
			DclBase.ControllerUrl = args[0];
			try
			{
				using (FileSystem fileSystem = new FileSystem())
				{
					string name = Path.GetFileName(args[1]);
					Console.WriteLine("Current directory: {0}", fileSystem.CurrentDirectory);
					PrintFiles(fileSystem);

					fileSystem.SaveFile(Path.GetFullPath(args[1]), fileSystem.CurrentDirectory + name);
					Console.WriteLine("Saved {0}", name);
					PrintFiles(fileSystem);

					fileSystem.GetFile(name, name);
					Console.WriteLine("Fetched {0} into {1}", name, fileSystem.LocalDirectory);
				}
			}
			catch (GeneralException ex)
			{
				Console.Error.WriteLine("Error: {0}", ex.Message);
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Prints name, size and write time of the files in the current directory.
		/// </summary>
		static void PrintFiles(FileSystem fileSystem)
		{
			DclFileInfoExCollection files;
			fileSystem.GetFiles("*.*", out files);
			files.SortDirFiles();
			foreach (DclFileInfoEx file in files)
			{
				Console.WriteLine("  {0,-20} {1,8} {2:yyyy-MM-dd HH:mm:ss}", file.Name, file.Size, file.LastWriteTime);
			}
		}
	}
}
