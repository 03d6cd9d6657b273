// Stand-in for the host program's plug-in API; the host itself is not part of this project.
using System;
using System.Collections.Generic;

namespace Sdp
{
	public interface IToolPlugin
	{
		string Name { get; }
		void Launch();
	}

	public class DeviceEvents
	{
		public event EventHandler DeviceListChanged;

		public void RaiseDeviceListChanged() => DeviceListChanged?.Invoke(this, EventArgs.Empty);
	}

	public class EventsManager
	{
		public DeviceEvents DeviceEvents { get; } = new DeviceEvents();
	}

	public static class SdpApp
	{
		public static EventsManager EventsManager { get; } = new EventsManager();
	}

	public class MainWindow : Gtk.Window
	{
		static MainWindow s_window;

		public MainWindow(string title) : base(title)
		{
			s_window = this;
		}

		public static MainWindow Window() => s_window;
	}

	public enum DeviceConnectionState { SETTING_UP, READY }

	public class DeviceAttributes
	{
		internal string m_productModel;

		public string GetProductModel() => m_productModel;
	}

	public class Device
	{
		DeviceAttributes m_attributes;
		DeviceConnectionState m_state;

		public Device(string productModel, DeviceConnectionState state)
		{
			m_attributes = new DeviceAttributes { m_productModel = productModel };
			m_state = state;
		}

		public DeviceAttributes GetDeviceAttributes() => m_attributes;
		public DeviceConnectionState GetDeviceState() => m_state;
	}

	public class DeviceList : List<Device>
	{
	}

	public class DeviceManager
	{
		static DeviceManager s_manager = new DeviceManager();
		DeviceList m_devices = new DeviceList();

		public static DeviceManager Get() => s_manager;
		public DeviceList GetDevices() => m_devices;
	}
}
