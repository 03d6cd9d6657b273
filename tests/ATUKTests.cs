/*
 * Tests drive the ATUK plug-in through the stubbed host API. The static constructor initializes
 * GTK and creates the MainWindow that the dialog is expected to be transient for. SetDevices fills
 * the shared device list, and Launch queues the checks as a one-shot idle callback before calling
 * the plug-in's Launch, then rethrows anything they recorded. All and Shown read the dialog's
 * widgets back as text for the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gtk;
using Sdp;
using Xunit;
using static Sdp.DeviceConnectionState;

public class ATUKTests
{
	static ATUKTests()
	{
		Application.Init();
		new MainWindow("Host");
	}

	static void SetDevices(params DeviceConnectionState[] states)
	{
		// Models are named by position ("Model 0", "Model 1", and so on), and passing no states
		// leaves the list empty.
		DeviceManager.Get().GetDevices().Clear();
		DeviceManager.Get().GetDevices().AddRange(states.Select((state, i) => new Device("Model " + i, state)));
	}

	// Launches the plug-in as a host does, checks the dialog and presses OK.
	static void Launch(Action<Dialog> check)
	{
		// A failure is stored rather than thrown so that the dialog is still answered with OK, and
		// it is rethrown on the test thread afterwards.
		Exception failure = null;
		GLib.Idle.Add(() => {
			// Single throws unless exactly one dialog is open.
			var dialog = Gtk.Window.ListToplevels().OfType<Dialog>().Single();
			try {
				check(dialog);
			} catch (Exception e) {
				failure = e;
			}
			dialog.Respond(ResponseType.Ok);
			// Returning false removes the idle handler, so the checks run once.
			return false;
		});
		new ATUK.ATUK().Launch();
		if (failure != null) {
			throw failure;
		}
	}

	static IEnumerable<Widget> All(Widget widget)
	{
		var container = widget as Container;
		// Lists the widget first, then each container child's subtree in order.
		return new[] { widget }.Concat(container == null ? new Widget[0] : container.Children.SelectMany(All));
	}

	// The table's cells as rendered, then the status line.
	static string Shown(Dialog dialog)
	{
		var treeView = All(dialog).OfType<TreeView>().Single();
		var shown = "";
		// Running each column's cell data function loads the renderer with the text it would draw.
		// Rows SETTING_UP and READY therefore give "Model 0;Not Ready;Model 1;Ready;".
		treeView.Model.Foreach((model, path, iter) => {
			foreach (var column in treeView.Columns) {
				column.CellSetCellData(model, iter, false, false);
				shown += ((CellRendererText)column.Cells[0]).Text + ";";
			}
			return false;
		});
		// The status line is taken from the only Label placed directly in the dialog's VBox.
		return shown + dialog.VBox.Children.OfType<Label>().Single().Text;
	}

	[Fact]
	public void LaunchOpensDialogAndOkCloses()
	{
		SetDevices();
		Launch(dialog => {
			Assert.Equal("App Tune-up Kit ", dialog.Title);
			Assert.Same(MainWindow.Window(), dialog.TransientFor);
			Assert.Equal("This tool enables FPS measurements in App Tune-up Kit ;Get it now!;No devices have been found by Snapdragon Profiler!;OK",
				string.Join(";", All(dialog).OfType<Label>().Select(l => l.Text)));
		});
		Assert.Empty(Gtk.Window.ListToplevels().OfType<Dialog>());
	}

	[Fact]
	public void TableAndStatusShowReadiness()
	{
		SetDevices(SETTING_UP, READY);
		Launch(dialog => Assert.StartsWith("Model 0;Not Ready;Model 1;Ready;One or more devices are ready", Shown(dialog)));
		SetDevices(SETTING_UP);
		Launch(dialog => Assert.StartsWith("Model 0;Not Ready;Devices are still being setup", Shown(dialog)));
	}

	[Fact]
	public void DeviceListChangedRefreshesUntilOk()
	{
		SetDevices(READY);
		TreeView treeView = null;
		Launch(dialog => {
			SetDevices();
			SdpApp.EventsManager.DeviceEvents.RaiseDeviceListChanged();
			Assert.StartsWith("No devices have been found", Shown(dialog));
			treeView = All(dialog).OfType<TreeView>().Single();
		});
		// After OK, raising the event again must leave the same model object in the tree view.
		var model = treeView.Model;
		SdpApp.EventsManager.DeviceEvents.RaiseDeviceListChanged();
		Assert.Same(model, treeView.Model);
	}

	[Fact]
	public void GetItNowStartsTooltipLink()
	{
		// A fresh temporary directory keeps the relative "ran" file specific to this run.
		Environment.CurrentDirectory = Directory.CreateDirectory(Path.GetTempFileName() + ".d").FullName;
		Launch(dialog => {
			var button = All(dialog).OfType<Button>().Single(b => b.Label == "Get it now!");
			// Stands in for the browser (see README).
			var browser = button.TooltipText.Replace("//", "/");
			Directory.CreateDirectory(Path.GetDirectoryName(browser));
			// When executed, the script creates "ran" in the current directory, so that file's
			// appearance shows the click started it.
			File.WriteAllText(browser, "#!/bin/sh\ntouch ran");
			System.Diagnostics.Process.Start("chmod", "+x \"" + browser + "\"").WaitForExit();
			button.Click();
		});
		// The process starts asynchronously, so the test polls for the file for up to 5000 ms.
		Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists("ran"), 5000));
	}
}
