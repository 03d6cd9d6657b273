// Example host: does the host program's part, creating the plug-in and setting it going.
using System;
using System.Threading;
using Gtk;
using Sdp;

class Host
{
	/// <summary>
	/// Rebuilds the shared device list from strings. Every ":ready" in an entry is removed, and an
	/// entry that had one becomes READY while any other becomes SETTING_UP. For example, "A:ready"
	/// gives model "A" as READY, and "B" gives "B" as SETTING_UP.
	/// </summary>
	static void SetDevices(string[] devices)
	{
		DeviceManager.Get().GetDevices().Clear();
		foreach (string device in devices) {
			string model = device.Replace(":ready", "");
			DeviceManager.Get().GetDevices().Add(new Device(model, model == device ? DeviceConnectionState.SETTING_UP : DeviceConnectionState.READY));
		}
	}

	static void Main(string[] args)
	{
		Application.Init();
		GLib.ExceptionManager.UnhandledException += e => Console.Error.WriteLine(e.ExceptionObject);
		SetDevices(args);
		var window = new MainWindow("Host");
		// A new ATUK instance is made just to read the button label, and another one on each
		// click.
		var button = new Button(new ATUK.ATUK().Name);
		button.Clicked += (o, e) => new ATUK.ATUK().Launch();
		window.Add(button);
		window.DeleteEvent += (o, e) => Application.Quit();
		window.ShowAll();
		// Each line read from standard input is a comma-separated device list, and empty entries
		// are dropped, so a blank line clears the list. As a background thread it does not keep
		// the process alive after Application.Quit.
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				string[] devices = line.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				// Application.Invoke moves the list change and the event onto the GTK main thread,
				// where the plug-in's widgets live.
				Application.Invoke((o, e) => {
					SetDevices(devices);
					SdpApp.EventsManager.DeviceEvents.RaiseDeviceListChanged();
				});
			}
		}) { IsBackground = true }.Start();
		Application.Run();
	}
}
