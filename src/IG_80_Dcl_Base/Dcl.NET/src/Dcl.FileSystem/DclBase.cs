using System;

namespace DRAVEVIO.Robotics.Dcl
{
	/// <summary>
	/// Kind of the robot controller.
	/// </summary>
	public enum ControllerType
	{
		IRC5,
		VirtualIRC5
	}

	/// <summary>
	/// Base of the Dcl classes: the settings of the connection to the robot controller and disposing.
	/// </summary>
	public class DclBase
	{
		#region Private members
		private static string _controllerUrl;
		private static uint _clientID;
		private static ControllerType _controllerType;
		private static bool _warmStart;
		private bool _isDisposed;
		#endregion

		#region Public properties

		/// <summary>
		/// Address of the robot controller to connect to.
		/// </summary>
		public static string ControllerUrl
		{
			get
			{
				return _controllerUrl;
			}
			set
			{
				_controllerUrl = value;
			}
		}

		/// <summary>
		/// Identity of this client at the robot controller.
		/// </summary>
		public static uint ClientID
		{
			get
			{
				return _clientID;
			}
			set
			{
				_clientID = value;
			}
		}

		/// <summary>
		/// Kind of the robot controller.
		/// </summary>
		public static ControllerType ControllerType
		{
			get
			{
				return _controllerType;
			}
			set
			{
				_controllerType = value;
			}
		}

		/// <summary>
		/// True while the robot controller warm starts; file work is refused then.
		/// </summary>
		public static bool WarmStart
		{
			get
			{
				return _warmStart;
			}
			set
			{
				_warmStart = value;
			}
		}

		/// <summary>
		/// True when the object is disposed.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return _isDisposed;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Disposes the object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing">If true all resources are disposed.</param>
		protected virtual void Dispose(bool disposing)
		{
			_isDisposed = true;
		}

		#endregion
	}
}
