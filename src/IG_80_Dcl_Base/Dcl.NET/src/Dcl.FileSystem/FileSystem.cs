/*
 * Wraps a native file-system library for the robot controller in a managed class, and runs paths
 * that start with "/USB" on the local machine through System.IO instead. The constructor connects
 * and stores a client handle that the per-client native calls take, and Dispose disconnects it. A
 * mutable current directory (a StringBuilder that the setter keeps ending in '/') is the base for
 * relative names in GetFile and the GetFiles family. Several methods switch it to another
 * directory and restore it in a finally block. A native call that returns a negative code becomes
 * an exception through ExceptionHelp, carrying a list of expected codes and the library's
 * last-error text. Search results come back as native arrays that are walked by a byte stride and
 * freed with the matching Free function.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Dcl
{

	/// <summary>
	/// Class FileSystem provides access to the file systems of Robot Controller.
	/// </summary>
	public class FileSystem : DclBase, IDisposable
	{
		/// <summary>
		/// Constructor of FileSystem class
		/// </summary>
		public FileSystem()
		{
			// hRes stays 0 unless AdtConnect actually returns, so the check after the catch only
			// reports a failure that came back as a return code.
			int hRes = 0;
			try
			{
				// AdtConnect writes the client handle into _clientId, and a non-negative result
				// means success; the environment lookups below pass that handle, so they must come
				// after the connect.
				if ((hRes = AdtConnect(DclBase.ControllerUrl,DclBase.ClientID,ref _clientId)) >= 0)
				{
					_bConnected = true;
					// HOME is expanded by the controller (see GetEnvironmentVariable), and its
					// value becomes the starting current directory.
					directory = GetEnvironmentVariable("HOME");
					_currentDirectory = new StringBuilder(directory);
					
					// On a desktop host with a real controller, the local directory is the
					// controller's INTERNAL path plus a backslash; on WinCE or a virtual
					// controller it is the fixed "/Temp/".
					if(System.Environment.OSVersion.Platform != PlatformID.WinCE && DclBase.ControllerType != ControllerType.VirtualIRC5)
					{
						string installationRoot = GetEnvironmentVariable("INTERNAL");
						_localDirectory = new StringBuilder(installationRoot + @"\");
					}
					else
					{
						_localDirectory = new StringBuilder("/Temp/");
					}
				}
			}
			catch(Exception ex)
			{
				// Any managed exception during the connect or the lookups is handed to
				// ExceptionHelp with this object as the source.
				ExceptionHelp.GenerateException(this, "FileSystem", ex);
			}

			// This connect failure is described with the general last-error text, not the
			// per-client text, because no client handle was obtained.
			if (hRes < 0)
			{
            	ExceptionHelp.GenerateException("FileSystem.cs", "FileSystem", (ReturnCodeRobAPI)hRes, null, GetLastErrorGeneral(hRes));
			}
		} // end constructor

		/// <summary>
		/// DLL import void disconnect
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="Disconnect")]
		static extern void AdtDisconnect(int client);

		/// <summary>
		/// Disposes class FileSystem
		/// </summary>
		/// <param name="disposing">If true all resources are disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// Disconnects at most once per object: the IsDisposed guard and the _bConnected flag
			// both stop a repeated Dispose from calling the native Disconnect again.
			try
			{
				if(!base.IsDisposed)
				{
					try
					{
						// The flag is cleared before AdtDisconnect, so even if the native call
						// throws, a later Dispose will not try to disconnect again; base.Dispose
						// still runs from the finally block.
						if (_bConnected)
						{
							_bConnected = false;
							AdtDisconnect(_clientId);
						}
					}
					finally
					{
						// call BaseClass Dispose
						base.Dispose(disposing);
					}
				}
			}
			catch(Exception ex)
			{
				// Errors during disposal go to HandleException instead of the GenerateException
				// path used elsewhere.
				ExceptionHelp.HandleException(this, "Dispose", ex);
			}
		}

		/// <summary>
		/// Native client handle; -1 until AdtConnect fills it in the constructor. Every per-client
		/// native call in this class passes it.
		/// </summary>
		private int _clientId = -1;
		/// <summary>
		/// Holds the HOME value read in the constructor, which also seeds _currentDirectory.
		/// </summary>
		private string directory = string.Empty;

		#region Private members
		/// <summary>
		/// True only after a successful connect; it decides whether Dispose calls AdtDisconnect.
		/// </summary>
		private bool _bConnected;
		/// <summary>
		/// Base directory for relative names in GetFile, GetFiles and GetFilesEx. The setter keeps
		/// a trailing '/', MoveDown appends to it, and MoveUp replaces the whole builder.
		/// </summary>
		private System.Text.StringBuilder _currentDirectory;
		/// <summary>
		/// Local base directory that GetFile joins with the destination name.
		/// </summary>
		private System.Text.StringBuilder _localDirectory;
		/// <summary>
		/// Device list fetched by DeviceRoot; it is refreshed each time DeviceRoot runs.
		/// </summary>
		private List<StorageDeviceInfo> _storageDevices;

		/// <summary>
		/// DLL import Connect
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="Connect", CharSet=CharSet.Unicode)]
		static extern int AdtConnect(string Url, uint clientID, ref int client);

		/// <summary>
		/// DLL import GetCurrentDirectory
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="GetCurrentRemoteDirectory")]
		static extern int AdtGetCurrentDirectory(int client, ref IntPtr path);

		/// <summary>
		/// DLL import CreateDirectory
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="CreateDir", CharSet=CharSet.Unicode)]
		static extern int AdtCreateDirectory(int client, string path);

		/// <summary>
		/// DLL import RemoveDirectory
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="RemoveDir", CharSet=CharSet.Unicode)]
		static extern int AdtRemoveDirectory(int client, string path, bool recursive);

		/// <summary>
		/// DLL import RemoveFile
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="DelFile", CharSet=CharSet.Unicode)]
		static extern int AdtRemoveFile(int client, string path);

		/// <summary>
		/// DLL import RenameFile
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="Rename", CharSet=CharSet.Unicode)]
		static extern int AdtRenameFile(int client, string srcPath, string newPath);

		/// <summary>
		/// DLL import CopyFile
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="CopyFileExx", CharSet=CharSet.Unicode)]
		static extern int AdtCopyFileEx(int client, string srcPath, string newPath);

		/// <summary>
		/// DLL import CopyDirectory
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="CopyDirectoryEx", CharSet=CharSet.Unicode)]
		static extern int AdtCopyDirectoryEx(int client, string srcPath, string newPath);

		/// <summary>
		/// DLL import PutFile
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="PutFile", CharSet=CharSet.Unicode)]
		static extern int AdtPutFile(int client, string srcPath, string destPath);

		/// <summary>
		/// DLL import GetFile
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="GetFile", CharSet=CharSet.Unicode)]
		static extern int AdtGetFile(int client, string srcPath, string destPath);

		/// <summary>
		/// DLL import Search
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="Search", CharSet=CharSet.Unicode)]
		static extern int AdtSearch(int client, string filter, ref IntPtr result, ref int noOfItems, ref int size);

		/// <summary>
		/// DLL import SearchWithDetails
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="SearchWithDetails", CharSet=CharSet.Unicode)]
		static extern int AdtSearchWithDetails(int client, string filter, ref IntPtr result, ref int noOfItems, ref int size);

		/// <summary>
		/// DLL import GetFileInfo
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="GetFileInfo", CharSet=CharSet.Unicode)]
		static extern int AdtGetFileInfo(int client, string path, ref IntPtr info, ref int size);

		/// <summary>
		/// DLL import HandleEnvironmentVariable
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="HandleEnvironmentVariable", CharSet=CharSet.Unicode)]
		static extern int AdtHandleEnvironmentVariable(int client, string path, out IntPtr info);

		/// <summary>
		/// DLL import DirectoryExists
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="DirectoryExists", CharSet=CharSet.Unicode)]
		static extern int AdtDirectoryExists(int client, string path, ref int bExist);

		/// <summary>
		/// DLL import SetTimeout
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="SetTimeout")]
		static extern int SetTimeout(int client, uint time);

		/// <summary>
		/// Releases a string that the library allocated: the current directory, an expanded
		/// environment variable, or error text.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="FreeString")]
		static extern void AdtFreeString(IntPtr str);

		/// <summary>
		/// Releases the array returned by AdtSearch; it needs the item count the search reported.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="FreeArray")]
		static extern void AdtFreeArray(IntPtr data, int nFiles);

		/// <summary>
		/// Releases the detailed array returned by AdtSearchWithDetails, again with its item count.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="FreeInfoArray")]
		static extern void AdtFreeInfoArray(IntPtr data, int nFiles);

		/// <summary>
		/// Releases the single structure returned by AdtGetFileInfo.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="FreeInfoStructure")]
		static extern void AdtFreeInfoStructure(IntPtr data);

		/// <summary>
		/// Fetches the last error text recorded for one client; used by GetLastError.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="GetLastErrorInfo")]
		internal static extern int GetLastErrorInfo(int client, ref IntPtr refName);

		/// <summary>
		/// Fetches error text without a client handle; used when the connect itself failed.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="GetLastErrorInfoGeneral")]
		internal static extern int GetLastErrorInfoGeneral(ref IntPtr refName);

		/// <summary>
		/// Native transfer of a whole directory from the controller to a local path; used by
		/// CopyDirectory.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="GetDirectory", CharSet=CharSet.Unicode)]
		static extern int GetDirectory(int client, string remoteName, string localName);

		/// <summary>
		/// Native transfer of a whole local directory to the controller; used by CopyDirectory.
		/// </summary>
		[DllImport("AdaptFileSystem.dll", EntryPoint="PutDirectory", CharSet=CharSet.Unicode)]
		static extern int PutDirectory(int client, string localName, string remoteName);

		#endregion


		#region Public methods

		/// <summary>
		/// Gets the current remote directory.
		/// </summary>
		/// <returns></returns>
		string GetCurrentRemoteDirectory()
		{
			// Asks the library for its current remote directory. This is separate from the managed
			// _currentDirectory, which this method neither reads nor changes.
			Int32 hRes = 0;
			string path = string.Empty;

			try
			{
				IntPtr reference;
                {
                    reference = new IntPtr();
                    // The string pointer is read and freed only on success; on failure there is
                    // nothing to free.
                    if ((hRes = AdtGetCurrentDirectory(_clientId, ref reference)) >= 0)
                    {
                        path = Marshal.PtrToStringUni(reference);
                        AdtFreeString(reference);
                    }
                }
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetCurrentRemoteDirectory", ex);
			}

			if ( hRes < 0 )
			{
				// The codes in this list are passed to ExceptionHelp as expected errors for this
				// operation; any negative code is still raised.
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			};
				ExceptionHelp.GenerateException(this, "GetCurrentRemoteDirectory", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
			return path;
		} // end GetCurrentRemoteDirectory

		/// <summary>
		/// Creates a new directory.
		/// </summary>
		/// <param name="path">Path of the new directory.</param>
		public void CreateDirectory(string path)
		{
			// A "/USB" path is created with System.IO if it is missing. Any other path loses its
			// "ctrl:" prefix, is checked with DirectoryExists, and is created natively only when
			// absent.
			int hRes = 0;
			bool bExistDir = false;

			try
			{
				// IsLocalUSB is case-sensitive, so "/usb/x" goes to the native branch.
				if(IsLocalUSB(path))
				{
					bExistDir = Directory.Exists(path);
					if(bExistDir == false)
					{
						Directory.CreateDirectory(path);
					}
				}
				else
				{
					// The prefix is stripped here, but the existence check and the native create
					// both receive the stripped path.
					path = TrimCtrlPath(path);
					bExistDir = DirectoryExists(path);
					if ( bExistDir == false )
						hRes = AdtCreateDirectory(_clientId, path);
				}
			}
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                // GeneralExceptions from DirectoryExists keep their identity through
                // ReThrowException; anything else is wrapped.
                ExceptionHelp.ReThrowException(this, "CreateDirectory", ex);
            }
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "CreateDirectory", ex);
			}

			// A directory that already exists is reported as an error, not a no-op. The throw sits
			// outside the try, so the generic catch above cannot wrap it.
			if (bExistDir == true)
			{
				string description = string.Format("Directory already exist.");
				// Fixed HResult for the "already exists" GeneralException; callers can test for
				// this value.
				Int32 HResult = -1073438712;//0xC004A008;
				throw new DRAVEVIO.Robotics.GeneralException(HResult,"CreateDirectory", this.GetType().ToString(), description);
			}

			// Reached only when the native create ran and failed; the existence check
			// short-circuits it otherwise.
			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_FILE_ALREADY_EXIST,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			};
				ExceptionHelp.GenerateException(this, "GetCurrentRemoteDirectory", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end CreateDirectory

		/// <summary>
		/// Returns true if the file with the fullpath given as indata exist otherwise false.
		/// </summary>
		/// <param name="fullPath">Path+filename</param>
		/// <returns>true = File exist, false = file doesn't exist</returns>
		public bool FileExists(string fullPath)
		{
			// The `==` comparison on string accepts null, so testing empty first still lets the
			// null check below raise ArgumentNullException.
			if(fullPath == string.Empty)
				throw new ArgumentException(" Argument fullPath is empty! ");

			if(fullPath == null)
				throw new ArgumentNullException(" Argument fullPath is null! ");
			//Separate the fullPath to get the directory and the filename
			string fileName=string.Empty;
			// The file name is the text after the last '/', or after the last '\' if there is no
			// '/'. "HOME:/prog/a.mod" gives "a.mod", "HOME:/prog/" gives "" and is rejected, and
			// "a.mod" has no separator and is rejected as not being a path.
			int sepPos = fullPath.LastIndexOf("/");
			if(sepPos > -1)
				fileName = fullPath.Substring(sepPos+1);
			else if ((sepPos = fullPath.LastIndexOf("\\")) > -1)
				fileName = fullPath.Substring(sepPos+1);
			else
				throw new ArgumentException(string.Format(" Argument fullPath is not a path! fullPath = '{0}'",fullPath));
			//
			if(fileName == string.Empty)
				throw new ArgumentException(string.Format(" Argument fullPath does not contain any filename! fullpath = '{0}'",fullPath));

			// found stays false unless a search entry matches; every failure path below also
			// leaves it false or raises.
			bool found = false;
			int hRes = -1;
			try
			{
				int itemsAvailable = 0;
				int itemOffset = 0;
                {
                    IntPtr fileItems = new IntPtr(0);
                    // The full path is used as the search filter. On success the library returns a
                    // pointer to the first item, the item count, and in itemOffset the byte stride
                    // between consecutive items.
                    if ((hRes = AdtSearch(_clientId, fullPath, ref fileItems, ref itemsAvailable, ref itemOffset)) >= 0)
                    {
                        if (itemsAvailable > 0)
                        {
                            IntPtr nextItem = fileItems;
                            RobFileInfo rFileInfo = new RobFileInfo();
                            for (int ix = 0; ix < itemsAvailable; ix++)
                            {
                                // Each item is copied from native memory into a RobFileInfo, and
                                // its Name pointer is then read as a UTF-16 string.
                                rFileInfo = (RobFileInfo)Marshal.PtrToStructure(nextItem, rFileInfo.GetType());
                                string name = Marshal.PtrToStringUni(rFileInfo.Name);
                                // The "." and ".." entries are skipped before comparing, and the
                                // pointer is still advanced so later items stay aligned.
                                if (name == "." || name == "..")
                                {
                                    nextItem = NextItem(nextItem, itemOffset);
                                    continue;
                                }
                                // The match ignores case and requires a plain file, so a directory
                                // with the same name does not count. The loop keeps going after a
                                // match.
                                if (name.ToLower() == fileName.ToLower() && rFileInfo.Type == FileType.File)
                                {
                                    found = true;
                                }
                                nextItem = NextItem(nextItem, itemOffset);
                            }
                        }
                        // The native array is freed only when it held items, using the same count
                        // the search returned.
                        if (itemsAvailable > 0)
                        {
                            AdtFreeArray(fileItems, itemsAvailable);
                        }
                    }
                }
			}
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                // A GeneralException carrying ERR_ROBAPI_NO_DIRDATA means "nothing there" and
                // yields false; any other GeneralException is rethrown.
                found = false;
                if (ex.HResult != (Int32)ReturnCodeRobAPI.ERR_ROBAPI_NO_DIRDATA)
                {
                    ExceptionHelp.ReThrowException(this, "FileExists", ex);
                }
            }
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "FileExists", ex);
			}

			if ( hRes < 0 )
			{
				// These two return codes mean the file is absent, so the method returns false
				// without raising; any other negative code becomes an exception.
				if (hRes == (int)ReturnCodeRobAPI.ERR_ROBAPI_NO_DIRDATA
					|| hRes == (int)ReturnCodeRobAPI.FILE_NOT_FOUND)
				{
					found = false;
				}
				else
				{
					ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
							ReturnCodeRobAPI.PATH_NOT_FOUND,
							ReturnCodeRobAPI.FILE_NOT_FOUND,
							ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
							ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
							ReturnCodeRobAPI.ERR_SYNTAX
					};
					ExceptionHelp.GenerateException(this, "FileExists", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
				}
			}
			return found;
		} // end FileExists

		/// <summary>
		/// The pattern searches at current directory.
		/// To search for all files in the current directory enter *.*
		/// To search for specific file type enter *.type, ex. *.gpr
		/// To search for for a specific file you have to enter the filename
		/// including the file type.
		/// </summary>
		/// <param name="pattern"></param>
		/// <returns></returns>
		public bool FileInfoExist(string pattern)
		{
			// Searches the current directory by delegating to the two-argument overload; that
			// overload's exceptions are passed through GenerateException again.
			bool exist = false;
			try
			{
				exist = FileInfoExist(this.CurrentDirectory,pattern);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "FileInfoExist", ex);
			}
			return exist;
		}

		/// <summary>
		/// The pattern searches at a directory.
		/// To search for all files in the current directory enter *.*
		/// To search for specific file type enter *.type, ex. *.gpr
		/// To search for for a specific file you have to enter the filename
		/// including the file type.
		/// </summary>
		/// <param name="pattern"></param>
		/// <returns></returns>
		public bool FileInfoExist(string dirPath, string pattern)
		{
			// The pattern is checked for empty before null; string `==` tolerates null, so a null
			// pattern reaches the ArgumentNullException.
			if(pattern == string.Empty)
				throw new ArgumentException(" Argument pattern is empty! ");

			if(pattern == null)
				throw new ArgumentNullException(" Argument pattern is null! ");

			// The caller's current directory is saved here and restored in the finally block, so
			// the temporary switch to dirPath is never visible afterwards.
			string originalDir = this.CurrentDirectory;
			bool exist = false;
			try
			{
				// Uses the CurrentDirectory setter, so dirPath gains a trailing '/', and an empty
				// or null dirPath becomes the device root from DeviceRoot.
				this.CurrentDirectory = dirPath;
		
				DclFileInfo[] fileinfo=null;
				try
				{
					// Uses the DclFileInfo[] GetFiles overload, which lists the current directory
					// on the controller or, for a "/USB" current directory, locally.
					GetFiles(pattern, out fileinfo);
				}
				catch(GeneralException gex)
				{
					// FILE_NOT_FOUND from the listing just means no match and leaves fileinfo
					// null; any other GeneralException is rethrown.
					if (gex.HResult != (Int32)ReturnCodeRobAPI.FILE_NOT_FOUND)
					{
						ExceptionHelp.ReThrowException(this,"FileInfoExist",gex);
					}
				}
				// The pattern counts as found when the listing returned at least one entry of any
				// type.
				if(fileinfo == null || fileinfo.Length == 0)
				{
					exist = false;
				}
				else
				{
					exist = true;
				}
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "FileInfoExist", ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "FileInfoExist", ex);
			}
			finally
			{
				this.CurrentDirectory = originalDir;
			}
			return exist;
		}

		
		/// <summary>
		/// Asks a new Controller for its storage devices and returns the name of the first one
		/// whose type is RobotPatch, or an empty string if there is none. The CurrentDirectory
		/// setter uses it when given an empty value.
		/// </summary>
		private string DeviceRoot()
		{
			string robRootDevice = string.Empty;
			using(Controller ctrl = new Controller())
			{
				// The list is also kept in _storageDevices, overwriting the previous one.
				_storageDevices = ctrl.GetStorageDevices();
				foreach(StorageDeviceInfo sdi in _storageDevices)
				{
					StorageDeviceType sdeviceType = sdi.Type;
					if(sdeviceType == StorageDeviceType.RobotPatch)
					{
						robRootDevice = sdi.Name.ToString();
						break;
					}
				}
			}
			return robRootDevice;	
		}
		/// <summary>
		/// Case-sensitive test for the "ctrl:" prefix.
		/// </summary>
		private bool IsCtrlPath(string path)
		{
			return path.StartsWith("ctrl:");
		}
		/// <summary>
		/// Removes the five characters of "ctrl:" when they are present, so "ctrl:/TEMP/a.mod"
		/// becomes "/TEMP/a.mod". Other strings, including null, come back unchanged.
		/// </summary>
		private string TrimCtrlPath(string path)
		{
			string trimedCtrlPath = path;
			if(path != null)
			{
				if(IsCtrlPath(path))
					trimedCtrlPath = path.Remove(0,5);
			}
			return trimedCtrlPath;
		}
		/// <summary>
		/// A path is local USB only when it has more than three characters and starts with "/USB",
		/// with exactly that case; null gives false.
		/// </summary>
		private bool IsLocalUSB(string path)
		{
			bool isLocal = false;
			if (path != null && path.Length > 3)
			{
				isLocal = path.StartsWith("/USB");
			}
			return isLocal;
		}
		/// <summary>
		/// Recognises paths on the "//pc:" device by prefix; DirectoryExists uses it to check such
		/// paths with System.IO.
		/// </summary>
		private bool IsLocalStorage(string path)
		{
			bool isLocal = false;
			if (path != null && path.Length > 3)
			{
				isLocal = path.StartsWith("//pc:");
			}
			return isLocal;
		}
		/// <summary>
		/// Checks a device name such as "home:" against the controller's device list, comparing in
		/// lower case and ignoring trailing '/' on the listed names. The "pc:" device is special:
		/// its Show flag decides the answer.
		/// </summary>
		private bool IsStorageDevice(string name)
		{
			bool retVal = false;
			try
			{
				 List<StorageDeviceInfo> storageDevices=null;
				using(Controller ctrl = new Controller())
				{
					// The device list comes from a fresh Controller that is disposed right after
					// the call.
					storageDevices = ctrl.GetStorageDevices(true);
				}
				
				if(storageDevices != null)
				{
					// The name is lowered here, but the input is not trimmed, so a trailing '/' on
					// the argument prevents a match.
					string storageDevice = name.ToLower();
					foreach(StorageDeviceInfo di in storageDevices)
					{
						// For "pc:", the first listed "pc:" device ends the loop with its Show
						// value, whichever way it is set.
						if(storageDevice == "pc:" && di.Name.TrimEnd('/').ToLower() == "pc:" && di.Show == true)
						{
							retVal = true;
							break;
						}
						if(storageDevice == "pc:" && di.Name.TrimEnd('/').ToLower() == "pc:" && di.Show == false)
						{
							retVal = false;
							break;
						}
						// Any other device matches by its normalised name; no match leaves retVal
						// false.
						if(di.Name.TrimEnd('/').ToLower() == storageDevice)
						{
							retVal = true;
							break;
						}
					}
				}
			}
			catch(System.SystemException ex)
			{
				// Only SystemExceptions are caught, and they go to HandleException; retVal stays
				// false.
				ExceptionHelp.HandleException(this,"IsStorageDevice",ex);
			}
			return retVal;
		}

		/// <summary>
		/// Looks for a directory entry with the given name, ignoring case, in the current
		/// directory. It is used by DirectoryExists after that method has switched CurrentDirectory
		/// to the parent.
		/// </summary>
		private bool IsSubDirectory(string name)
		{
			bool retVal = false;
			try
			{
				DclFileInfo[] df;
				// An empty filter makes CreatePath produce the current directory itself, with its
				// trailing '/', as the search path.
				GetFiles(string.Empty,out df);
				string subDir = name.ToLower();
				foreach(DclFileInfo fi in df)
				{
					// Only entries of type Directory count, so a file with the same name gives
					// false.
					if(fi.Type == FileType.Directory && fi.Name.ToLower() == subDir)
					{
						retVal = true;
						break;
					}
				}
			}
			catch(Exception)
			{
                // Any failure, including a failed listing, is traced and reported as "not a
                // subdirectory" instead of raising.
                NetTrace.Write(String.Format("[Dcl.FileSystem] IsSubDirectory failed for path: '{0}' folder: '{1}'\n", CurrentDirectory, name));
			}
			return retVal;
		}

		/// <summary>
		/// Directory.Exists wrapped so that any exception is traced and turned into false.
		/// </summary>
		private bool LocalDirectoryExists(string dir)
		{
			bool retVal = false;
			try
			{
				retVal = Directory.Exists(dir);
			}
			catch(Exception)
			{
                NetTrace.Write(String.Format("[Dcl.FileSystem] System.IO.Directory.Exists failed for path: '{0}'\n", dir));
			}
			return retVal;
		}

		/// <summary>
		/// A path counts as absolute when it starts with '/', ends with ':' (a bare device), or
		/// contains ":/" after the first character. "/USB/x", "HOME:" and "HOME:/prog" are
		/// absolute; "prog/sub" is not.
		/// </summary>
		private bool IsAbsolutePath(string path)
		{
			bool isAbsolute = false;
			if(path != null && path.Length > 0)
			{
				//Check if it is a storage device, they ends with ':'
				//Unix absolutes start with a '/' , Win32 (:/) begins with the drive letter and colon
				isAbsolute = path.StartsWith("/") || path.EndsWith(":") || path.IndexOf(":/",1) > 0;
			}
			return isAbsolute;
		}

		/// <summary>
		/// Splits at the last '/': root keeps everything up to and including it, and folder is the
		/// rest. "HOME:/prog/sub" gives "HOME:/prog/" and "sub"; "HOME:/prog/" gives "HOME:/prog/"
		/// and "".
		/// </summary>
		private void SplitPath(string path, out string root, out string folder)
		{
			// Both outputs are always assigned, never null, so callers can read .Length without
			// checks.
			root = folder = string.Empty;
			if(path == null || path.Length == 0)
			{
				return; //No path to split
			}
			
			int index = path.LastIndexOf('/');
			// With no '/' ("HOME:") or only a leading one ("/USB"), the whole path becomes root
			// and folder stays empty.
			if(index <= 0)
			{
				//This string was absolute and has no root folder
				root = path;
				return;
			}
			if(index > 0)
			{
				// The folder part is taken only when something follows the last '/'.
				root = path.Substring(0,index+1);
				if(index < path.Length-1)
					folder = path.Substring(index+1);
			}
		}
		/// <summary>
		/// Returns true if the file with the dirPath given as indata exist, otherwise false.
		/// </summary>
		/// <param name="dirPath">Dir path</param>
		/// <returns></returns>
		public bool DirectoryExists(string dirPath)
		{
			// The current directory is saved because the desktop branch switches it to the parent
			// directory; the finally block restores it on every exit, including the early returns.
			string originalDir = this.CurrentDirectory;
			bool status = false;
			try
			{
				// The path is normalised to forward slashes without "ctrl:", and absoluteness is
				// decided before trailing slashes are cut. "HOME:/" therefore counts as absolute
				// and is then reduced to "HOME:".
				string nominalPath = TrimCtrlPath(dirPath);
				nominalPath = nominalPath.Replace('\\','/');
				bool absolute = IsAbsolutePath(nominalPath);
				//Remove the trailing '/':es
				nominalPath = nominalPath.TrimEnd('/');
				// A relative name is joined to the current directory, which already ends in '/'.
				if(!absolute)
				{
					//Construct an absolute path
					nominalPath = this.CurrentDirectory + '/' + nominalPath;
				}
				// An absolute input made only of slashes, such as "/", is empty after trimming and
				// gives false.
				if(nominalPath.Length == 0)
					return false;
				string root=null;
				string folder=null;
				// SplitPath always returns non-null root and folder, so the Length tests below
				// need no null checks.
				SplitPath(nominalPath,out root, out folder);

				// A bare device such as "HOME:" or "/USB" has no folder part and is checked
				// against the controller's device list. If that check fails, the platform-specific
				// checks below still run.
				if(absolute && folder.Length == 0)
				{
					/*
					 * There is no path at all in this directory, only a fully qualified
					 * path to a storage device (like "HOME:")
					 */
					status = IsStorageDevice(nominalPath.ToLower());
				}
				if(status == false) //We did not find the device above
				{
					// On WinCE or a virtual controller, "/USB" and "//pc:" paths are checked on
					// the local file system, and every other path is asked of the native library.
					if(System.Environment.OSVersion.Platform == PlatformID.WinCE || DclBase.ControllerType == ControllerType.VirtualIRC5)
					{
						if(IsLocalUSB(nominalPath))
						{
							status = LocalDirectoryExists(nominalPath);
						}
						else if(IsLocalStorage(nominalPath))
						{
							status = LocalDirectoryExists(nominalPath);
						}
						else
						{
							int hRes=-1;
							int bDir = 0;
							// The library sets bDir to a non-zero value when the directory exists.
							hRes = AdtDirectoryExists(_clientId, nominalPath, ref bDir);
							if (hRes < 0)
							{
								// FILE_NOT_FOUND leaves status false without raising; any other
								// negative code becomes an exception.
								if (hRes != (int)ReturnCodeRobAPI.FILE_NOT_FOUND)
								{
									//unhandled
									ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{
																								  ReturnCodeRobAPI.ERR_NO_SEMAPHORE,
																								  ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION,
																								  ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE
									};
									ExceptionHelp.GenerateException(this, "DirectoryExists", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
								}
							}
							else
							{
								status = (bDir != 0);
							}
						}
					}
					else
					{
						// On a desktop host, an absolute path whose root lacks ":/" (for example
						// "/TEMP/x", whose root is "/TEMP/") is rejected at once, before any
						// listing.
						if(absolute && root.Length > 0 && root.IndexOf(":/") < 0)
						{
							return false;
						}
						// Otherwise the parent becomes the current directory and its listing is
						// searched for the folder name; IsSubDirectory reads the current
						// directory, so this order matters.
						if(root.Length > 0)
						{
							//Try to find a match for the subfolder
							this.CurrentDirectory = root;
							if(folder.Length > 0)
								status = IsSubDirectory(folder.ToLower());
						}
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "DirectoryExists", ex);
			}
			finally
			{
				// Restores the caller's current directory even after an early return or an
				// exception.
				this.CurrentDirectory = originalDir;
			}
			return status;
		}

		/// <summary>
		/// Remove a directory.
		/// </summary>
		/// <param name="path">The path of the directory to remove.</param>
		public void RemoveDirectory(string path)
		{
			// "/USB" paths are deleted recursively with System.IO; other paths are removed
			// recursively by the native library, with the path passed unchanged and any "ctrl:"
			// prefix kept.
			int hRes = 0;
			try
			{
				if(IsLocalUSB(path))
				{
					try
					{
						Directory.Delete(path,true);
					}
					catch (Exception)
					{
						// A local failure is turned into -1 so that it goes through the same error
						// report as a native failure, with the client's last-error text.
						hRes = -1;
					}
				}
				else
				{
					hRes = AdtRemoveDirectory(_clientId, path, true);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "RemoveDirectory", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.ERR_SYNTAX,
																			};				
				ExceptionHelp.GenerateException(this, "RemoveDirectory", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end RemoveDirectory

		/// <summary>
		/// Remove a file.
		/// </summary>
		/// <param name="path">The path of the file to remove.</param>
		public void RemoveFile(string path)
		{
			// Same local-or-native split as RemoveDirectory, for a single file.
			int hRes = 0;

			try
			{
				if(IsLocalUSB(path))
				{
					try
					{
						File.Delete(path);
					}
					catch (Exception ex)
					{
                        NetTrace.Write("[Dcl.FileSystem] RemoveFile {0}\n", ex.Message);
						// The local exception text is traced before it is replaced by the generic
						// -1 code.
						hRes = -1;
					}
				}
				else
				{
					hRes = AdtRemoveFile(_clientId, path);
				}

			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "RemoveFile", ex);
			}
			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			};
				ExceptionHelp.GenerateException(this, "RemoveFile", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end RemoveFile

		/// <summary>
		/// Get file from source path to destination path.
		/// </summary>
		/// <param name="srcPath"></param>
		/// <param name="destPath"></param>
		public void GetFileUsingPath(string srcPath, string destPath)
		{

			// Chooses the transfer by location: a controller source is always fetched with
			// AdtGetFile, USB to USB is a local File.Copy that overwrites, and USB to controller
			// is a native put. The source path is attached to any error report.
			int hRes = 0;
			try
			{
				bool srcIsUSB = IsLocalUSB(srcPath);
				bool destIsUSB = IsLocalUSB(destPath);
				// The destination's location matters only when the source is on USB; a controller
				// source goes to AdtGetFile whatever the destination is.
				if ( !srcIsUSB )
				{
					hRes = AdtGetFile(_clientId, srcPath, destPath);
				}
				else
				{
					if(destIsUSB)
					{
						try
						{
							File.Copy(srcPath,destPath,true);
						}
						catch(Exception)
						{
							hRes = -1;
						}
					}
					else
					{
						hRes = AdtPutFile(_clientId, srcPath, destPath);
					}
				}
	
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFileUsingPath", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.TARGET_NOT_SUPPORTED,																		
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
					ReturnCodeRobAPI.DEVICE_FULL,
					ReturnCodeRobAPI.FILESYSTEM_FULL,															
																			};
				ExceptionHelp.GenerateException(this, "GetFileUsingPath", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes), srcPath);
			}
		} //end GetFileUsingPath

		/// <summary>
		/// Get file from current path at RobController to desired local path.
		/// </summary>
		/// <param name="srcName"></param>
		/// <param name="destName"></param>
		public void GetFile(string srcName, string destName)
		{
			int hRes = 0;
			try
			{
				// Both names are made relative: the destination is joined to the local directory
				// and the source to the current directory. For example, current "HOME:/prog/" and
				// "a.mod" give "HOME:/prog/a.mod", and local "/Temp/" and "a.mod" give
				// "/Temp/a.mod".
				string dest = CreatePath(this._localDirectory.ToString(),destName);
				string src = CreatePath(this._currentDirectory.ToString(),srcName);
				
				bool srcIsUSB = IsLocalUSB(src);
				bool destIsUSB = IsLocalUSB(dest);

				// After the paths are built, the routing is the same as in GetFileUsingPath.
				if ( !srcIsUSB )
				{
					hRes = AdtGetFile(_clientId, src, dest);
				}
				else
				{
					if(destIsUSB)
					{
						try
						{
							File.Copy(src,dest,true);
						}
						catch(Exception)
						{
							hRes = -1;
						}
					}
					else
					{
						hRes = AdtPutFile(_clientId, src, dest);
					}
				}
	
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFile", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.TARGET_NOT_SUPPORTED,																		
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
					ReturnCodeRobAPI.DEVICE_FULL,
					ReturnCodeRobAPI.FILESYSTEM_FULL,
																			};
				ExceptionHelp.GenerateException(this, "GetFile", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end GetFile

		/// <summary>
		/// Save file from "local treated path" to current CRB in destination PlaName (given as PlaName).
		/// </summary>
		/// <param name="srcPath"></param>
		/// <param name="destPath">USB:DestResource.res</param>
		public void SaveFile(string srcPath, string destPath)
		{

			int hRes = 0;
			// During a warm start the call is reported as ERR_PATH_ACCESS_VIOLATION before any
			// file is touched.
			if(DclBase.WarmStart)
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION
																		  };
				ExceptionHelp.GenerateException(this, "SaveFile", ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION, expectedErrors, "Save file call while warmstarting");
			}
			try
			{
				// The route depends on whether each side is "/USB" and on whether the other side
				// carries "ctrl:".
				bool srcIsUSB = IsLocalUSB(srcPath);
				bool destIsUSB = IsLocalUSB(destPath);

				// The single fixed file /Temp/save.ext stages every two-step transfer in this
				// method.
				string temp="/Temp/save.ext";
				if ( !destIsUSB )
				{
					// A USB source or a "ctrl:" destination is first copied locally into the
					// staging file, which is then put to the controller and deleted.
					if(srcIsUSB || IsCtrlPath(destPath))
					{
						System.IO.File.Copy(srcPath, temp, true);
						hRes = AdtPutFile(_clientId, temp, destPath);
						System.IO.File.Delete(temp);
					}
					else
					{
						// Otherwise a direct put is tried, and if it fails the same paths are
						// passed to the library's copy.
						hRes = AdtPutFile(_clientId, srcPath, destPath);
						if (hRes < 0)
						{
							hRes = AdtCopyFileEx(_clientId, srcPath, destPath);
						}
					}
				}
				else
				{
					// Both ends on USB: two local copies through the staging file, with any
					// failure reported as -1.
					if(srcIsUSB)
					{
						try
						{
							File.Copy(srcPath,temp,true);
							File.Copy(temp,destPath,true);
							File.Delete(temp);
						}
						catch(Exception)
						{
							hRes = -1;
						}
					}
					else
					{
						// A "ctrl:" source is fetched into the staging file and then moved over
						// the USB destination, overwriting it; the move happens only after a
						// successful fetch.
						if(IsCtrlPath(srcPath))
						{
							hRes = AdtGetFile(_clientId, srcPath, temp);
							if(hRes >= 0)
							{
								File.Move(temp, destPath, true);
								File.Delete(temp);
							}
						}
						else if(destIsUSB)
						{
							// This branch always has a USB destination. The direct native fetch is
							// tried first, and a local File.Copy is the fallback.
							hRes = AdtGetFile(_clientId, srcPath, destPath);
							//Maybe we are on a WinCE device and using a storage device (PC)
							//this will generate a exception BAD Path
							if(hRes < 0)
							{
								try
								{
									File.Copy(srcPath,destPath,true);
									// Only a successful local copy clears the native failure code;
									// if the copy throws too, hRes stays negative and is reported
									// below.
									hRes = 0;
								}
								catch(Exception copyException)
								{
									ExceptionHelp.HandleException(this, "SaveFile(Copy from temp to TPU(USB))", copyException);
								}
							}
						}
					}

				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "SaveFile", ex);
			}

			// All routes end here, so a negative code from any native call or a -1 from a local
			// failure produces one error report.
			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.ERR_ROBAPI_NO_DIRDATA,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_SUPPORTED,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.DEVICE_FULL,		
					ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_FILE_ALREADY_EXIST,
																			};
				ExceptionHelp.GenerateException(this, "SaveFile", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}

		} // end SaveFile

		/// <summary>
		/// Renames a file at the current CRB in "current storage device", A..Z
		/// </summary>
		/// <param name="srcPath">The source file.</param>
		/// <param name="destPath">The destination file name.</param>
		public void RenameFile(string srcPath, string destPath)
		{
			int hRes = 0;
			// Same warm-start guard as SaveFile.
			if(DclBase.WarmStart)
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION
																		  };
				ExceptionHelp.GenerateException(this, "RenameFile", ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION, expectedErrors, "RenameFile call while warmstarting");
			}
			try
			{
				bool srcIsUSB = IsLocalUSB(srcPath);
				bool destIsUSB = IsLocalUSB(destPath);

				// Any destination that is not USB is renamed by the library, even when the source
				// is on USB.
				if ( !destIsUSB )
				{
					hRes = AdtRenameFile(_clientId, srcPath, destPath);
				}
				else
				{
					// USB to USB is a local File.Move, which does not overwrite an existing
					// destination.
					if(srcIsUSB)
					{
						try
						{
							File.Move(srcPath,destPath);
						}
						catch(Exception)
						{
							hRes = -1;
						}
					}
					else
					{
						// A controller source with a USB destination is handled as a native get to
						// the USB path.
						hRes = AdtGetFile(_clientId, srcPath, destPath);
					}

				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "RenameFile", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_FILE_ALREADY_EXIST,
																		  };				
				ExceptionHelp.GenerateException(this, "RenameFile", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end RenameFile

		/// <summary>
		/// Copies a file from source path to destination path.
		/// </summary>
		/// <param name="srcPath">Source path of the file.</param>
		/// <param name="destPath">Destination path of the file.</param>
		public void CopyFile(string srcPath, string destPath)
		{
			// The four routes, by source and destination: controller to controller uses the
			// library's copy, USB to controller a put, USB to USB an overwriting File.Copy, and
			// controller to USB a get.
			int hRes = 0;
			if(DclBase.WarmStart)
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION
																		  };
				ExceptionHelp.GenerateException(this, "CopyFile", ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION, expectedErrors, "CopyFile call while warmstarting");
			}
			try
			{
				bool srcIsUSB = IsLocalUSB(srcPath);
				bool destIsUSB = IsLocalUSB(destPath);

				if ( !destIsUSB )
				{
					if(srcIsUSB == false)
					{
						hRes = AdtCopyFileEx(_clientId, srcPath, destPath);
					}
					else
					{
						hRes = AdtPutFile(_clientId, srcPath, destPath);
					}
				}
				else
				{
					if(srcIsUSB)
					{
						try
						{
							File.Copy(srcPath,destPath,true);
						}
						catch(Exception)
						{
							hRes = -1;
						}
					}
					else
					{
						hRes = AdtGetFile(_clientId, srcPath, destPath);
					}

				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "RenameFile", ex);
			}

			if ( hRes < 0 )
			{
                ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{
                                                                              ReturnCodeRobAPI.ERR_NO_SEMAPHORE,
																			  ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION,
																			  ReturnCodeRobAPI.NO_DATA,
																			  ReturnCodeRobAPI.SET_PATH_ERROR,
																			  ReturnCodeRobAPI.ERR_PATH_LOOKUP,
																			  ReturnCodeRobAPI.ALREADY_EXISTS,
                                                                              ReturnCodeRobAPI.PATH_NOT_FOUND,
																			  ReturnCodeRobAPI.ERR_FILE_COPY_FAILED,
																			  ReturnCodeRobAPI.ERR_FILE_ALREADY_EXIST,
																			  ReturnCodeRobAPI.ERR_NO_SPACE_LEFT_ON_DEVICE
																			};				
				ExceptionHelp.GenerateException(this, "CopyFile", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end CopyFile

		/// <summary>
		/// Copies a local directory tree depth-first: the destination is created if missing, the
		/// files at each level are copied with overwrite, and then the method recurses into each
		/// subdirectory under the same name.
		/// </summary>
		private static void CopyDirectories(DirectoryInfo source, string destDirectory)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (destDirectory == null)
			{
				throw new ArgumentNullException("destDirectory");
			}
			// A source that does not exist raises an ArgumentNullException carrying the missing
			// path.
			if (!source.Exists)
			{
				throw new ArgumentNullException("Source directory not found: " + source.FullName);
			}
			// dest.FullName below is an absolute form of destDirectory, so files land under the
			// resolved path.
			DirectoryInfo dest = new DirectoryInfo(destDirectory);
			if (!dest.Exists)
			{
				dest.Create();
			}
			// Copy all the files.
			foreach (FileInfo f in source.GetFiles())
			{
				f.CopyTo(Path.Combine(dest.FullName, f.Name),true);
			}
			// Process subdirectories.
			foreach (DirectoryInfo d in source.GetDirectories())
				CopyDirectories(d, Path.Combine(dest.FullName, d.Name));
		}

		/// <summary>
		/// Copies a directory from source path to destination path.
		/// </summary>
		/// <param name="srcPath">Source path of the directory.</param>
		/// <param name="destPath">Destination path of the directory.</param>
		public void CopyDirectory(string srcPath, string destPath)
		{
			// Same warm-start guard and the same four-way routing as CopyFile, but for
			// directories: CopyDirectoryEx, PutDirectory, the recursive local copy and
			// GetDirectory.
			int hRes = 0;
			if(DclBase.WarmStart)
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION
																		  };
				ExceptionHelp.GenerateException(this, "CopyDirectory", ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION, expectedErrors, "CopyDirectory call while warmstarting");
			}
			try
			{
				bool srcIsUSB = IsLocalUSB(srcPath);
				bool destIsUSB = IsLocalUSB(destPath);

				if ( !destIsUSB )
				{
					if(srcIsUSB == false)
					{
						hRes = AdtCopyDirectoryEx(_clientId, srcPath, destPath);
					}
					else
					{
						hRes = PutDirectory(_clientId, srcPath, destPath);
					}
				}
				else
				{
					if(srcIsUSB)
					{
						try
						{
							DirectoryInfo sourceDir = new DirectoryInfo(srcPath);
							CopyDirectories(sourceDir, destPath);
						}
						catch(Exception)
						{
							hRes = -1;
						}
					}
					else
					{
						hRes = GetDirectory(_clientId, srcPath, destPath);
					}

				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "CopyDirectory", ex);
			}

			if ( hRes < 0 )
			{
                ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{
																			  ReturnCodeRobAPI.ERR_NO_SEMAPHORE,
																			  ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION,
																			  ReturnCodeRobAPI.NO_DATA,
																			  ReturnCodeRobAPI.SET_PATH_ERROR,
																			  ReturnCodeRobAPI.ERR_PATH_LOOKUP,
																			  ReturnCodeRobAPI.ALREADY_EXISTS,
                                                                              ReturnCodeRobAPI.PATH_NOT_FOUND,
																			  ReturnCodeRobAPI.ERR_ROBAPI_MEMORY_ALLOC_FAIL,
																			  ReturnCodeRobAPI.ERR_FILE_ALREADY_EXIST,
                                                                              ReturnCodeRobAPI.ERR_NO_DSP_MEM,
																			  ReturnCodeRobAPI.ERR_NO_SPACE_LEFT_ON_DEVICE
																			};				
				ExceptionHelp.GenerateException(this, "CopyDirectory", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end CopyDirectory

		/// <summary>
		/// Lists a local directory. A missing directory gives an empty array instead of an error,
		/// and an empty or single-space filter is widened to "*".
		/// </summary>
		private System.IO.FileSystemInfo[] GetFileSystemInfos(string path, string filter)
		{
			System.IO.FileSystemInfo[] FSInfoArray = new System.IO.FileSystemInfo[0];
			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(path);
				if(dirInfo.Exists)
				{
					if(filter == string.Empty || filter == " ")
						filter = "*";
					FSInfoArray = dirInfo.GetFileSystemInfos(filter);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFileSystemInfos", ex);
			}
			return FSInfoArray;
		} // end GetFileSystemInfos

		/// <summary>
		/// Lists the managed current directory locally for the DclFileInfo[] overloads. Each entry
		/// is typed Directory or File from its attributes, and the listed directory becomes the
		/// entry's path.
		/// </summary>
		private void GetFilesFromUSBOnDevice(string filter, out DclFileInfo[] files)
		{
			files = new DclFileInfo[0];
			try
			{
				// This lists the current directory, with the filter used only as a pattern, so an
				// absolute filter is not used as a location here.
				string path = this._currentDirectory.ToString();
				System.IO.FileSystemInfo[] fsInfoArray = GetFileSystemInfos(path, filter);
				if(fsInfoArray.Length > 0)
				{
					List <DclFileInfo> dclList = new List <DclFileInfo> (fsInfoArray.Length);
					for(int ix = 0 ; ix < fsInfoArray.Length ; ix++)
					{
						FileType fType = FileType.File;
						if(IsDirectory(fsInfoArray[ix].Attributes))
						{
							fType = FileType.Directory;
						}
						dclList.Add(new DclFileInfo(fsInfoArray[ix].Name,path,fType,fsInfoArray[ix].Attributes));
					}
					files = dclList.ToArray();
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFilesFromUSBOnDevice 1", ex);
			}

		} // end GetFilesFromUSBOnDevice unsorted without meta data

		/// <summary>
		/// Trims spaces around each '/'-separated part of the filter, builds the detailed
		/// collection, and returns it as an array.
		/// </summary>
		private void GetFilesFromUSBOnDevice(string filter, out DclFileInfoEx[] files)
		{
			files = new DclFileInfoEx[0];
			try
			{
                filter = this.RemoveSpace(filter);

				DclFileInfoExCollection fc;
				GetFilesFromUSBOnDevice(filter, out fc);
				files = fc.ToArray();
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFilesFromUSBOnDevice 3", ex);
			}
		} // end GetFilesFromUSBOnDevice
		/// <summary>
		/// Lists the current directory locally with size and timestamps. Directories get size 0,
		/// and files take the length of the first match for their own name.
		/// </summary>
		private void GetFilesFromUSBOnDevice(string filter, out DclFileInfoExCollection files)
		{
			files = new DclFileInfoExCollection(0);
			try
			{
				string path = this._currentDirectory.ToString();
				System.IO.FileSystemInfo[] fsInfoArray = GetFileSystemInfos(path,filter);
				if(fsInfoArray.Length > 0)
				{
					// The collection is replaced only when something was found; otherwise it stays
					// empty, not null.
					files = new DclFileInfoExCollection(fsInfoArray.Length);
					DirectoryInfo dirInfo = new DirectoryInfo(path);
					for(int ix = 0 ; ix < fsInfoArray.Length ; ix++)
					{
						FileType fType = FileType.File;
						if(IsDirectory(fsInfoArray[ix].Attributes))
						{
							fType = FileType.Directory;
						}
						DclFileInfoEx dclFile = new DclFileInfoEx(fsInfoArray[ix].Name,path,fType,fsInfoArray[ix].Attributes);
							if(fType != FileType.Directory)
							{
								// GetFiles treats the name as a search pattern, and the first
								// match supplies the length.
								FileInfo[] fi = dirInfo.GetFiles(fsInfoArray[ix].Name);
								dclFile.Size = fi[0].Length;
							}
							else
							{
								dclFile.Size = 0;
							}
                            dclFile.CreationTime = fsInfoArray[ix].CreationTime;
                            dclFile.LastAccessTime = fsInfoArray[ix].LastAccessTime;
                            dclFile.LastWriteTime = fsInfoArray[ix].LastWriteTime;
						files.Add(dclFile);
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFilesFromUSBOnDevice 4", ex);
			}
		} // end GetFilesFromUSBOnDevice fileEx

		/// <summary>
		/// Tests the Directory flag alone, whatever other attribute flags are set.
		/// </summary>
		private bool IsDirectory(System.IO.FileAttributes attr)
		{
			return (attr & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory;
		}

		private bool IsHidden(System.IO.FileAttributes attr)
		{
			return (attr & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden;
		}

		/// <summary>
		/// Gets files from another source path. Filters allows * and ?. Currently the required connection to the IRB
		/// does not allow to to use many filters, such as A.* B* *.doc etc.
		/// </summary>
		/// <param name="filter">Usually use e.g. "*.*". See also CurrentDirectory.</param>
		/// <param name="sourcePath"> </param>
		/// <param name="files">List of DclFiles.</param>
		public void GetFiles(string filter, string sourcePath, out DclFileInfo[] files)
		{
			// Lists sourcePath by making it the current directory for the duration of the call;
			// files is null unless the inner listing assigns it.
			string originalDir = this.CurrentDirectory;
			files = null;
			try
			{
				this.CurrentDirectory = sourcePath;
				GetFiles(filter, out files);
			}
			catch(GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "GetFiles", gex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFiles", ex);
			}
			finally
			{
				// The finally block restores the caller's directory whether the listing succeeded
				// or raised.
				this.CurrentDirectory = originalDir;
			}
		}

        private string RemoveSpace(string path)
        {
            string s = string.Empty;
            try
            {
                // A null path throws on Split; that exception goes to GenerateException, and only
                // if that returns does the method give back an empty string.
                string[] parts = path.Split(new char[] { '/' });
                string[] words = new string[parts.Length];


                for(int ix = 0 ; ix < parts.Length ; ix++)
                {
                    words[ix] = parts[ix].Trim();
                }
				
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for(int ix = 0 ; ix < words.Length ; ix++)
                {
                    sb.Append(words[ix]);
                    if(ix != words.Length - 1)
                        sb.Append("/");
                }
                s = sb.ToString();
            }
            catch(Exception ex)
            {
                ExceptionHelp.GenerateException(this, "RemoveSpace", ex);
            }
            // The final Trim also removes space left at the ends after rejoining.
            return s.Trim();
        }

        /// <summary>
        /// Lists the current directory using the cleaned filter as a pattern. Whether the listing
        /// is native or local is decided by the current directory starting with "/USB", not by the
        /// filter.
        /// </summary>
        public void GetFiles(string filter, out DclFileInfo[] files)
		{
			files = null;
			int hRes = 0;

			try
			{
	            filter = this.RemoveSpace(filter);
				string path = CreatePath(this._currentDirectory.ToString(),filter);
				RobFileInfo fi = new RobFileInfo();
				string devicePath = this._currentDirectory.ToString();
				if(IsLocalUSB(devicePath)==false)
				{
					// The warm-start guard applies only to controller listings.
					if (DclBase.WarmStart)
					{
						ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION
																		  };
						ExceptionHelp.GenerateException(this, "GetFiles", ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION, expectedErrors, "GetFiles call while warmstarting");
					}
					int itemsAvailable = 0;
					int itemOffset = 0;
                    {
                        IntPtr items;
                        items = new IntPtr();
                        // On success the library returns the first item, the count and the byte
                        // stride, as in FileExists.
                        if ((hRes = AdtSearch(_clientId, path, ref items, ref itemsAvailable, ref itemOffset)) >= 0)
                        {
                            // A successful search with no items gives an empty array; a failed
                            // search leaves files null before the error report.
                            files = new DclFileInfo[itemsAvailable];
                            if (itemsAvailable > 0)
                            {
                                IntPtr nextItem = items;
                                for (int ix = 0; ix < itemsAvailable; ix++)
                                {
                                    fi = (RobFileInfo)Marshal.PtrToStructure(nextItem, fi.GetType());
                                    string name = Marshal.PtrToStringUni(fi.Name);
                                    // Every entry gets the current directory as its path, and "."
                                    // and ".." are kept if the library returns them.
                                    files[ix] = new DclFileInfo(name, this._currentDirectory.ToString(), fi.Type, fi.Attributes);
                                    nextItem = NextItem(nextItem, itemOffset);
                                }
                                // The array is freed after all items have been copied into managed
                                // objects, since the names are read from native memory inside the
                                // loop.
                                AdtFreeArray(items, itemsAvailable);
                            }
                        }
                    }
				}
				else
				{
					//It is local USB Dcl do knows nothing about it
					//make it at hand!
					GetFilesFromUSBOnDevice(filter, out files);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFiles", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_SYNTAX
																			};
				ExceptionHelp.GenerateException(this, "GetFiles", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} //end GetFiles

		/// <summary>
		/// Includes . and .. entries in the file list. On WinCE or a virtual controller they are
		/// added when the search did not return them. If an absolute path is given as filter the
		/// entries get the directory of that path.
		/// This method replaces GetFiles(string filter, out DclFileInfo[] files).
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="files"></param>
		public void GetFilesEx(string filter, out DclFileInfo[] files)
		{
			// Like the DclFileInfo[] GetFiles overload, but an absolute filter is used as the
			// search path, the path stored on each entry follows that filter, and WinCE or virtual
			// controllers get "." and ".." entries when the library left them out.
			files = null;
			int hRes = 0;

			try
			{
	            filter = this.RemoveSpace(filter);
				//Trust pathnames given as absolute path
				string path = CreatePath(this._currentDirectory.ToString(),filter);
				// An absolute filter replaces the joined path; this also makes the local-or-native
				// choice depend on the filter instead of the current directory.
				bool isAbsoluteFilter = IsAbsolutePath(filter);
				if(isAbsoluteFilter)
				{
					path = filter;
				}
				RobFileInfo fi = new RobFileInfo();
				// The USB branch at the end still lists the managed current directory with the
				// filter as a pattern.
				if(IsLocalUSB(path)==false)
				{
					if (DclBase.WarmStart)
					{
						ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION
																		  };
						ExceptionHelp.GenerateException(this, "CopyDirectory", ReturnCodeRobAPI.ERR_PATH_ACCESS_VIOLATION, expectedErrors, "CopyDirectory call while warmstarting");
					}
					int itemsAvailable = 0;
					int itemOffset = 0;
                    {
                        IntPtr items;
                        items = new IntPtr();
                        if ((hRes = AdtSearch(_clientId, path, ref items, ref itemsAvailable, ref itemOffset)) >= 0)
                        {
                            // dfList starts empty, so a successful search with no items returns an
                            // empty array.
                            List<DclFileInfo> dfList = new List<DclFileInfo>(itemsAvailable);
                            List<FileEntry> entries = new List<FileEntry>(itemsAvailable);
                            if (itemsAvailable > 0)
                            {
                                FileEntry entry;
                                IntPtr nextItem = items;
                                for (int ix = 0; ix < itemsAvailable; ix++)
                                {
                                    // Items are first gathered into FileEntry values so that the
                                    // platform step below can test for "." before any DclFileInfo
                                    // is built.
                                    fi = (RobFileInfo)Marshal.PtrToStructure(nextItem, fi.GetType());
                                    entry.Name = Marshal.PtrToStringUni(fi.Name);
                                    entry.Type = fi.Type;
                                    entry.Attributes = fi.Attributes;
                                    entries.Add(entry);
                                    nextItem = NextItem(nextItem, itemOffset);
                                }
                                // Contains compares all three fields of the struct, so a listed
                                // "." with other attributes does not count as present. When it is
                                // absent, both "." and ".." are appended.
                                if (System.Environment.OSVersion.Platform == PlatformID.WinCE || DclBase.ControllerType == ControllerType.VirtualIRC5)
                                {
                                    entry.Name = ".";
                                    entry.Type = FileType.Directory;
                                    entry.Attributes = System.IO.FileAttributes.Directory;
                                    if (!entries.Contains(entry))
                                    {
                                        entries.Add(entry);
                                        entry.Name = "..";
                                        entries.Add(entry);
                                    }
                                }
                                // Freed after every name has been copied into the managed entries.
                                AdtFreeArray(items, itemsAvailable);

                                // By default each entry's path is the current directory; only an
                                // absolute filter overrides it.
                                string dirPath = this._currentDirectory.ToString();
                                // filter == path holds when the absolute filter replaced the
                                // joined path. The segment after the last '/' (the '/' included)
                                // then decides which directory the entries belong to.
                                if (filter != string.Empty && filter == path)
                                {
                                    // With no '/', sepPos is clamped to 0, so the whole filter
                                    // becomes lastPart: "HOME:" gives "HOME:/".
                                    int sepPos = Math.Max(path.LastIndexOf('/'), 0);
                                    string lastPart = path.Substring(sepPos, path.Length - sepPos);
                                    if (lastPart.IndexOf('.') >= 0 || lastPart.IndexOf('*') >= 0)
                                    {
                                        dirPath = string.Format("{0}/", path.Substring(0, sepPos));
                                    }
                                    else if (lastPart == "/")
                                    {
                                        // A trailing '/' already names the directory:
                                        // "HOME:/prog/" stays "HOME:/prog/".
                                        dirPath = path;
                                    }
                                    else
                                    {
                                        // A last segment with no pattern characters is taken as a
                                        // directory: "HOME:/prog" gives "HOME:/prog/".
                                        dirPath = string.Format("{0}/", path);
                                    }
                                }
                                for (int ix = 0; ix < entries.Count; ix++)
                                {
                                    dfList.Add(new DclFileInfo(entries[ix].Name, dirPath, entries[ix].Type, entries[ix].Attributes));
                                }
                            }
                            // A failed search skips this line, so files stays null for the error
                            // report below.
                            files = dfList.ToArray();
                        }
                    }
				}
				else
				{
					//It is local USB Dcl do knows nothing about it
					//make it at hand!
					GetFilesFromUSBOnDevice(filter, out files);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFiles", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_SYNTAX
																			};
				ExceptionHelp.GenerateException(this, "GetFiles", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} //end GetFilesEx

		/// <summary>
		/// Gets files. If PathName is PATH_UP then go up one level, in this case filter is ignored.
		/// You can only go back to root, and not up to root+ programStorageName.
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="files"></param>
		public void GetFiles(string filter, out DclFileInfoEx[] files)
		{
			// Detailed listing of the current directory. It follows the same steps as the
			// DclFileInfo[] overload, but adds size and timestamps and has no warm-start guard.
			files = null;
			int hRes = 0;
            filter = this.RemoveSpace(filter);
			// The filter is cleaned and joined before the try block, so an exception from these
			// two calls is not passed to the catch below.
			string path = CreatePath(this._currentDirectory.ToString(),filter);

			try
			{
				RobFileInfoEx fi = new RobFileInfoEx();
				string devicePath = this._currentDirectory.ToString();
				if(IsLocalUSB(devicePath)==false)
				{
                    {
                        int itemsAvailable = 0;
                        int itemOffset = 0;

                        IntPtr items;

                        items = new IntPtr();
                        // AdtSearchWithDetails returns RobFileInfoEx items, laid out with the same
                        // stride scheme as the plain search.
                        if ((hRes = AdtSearchWithDetails(_clientId, path, ref items, ref itemsAvailable, ref itemOffset)) >= 0)
                        {
                            files = new DclFileInfoEx[itemsAvailable];
                            if (itemsAvailable > 0)
                            {
                                IntPtr nextItem = items;
                                for (int ix = 0; ix < itemsAvailable; ix++)
                                {
                                    fi = (RobFileInfoEx)Marshal.PtrToStructure(nextItem, fi.GetType());
                                    string name = Marshal.PtrToStringUni(fi.Name);
                                    files[ix] = new DclFileInfoEx(name, this._currentDirectory.ToString(), fi.Type, fi.Attributes);
                                    // The size is copied as the library reported it.
                                    files[ix].Size = fi.Size;
                                    // Timestamps are built from the native date parts; creation
                                    // time is built without milliseconds, the other two with them.
                                    // Out-of-range parts make the DateTime constructor throw, and
                                    // the catch below handles that.
                                    files[ix].CreationTime = new DateTime((int)fi.CreationTime.Year,
                                                                         (int)fi.CreationTime.Month,
                                                                         (int)fi.CreationTime.Day,
                                                                         (int)fi.CreationTime.Hour,
                                                                         (int)fi.CreationTime.Minute,
                                                                         (int)fi.CreationTime.Second);
                                    files[ix].LastAccessTime = new DateTime((int)fi.LastAccessTime.Year,
                                                                            (int)fi.LastAccessTime.Month,
                                                                            (int)fi.LastAccessTime.Day,
                                                                            (int)fi.LastAccessTime.Hour,
                                                                            (int)fi.LastAccessTime.Minute,
                                                                            (int)fi.LastAccessTime.Second,
                                                                            (int)fi.LastAccessTime.MilliSecond);
                                    files[ix].LastWriteTime = new DateTime((int)fi.LastWriteTime.Year,
                                                                           (int)fi.LastWriteTime.Month,
                                                                           (int)fi.LastWriteTime.Day,
                                                                           (int)fi.LastWriteTime.Hour,
                                                                           (int)fi.LastWriteTime.Minute,
                                                                           (int)fi.LastWriteTime.Second,
                                                                           (int)fi.LastWriteTime.MilliSecond);
                                    nextItem = NextItem(nextItem, itemOffset);
                                }
                                // Detailed arrays need FreeInfoArray, not FreeArray.
                                AdtFreeInfoArray(items, itemsAvailable);
                            }
                        }
                    }
				}
				else
				{
					//It is local USB Dcl do knows nothing about it
					//make it at hand!
					GetFilesFromUSBOnDevice(filter, out files);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFiles", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_SYNTAX
																			};
				ExceptionHelp.GenerateException(this, "GetFiles", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end GetFiles

		/// <summary>
		/// Gets files
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="files"></param>
		public void GetFiles(string filter, out DclFileInfoExCollection files)
		{
			// Builds the same detailed listing into a DclFileInfoExCollection. Here the filter is
			// joined as given, without RemoveSpace.
			files = null;
			int hRes = 0;
			string path = CreatePath(this._currentDirectory.ToString(),filter);

			try
			{
				RobFileInfoEx fi = new RobFileInfoEx();
				string devicePath = this._currentDirectory.ToString();
				if(IsLocalUSB(devicePath)==false)
				{
                    {
                        int itemsAvailable = 0;
                        int itemOffset = 0;
                        IntPtr items;
                        items = new IntPtr();
                        // A successful search creates the collection even when it is empty; a
                        // failed one leaves files null.
                        if ((hRes = AdtSearchWithDetails(_clientId, path, ref items, ref itemsAvailable, ref itemOffset)) >= 0)
                        {
                            files = new DclFileInfoExCollection(itemsAvailable);
                            if (itemsAvailable > 0)
                            {
                                IntPtr nextItem = items;
                                for (int ix = 0; ix < itemsAvailable; ix++)
                                {
                                    fi = (RobFileInfoEx)Marshal.PtrToStructure(nextItem, fi.GetType());
                                    string name = Marshal.PtrToStringUni(fi.Name);
                                    // An entry named exactly "INTERNAL" has its attributes
                                    // replaced with Hidden alone, dropping every other flag,
                                    // including Directory.
                                    if (name == "INTERNAL")
                                    {
                                        fi.Attributes = System.IO.FileAttributes.Hidden;
                                    }
                                    DclFileInfoEx dfi = new DclFileInfoEx(name, this._currentDirectory.ToString(), fi.Type, fi.Attributes);
                                    dfi.Size = fi.Size;
                                    dfi.CreationTime = new DateTime((int)fi.CreationTime.Year,
                                                                     (int)fi.CreationTime.Month,
                                                                     (int)fi.CreationTime.Day,
                                                                     (int)fi.CreationTime.Hour,
                                                                     (int)fi.CreationTime.Minute,
                                                                     (int)fi.CreationTime.Second);
                                    dfi.LastAccessTime = new DateTime((int)fi.LastAccessTime.Year,
                                                                        (int)fi.LastAccessTime.Month,
                                                                        (int)fi.LastAccessTime.Day,
                                                                        (int)fi.LastAccessTime.Hour,
                                                                        (int)fi.LastAccessTime.Minute,
                                                                        (int)fi.LastAccessTime.Second,
                                                                        (int)fi.LastAccessTime.MilliSecond);
                                    dfi.LastWriteTime = new DateTime((int)fi.LastWriteTime.Year,
                                                                       (int)fi.LastWriteTime.Month,
                                                                       (int)fi.LastWriteTime.Day,
                                                                       (int)fi.LastWriteTime.Hour,
                                                                       (int)fi.LastWriteTime.Minute,
                                                                       (int)fi.LastWriteTime.Second,
                                                                       (int)fi.LastWriteTime.MilliSecond);
                                    files.Add(dfi);
                                    nextItem = NextItem(nextItem, itemOffset);
                                }
                                AdtFreeInfoArray(items, itemsAvailable);
                            }
                        }
                    }
				}
				else
				{
					//It is local USB Dcl do knows nothing about it
					//make it at hand!
					GetFilesFromUSBOnDevice(filter, out files);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFiles", ex);
			}

			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_SYNTAX
																			};
				ExceptionHelp.GenerateException(this, "GetFiles", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} //end GetFiles

		/// <summary>
		/// Gets file info of a file with extended file info. The Path must be set in fileInfo.
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <param name="fileInfoEx"></param>
		public void GetFileInfo(DclFileInfo fileInfo, out DclFileInfoEx fileInfoEx)
		{
			// Reads extended information for one file. Controller paths use a single native
			// lookup; "/USB" paths are read through System.IO. If a local file is not found,
			// fileInfoEx stays null without an error.
			int hRes = 0;
			fileInfoEx = null;
			try
			{

				RobFileInfoEx fi = new RobFileInfoEx();

				if(IsLocalUSB(fileInfo.Path)==false)
				{
					int itemOffset = 0;
                    {
                        IntPtr fileInfoPointer;
                        fileInfoPointer = new IntPtr();
                        // Path and Name are joined without a separator, so Path must already end
                        // with '/', as in "HOME:/prog/" + "a.mod". itemOffset receives the size
                        // output and is not read.
                        if ((hRes = AdtGetFileInfo(_clientId, fileInfo.Path + fileInfo.Name, ref fileInfoPointer, ref itemOffset)) >= 0)
                        {
                            // The structure is copied out before the native memory is freed at the
                            // end of this block.
                            fi = (RobFileInfoEx)Marshal.PtrToStructure(fileInfoPointer, fi.GetType());
                            string name = Marshal.PtrToStringUni(fi.Name);
                            fileInfoEx = new DclFileInfoEx(name, fileInfo.Path, fi.Type, fi.Attributes);
                            fileInfoEx.LastAccessTime = new DateTime((int)fi.LastAccessTime.Year,
                                                                        (int)fi.LastAccessTime.Month,
                                                                        (int)fi.LastAccessTime.Day,
                                                                        (int)fi.LastAccessTime.Hour,
                                                                        (int)fi.LastAccessTime.Minute,
                                                                        (int)fi.LastAccessTime.Second,
                                                                        (int)fi.LastAccessTime.MilliSecond);
                            fileInfoEx.LastWriteTime = new DateTime((int)fi.LastWriteTime.Year,
                                                                       (int)fi.LastWriteTime.Month,
                                                                       (int)fi.LastWriteTime.Day,
                                                                       (int)fi.LastWriteTime.Hour,
                                                                       (int)fi.LastWriteTime.Minute,
                                                                       (int)fi.LastWriteTime.Second,
                                                                       (int)fi.LastWriteTime.MilliSecond);
                            fileInfoEx.CreationTime = new DateTime((int)fi.CreationTime.Year,
                                                                     (int)fi.CreationTime.Month,
                                                                     (int)fi.CreationTime.Day,
                                                                     (int)fi.CreationTime.Hour,
                                                                     (int)fi.CreationTime.Minute,
                                                                     (int)fi.CreationTime.Second,
                                                                     (int)fi.CreationTime.MilliSecond);
                            fileInfoEx.Size = fi.Size;
                            // Freed only on the success path; a failed lookup allocated nothing.
                            AdtFreeInfoStructure(fileInfoPointer);
                        }
                    }
				}
				else
				{
					// Local lookups use the file name as a GetFiles pattern and take the first
					// match.
					string path = fileInfo.Path;
					System.IO.DirectoryInfo di = new DirectoryInfo(path);
					if(di.Exists)
					{
						System.IO.FileInfo[] fsInfoArray = di.GetFiles(fileInfo.Name);
						if(fsInfoArray.Length > 0)
						{
							FileType fType = FileType.File;
							if(IsDirectory(fsInfoArray[0].Attributes))
							{
								fType = FileType.Directory;
							}
							fileInfoEx = new DclFileInfoEx(fileInfo.Name,fileInfo.Path,fType,fsInfoArray[0].Attributes);
							fileInfoEx.Size = fsInfoArray[0].Length;
							fileInfoEx.CreationTime = fsInfoArray[0].CreationTime;
							fileInfoEx.LastAccessTime = fsInfoArray[0].LastAccessTime;
							fileInfoEx.LastWriteTime = fsInfoArray[0].LastWriteTime;
						}
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFileInfo", ex);
			}

			// Only the native branch sets hRes, so local lookups never reach this error report.
			if ( hRes < 0 )
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.PATH_NOT_FOUND,
																			ReturnCodeRobAPI.FILE_NOT_FOUND,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			ReturnCodeRobAPI.ERR_NO_SUCH_DEVICE,
																			ReturnCodeRobAPI.ERR_SYNTAX
																			};
				ExceptionHelp.GenerateException(this, "GetFileInfo", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
			}
		} // end GetFileInfo

		/// <summary>
		/// Gets the current directory for programs, paths etc. Same as PathName in FileInfos.
		/// </summary>
		public string CurrentDirectory
		{
			get
			{
				// Returns the builder's text, which normally ends in '/'; MoveUp can leave it
				// without one.
				string currentDir=null;
				try
				{
					currentDir = this._currentDirectory.ToString();
				}
				catch(Exception ex)
				{
					ExceptionHelp.GenerateException(this, "Get CurrentDirectory", ex);
				}
				return currentDir;
			}
			set
			{
				// The builder is reused, not replaced, so references to it elsewhere in the class
				// see the new value.
				try
				{
					_currentDirectory.Remove(0, _currentDirectory.Length);
					_currentDirectory.Append(value);
					// An empty or null value falls back to the device root from DeviceRoot, which
					// is fetched from the controller each time.
					if (_currentDirectory.ToString() == string.Empty)
					{
						_currentDirectory.Append(DeviceRoot());
					}
					// A trailing '/' is always added when missing, so setting "HOME:" gives
					// "HOME:/", and CreatePath and MoveDown can append names directly.
					if (!_currentDirectory.ToString().EndsWith("/"))
					{
						_currentDirectory.Append('/');
					}
				}
				catch(Exception ex)
				{
					ExceptionHelp.GenerateException(this, "Set CurrentDirectory", ex);
				}
			}
		}
		
		/// <summary>
		/// Gets the local directory.
		/// </summary>
		public string LocalDirectory
		{
			// Returns the local base directory used by GetFile.
			get
			{
				string localDir=null;
				try
				{
					localDir = _localDirectory.ToString();
				}
				catch(Exception ex)
				{
					ExceptionHelp.GenerateException(this, "Get LocalDirectory", ex);
				}
				return localDir;
			}
			set
			{
				try
				{
					// Setting appends '/' when missing; the constructor's desktop value ends in
					// '\' and does not go through this setter.
					_localDirectory.Remove(0, _localDirectory.Length);
					_localDirectory.Append(value);

					if (!_localDirectory.ToString().EndsWith(@"/"))
					{
						_localDirectory.Append('/');
					}
				}
				catch(Exception ex)
				{
					ExceptionHelp.GenerateException(this, "Set LocalDirectory", ex);
				}
			}
		}	

		/// <summary>
		/// Gets the system storage device in the current station.
		/// </summary>
		public string SystemStorageDevice
		{
			get
			{
                // Reduces the SYSTEM path to its storage device, returning an empty string when
                // SYSTEM is empty, the device cannot be determined, or it does not exist.
                string systemStorageDevice = string.Empty;
				try
				{
					string systemStore=GetEnvironmentVariable("SYSTEM");
					if (systemStore != string.Empty)
					{
						// Splits on both separators, so "HOME:\sys" and "HOME:/sys" both give
						// "HOME:".
						string[] split = systemStore.Split('\\','/');
						for(int ix = 0 ; ix < split.Length ; ix++)
						{
							// Empty parts come from leading or doubled separators and are skipped.
							if (split[ix] != string.Empty)
							{
								// A part ending in ':' is a device and is returned as it is:
								// "HOME:/system" gives "HOME:".
								if (split[ix].EndsWith(":"))
								{
									systemStorageDevice = split[ix];
									break;
								}
								else
								{
									// Otherwise the first part is treated as a root folder and
									// wrapped in slashes: "/disk/system" gives "/disk/".
									systemStorageDevice = "/" + split[ix] + "/";
									break;
								}
							}
						}
						// The candidate is kept only if DirectoryExists confirms it; a
						// GeneralException raised there is rethrown below.
						if(systemStorageDevice != string.Empty && !DirectoryExists(systemStorageDevice))
						{
							systemStorageDevice = string.Empty;
						}
					}
				}
                catch (DRAVEVIO.Robotics.GeneralException ex)
                {
                    ExceptionHelp.ReThrowException(this, "SystemStorageDevice", ex);
                }
				catch(Exception ex)
				{
					ExceptionHelp.GenerateException(this, "SystemStorageDevice", ex);
				}
				return systemStorageDevice;
			}
		}	

		/// <summary>
		/// Move up a directory. NOTE: It returns the new directory only.
		/// </summary>
		public string MoveUp()
		{
			// Moves the current directory up one level by rebuilding it as device, '/' and all
			// segments but the last, and returns the new directory. It writes _currentDirectory
			// directly, so the setter's trailing-'/' rule does not apply.
			string path = string.Empty;
			string root = string.Empty;
			try
			{   
				string device = string.Empty;
				string currentDir = _currentDirectory.ToString();
				// A device prefix ends at the first ":/". "HOME:/a/b/" gives device "HOME:" and
				// remainder "/a/b/"; a path such as "/TEMP/a/" has no device.
				int ix =currentDir.IndexOf(":/");
				if(ix > 0)
				{
					device = currentDir.Substring(0,ix+1);
					currentDir = currentDir.Substring(ix+1);
				}
				currentDir = currentDir.Trim('/');
				// After trimming slashes, "HOME:/a/b/" splits into "a" and "b".
				string[] words = currentDir.Split('/');
				
				// With two or more segments the last one is dropped: "HOME:/a/b/" becomes
				// "HOME:/a/", and "/TEMP/a/" becomes "/TEMP/".
				if(words.Length > 1)
				{
					// The builder is replaced with a new instance, not cleared.
					_currentDirectory = new System.Text.StringBuilder(device);
					_currentDirectory.Append("/");
					for(int i=0;i<words.Length-1;i++)
					{
						if(words[i] != String.Empty)
						{_currentDirectory.Append(String.Format("{0}/", words[i]));
						}
					}
					path = _currentDirectory.ToString();
				}
				else
				{
					// With one segment ("HOME:/a/"), the current directory becomes just the device
					// text "HOME:", with no slash.
					if(words[0] != root && words[0] != String.Empty)
					{
						_currentDirectory = new System.Text.StringBuilder(device);
						path = _currentDirectory.ToString();
					}
					else
					{
						// At the device root ("HOME:/"), the only segment is empty, so nothing
						// changes and an empty string is returned.
						path = String.Empty;
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "MoveUp", ex);
			}
			return path;
		}	
		
		
		/// <summary>
		/// Method for moving down one directory.
		/// </summary>
		/// <param name="directory">New directory.</param>
		public void MoveDown(string directory)
		{
			// Appends a subdirectory to the current directory, trimming trailing '/' or '\' from
			// it and adding one '/': "HOME:/a/" and "b\" give "HOME:/a/b/". No existence check is
			// made.
			try
			{   
				directory = directory.TrimEnd('/','\\');
				_currentDirectory.Append(directory);
				_currentDirectory.Append("/");
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "MoveDown", ex);
			}
		}

		/// <summary>
		/// Joins a directory and a name with exactly one '/' added when the directory lacks it:
		/// "HOME:/prog" and "a.mod" give "HOME:/prog/a.mod". An empty name leaves the directory
		/// with its trailing '/'.
		/// </summary>
		private string CreatePath(string directory, string name)
		{
			string fullPath = string.Empty;
			try
			{
				System.Text.StringBuilder path = new System.Text.StringBuilder(directory);
				if (!path.ToString().EndsWith(@"/"))
				{
					path.Append("/");
				}

				path.Append(name);

				fullPath = path.ToString();
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "CreatePath", ex);
			}
			return fullPath;
		}

		/// <summary>
		/// Calculates the next item position.
		/// </summary>
		/// <param name="src"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		IntPtr NextItem(IntPtr src, int offset)
		{
			// Advances a native pointer by the stride the search reported, using 64-bit arithmetic
			// so the sum is the same on 32- and 64-bit processes. A pointer at 1000 with offset 48
			// gives 1048.
			long src64 = src.ToInt64();
			src64 += offset;
			return new IntPtr(src64);
		}

        #endregion // Public methods

        #region EnvironmentVariables

		/// <summary>
		/// Wraps the name as "(NAME$)", for example "(HOME$)", and lets the controller expand it
		/// through ConvertFilePath. The expansion uses _clientId, so it needs a connected instance.
		/// </summary>
		public string GetEnvironmentVariable(string variable)
		{
			string name = string.Format("({0}$)",variable);
            return ConvertFilePath(name);
		}

        public string ConvertFilePath(string path)
        {
            // Asks the library to expand environment-variable tokens in a path. If the library
            // succeeds but returns no string, the result is empty.
            string convertedPath = string.Empty;
            int hRes = 0;
            try
            {
                IntPtr retVal;
                // The out pointer is assigned by the native call; it is read and freed only on
                // success and when it is non-null.
                if ((hRes = AdtHandleEnvironmentVariable(_clientId, path, out retVal)) >= 0)
                {
                    if (retVal != IntPtr.Zero)
                    {
                        convertedPath = Marshal.PtrToStringUni(retVal);
                        AdtFreeString(retVal);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ConvertFilePath", ex);
            }

            // A negative code is raised with NO_DATA listed as expected.
            if (hRes < 0)
            {
                ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{
					                                                          ReturnCodeRobAPI.NO_DATA
				                                                          };
                ExceptionHelp.GenerateException(this, "ConvertFilePath", (ReturnCodeRobAPI)hRes, expectedErrors, GetLastError(_clientId,hRes));
            }

            return convertedPath;
        }

        /// <summary>
        /// Caches of the expanded HOME, INTERNAL, SYSTEM and RELEASE values. They are static, so
        /// they are shared by every FileSystem instance and filled on the first conversion. Nothing
        /// in this class resets them.
        /// </summary>
        private static string _env_home = null;
        private static string _env_internal = null;
        private static string _env_system = null;
        private static string _env_release = null;

        /// <summary>
        /// Reverses ConvertFilePath for one name. It replaces the first matching expanded prefix
        /// with its "(NAME$)" token and returns any other name unchanged, apart from the removal of
        /// "ctrl:".
        /// </summary>
        public string ConvertFilePath2EnvironmentVariables(string filename)
        {
            try
            {
                // "/USB" names keep their text; every other name loses its "ctrl:" prefix before
                // the prefixes are compared.
                if (!IsLocalUSB(filename))
                {
                    filename = TrimCtrlPath(filename);
                }

                // Each variable is fetched only while its cache is still null, so the controller
                // is queried at most once per variable per process unless a lookup throws.
                if (_env_home == null)
                {
                    _env_home = GetEnvironmentVariable("HOME");
                }
                if (_env_internal == null)
                {
                    _env_internal = GetEnvironmentVariable("INTERNAL");
                }
                if (_env_system == null)
                {
                    _env_system = GetEnvironmentVariable("SYSTEM");
                }
                if (_env_release == null)
                {
                    _env_release = GetEnvironmentVariable("RELEASE");
                }

                // Order, from the most inner directory to the outer directory:
                // HOME$, INTERNAL$, SYSTEM$, RELEASE$
                //
                // Example: If filename = "HOME/P5_Temp/Example.prg" and the HOME path
                // is "ctrl:/TEMP/", the file name will become "(HOME$)/P5_Temp/Example.prg".
                //
                if (filename.StartsWith(_env_home))
                {
                    // Only the first matching prefix is replaced, and the comparisons are
                    // case-sensitive.
                    filename = filename.Remove(0, _env_home.Length);
                    filename = @"(HOME$)" + filename;
                }
                else if (filename.StartsWith(_env_internal))
                {
                    filename = filename.Remove(0, _env_internal.Length);
                    filename = @"(INTERNAL$)" + filename;
                }
                else if (filename.StartsWith(_env_system))
                {
                    filename = filename.Remove(0, _env_system.Length);
                    filename = @"(SYSTEM$)" + filename;
                }
                else if (filename.StartsWith(_env_release))
                {
                    filename = filename.Remove(0, _env_release.Length);
                    filename = @"(RELEASE$)" + filename;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ConvertFilePath2EnvironmentVariables", ex);
            }
            return filename;
        }

        #endregion
        
        /// <summary>
        /// Returns the client's last native error text, or "RobAPI return code: N" when none can be
        /// read; for example -5 gives "RobAPI return code: -5". hRes only feeds that fallback text.
        /// </summary>
        internal static string GetLastError(int client, int hRes)
		{
			string fallback = string.Format("RobAPI return code: {0}", hRes.ToString());
			try
			{
                {
                    IntPtr errorBuffer = new IntPtr(0);
                    // The native text replaces the fallback only when the query succeeds, and its
                    // buffer is freed after copying.
                    if (GetLastErrorInfo(client, ref errorBuffer) >= 0)
                    {
                        fallback = Marshal.PtrToStringUni(errorBuffer);
                        AdtFreeString(errorBuffer);
                    }
                }
			}
			catch (Exception)
			{
			}
			// Exceptions while fetching the text are swallowed, so building an error message never
			// raises a new exception.
			return fallback;
		}
        /// <summary>
        /// Same as GetLastError, but it queries the client-independent error text used when the
        /// connect failed.
        /// </summary>
        internal static string GetLastErrorGeneral(int hRes)
        {
            string fallback = string.Format("RobAPI return code: {0}", hRes.ToString());
            try
            {
                {
                    IntPtr errorBuffer = new IntPtr(0);
                    if (GetLastErrorInfoGeneral(ref errorBuffer) >= 0)
                    {
                        fallback = Marshal.PtrToStringUni(errorBuffer);
                        AdtFreeString(errorBuffer);
                    }
                }
            }
            catch (Exception)
            {
            }
            return fallback;
        }

		/// <summary>
		/// Holds one search item in GetFilesEx. As a value type, List.Contains compares Name, Type
		/// and Attributes together.
		/// </summary>
		private struct FileEntry
		{
            public string Name;
			public FileType Type;
			public System.IO.FileAttributes Attributes;
        }

		#region IDisposable Members

        /// <summary>
        /// The explicit IDisposable.Dispose forwards to the base class Dispose().
        /// </summary>
        void IDisposable.Dispose()
        {
			base.Dispose();
        }

		#endregion
    }
}
