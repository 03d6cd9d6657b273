/*
 * Shows a modal dialog listing each device the profiler's device manager reports, with its model
 * name and whether it is ready, plus a status line summing up the list. Launch builds the widgets,
 * subscribes to device-list changes, runs the dialog until it closes, then unsubscribes and
 * destroys it. InvalidateDevices rebuilds the whole table on each change, using the view and label
 * fields that Launch creates.
 */
using System;
using Sdp;
using Gtk;
using Gdk;
using System.Diagnostics;
using Device = Sdp.Device;

namespace ATUK
{
	public class ATUK : IToolPlugin
	{
		TreeView m_treeView;
		TreeStore m_treeStore;
		Label m_statusLabel;

		public void Launch()
		{			
			SdpApp.EventsManager.DeviceEvents.DeviceListChanged += deviceEvents_DeviceListChanged;

			Dialog dialog = new Dialog();
			dialog.Icon = Pixbuf.LoadFromResource ("ATUK.Resources.SnapdragonIcon.png");
			dialog.Title = "App Tune-up Kit ";
			dialog.WindowPosition = WindowPosition.CenterOnParent;
			dialog.TransientFor = MainWindow.Window();
			dialog.Resize(400,300);

			dialog.AddButton("OK", ResponseType.Ok);

			Gtk.Button linkButton = new Gtk.Button ("Get it now!");
			var color = new Gdk.Color (159, 204, 59);
			linkButton.ModifyBg (StateType.Normal, color);             
			linkButton.ModifyBg (StateType.Prelight, color);                 
			linkButton.ModifyBg (StateType.Selected, color);
			linkButton.ModifyBg (StateType.Active, color);          

			//put the link in the tooltip
			string linkLocation = "https://play.google.com/store/apps/details?id=com.ixroria.tuneupkit&hl=en";

			linkButton.TooltipText = linkLocation;
			linkButton.Show ();
			// The click handler opens whatever the tooltip holds, so changing the tooltip text
			// changes what the button launches.
			linkButton.Clicked += (o, e) => {
				Process.Start(linkButton.TooltipText);
			};

			HBox hbox = new HBox ();
			hbox.Show();

			hbox.PackEnd(linkButton, false, false, 3);
			Label IntroText = new Label ("This tool enables FPS measurements in App Tune-up Kit ");
			IntroText.Show();
			hbox.PackStart (IntroText, true, true, 3);

			dialog.VBox.PackStart(hbox, false, false, 3);

			m_treeView = new TreeView();
			m_treeView.Name = "TreeView";

			m_treeView.EnableSearch = false;

			// Column 0 is plain text, while column 1 is read as Pango markup so the coloured span
			// in the status string renders.
			m_treeView.AppendColumn ("Device Name", new Gtk.CellRendererText () { Width = 200 }, "text", 0);
			m_treeView.AppendColumn ("App Tune-up Kit Ready", new CellRendererText (), "markup", 1);

			ScrolledWindow scrollWindow = new ScrolledWindow();
			scrollWindow.AddWithViewport(m_treeView);
			scrollWindow.ShowAll();

			dialog.VBox.PackStart(scrollWindow, true, true, 3);

			m_statusLabel = new Label("");
			m_statusLabel.Show();
			dialog.VBox.PackEnd(m_statusLabel, false, false, 3);

			// Fills the table once before the modal loop starts, since no change event may arrive
			// while the dialog is open.
			InvalidateDevices();

			dialog.Run();

			// Unsubscribing after Run returns means refreshes happen only while the dialog is
			// shown.
			Sdp.SdpApp.EventsManager.DeviceEvents.DeviceListChanged -= deviceEvents_DeviceListChanged;

			dialog.Destroy();
		}

	    public string Name 
	    {
	        get { return "App Tune-up Kit";}
	    }

		void deviceEvents_DeviceListChanged(object sender, EventArgs args)
		{
			InvalidateDevices ();
		}

		void InvalidateDevices()
		{
			DeviceList deviceList = DeviceManager.Get ().GetDevices ();

			// A new store is built on every refresh, with two string columns matching renderer
			// indices 0 and 1.
			m_treeStore = new TreeStore (typeof(string), typeof(string)); 

			if (deviceList.Count == 0) {
				m_statusLabel.Text = "No devices have been found by Snapdragon Profiler!";
			} else {
				bool oneReady = false; 
				foreach (Device device in deviceList)
				{
					string fullName = device.GetDeviceAttributes ().GetProductModel ();

					String readyString = null;
					DeviceConnectionState state = device.GetDeviceState();
					// Only READY counts as ready, and any other state is shown in red.
					if (state == DeviceConnectionState.READY) {
						readyString = "<span foreground=\"green\">Ready</span>";
						oneReady = true; 
					} else {
						readyString = "<span foreground=\"red\">Not Ready</span>";
					}
					m_treeStore.AppendValues (fullName, readyString);
				}
				// A single ready device is enough for the success message: with three devices and
				// one READY, this branch runs.
				if(oneReady){
					m_statusLabel.Text = "One or more devices are ready to use FPS in App Tune-up Kit.\nYou can now disconnect the device.";
				}else{
					m_statusLabel.Text = "Devices are still being setup by Snapdragon Profiler please wait...";
				}
			}

			// Swapping in the new model drops the old rows, so with no devices the view ends up
			// empty.
			m_treeView.Model = m_treeStore;
		}

		public ATUK ()
		{
		}
	}
}
