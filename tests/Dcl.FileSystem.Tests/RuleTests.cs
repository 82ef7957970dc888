/*
 * Checks the error paths and branches behind the jobs: a failed connection, controller return
 * codes carried in GeneralException.HResult, the WarmStart refusal, argument checks, the extra dot
 * entries of the virtual controller, and host folders under /USB used through the virtual
 * controller. Tests that set DclBase settings directly rely on the tests running one at a time and
 * on Connect resetting those settings for the next test.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static DRAVEVIO.Robotics.Dcl.Tests.ControllerFolder;

namespace DRAVEVIO.Robotics.Dcl.Tests
{
	/// <summary>
	/// The rules, branches and error paths that the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void ControllerThatCannotBeReachedRaisesGeneralException()
		{
			// The URL is changed without Connect, so it keeps pointing at a missing folder until
			// the next Connect resets it.
			DclBase.ControllerUrl = Path.Combine(Root, "missing");
			// The constructor itself throws, with TARGET_NOT_AVAILABLE as HResult.
			Assert.Equal((int)ReturnCodeRobAPI.TARGET_NOT_AVAILABLE, CodeOf(() => new FileSystem()));
		}

		[Fact]
		public void ControllerErrorsCarryTheirReturnCode()
		{
			using (FileSystem fileSystem = Connect())
			{
				DclFileInfo[] files;
				// Each failure surfaces as a GeneralException whose HResult is the matching
				// ReturnCodeRobAPI value: a missing folder, a missing file and an unknown
				// variable.
				Assert.Equal((int)ReturnCodeRobAPI.PATH_NOT_FOUND, CodeOf(() => fileSystem.GetFiles("*.*", "HOME:/missing", out files)));
				Assert.Equal((int)ReturnCodeRobAPI.FILE_NOT_FOUND, CodeOf(() => fileSystem.RemoveFile("HOME:/missing.txt")));
				Assert.Equal((int)ReturnCodeRobAPI.NO_DATA, CodeOf(() => fileSystem.GetEnvironmentVariable("UNKNOWN")));
			}
		}

		[Fact]
		public void WarmStartRefusesFileWork()
		{
			Write("HOME/warm/a.txt", "a");
			using (FileSystem fileSystem = Connect())
			{
				DclFileInfo[] files;
				// WarmStart is static, so setting it after connecting affects this instance at
				// once.
				DclBase.WarmStart = true;
				Action[] refused =
				{
					() => fileSystem.GetFiles("*.*", out files),
					() => fileSystem.GetFilesEx("*.*", out files),
					() => fileSystem.SaveFile("HOME:/warm/a.txt", "HOME:/warm/b.txt"),
					() => fileSystem.CopyFile("HOME:/warm/a.txt", "HOME:/warm/b.txt"),
					() => fileSystem.CopyDirectory("HOME:/warm", "HOME:/warm2"),
					() => fileSystem.RenameFile("HOME:/warm/a.txt", "HOME:/warm/b.txt"),
				};
				// Every action in the list is refused with ERR_PATH_ACCESS_VIOLATION.
				Assert.All(refused, action => Assert.Equal((int)ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION, CodeOf(action)));
				DclBase.WarmStart = false;
				// The refused calls changed nothing: only a.txt remains, and warm2 was never
				// created.
				Assert.Equal(new[] { "a.txt" }, Directory.GetFileSystemEntries(Path.Combine(Root, "HOME", "warm")).Select(Path.GetFileName));
				Assert.False(Directory.Exists(Path.Combine(Root, "HOME", "warm2")));
			}
		}

		[Fact]
		public void ExistenceChecksRejectEmptyAndPathlessArguments()
		{
			using (FileSystem fileSystem = Connect())
			{
				// These are argument errors, not GeneralException: an empty path, a bare name with
				// no device, a directory path where a file is needed, and an empty pattern.
				Assert.Throws<ArgumentException>(() => fileSystem.FileExists(string.Empty));
				Assert.Throws<ArgumentException>(() => fileSystem.FileExists("name.txt"));
				Assert.Throws<ArgumentException>(() => fileSystem.FileExists("HOME:/"));
				Assert.Throws<ArgumentException>(() => fileSystem.FileInfoExist("HOME:/", string.Empty));
			}
		}

		[Fact]
		public void VirtualControllerAsksTheClientAndAddsDotEntries()
		{
			Write("HOME/virtual/v.txt", "v");
			using (FileSystem fileSystem = Connect(ControllerType.VirtualIRC5))
			{
				// On the virtual controller, DirectoryExists gives the same answers as on IRC5.
				Assert.True(fileSystem.DirectoryExists("HOME:"));
				Assert.True(fileSystem.DirectoryExists("HOME:/virtual"));
				Assert.False(fileSystem.DirectoryExists("HOME:/missing"));

				DclFileInfo[] files;
				fileSystem.CurrentDirectory = "HOME:/virtual";
				fileSystem.GetFilesEx("*.*", out files);
				// The virtual controller adds "." and ".." after the real entries; the IRC5
				// listing of the same folder below has none.
				Assert.Equal(new[] { "v.txt", ".", ".." }, files.Select(f => f.Name));
			}
			using (FileSystem fileSystem = Connect())
			{
				DclFileInfo[] files;
				fileSystem.CurrentDirectory = "HOME:/virtual";
				fileSystem.GetFilesEx("*.*", out files);
				Assert.Equal(new[] { "v.txt" }, files.Select(f => f.Name));
			}
		}

		[Fact]
		public void LocalUsbFolderIsHandledByDotNet()
		{
			// The process id in the name gives separate test processes separate folders.
			string usb = "/USBdcltest" + Environment.ProcessId;
			// The virtual controller's local directory is "/Temp/", so the folder is created if
			// missing and removed afterwards only when this test created it.
			bool madeTemp = !Directory.Exists("/Temp");
			Directory.CreateDirectory("/Temp");
			// Path.Combine returns a rooted second argument unchanged, so this file lands outside
			// Root.
			Write(usb + "/disk/u.txt", "usb");
			Write("HOME/usb/c.txt", "ctrl");
			try
			{
				// With the virtual type, absolute host paths starting with /USB work in every call
				// below, alongside controller paths such as "HOME:".
				using (FileSystem fileSystem = Connect(ControllerType.VirtualIRC5))
				{
					Assert.True(fileSystem.DirectoryExists(usb + "/disk"));
					fileSystem.CurrentDirectory = usb + "/disk";
					DclFileInfo[] files;
					fileSystem.GetFiles("*.txt", out files);
					Assert.Equal(usb + "/disk/u.txt", Assert.Single(files).FullName);
					DclFileInfoEx[] details;
					fileSystem.GetFiles("*.txt", out details);
					// "usb" is three characters, so Size is 3 in each listing overload and in
					// GetFileInfo.
					Assert.Equal(3, Assert.Single(details).Size);
					DclFileInfoExCollection collection;
					fileSystem.GetFiles("*.txt", out collection);
					Assert.Equal(3, Assert.Single(collection).Size);
					DclFileInfoEx info;
					fileSystem.GetFileInfo(files[0], out info);
					Assert.Equal(3, info.Size);
					Assert.Equal(usb + "/disk/u.txt", info.FullName);

					fileSystem.CreateDirectory(usb + "/out");
					// CopyFile handles a USB-to-USB copy here and a controller-to-USB copy on the
					// next line.
					fileSystem.CopyFile(usb + "/disk/u.txt", usb + "/out/u2.txt");
					fileSystem.CopyFile("HOME:/usb/c.txt", usb + "/out/c.txt");
					fileSystem.SaveFile("HOME:/usb/c.txt", usb + "/out/s.txt");
					// The second save with the "ctrl:" prefix writes over s.txt from the first
					// save without an error.
					fileSystem.SaveFile("ctrl:HOME:/usb/c.txt", usb + "/out/s.txt");
					// Saving from the controller to USB is expected to leave no save.ext in /Temp.
					Assert.False(File.Exists("/Temp/save.ext"));
					fileSystem.CopyDirectory(usb + "/disk", usb + "/copy");
					fileSystem.CopyDirectory("HOME:/usb", usb + "/fromctrl");
					fileSystem.RenameFile(usb + "/copy/u.txt", usb + "/copy/w.txt");
					// Directory.GetFiles gives no set order, so the names are sorted before the
					// comparison.
					Assert.Equal(new[] { "c.txt", "s.txt", "u2.txt" }, Directory.GetFiles(usb + "/out").Select(Path.GetFileName).OrderBy(n => n));
					Assert.Equal("usb", File.ReadAllText(usb + "/copy/w.txt"));
					Assert.Equal("ctrl", File.ReadAllText(usb + "/fromctrl/c.txt"));

					// In the other direction, USB to controller, the files land under
					// Root/HOME/usb.
					fileSystem.CopyFile(usb + "/disk/u.txt", "HOME:/usb/u.txt");
					fileSystem.SaveFile(usb + "/disk/u.txt", "HOME:/usb/v.txt");
					fileSystem.CopyDirectory(usb + "/disk", "HOME:/usb/disk");
					Assert.Equal("usb", File.ReadAllText(Path.Combine(Root, "HOME", "usb", "v.txt")));
					Assert.Equal("usb", File.ReadAllText(Path.Combine(Root, "HOME", "usb", "disk", "u.txt")));
					Assert.True(File.Exists(Path.Combine(Root, "HOME", "usb", "u.txt")));
					// A missing USB source gives FILE_NOT_FOUND, just as a missing controller file
					// does; GetFile with a bare name looks in the current USB directory.
					Assert.Equal((int)ReturnCodeRobAPI.FILE_NOT_FOUND, CodeOf(() => fileSystem.GetFileUsingPath(usb + "/disk/none.txt", "HOME:/usb/none.txt")));
					Assert.Equal((int)ReturnCodeRobAPI.FILE_NOT_FOUND, CodeOf(() => fileSystem.GetFile("none.txt", "none.txt")));

					fileSystem.RemoveFile(usb + "/out/u2.txt");
					Assert.False(File.Exists(usb + "/out/u2.txt"));
					// RemoveDirectory also deletes a USB folder that still holds c.txt and s.txt.
					fileSystem.RemoveDirectory(usb + "/out");
					Assert.False(Directory.Exists(usb + "/out"));
				}
			}
			finally
			{
				// This runs even when an assertion fails, so the USB folder outside Root is
				// removed in every case.
				Directory.Delete(usb, true);
				if (madeTemp)
				{
					Directory.Delete("/Temp", true);
				}
			}
		}
	}
}
