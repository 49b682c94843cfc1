/*
 * Drives the main window, export wizard, update check and feedback form the way their menus and
 * buttons do, and reaches private fields and methods by reflection under their names. Each UI test
 * runs on a new STA thread through OnUiThread, which rethrows any failure on the test's own
 * thread. WithLoadedWindow adds a shown main window that has loaded a metafile, and Pump waits
 * until the status bar reports the expected record count. Network tests point
 * WebRequest.DefaultWebProxy at a local listener and restore the old proxy in finally, so requests
 * reach loopback whatever URL the program uses.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sylavel.EmfToXaml.WinEmfToXaml;
using Sylavel.EmfToXaml.WinEmfToXaml.Components;
using Sylavel.EmfToXaml.WinEmfToXaml.Controls;
using Xunit;

namespace Sylavel.EmfToXaml.Tests
{
	/// <summary>The program's window, driven as its menus and controls drive it (needs a display: xvfb-run).</summary>
	public class ProgramTests
	{
		/// <summary>Runs a test on a UI thread of its own, with a main window that has opened the drawing.</summary>
		internal static void WithLoadedWindow(Action<MainForm> test, string path = null, int records = 13)
		{
			OnUiThread(() =>
			{
				// Controls touched from another thread throw, as on Windows
				Control.CheckForIllegalCrossThreadCalls = true;
				using (var form = new MainForm())
				{
					form.Show();
					// LoadMetafile reads this private field, so it must be set first; the default
					// EMF of LibraryTests.Drawing gives 13 records.
					Set(form, "_currentFilename", path ?? Metafiles.Emf(LibraryTests.Drawing));
					Call(form, "LoadMetafile");
					// Loading completes later, so the test waits on the status bar text rather
					// than on the call returning.
					Pump(() => Get<StatusBar>(form, "statusBar").Text == "Records count: " + records);
					test(form);
				}
			});
		}

		private static void OnUiThread(Action test)
		{
			Exception error = null;
			// An exception thrown on this thread would not fail the test, so it is kept and
			// rethrown after Join, with the original as the inner exception.
			var thread = new Thread(() =>
			{
				try
				{
					test();
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			// This must be set before Start; WinForms dialogs and the clipboard need a
			// single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				throw new Exception(error.Message, error);
		}

		internal static void Pump(Func<bool> until)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!until())
			{
				// After 30 seconds the assertion fails with "timed out" instead of hanging the
				// run.
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// One more pass handles messages posted just as the condition became true.
			Application.DoEvents();
		}

		internal static T Get<T>(object target, string field)
		{
			// Only instance non-public fields are searched; a missing name makes GetField return
			// null, so the call fails with a NullReferenceException.
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		private static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		private static void Call(object target, string method, params object[] arguments)
		{
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
		}

		private static void Activate(MainForm form, string item)
		{
			// PerformActivate runs the item's handler, and DoEvents then lets anything it posted
			// run before the caller asserts.
			Get<TD.SandBar.ToolbarItemBase>(form, item).PerformActivate();
			Application.DoEvents();
		}

		[Fact]
		public void OpeningAMetafileListsItsFramesAndEnablesExport()
		{
			WithLoadedWindow(form =>
			{
				Assert.Equal("Sylavel - Emf to Xaml converter", form.Text);
				Assert.Equal(new[] { "&File", "&Edit", "&View", "&Help" }, ((MenuStrip)Get<TD.SandBar.MenuBar>(form, "menuBar")).Items.Cast<ToolStripItem>()
					.Where(i => i.Available).Select(i => i.Text));
				Assert.True(Get<TD.SandBar.ButtonItem>(form, "buttonExportItem").Enabled);
				Assert.True(Get<TD.SandBar.MenuButtonItem>(form, "menuButtonEditCopyAsBitmapItem").Enabled);
				Assert.Equal(13, form.Frames.Count);
				Assert.Same(form.MetaRecords[9], form.Frames[9].MetaRecord);
				Assert.Equal(13, Get<FramesList>(form, "framesList").Controls.Count);

				// Another file: the wait window is centred over the main one, and the first file, with its frames' viewers,
				// is kept whole until the new records are read, then released
				EmfMetafile first = form.Metafile;
				// These are captured before the second load, so their disposal can be checked
				// after it.
				Control[] viewers = Get<FramesList>(form, "framesList").Controls.Cast<Control>().ToArray();
				Set(form, "_currentFilename", Metafiles.Wmf(false, WmfTests.Drawing));
				Call(form, "LoadMetafile");
				Form wait = Get<WaitForm>(form, "waitForm");
				// The two windows' centres are compared, so the check does not depend on the
				// sizes.
				Assert.Equal(new Point(form.Left + form.Width / 2, form.Top + form.Height / 2), new Point(wait.Left + wait.Width / 2, wait.Top + wait.Height / 2));
				// During this wait the old metafile must still be in place, because the new
				// records are not yet read.
				Thread.Sleep(500);
				Assert.Same(first, form.Metafile);
				Assert.Same(first, form.MetaRecords[0].Metafile);
				// The WMF of WmfTests.Drawing holds 12 records, the ten given plus the header and
				// the end record.
				Pump(() => Get<StatusBar>(form, "statusBar").Text == "Records count: 12");
				Assert.Same(form.Metafile, form.MetaRecords[0].Metafile);
				Assert.Equal(IntPtr.Zero, first.HandleEmf);
				Assert.All(viewers, viewer => Assert.True(viewer.IsDisposed));
			});
		}

		[Fact]
		public void FramesFollowTheViewFilterSelectionAndCheckbox()
		{
			WithLoadedWindow(form =>
			{
				Func<int> visible = () => Enumerable.Range(0, form.Frames.Count).Count(i => form.Frames[i].Visible);
				// Each filter shows more frames: 3 by default, 7 with objects, and all 13 with
				// generics.
				Assert.Equal(3, visible());
				Activate(form, "menuButtonViewObjectItem");
				Assert.Equal(7, visible());
				Activate(form, "menuButtonViewGenericsItem");
				Assert.Equal(13, visible());

				Get<FramesList>(form, "framesList").SelectFrame(9);
				Assert.Same(form.Frames[9].MetaRecord, Get<PropertyGrid>(form, "frameProperties").SelectedObject);

				int changes = 0;
				// The handler is added before the box is unchecked, so exactly one SkipChanged
				// event is counted.
				form.Frames.SkipChanged += (s, e) => changes++;
				Get<CheckBox>(form.Frames[9].Viewer, "exportFrame").Checked = false;
				Assert.True(form.Frames[9].Skip);
				Assert.Equal(1, changes);
				var play = Get<PlayRecordEventHandler>(Get<MetafileViewer>(form, "metafileViewer"), "playRecordHandler");
				// The viewer's handler answers true for the selected record 9 and false for record
				// 8.
				Assert.True(play(9));
				Assert.False(play(8));
			});
		}

		[Fact]
		public void ViewModesAndZoomChangeTheViewer()
		{
			WithLoadedWindow(form =>
			{
				var viewer = Get<MetafileViewer>(form, "metafileViewer");
				ComboBox zoom = Get<TD.SandBar.ComboBoxItem>(form, "comboBoxZoomItem").ComboBox;
				Assert.Equal(DockStyle.Fill, viewer.Dock);
				Activate(form, "menuButtonViewNormalItem");
				Assert.Equal(ViewMode.Normal, viewer.ViewMode);
				// At 100% the client size matches the drawing's 100 by 100 bounds, and one zoom-in
				// step adds 10%, giving 110 by 110.
				Assert.Equal(new Size(100, 100), viewer.ClientSize);
				Activate(form, "menuButtonZoomInItem");
				Assert.Equal("110%", zoom.Text);
				Assert.Equal(new Size(110, 110), viewer.ClientSize);
				zoom.Text = "200%";
				// Setting Text does not raise SelectedValueChanged, so the handler is called
				// directly.
				Call(form, "comboBoxZoomItem_SelectedValueChanged", zoom, EventArgs.Empty);
				Assert.Equal(2f, viewer.Zoom);
				// Text that does not parse is replaced by the last valid zoom, 200%.
				zoom.Text = "big";
				Call(form, "comboBoxZoomItem_SelectedValueChanged", zoom, EventArgs.Empty);
				Assert.Equal("200%", zoom.Text);
				Activate(form, "menuButtonViewStretchItem");
				Assert.Equal(ViewMode.Stretch, viewer.ViewMode);
				Assert.Equal(viewer.Parent.ClientSize, viewer.GetDrawRectangle().Size);
				Activate(form, "menuButtonPlayAllItem");
				Assert.False(form.PlayAllFrames);
			});

			// Bounds that do not start at the origin (10, 0, 50, 40)
			WithLoadedWindow(form =>
			{
				Activate(form, "menuButtonViewNormalItem");
				// The WMF bounds run from (10, 0) to (50, 40), so only their 40 by 40 size counts.
				Assert.Equal(new Size(40, 40), Get<MetafileViewer>(form, "metafileViewer").ClientSize);
			}, Metafiles.Wmf(false, WmfTests.Drawing), 12);
		}

		[Fact]
		public void ExportWizardRefusesBadInputAndLeavesOutUncheckedFrames()
		{
			WithLoadedWindow(form =>
			{
				// Record 9 is skipped, and the last check expects no Ellipse in the output.
				form.Frames[9].Skip = true;
				string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xaml");
				using (var export = new ExportForm(form))
				{
					export.Show();
					var wizard = Get<WizardControl.Wizard>(export, "wizard");
					// DoEvents runs first so the page switch has taken effect before Visible is
					// read.
					Func<WizardControl.WizardPage, bool> shown = page => { Application.DoEvents(); return page.Visible; };
					wizard.NextButton.PerformClick();
					Assert.True(shown(Get<WizardControl.WizardPage>(export, "wizardFileName")));
					// A name of only whitespace is refused, and the wizard stays on the file name
					// page.
					Get<TextBox>(export, "outputFilename").Text = " ";
					wizard.NextButton.PerformClick();
					Assert.True(shown(Get<WizardControl.WizardPage>(export, "wizardFileName")));
					Get<TextBox>(export, "outputFilename").Text = output;
					wizard.NextButton.PerformClick();
					Assert.True(shown(Get<WizardControl.WizardPage>(export, "wizardSettings")));
					Assert.Equal("Convert", wizard.NextText);
					Get<RadioButton>(export, "transformRadio").Checked = true;
					Get<CheckBox>(export, "scaleOption").Checked = true;
					// A scale that is not a number keeps the wizard on the settings page.
					Get<TextBox>(export, "scaleX").Text = "x";
					wizard.NextButton.PerformClick();
					Assert.True(shown(Get<WizardControl.WizardPage>(export, "wizardSettings")));
					// 50 becomes ScaleX 0.5 in the output, and the untouched ScaleY stays 1.
					Get<TextBox>(export, "scaleX").Text = "50";
					wizard.NextButton.PerformClick();
					var log = Get<RichTextBox>(export, "progressOutput");
					// Conversion runs in the background; the wait ends once the log reports the
					// two skipped records and Next is enabled again.
					Pump(() => log.Text.Contains("skipped 2 records") && wizard.NextButton.Enabled);
					// Carriage returns are removed so the check holds with either line ending.
					Assert.Contains("- Header\n- \tNon supported", log.Text.Replace("\r", ""));
				}

				// A file that cannot be written: the error is shown, and Next waits for Back
				using (var export = new ExportForm(form))
				{
					export.Show();
					var wizard = Get<WizardControl.Wizard>(export, "wizard");
					Get<TextBox>(export, "outputFilename").Text = "/nonexistent/" + Path.GetFileName(output);
					// Three clicks pass the start, file name and settings pages, with default
					// settings, and start conversion.
					for (int page = 0; page < 3; page++)
						wizard.NextButton.PerformClick();
					var log = Get<RichTextBox>(export, "progressOutput");
					Pump(() => log.Text.Contains("/nonexistent/"));
					Assert.False(wizard.NextButton.Enabled);
					Get<Button>(wizard, "_back").PerformClick();
					Assert.True(wizard.NextButton.Enabled);
				}
				// The first wizard's output is read only now, because the second one wrote to a
				// missing directory and left it alone.
				string xaml = File.ReadAllText(output);
				Assert.Contains("<ScaleTransform ScaleX=\"0.5\" ScaleY=\"1\" />", xaml);
				Assert.Contains("<Polygon", xaml);
				Assert.DoesNotContain("<Ellipse", xaml);
			});
		}

		/// <summary>Mono keeps no image it can read back from the X clipboard: ask X, as another program would.</summary>
		[Fact]
		public void CopyAsBitmapPutsTheDrawingOnTheClipboard()
		{
			WithLoadedWindow(form =>
			{
				Activate(form, "menuButtonEditCopyAsBitmapItem");
				var xclip = Process.Start(new ProcessStartInfo("xclip", "-selection clipboard -t TARGETS -o") { RedirectStandardOutput = true, UseShellExecute = false });
				var targets = xclip.StandardOutput.ReadToEndAsync();
				// The window must keep handling events to answer X's request for the clipboard, so
				// the wait pumps rather than blocks.
				Pump(() => targets.IsCompleted);
				Assert.Contains("BITMAP", targets.Result);
			});
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			WithLoadedWindow(form =>
			{
				Activate(form, "menuButtonExitItem");
				// Exit may either dispose the window or only hide it.
				Assert.True(form.IsDisposed || !form.Visible);
			});
		}

		[Fact]
		public void CheckForUpdatesShowsAnAnswerThatIsNotXmlAsAnError()
		{
			// A web host that answers anything with text that is not XML
			var host = new TcpListener(IPAddress.Loopback, 0);
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
			host.Start();
			var answered = Task.Run(() =>
			{
				using (TcpClient client = host.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					var request = new StringBuilder();
					// The request is read one byte at a time up to the blank line that ends its
					// headers; any body is ignored.
					while (!request.ToString().EndsWith("\r\n\r\n"))
						request.Append((char)stream.ReadByte());
					// Content-Length 7 is the length of "not xml".
					byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 7\r\n\r\nnot xml");
					stream.Write(answer, 0, answer.Length);
				}
			});
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)host.LocalEndpoint).Port);
			try
			{
				OnUiThread(() =>
				{
					// Mono's message box, shown from the answer's thread as on Windows, disables the main window from there
					Control.CheckForIllegalCrossThreadCalls = false;
					using (var form = new MainForm())
					{
						form.Show();
						// Mono's WinForms context posts to the thread of the first window made in this process, another test's
						SynchronizationContext.SetSynchronizationContext(null);
						Activate(form, "menuCheckUpdatesButton");
						Form box = null;
						Pump(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null);
						// Invoke closes the box on the thread that made it.
						box.Invoke(new MethodInvoker(box.Close));
					}
				});
				// The box only appears after the answer is read, so the listener's task must
				// already be finished.
				Assert.True(answered.Wait(0));
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
				host.Stop();
			}
		}

		[Fact]
		public void FeedbackReachesTheEmailSenderService()
		{
			string store = Path.GetTempFileName();
			// Port 0 picks a free port, and the server writes each message it receives into the
			// store file.
			var server = new WebHosts.Server(0, store);
			server.Start();
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
			try
			{
				OnUiThread(() =>
				{
					using (var feedback = new FeedbackForm(null, "Unhandled exception", "at MainForm.Main()"))
					{
						feedback.Show();
						Get<TextBox>(feedback, "fromAddress").Text = "user@example.com";
						Get<Button>(feedback, "buttonSend").PerformClick();
						Assert.Equal(DialogResult.OK, feedback.DialogResult);
					}
				});
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
				server.Stop();
			}
			// The store holds the sender, the subject, a blank line, the body and a closing "."
			// line.
			Assert.Equal("From: user@example.com\nSubject: Unhandled exception\n\nat MainForm.Main()\n.\n", File.ReadAllText(store));
		}
	}
}
