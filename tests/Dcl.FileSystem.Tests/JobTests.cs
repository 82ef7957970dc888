/*
 * Drives each public job of FileSystem through ControllerFolder, whose Root folder with HOME,
 * SYSTEM, RELEASE and INTERNAL subfolders is given as the controller URL, so each result can be
 * checked on the host disk. Each test first writes its own files under a separate subfolder of
 * HOME and then connects, because Connect resets the static DclBase settings that an earlier test
 * may have changed. The assertions pin down how paths are spelled (trailing slashes, device
 * prefixes such as "HOME:" and "ctrl:") and the order in which listings come back.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static DRAVEVIO.Robotics.Dcl.Tests.ControllerFolder;

namespace DRAVEVIO.Robotics.Dcl.Tests
{
	/// <summary>
	/// One test for each job of Dcl.FileSystem, used as a calling program uses it.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void ConnectStartsInHomeAndDisposeDisconnects()
		{
			// Connect points ControllerUrl at Root with the IRC5 type, so a new FileSystem starts
			// at the HOME device root and uses the INTERNAL subfolder, with a backslash appended,
			// as its local directory.
			FileSystem fileSystem = Connect();
			Assert.Equal("HOME:/", fileSystem.CurrentDirectory);
			Assert.Equal(Path.Combine(Root, "INTERNAL") + @"\", fileSystem.LocalDirectory);
			fileSystem.Dispose();
			Assert.True(fileSystem.IsDisposed);
			// After Dispose the connection is gone, and a call that needs the controller is
			// expected to raise a GeneralException carrying TARGET_NOT_AVAILABLE.
			Assert.Equal((int)ReturnCodeRobAPI.TARGET_NOT_AVAILABLE, CodeOf(() => fileSystem.GetEnvironmentVariable("HOME")));

			using (FileSystem virtualFileSystem = Connect(ControllerType.VirtualIRC5))
			{
				// The virtual controller type uses the fixed "/Temp/" as its local directory, not
				// a folder under Root.
				Assert.Equal("/Temp/", virtualFileSystem.LocalDirectory);
			}
		}

		[Fact]
		public void MoveAround()
		{
			Directory.CreateDirectory(Path.Combine(Root, "HOME", "move", "sub"));
			using (FileSystem fileSystem = Connect())
			{
				// A directory set without a trailing slash is stored with one appended, so
				// "HOME:/move" becomes "HOME:/move/".
				fileSystem.CurrentDirectory = "HOME:/move";
				Assert.Equal("HOME:/move/", fileSystem.CurrentDirectory);
				fileSystem.MoveDown("sub");
				Assert.Equal("HOME:/move/sub/", fileSystem.CurrentDirectory);
				// MoveUp changes the current directory and also returns the new one.
				Assert.Equal("HOME:/move/", fileSystem.MoveUp());
				Assert.Equal("HOME:/move/", fileSystem.CurrentDirectory);
				// An empty string falls back to the device root "HOME:/".
				fileSystem.CurrentDirectory = string.Empty;
				Assert.Equal("HOME:/", fileSystem.CurrentDirectory);
				// The local directory also gets a trailing slash, even for a path that need not
				// exist.
				fileSystem.LocalDirectory = "/tmp/local";
				Assert.Equal("/tmp/local/", fileSystem.LocalDirectory);
			}
		}

		[Fact]
		public void ListFolder()
		{
			Write("HOME/list/a.txt", "a");
			Write("HOME/list/B.mod", "b");
			Directory.CreateDirectory(Path.Combine(Root, "HOME", "list", "sub"));
			using (FileSystem fileSystem = Connect())
			{
				DclFileInfo[] files;
				fileSystem.CurrentDirectory = "HOME:/list";
				fileSystem.GetFiles("*.*", out files);
				// "B.mod" is expected before "a.txt", so this listing does not compare names
				// case-insensitively, unlike the Sort method tested at the end.
				Assert.Equal(new[] { "B.mod", "a.txt", "sub" }, files.Select(f => f.Name));
				Assert.Equal(new[] { FileType.File, FileType.File, FileType.Directory }, files.Select(f => f.Type));
				// files[1] is "a.txt" in the order above; FullName joins the current directory and
				// the name with a single slash.
				Assert.Equal("HOME:/list/a.txt", files[1].FullName);

				fileSystem.CurrentDirectory = "HOME:/";
				// Passing a directory lists that folder while the current directory stays
				// "HOME:/".
				fileSystem.GetFiles("*.txt", "HOME:/list", out files);
				Assert.Equal("HOME:/list/a.txt", Assert.Single(files).FullName);
				Assert.Equal("HOME:/", fileSystem.CurrentDirectory);

				// Given a directory path, GetFilesEx returns "." and ".." first, and every entry
				// carries the listed folder, with its trailing slash, as Path.
				fileSystem.GetFilesEx("HOME:/list/", out files);
				Assert.Equal(new[] { ".", "..", "B.mod", "a.txt", "sub" }, files.Select(f => f.Name));
				Assert.All(files, f => Assert.Equal("HOME:/list/", f.Path));

				// At a device root a directory entry's FullName has no trailing slash, so "HOME:"
				// and "list" give "HOME:/list".
				fileSystem.GetFilesEx("HOME:", out files);
				Assert.Equal("HOME:/list", files.Single(f => f.Name == "list").FullName);
			}
		}

		[Fact]
		public void ListWithDetails()
		{
			// The five characters written here give a 5-byte file, which is checked below as Size.
			string path = Write("HOME/details/data.bin", "12345");
			DateTime written = File.GetLastWriteTime(path);
			using (FileSystem fileSystem = Connect())
			{
				fileSystem.CurrentDirectory = "HOME:/details";
				DclFileInfoEx[] files;
				// This overload, with a DclFileInfoEx array, also fills in the size and the three
				// times.
				fileSystem.GetFiles("*.bin", out files);
				DclFileInfoEx file = Assert.Single(files);
				Assert.Equal(5, file.Size);
				Assert.Equal(written, file.LastWriteTime, TimeSpan.FromSeconds(1));
				Assert.Equal(File.GetLastAccessTime(path), file.LastAccessTime, TimeSpan.FromSeconds(1));
				Assert.NotEqual(default(DateTime), file.CreationTime);

				DclFileInfoExCollection collection;
				// A name without wildcards matches that single file.
				fileSystem.GetFiles("data.bin", out collection);
				Assert.Equal(5, Assert.Single(collection).Size);
				Assert.Equal(written, collection[0].LastWriteTime, TimeSpan.FromSeconds(1));

				fileSystem.CurrentDirectory = "HOME:/";
				DclFileInfo[] listed;
				fileSystem.GetFiles("*.*", "HOME:/details", out listed);
				DclFileInfoEx info;
				// GetFileInfo resolves the listed entry by that entry's own path, not by the
				// current directory "HOME:/".
				fileSystem.GetFileInfo(listed[0], out info);
				Assert.Equal("HOME:/details/data.bin", info.FullName);
				Assert.Equal(5, info.Size);
				Assert.Equal(written, info.LastWriteTime, TimeSpan.FromSeconds(1));
			}
		}

		[Fact]
		public void AskWhatExists()
		{
			Write("HOME/exist/f.txt", "f");
			// The directory "F.TXT" differs from the file "f.txt" only in case, and the pattern
			// "F.*" below is expected to find an entry in this folder.
			Directory.CreateDirectory(Path.Combine(Root, "HOME", "exist", "F.TXT"));
			Directory.CreateDirectory(Path.Combine(Root, "pc"));
			using (FileSystem fileSystem = Connect())
			{
				// FileExists needs a full controller path; RuleTests shows that a bare name or a
				// directory path raises ArgumentException.
				Assert.True(fileSystem.FileExists("HOME:/exist/f.txt"));
				Assert.False(fileSystem.FileExists("HOME:/exist/g.txt"));
				fileSystem.CurrentDirectory = "HOME:/exist";
				// The one-argument FileInfoExist searches the current directory with a wildcard
				// pattern.
				Assert.True(fileSystem.FileInfoExist("*.txt"));
				Assert.False(fileSystem.FileInfoExist("*.mod"));
				Assert.True(fileSystem.FileInfoExist("HOME:/exist", "F.*"));
				Assert.True(fileSystem.DirectoryExists("HOME:/exist"));
				// The "ctrl:" prefix and a trailing slash are accepted and name the same folder.
				Assert.True(fileSystem.DirectoryExists("ctrl:HOME:/exist/"));
				Assert.False(fileSystem.DirectoryExists("HOME:/missing"));
				// A device name on its own counts as an existing directory; an unknown device does
				// not.
				Assert.True(fileSystem.DirectoryExists("HOME:"));
				Assert.False(fileSystem.DirectoryExists("NONE:"));
				Directory.Delete(Path.Combine(Root, "pc"));
				Assert.Equal("HOME:/exist/", fileSystem.CurrentDirectory);
				// SystemStorageDevice is returned as a device name with its colon and no slash.
				Assert.Equal("SYSTEM:", fileSystem.SystemStorageDevice);
			}
		}

		[Fact]
		public void CreateAndRemove()
		{
			string folder = Path.Combine(Root, "HOME", "made");
			using (FileSystem fileSystem = Connect())
			{
				// A path with the "ctrl:" prefix lands in Root/HOME/made on the host.
				fileSystem.CreateDirectory("ctrl:HOME:/made");
				Assert.True(Directory.Exists(folder));
				GeneralException ex = Assert.Throws<GeneralException>(() => fileSystem.CreateDirectory("HOME:/made"));
				// Creating a directory that already exists fails with this fixed HResult and
				// message instead of a ReturnCodeRobAPI value.
				Assert.Equal(unchecked((int)0xC004A008), ex.HResult);
				Assert.Equal("Directory already exist.", ex.Message);

				Write("HOME/made/x.txt", "x");
				Write("HOME/made/inner/y.txt", "y");
				fileSystem.RemoveFile("HOME:/made/x.txt");
				Assert.False(File.Exists(Path.Combine(folder, "x.txt")));
				// The folder still holds inner/y.txt, so RemoveDirectory is expected to delete a
				// non-empty tree.
				fileSystem.RemoveDirectory("HOME:/made");
				Assert.False(Directory.Exists(folder));
			}
		}

		[Fact]
		public void MoveFilesBetweenPlaces()
		{
			Write("HOME/files/a.txt", "alpha");
			Write("HOME/files/tree/deep/t.txt", "tree");
			string local = Write("local/src.txt", "local");
			string home = Path.Combine(Root, "HOME", "files");
			using (FileSystem fileSystem = Connect())
			{
				fileSystem.CurrentDirectory = "HOME:/files";
				// With relative names, GetFile reads from the current directory and writes into
				// the local directory, here Root/INTERNAL.
				fileSystem.GetFile("a.txt", "got.txt");
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(Root, "INTERNAL", "got.txt")));
				// GetFileUsingPath takes a full controller path and a full host path instead.
				fileSystem.GetFileUsingPath("HOME:/files/a.txt", Path.Combine(Root, "local", "used.txt"));
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(Root, "local", "used.txt")));

				// SaveFile copies from a host file to the controller here, and from controller to
				// controller on the next call.
				fileSystem.SaveFile(local, "HOME:/files/saved.txt");
				Assert.Equal("local", File.ReadAllText(Path.Combine(home, "saved.txt")));
				fileSystem.SaveFile("HOME:/files/a.txt", "HOME:/files/b.txt");
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(home, "b.txt")));
				fileSystem.CopyFile("HOME:/files/a.txt", "HOME:/files/c.txt");
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(home, "c.txt")));
				// CopyDirectory copies the whole tree, so the nested deep/t.txt appears under
				// tree2.
				fileSystem.CopyDirectory("HOME:/files/tree", "HOME:/files/tree2");
				Assert.Equal("tree", File.ReadAllText(Path.Combine(home, "tree2", "deep", "t.txt")));
				// RenameFile moves the file, so the old name is gone afterwards.
				fileSystem.RenameFile("HOME:/files/c.txt", "HOME:/files/d.txt");
				Assert.False(File.Exists(Path.Combine(home, "c.txt")));
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(home, "d.txt")));
			}
		}

		[Fact]
		public void EnvironmentVariables()
		{
			using (FileSystem fileSystem = Connect())
			{
				// HOME resolves to the device root, and INTERNAL to the host folder with no
				// trailing separator.
				Assert.Equal("HOME:/", fileSystem.GetEnvironmentVariable("HOME"));
				Assert.Equal(Path.Combine(Root, "INTERNAL"), fileSystem.GetEnvironmentVariable("INTERNAL"));
				// "(NAME$)" is the variable form of a device; converting expands it to "NAME:/"
				// followed by the rest of the path.
				Assert.Equal("SYSTEM:/dir/a.sys", fileSystem.ConvertFilePath("(SYSTEM$)dir/a.sys"));
				// The reverse conversion drops the "ctrl:" prefix and the slash after the colon.
				Assert.Equal("(HOME$)dir/a.txt", fileSystem.ConvertFilePath2EnvironmentVariables("ctrl:HOME:/dir/a.txt"));
				Assert.Equal("(RELEASE$)r.txt", fileSystem.ConvertFilePath2EnvironmentVariables("RELEASE:/r.txt"));
				// A host path under INTERNAL keeps its leading slash after "(INTERNAL$)", unlike
				// the device paths above.
				Assert.Equal("(INTERNAL$)/i.txt", fileSystem.ConvertFilePath2EnvironmentVariables(Path.Combine(Root, "INTERNAL", "i.txt")));
			}
		}

		[Fact]
		public void FileInformationAndSorting()
		{
			DclFileInfo file = new DclFileInfo("prog.main.MOD", "HOME:/dir", FileType.File, FileAttributes.Hidden);
			Assert.Equal("HOME:/dir/prog.main.MOD", file.FullName);
			// The extension starts at the first dot, so "prog.main.MOD" gives ".main.MOD".
			Assert.Equal(".main.MOD", file.Extension);
			Assert.True(file.IsHidden);
			DclFileInfo folder = new DclFileInfo("a.dir", "HOME:/", FileType.Directory, FileAttributes.Directory);
			// "HOME:/" already ends in a slash, so no second one is added.
			Assert.Equal("HOME:/a.dir", folder.FullName);
			// A directory has an empty extension even when its name contains a dot.
			Assert.Equal(string.Empty, folder.Extension);
			Assert.False(folder.IsHidden);

			DclFileInfoCollection files = new DclFileInfoCollection();
			files.Add(new DclFileInfo("b", "/", FileType.File, FileAttributes.Normal));
			files.Add(new DclFileInfo("C", "/", FileType.Directory, FileAttributes.Directory));
			files.Add(new DclFileInfo("A", "/", FileType.File, FileAttributes.Normal));
			// Sort orders by name without regard to case: A, b, C.
			files.Sort();
			Assert.Equal(new[] { "A", "b", "C" }, files.Select(f => f.Name));
			// SortDirFiles puts directories first and then files by name: C, then A and b.
			files.SortDirFiles();
			Assert.Equal(new[] { "C", "A", "b" }, files.Select(f => f.Name));

			// The extended collection is expected to sort the same two ways.
			DclFileInfoExCollection filesEx = new DclFileInfoExCollection();
			filesEx.Add(new DclFileInfoEx("b", "/", FileType.File, FileAttributes.Normal));
			filesEx.Add(new DclFileInfoEx("C", "/", FileType.Directory, FileAttributes.Directory));
			filesEx.Add(new DclFileInfoEx("A", "/", FileType.File, FileAttributes.Normal));
			filesEx.Sort();
			Assert.Equal(new[] { "A", "b", "C" }, filesEx.Select(f => f.Name));
			filesEx.SortDirFiles();
			Assert.Equal(new[] { "C", "A", "b" }, filesEx.Select(f => f.Name));
		}
	}
}
