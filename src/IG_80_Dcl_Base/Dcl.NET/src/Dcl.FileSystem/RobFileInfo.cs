using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DRAVEVIO.Robotics.Dcl
{
	/// <summary>
	/// A file as the controller's client library hands it back in an array.
	/// The layout is the contract with AdaptFileSystem.dll.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RobFileInfo
	{
		public IntPtr Name;
		public FileType Type;
		public FileAttributes Attributes;
	}

	/// <summary>
	/// A point of time as the controller's client library hands it back.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RobFileTime
	{
		public ushort Year;
		public ushort Month;
		public ushort Day;
		public ushort Hour;
		public ushort Minute;
		public ushort Second;
		public ushort MilliSecond;
	}

	/// <summary>
	/// A file with size and times as the controller's client library hands it back.
	/// The layout is the contract with AdaptFileSystem.dll.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RobFileInfoEx
	{
		public IntPtr Name;
		public FileType Type;
		public FileAttributes Attributes;
		public long Size;
		public RobFileTime CreationTime;
		public RobFileTime LastAccessTime;
		public RobFileTime LastWriteTime;
	}
}
