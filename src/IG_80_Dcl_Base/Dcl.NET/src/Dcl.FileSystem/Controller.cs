using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DRAVEVIO.Robotics.Dcl
{
	/// <summary>
	/// Kind of a storage device of the robot controller.
	/// </summary>
	public enum StorageDeviceType
	{
		Other,
		RobotPatch
	}

	/// <summary>
	/// Container object for information about a storage device of the robot controller.
	/// </summary>
	public class StorageDeviceInfo
	{
		#region Private members
		private string _name;
		private StorageDeviceType _type;
		private bool _show;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Name of the device, such as "HOME:".</param>
		/// <param name="type">Kind of the device.</param>
		/// <param name="show">True if the device is shown to the user.</param>
		public StorageDeviceInfo(string name, StorageDeviceType type, bool show)
		{
			_name = name;
			_type = type;
			_show = show;
		}

		/// <summary>
		/// Readonly property for the name of the device.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Readonly property for the kind of the device.
		/// </summary>
		public StorageDeviceType Type
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Readonly property, true if the device is shown to the user.
		/// </summary>
		public bool Show
		{
			get
			{
				return _show;
			}
		}
	}

	/// <summary>
	/// Class Controller provides information about the Robot Controller.
	/// </summary>
	public class Controller : DclBase, IDisposable
	{
		/// <summary>
		/// Constructor of Controller class, connects to the controller that DclBase.ControllerUrl names.
		/// </summary>
		public Controller()
		{
			int hRes = 0;
			try
			{
				if ((hRes = AdtConnect(DclBase.ControllerUrl, DclBase.ClientID, ref _clientId)) >= 0)
				{
					_bConnected = true;
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Controller", ex);
			}

			if (hRes < 0)
			{
				ExceptionHelp.GenerateException(this, "Controller", (ReturnCodeRobAPI)hRes, null, FileSystem.GetLastErrorGeneral(hRes));
			}
		}

		/// <summary>
		/// Disposes class Controller
		/// </summary>
		/// <param name="disposing">If true all resources are disposed.</param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (_bConnected)
				{
					_bConnected = false;
					AdtDisconnect(_clientId);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.HandleException(this, "Dispose", ex);
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Private members
		private int _clientId = -1;
		private bool _bConnected;

		[StructLayout(LayoutKind.Sequential)]
		private struct RobStorageDeviceInfo
		{
			public IntPtr Name;
			public StorageDeviceType Type;
			public int Show;
		}

		[DllImport("AdaptFileSystem.dll", EntryPoint="Connect", CharSet=CharSet.Unicode)]
		static extern int AdtConnect(string Url, uint clientID, ref int client);

		[DllImport("AdaptFileSystem.dll", EntryPoint="Disconnect")]
		static extern void AdtDisconnect(int client);

		[DllImport("AdaptFileSystem.dll", EntryPoint="GetStorageDevices")]
		static extern int AdtGetStorageDevices(int client, ref IntPtr result, ref int noOfItems, ref int size);

		[DllImport("AdaptFileSystem.dll", EntryPoint="FreeArray")]
		static extern void AdtFreeArray(IntPtr data, int nItems);
		#endregion

		#region Public methods

		/// <summary>
		/// Gets the storage devices that are shown.
		/// </summary>
		/// <returns>The storage devices.</returns>
		public List<StorageDeviceInfo> GetStorageDevices()
		{
			return GetStorageDevices(false);
		}

		/// <summary>
		/// Gets the storage devices.
		/// </summary>
		/// <param name="includeHidden">If true the hidden devices are included.</param>
		/// <returns>The storage devices.</returns>
		public List<StorageDeviceInfo> GetStorageDevices(bool includeHidden)
		{
			List<StorageDeviceInfo> devices = new List<StorageDeviceInfo>();
			int hRes = 0;
			try
			{
				IntPtr items = IntPtr.Zero;
				int itemsAvailable = 0;
				int itemOffset = 0;
				if ((hRes = AdtGetStorageDevices(_clientId, ref items, ref itemsAvailable, ref itemOffset)) >= 0)
				{
					for (int ix = 0; ix < itemsAvailable; ix++)
					{
						RobStorageDeviceInfo device = Marshal.PtrToStructure<RobStorageDeviceInfo>(IntPtr.Add(items, ix * itemOffset));
						if (includeHidden || device.Show != 0)
						{
							devices.Add(new StorageDeviceInfo(Marshal.PtrToStringUni(device.Name), device.Type, device.Show != 0));
						}
					}
					if (itemsAvailable > 0)
					{
						AdtFreeArray(items, itemsAvailable);
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetStorageDevices", ex);
			}

			if (hRes < 0)
			{
				ReturnCodeRobAPI[] expectedErrors = new ReturnCodeRobAPI[]{ReturnCodeRobAPI.NO_DATA,
																			ReturnCodeRobAPI.TARGET_NOT_AVAILABLE,
																			};
				ExceptionHelp.GenerateException(this, "GetStorageDevices", (ReturnCodeRobAPI)hRes, expectedErrors, FileSystem.GetLastError(_clientId, hRes));
			}
			return devices;
		}

		#endregion
	}
}
