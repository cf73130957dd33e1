/// <summary>
/// Adapts a UdevInputWatcher into Rewired's input-source interface. The constructor creates the
/// watcher, subscribes to its change notification and takes the first joystick list. Update pumps
/// the watcher's events, and each change notification replaces the list and raises
/// DeviceChangedEvent. UpdateDevices and UpdateFinished forward to every device in the current
/// list.
/// </summary>
internal class InputSourceManager : System.IDisposable, Rewired.Interfaces.IInputSource
{
	private UdevInputWatcher watcher;

	private System.Collections.Generic.List<IInputDevice> devices;

	private bool disposed;

	[Rewired.CustomObfuscation(rename = false)]
	public event System.Action DeviceChangedEvent;

	public InputSourceManager(Rewired.Config.UpdateLoopSetting updateLoopSetting, bool isJoystickSource, bool fetchJoystickValues, bool registerNewArrivals, bool nameJoysticksBySlot)
	{
		try
		{
			watcher = new UdevInputWatcher();
		}
		catch (System.Exception)
		{
			Dispose();
			// If the watcher cannot be created, watcher stays null, so Dispose only sets the flag
			// and suppresses the finalizer before the exception propagates.
			throw;
		}
		watcher.DevicesChanged += OnDevicesChanged;
		RefreshDevices();
	}

	[Rewired.CustomObfuscation(rename = false)]
	public void Update()
	{
		watcher.DispatchEvents();
	}

	[Rewired.CustomObfuscation(rename = false)]
	public void UpdateDevices(Rewired.UpdateLoopType updateLoop)
	{
		for (int i = 0; i < devices.Count; i++)
		{
			devices[i].Update(updateLoop);
		}
	}

	[Rewired.CustomObfuscation(rename = false)]
	public void UpdateFinished()
	{
		for (int i = 0; i < devices.Count; i++)
		{
			IInputDevice device = devices[i];
			if (device != null)
			{
				device.UpdateFinished();
			}
		}
	}

	[Rewired.CustomObfuscation(rename = false)]
	public System.Collections.Generic.IList<T> GetJoysticks<T>() where T : class
	{
		// Returns the live list rather than a copy, and RefreshDevices later replaces that list;
		// if the list is not an IList<T>, the as cast yields null.
		return devices as System.Collections.Generic.IList<T>;
	}

	private void RefreshDevices()
	{
		devices = watcher.GetJoysticks();
	}

	private void OnDevicesChanged()
	{
		RefreshDevices();
		if (this.DeviceChangedEvent != null)
		{
			this.DeviceChangedEvent();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}

	~InputSourceManager()
	{
		Dispose(false);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!disposed)
		{
			// This is skipped on the finalizer path, where the watcher may already have been
			// finalized.
			if (disposing && watcher != null)
			{
				watcher.Dispose();
			}
			disposed = true;
		}
	}
}
