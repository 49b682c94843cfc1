/*
 * Main window of a converter that shows WMF and EMF files and exports them to XAML. A chosen file
 * is read on a background thread into a metafile object and its list of records, then drawn in a
 * viewer panel, with a frames list and a property grid for the selected record. LoadMetafile shows
 * a wait window and starts LoadRecords, which marshals back to the window's thread to swap in the
 * new metafile and records, raise MetafileRefreshed, enable the export, play-all and copy
 * commands, and close the wait window. View, zoom and frame-filter items change the viewer or
 * frames list and repaint it. Help items open the feedback and about dialogs or fetch an update
 * description asynchronously, and Main routes unhandled exceptions to a dialog that offers to send
 * a report.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Sylavel.EmfToXaml.WinEmfToXaml.Controls;

namespace Sylavel.EmfToXaml.WinEmfToXaml
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Step added to or subtracted from the viewer's Zoom factor, where 1 means 100%: one
		/// zoom-in click takes 1.0 to 1.1, shown as 110%.
		/// </summary>
		private const float zoomIncrease = 0.1f;

		/// <summary>
		/// Set in Main before the message loop starts, so the static exception handler can parent
		/// the feedback dialog to the window; it is null until then.
		/// </summary>
		private static MainForm mainForm;
	
		/// <summary>
		/// Replaced only on the window's thread in LoadRecords, which disposes the file it
		/// replaces; Dispose releases the last one.
		/// </summary>
		private EmfMetafile _metafile;
		private string _currentFilename;

		private System.Windows.Forms.Panel panelViewer;
		/// <summary>
		/// Set together with _metafile in LoadRecords; MetaRecords reads them lazily when only the
		/// metafile is present.
		/// </summary>
		private EmfMetaRecordsCollection _metaRecords;
		private System.Windows.Forms.StatusBar statusBar;
		/// <summary>
		/// A new wait form is created for each load in LoadMetafile and closed by ResetWait.
		/// </summary>
		private WaitForm waitForm;
		/// <summary>
		/// Indexed by framesList.SelectedFrameIndex to reach the selected frame's MetaRecord for
		/// the property grid.
		/// </summary>
		private Sylavel.EmfToXaml.WinEmfToXaml.Components.FramesCollection _frames;
		private TD.SandBar.SandBarManager sandBarManager;
		private TD.SandBar.ToolBarContainer leftSandBarDock;
		private TD.SandBar.ToolBarContainer rightSandBarDock;
		private TD.SandBar.ToolBarContainer bottomSandBarDock;
		private TD.SandBar.ToolBarContainer topSandBarDock;
		private TD.SandBar.MenuBar menuBar;
		private TD.SandBar.MenuBarItem menuBarHelpItem;
		private TD.SandBar.MenuButtonItem menuAboutButtonItem;
		private TD.SandBar.MenuButtonItem menuButtonOpenMetafileItem;
		private TD.SandBar.MenuButtonItem menuButtonExportItem;
		private TD.SandBar.MenuButtonItem menuButtonExitItem;
		private TD.SandBar.MenuBarItem menuBarFileItem;
		private TD.SandBar.MenuBarItem menuBarEditItem;
		private TD.SandBar.MenuBarItem menuBarViewItem;
		private TD.SandBar.MenuButtonItem menuButtonPlayAllItem;
		private TD.SandBar.MenuButtonItem menuButtonViewNormalItem;
		private TD.SandBar.MenuButtonItem menuButtonViewBestFitItem;
		private TD.SandBar.MenuButtonItem menuButtonViewStretchItem;
		private TD.SandBar.MenuButtonItem menuButtonZoomInItem;
		private TD.SandBar.MenuButtonItem menuButtonZoomOutItem;
		private TD.SandBar.MenuButtonItem menuButtonViewDrawingItem;
		private TD.SandBar.MenuButtonItem menuButtonViewObjectItem;
		private TD.SandBar.MenuButtonItem menuButtonViewGenericsItem;
		private TD.SandBar.MenuButtonItem menuButtonZoomItem;
		private TD.SandBar.ToolBar toolBar;
		private TD.SandBar.ButtonItem buttonOpenMetafileItem;
		private TD.SandBar.ButtonItem buttonExportItem;
		private TD.SandBar.ButtonItem buttonPlayAllItem;
		private TD.SandBar.ComboBoxItem comboBoxZoomItem;
		private TD.SandBar.ContainerBar propertiesContainerBar;
		private TD.SandBar.ContainerBarClientPanel containerBarClientPanel1;
		private System.Windows.Forms.PropertyGrid frameProperties;
		private Sylavel.EmfToXaml.WinEmfToXaml.Controls.MetafileViewer metafileViewer;
		private TD.SandBar.ContainerBarClientPanel containerBarClientPanel2;
		private System.Windows.Forms.Panel panelFrames;
		private Sylavel.EmfToXaml.WinEmfToXaml.Controls.FramesList framesList;
		private TD.SandBar.ContainerBar framesContainerBar;
		private TD.SandBar.MenuButtonItem menuSendButton;
		private TD.SandBar.MenuButtonItem menuCheckUpdatesButton;
		private TD.SandBar.ButtonItem buttonSendItem;
		private TD.SandBar.MenuButtonItem menuButtonEditCopyAsBitmapItem;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Flag set of the frame kinds the frames list shows; it starts as Drawing only, matching
		/// the checked Drawing frames item, and each filter item toggles one flag.
		/// </summary>
		private ViewFrameModes _viewFrameMode = ViewFrameModes.Drawing;
		/// <summary>
		/// Non-null while an update request is pending, so CheckForUpdates starts no second
		/// request; OnCheckForUpdates clears it in its finally block.
		/// </summary>
		private IAsyncResult checkForUpdateResult = null;

		#region " Events "

		/// <summary>
		/// Raised on the window's thread after a newly loaded metafile and its records are in
		/// place, and before the replaced metafile is disposed.
		/// </summary>
		public event EventHandler MetafileRefreshed;

		#endregion
		
		#region " Constructor "

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Hooked here because InitializeComponent has only just created the inner ComboBox and
			// the viewer.
			comboBoxZoomItem.ComboBox.KeyUp += new KeyEventHandler(comboBoxZoomItem_KeyUp);
			comboBoxZoomItem.ComboBox.SelectedValueChanged += new EventHandler(comboBoxZoomItem_SelectedValueChanged);
			this.metafileViewer.ZoomChanged += new EventHandler(MetafileViewer_ZoomChanged);

			this.Text = "Sylavel - Emf to Xaml converter";
			_frames = new Sylavel.EmfToXaml.WinEmfToXaml.Components.FramesCollection(this);
		}

		#endregion

		#region " Dispose "
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed members are released only when disposing is true; the field is nulled so
			// Metafile returns null afterwards.
			if( disposing )
			{
				if (_metafile != null) _metafile.Dispose();
				_metafile = null;
				
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region " Windows Form Designer generated code "
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.panelViewer = new System.Windows.Forms.Panel();
			this.metafileViewer = new Sylavel.EmfToXaml.WinEmfToXaml.Controls.MetafileViewer();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.sandBarManager = new TD.SandBar.SandBarManager();
			this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
			this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
			this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
			this.topSandBarDock = new TD.SandBar.ToolBarContainer();
			this.toolBar = new TD.SandBar.ToolBar();
			this.buttonOpenMetafileItem = new TD.SandBar.ButtonItem();
			this.buttonExportItem = new TD.SandBar.ButtonItem();
			this.buttonPlayAllItem = new TD.SandBar.ButtonItem();
			this.comboBoxZoomItem = new TD.SandBar.ComboBoxItem();
			this.buttonSendItem = new TD.SandBar.ButtonItem();
			this.menuBar = new TD.SandBar.MenuBar();
			this.menuBarFileItem = new TD.SandBar.MenuBarItem();
			this.menuButtonOpenMetafileItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonExportItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonExitItem = new TD.SandBar.MenuButtonItem();
			this.menuBarEditItem = new TD.SandBar.MenuBarItem();
			this.menuButtonEditCopyAsBitmapItem = new TD.SandBar.MenuButtonItem();
			this.menuBarViewItem = new TD.SandBar.MenuBarItem();
			this.menuButtonPlayAllItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonViewNormalItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonViewBestFitItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonViewStretchItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonZoomItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonZoomInItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonZoomOutItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonViewDrawingItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonViewObjectItem = new TD.SandBar.MenuButtonItem();
			this.menuButtonViewGenericsItem = new TD.SandBar.MenuButtonItem();
			this.menuBarHelpItem = new TD.SandBar.MenuBarItem();
			this.menuSendButton = new TD.SandBar.MenuButtonItem();
			this.menuCheckUpdatesButton = new TD.SandBar.MenuButtonItem();
			this.menuAboutButtonItem = new TD.SandBar.MenuButtonItem();
			this.propertiesContainerBar = new TD.SandBar.ContainerBar();
			this.containerBarClientPanel1 = new TD.SandBar.ContainerBarClientPanel();
			this.frameProperties = new System.Windows.Forms.PropertyGrid();
			this.framesContainerBar = new TD.SandBar.ContainerBar();
			this.containerBarClientPanel2 = new TD.SandBar.ContainerBarClientPanel();
			this.panelFrames = new System.Windows.Forms.Panel();
			this.framesList = new Sylavel.EmfToXaml.WinEmfToXaml.Controls.FramesList();
			this.panelViewer.SuspendLayout();
			this.topSandBarDock.SuspendLayout();
			this.propertiesContainerBar.SuspendLayout();
			this.containerBarClientPanel1.SuspendLayout();
			this.framesContainerBar.SuspendLayout();
			this.containerBarClientPanel2.SuspendLayout();
			this.panelFrames.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelViewer
			// 
			this.panelViewer.AutoScroll = true;
			this.panelViewer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelViewer.Controls.Add(this.metafileViewer);
			this.panelViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelViewer.Location = new System.Drawing.Point(0, 50);
			this.panelViewer.Name = "panelViewer";
			this.panelViewer.Size = new System.Drawing.Size(704, 394);
			this.panelViewer.TabIndex = 0;
			// 
			// metafileViewer
			// 
			this.metafileViewer.Location = new System.Drawing.Point(0, 0);
			this.metafileViewer.Name = "metafileViewer";
			this.metafileViewer.TabIndex = 0;
			this.metafileViewer.Zoom = 1;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 624);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(936, 22);
			this.statusBar.TabIndex = 4;
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Windows format file (*.wmf)|*.wmf|Enhanced format file (*.emf)|*.emf";
			this.openFileDialog.RestoreDirectory = true;
			this.openFileDialog.Title = "Choose metafile to open";
			// 
			// sandBarManager
			// 
			this.sandBarManager.OwnerForm = this;
			this.sandBarManager.Renderer = new TD.SandBar.WhidbeyRenderer();
			// 
			// leftSandBarDock
			// 
			this.leftSandBarDock.Dock = System.Windows.Forms.DockStyle.Left;
			this.leftSandBarDock.Guid = new System.Guid("c4ba778e-6326-44c4-8553-a186c81d9346");
			this.leftSandBarDock.Location = new System.Drawing.Point(0, 50);
			this.leftSandBarDock.Manager = this.sandBarManager;
			this.leftSandBarDock.Name = "leftSandBarDock";
			this.leftSandBarDock.Size = new System.Drawing.Size(0, 394);
			this.leftSandBarDock.TabIndex = 6;
			// 
			// rightSandBarDock
			// 
			this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
			this.rightSandBarDock.Guid = new System.Guid("c7c83779-8b2c-43f2-a748-a0acadefc138");
			this.rightSandBarDock.Location = new System.Drawing.Point(704, 50);
			this.rightSandBarDock.Manager = this.sandBarManager;
			this.rightSandBarDock.Name = "rightSandBarDock";
			this.rightSandBarDock.Size = new System.Drawing.Size(0, 394);
			this.rightSandBarDock.TabIndex = 7;
			// 
			// bottomSandBarDock
			// 
			this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomSandBarDock.Guid = new System.Guid("401979f2-fdc3-43f5-9e99-14f5ad0dd06a");
			this.bottomSandBarDock.Location = new System.Drawing.Point(0, 444);
			this.bottomSandBarDock.Manager = this.sandBarManager;
			this.bottomSandBarDock.Name = "bottomSandBarDock";
			this.bottomSandBarDock.Size = new System.Drawing.Size(704, 0);
			this.bottomSandBarDock.TabIndex = 8;
			// 
			// topSandBarDock
			// 
			this.topSandBarDock.Controls.Add(this.toolBar);
			this.topSandBarDock.Controls.Add(this.menuBar);
			this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
			this.topSandBarDock.Guid = new System.Guid("2009904e-3c09-4eee-9969-65a3a8d3ec52");
			this.topSandBarDock.Location = new System.Drawing.Point(0, 0);
			this.topSandBarDock.Manager = this.sandBarManager;
			this.topSandBarDock.Name = "topSandBarDock";
			this.topSandBarDock.Size = new System.Drawing.Size(936, 50);
			this.topSandBarDock.TabIndex = 9;
			// 
			// toolBar
			// 
			this.toolBar.DockLine = 1;
			this.toolBar.Guid = new System.Guid("f6ce0b01-90ea-455a-90bf-96db4f0d689d");
			this.toolBar.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																			 this.buttonOpenMetafileItem,
																			 this.buttonExportItem,
																			 this.buttonPlayAllItem,
																			 this.comboBoxZoomItem,
																			 this.buttonSendItem});
			this.toolBar.Location = new System.Drawing.Point(2, 24);
			this.toolBar.Name = "toolBar";
			this.toolBar.Size = new System.Drawing.Size(219, 26);
			this.toolBar.TabIndex = 1;
			this.toolBar.Text = "Toolbar";
			// 
			// buttonOpenMetafileItem
			// 
			this.buttonOpenMetafileItem.Icon = ((System.Drawing.Icon)(resources.GetObject("buttonOpenMetafileItem.Icon")));
			this.buttonOpenMetafileItem.ToolTipText = "Open metafile...";
			this.buttonOpenMetafileItem.Activate += new System.EventHandler(this.menuButtonOpenMetafileItem_Activate);
			// 
			// buttonExportItem
			// 
			this.buttonExportItem.Enabled = false;
			this.buttonExportItem.Icon = ((System.Drawing.Icon)(resources.GetObject("buttonExportItem.Icon")));
			this.buttonExportItem.ToolTipText = "Export to XAML...";
			this.buttonExportItem.Activate += new System.EventHandler(this.menuButtonExportItem_Activate);
			// 
			// buttonPlayAllItem
			// 
			this.buttonPlayAllItem.BeginGroup = true;
			this.buttonPlayAllItem.Checked = true;
			this.buttonPlayAllItem.Enabled = false;
			this.buttonPlayAllItem.Icon = ((System.Drawing.Icon)(resources.GetObject("buttonPlayAllItem.Icon")));
			this.buttonPlayAllItem.ToolTipText = "Play all frames";
			this.buttonPlayAllItem.Activate += new System.EventHandler(this.menuButtonPlayAllItem_Activate);
			// 
			// comboBoxZoomItem
			// 
			this.comboBoxZoomItem.DefaultText = "100%";
			this.comboBoxZoomItem.Items.AddRange(new object[] {
																  "50%",
																  "100%",
																  "200%",
																  "500%"});
			this.comboBoxZoomItem.MinimumControlWidth = 50;
			this.comboBoxZoomItem.Padding.Bottom = 0;
			this.comboBoxZoomItem.Padding.Left = 1;
			this.comboBoxZoomItem.Padding.Right = 1;
			this.comboBoxZoomItem.Padding.Top = 0;
			this.comboBoxZoomItem.Text = "Zoom";
			// 
			// buttonSendItem
			// 
			this.buttonSendItem.BeginGroup = true;
			this.buttonSendItem.Icon = ((System.Drawing.Icon)(resources.GetObject("buttonSendItem.Icon")));
			this.buttonSendItem.ToolTipText = "Send feedback";
			this.buttonSendItem.Activate += new System.EventHandler(this.buttonSendItem_Activate);
			// 
			// menuBar
			// 
			this.menuBar.Guid = new System.Guid("c4e8fba0-afcb-41f3-ac01-01537c7bc607");
			this.menuBar.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																			 this.menuBarFileItem,
																			 this.menuBarEditItem,
																			 this.menuBarViewItem,
																			 this.menuBarHelpItem});
			this.menuBar.Location = new System.Drawing.Point(2, 0);
			this.menuBar.Name = "menuBar";
			this.menuBar.OwnerForm = this;
			this.menuBar.Size = new System.Drawing.Size(934, 24);
			this.menuBar.TabIndex = 0;
			this.menuBar.Text = "Main menu bar";
			// 
			// menuBarFileItem
			// 
			this.menuBarFileItem.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																					 this.menuButtonOpenMetafileItem,
																					 this.menuButtonExportItem,
																					 this.menuButtonExitItem});
			this.menuBarFileItem.Text = "&File";
			// 
			// menuButtonOpenMetafileItem
			// 
			this.menuButtonOpenMetafileItem.Icon = ((System.Drawing.Icon)(resources.GetObject("menuButtonOpenMetafileItem.Icon")));
			this.menuButtonOpenMetafileItem.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuButtonOpenMetafileItem.Text = "&Open metafile...";
			this.menuButtonOpenMetafileItem.Activate += new System.EventHandler(this.menuButtonOpenMetafileItem_Activate);
			// 
			// menuButtonExportItem
			// 
			this.menuButtonExportItem.BeginGroup = true;
			this.menuButtonExportItem.Enabled = false;
			this.menuButtonExportItem.Icon = ((System.Drawing.Icon)(resources.GetObject("menuButtonExportItem.Icon")));
			this.menuButtonExportItem.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuButtonExportItem.Text = "&Export to XAML...";
			this.menuButtonExportItem.Activate += new System.EventHandler(this.menuButtonExportItem_Activate);
			// 
			// menuButtonExitItem
			// 
			this.menuButtonExitItem.BeginGroup = true;
			this.menuButtonExitItem.Text = "E&xit";
			this.menuButtonExitItem.Activate += new System.EventHandler(this.menuButtonExitItem_Activate);
			// 
			// menuBarEditItem
			// 
			this.menuBarEditItem.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																					 this.menuButtonEditCopyAsBitmapItem});
			this.menuBarEditItem.Text = "&Edit";
			// 
			// menuButtonEditCopyAsBitmapItem
			// 
			this.menuButtonEditCopyAsBitmapItem.Enabled = false;
			this.menuButtonEditCopyAsBitmapItem.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuButtonEditCopyAsBitmapItem.Text = "Copy as &Bitmap";
			this.menuButtonEditCopyAsBitmapItem.Activate += new System.EventHandler(this.menuButtonEditCopyAsBitmapItem_Activate);
			// 
			// menuBarViewItem
			// 
			this.menuBarViewItem.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																					 this.menuButtonPlayAllItem,
																					 this.menuButtonViewNormalItem,
																					 this.menuButtonViewBestFitItem,
																					 this.menuButtonViewStretchItem,
																					 this.menuButtonZoomItem,
																					 this.menuButtonViewDrawingItem,
																					 this.menuButtonViewObjectItem,
																					 this.menuButtonViewGenericsItem});
			this.menuBarViewItem.Text = "&View";
			// 
			// menuButtonPlayAllItem
			// 
			this.menuButtonPlayAllItem.Checked = true;
			this.menuButtonPlayAllItem.Enabled = false;
			this.menuButtonPlayAllItem.Icon = ((System.Drawing.Icon)(resources.GetObject("menuButtonPlayAllItem.Icon")));
			this.menuButtonPlayAllItem.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuButtonPlayAllItem.Text = "&Play all frames";
			this.menuButtonPlayAllItem.Activate += new System.EventHandler(this.menuButtonPlayAllItem_Activate);
			// 
			// menuButtonViewNormalItem
			// 
			this.menuButtonViewNormalItem.BeginGroup = true;
			this.menuButtonViewNormalItem.Text = "&Normal size";
			this.menuButtonViewNormalItem.Activate += new System.EventHandler(this.menuButtonViewNormalItem_Activate);
			// 
			// menuButtonViewBestFitItem
			// 
			this.menuButtonViewBestFitItem.Checked = true;
			this.menuButtonViewBestFitItem.Text = "&Best fit";
			this.menuButtonViewBestFitItem.Activate += new System.EventHandler(this.menuButtonViewBestFitItem_Activate);
			// 
			// menuButtonViewStretchItem
			// 
			this.menuButtonViewStretchItem.Text = "&Stretch";
			this.menuButtonViewStretchItem.Activate += new System.EventHandler(this.menuButtonViewStretchItem_Activate);
			// 
			// menuButtonZoomItem
			// 
			this.menuButtonZoomItem.BeginGroup = true;
			this.menuButtonZoomItem.Enabled = false;
			this.menuButtonZoomItem.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																						this.menuButtonZoomInItem,
																						this.menuButtonZoomOutItem});
			this.menuButtonZoomItem.Text = "&Zoom";
			// 
			// menuButtonZoomInItem
			// 
			this.menuButtonZoomInItem.Text = "Zoom &in";
			this.menuButtonZoomInItem.Activate += new System.EventHandler(this.menuButtonZoomInItem_Activate);
			// 
			// menuButtonZoomOutItem
			// 
			this.menuButtonZoomOutItem.Text = "Zoom &out";
			this.menuButtonZoomOutItem.Activate += new System.EventHandler(this.menuButtonZoomOutItem_Activate);
			// 
			// menuButtonViewDrawingItem
			// 
			this.menuButtonViewDrawingItem.BeginGroup = true;
			this.menuButtonViewDrawingItem.Checked = true;
			this.menuButtonViewDrawingItem.Text = "&Drawing frames";
			this.menuButtonViewDrawingItem.Activate += new System.EventHandler(this.menuButtonViewDrawingItem_Activate);
			// 
			// menuButtonViewObjectItem
			// 
			this.menuButtonViewObjectItem.Text = "Objects frames";
			this.menuButtonViewObjectItem.Activate += new System.EventHandler(this.menuButtonViewObjectItem_Activate);
			// 
			// menuButtonViewGenericsItem
			// 
			this.menuButtonViewGenericsItem.Text = "Generics frames";
			this.menuButtonViewGenericsItem.Activate += new System.EventHandler(this.menuButtonViewGenericsItem_Activate);
			// 
			// menuBarHelpItem
			// 
			this.menuBarHelpItem.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																					 this.menuSendButton,
																					 this.menuCheckUpdatesButton,
																					 this.menuAboutButtonItem});
			this.menuBarHelpItem.Text = "&Help";
			// 
			// menuSendButton
			// 
			this.menuSendButton.Icon = ((System.Drawing.Icon)(resources.GetObject("menuSendButton.Icon")));
			this.menuSendButton.Text = "&Send feedback...";
			this.menuSendButton.Activate += new System.EventHandler(this.menuSendButton_Activate);
			// 
			// menuCheckUpdatesButton
			// 
			this.menuCheckUpdatesButton.Text = "&Check for updates";
			this.menuCheckUpdatesButton.Activate += new System.EventHandler(this.menuCheckUpdatesButton_Activate);
			// 
			// menuAboutButtonItem
			// 
			this.menuAboutButtonItem.BeginGroup = true;
			this.menuAboutButtonItem.Text = "&About EmfToXaml...";
			this.menuAboutButtonItem.Activate += new System.EventHandler(this.menuAboutButtonItem_Activate);
			// 
			// propertiesContainerBar
			// 
			this.propertiesContainerBar.AddRemoveButtonsVisible = false;
			this.propertiesContainerBar.AllowHorizontalDock = false;
			this.propertiesContainerBar.Closable = false;
			this.propertiesContainerBar.Controls.Add(this.containerBarClientPanel1);
			this.propertiesContainerBar.DrawActionsButton = false;
			this.propertiesContainerBar.Flow = TD.SandBar.ToolBarLayout.Vertical;
			this.propertiesContainerBar.Guid = new System.Guid("e3135321-8d18-4ea5-89ea-d3b5c8180aa9");
			this.propertiesContainerBar.Location = new System.Drawing.Point(704, 50);
			this.propertiesContainerBar.Name = "propertiesContainerBar";
			this.propertiesContainerBar.Renderer = new TD.SandBar.WhidbeyRenderer();
			this.propertiesContainerBar.Size = new System.Drawing.Size(232, 394);
			this.propertiesContainerBar.TabIndex = 10;
			this.propertiesContainerBar.Text = "Record properties";
			// 
			// containerBarClientPanel1
			// 
			this.containerBarClientPanel1.Controls.Add(this.frameProperties);
			this.containerBarClientPanel1.Location = new System.Drawing.Point(2, 27);
			this.containerBarClientPanel1.Name = "containerBarClientPanel1";
			this.containerBarClientPanel1.Size = new System.Drawing.Size(228, 365);
			this.containerBarClientPanel1.TabIndex = 0;
			// 
			// frameProperties
			// 
			this.frameProperties.CommandsVisibleIfAvailable = true;
			this.frameProperties.Dock = System.Windows.Forms.DockStyle.Fill;
			this.frameProperties.LargeButtons = false;
			this.frameProperties.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.frameProperties.Location = new System.Drawing.Point(0, 0);
			this.frameProperties.Name = "frameProperties";
			this.frameProperties.Size = new System.Drawing.Size(228, 365);
			this.frameProperties.TabIndex = 1;
			this.frameProperties.Text = "PropertyGrid";
			this.frameProperties.ViewBackColor = System.Drawing.SystemColors.Window;
			this.frameProperties.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// framesContainerBar
			// 
			this.framesContainerBar.AddRemoveButtonsVisible = false;
			this.framesContainerBar.AllowVerticalDock = false;
			this.framesContainerBar.Closable = false;
			this.framesContainerBar.Controls.Add(this.containerBarClientPanel2);
			this.framesContainerBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.framesContainerBar.DockLine = 1;
			this.framesContainerBar.DrawActionsButton = false;
			this.framesContainerBar.Flow = TD.SandBar.ToolBarLayout.Vertical;
			this.framesContainerBar.Guid = new System.Guid("710238ec-8b60-4c83-912b-bb2cdc3628c8");
			this.framesContainerBar.Location = new System.Drawing.Point(0, 444);
			this.framesContainerBar.MinimumSize = new System.Drawing.Size(200, 180);
			this.framesContainerBar.Name = "framesContainerBar";
			this.framesContainerBar.Renderer = new TD.SandBar.WhidbeyRenderer();
			this.framesContainerBar.Size = new System.Drawing.Size(936, 180);
			this.framesContainerBar.TabIndex = 12;
			this.framesContainerBar.Text = "Frames";
			// 
			// containerBarClientPanel2
			// 
			this.containerBarClientPanel2.Controls.Add(this.panelFrames);
			this.containerBarClientPanel2.Location = new System.Drawing.Point(2, 27);
			this.containerBarClientPanel2.Name = "containerBarClientPanel2";
			this.containerBarClientPanel2.Size = new System.Drawing.Size(932, 151);
			this.containerBarClientPanel2.TabIndex = 0;
			// 
			// panelFrames
			// 
			this.panelFrames.AutoScroll = true;
			this.panelFrames.BackColor = System.Drawing.SystemColors.Window;
			this.panelFrames.Controls.Add(this.framesList);
			this.panelFrames.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelFrames.Location = new System.Drawing.Point(0, 0);
			this.panelFrames.Name = "panelFrames";
			this.panelFrames.Size = new System.Drawing.Size(932, 151);
			this.panelFrames.TabIndex = 4;
			// 
			// framesList
			// 
			this.framesList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
			this.framesList.BackColor = System.Drawing.SystemColors.Control;
			this.framesList.Location = new System.Drawing.Point(0, 0);
			this.framesList.Name = "framesList";
			this.framesList.Size = new System.Drawing.Size(928, 152);
			this.framesList.TabIndex = 0;
			this.framesList.SelectedFrameIndexChanged += new System.EventHandler(this.FramesList_SelectedFrameIndexChanged);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(936, 646);
			this.Controls.Add(this.panelViewer);
			this.Controls.Add(this.leftSandBarDock);
			this.Controls.Add(this.rightSandBarDock);
			this.Controls.Add(this.bottomSandBarDock);
			this.Controls.Add(this.propertiesContainerBar);
			this.Controls.Add(this.topSandBarDock);
			this.Controls.Add(this.framesContainerBar);
			this.Controls.Add(this.statusBar);
			this.Name = "MainForm";
			this.Text = "Form1";
			this.panelViewer.ResumeLayout(false);
			this.topSandBarDock.ResumeLayout(false);
			this.propertiesContainerBar.ResumeLayout(false);
			this.containerBarClientPanel1.ResumeLayout(false);
			this.framesContainerBar.ResumeLayout(false);
			this.containerBarClientPanel2.ResumeLayout(false);
			this.panelFrames.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
		#region " Main "

		/// <summary>
		/// ThreadException receives exceptions thrown in window event handlers and
		/// UnhandledException those from other threads; both are registered before Application.Run
		/// so the message loop is covered.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			mainForm = new MainForm();
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			Application.Run(mainForm);
		}
		
		#endregion

	#region " Properties "

		public string CurrentFilename {
			get {
				// Returns an empty string instead of null before any file is chosen; only the open
				// item's handler sets the field.
				if (_currentFilename == null) _currentFilename = string.Empty;
				return _currentFilename;
			}
		}
		
		public bool PlayAllFrames {
			get {
				// The toolbar button's check is kept equal to this menu check by
				// menuButtonPlayAllItem_Activate and EnableButtons.
				return this.menuButtonPlayAllItem.Checked;
			}
		}
		
		public int SelectedFrameIndex {
			get {
				return this.framesList.SelectedFrameIndex;
			}
		}

		
		public Sylavel.EmfToXaml.WinEmfToXaml.Components.FramesCollection Frames {
			get {
				return _frames;
			}
		}

		public EmfMetafile Metafile {
			get{
				return _metafile;
			}
		}

		public ViewFrameModes ViewFrameMode {
			get {
				return _viewFrameMode;
			}
			set {
				// The frames list is refreshed only when the flags actually change.
				if (_viewFrameMode != value) {
					_viewFrameMode = value;
					this.framesList.Refresh();
				}
			}
		}

		public EmfMetaRecordsCollection MetaRecords {
			get {
				// Rectangle.Empty is passed just as LoadRecords does; with no file loaded the
				// result stays null.
				if ((_metaRecords == null) && (_metafile != null))
					_metaRecords = _metafile.GetMetafileRecords(Rectangle.Empty);
				return _metaRecords;
			}
		}

		#endregion

		#region " Methods "
		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);
		}

		protected virtual void OnMetafileRefreshed() {
			if (MetafileRefreshed != null)
				MetafileRefreshed(this, EventArgs.Empty);
		}

		public void ShowError(string message) {
			MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		
		/// <summary>
		/// Runs on the window's thread and returns at once; the file is read by LoadRecords on a
		/// background thread so the window keeps responding, and IsBackground lets the process exit
		/// without waiting for it.
		/// </summary>
		private void LoadMetafile() {
			// Show wait
			this.waitForm = new WaitForm();
			this.waitForm.Owner = this;
			// Shown first: its size is the one it takes when shown
			this.waitForm.Show();
			Point p = this.Location;
			// Centers the wait form over the window: at (100,100) sized 800x600 with a 200x100
			// wait form, p becomes (100+400-100, 100+300-50) = (400, 350).
			p.Offset(this.Size.Width / 2, this.Size.Height / 2);
			p.Offset(- this.waitForm.Size.Width / 2, - this.waitForm.Size.Height / 2);
			this.waitForm.Location = p;
			this.Cursor = Cursors.WaitCursor;
			// Start thread
			Thread t = new Thread(new ThreadStart(LoadRecords));
			t.IsBackground = true;
			t.Priority = ThreadPriority.Normal;
			t.Start();
		}

		/// <summary>
		/// Called from the loader thread, so it re-invokes itself on the window's thread; it
		/// enables every command that needs a loaded file and resets play all to checked on both
		/// menu item and button.
		/// </summary>
		private void EnableButtons() {
			if(this.InvokeRequired)
				this.Invoke(new MethodInvoker(EnableButtons));
			else{
				this.menuButtonPlayAllItem.Enabled = true;
				this.menuButtonPlayAllItem.Checked = true;
				this.buttonPlayAllItem.Checked = true;
				this.menuButtonExportItem.Enabled = true;
				this.buttonExportItem.Enabled = true;
				this.buttonPlayAllItem.Enabled = true;
				this.menuButtonEditCopyAsBitmapItem.Enabled = true;
			}
		}

		/// <summary>
		/// Touches controls, so it must run on the window's thread; LoadRecords invokes it from its
		/// finally block.
		/// </summary>
		private void ResetWait() {
			this.Cursor = Cursors.Default;
			this.waitForm.Close();
		}

		/// <summary>
		/// Runs on the background thread: the file and its records are read there, and only the
		/// swap and status update go through Invoke. The inner finally closes the wait form whether
		/// reading succeeds or throws; ExternalException (as GDI+ raises) and IOException are then
		/// shown as messages, while any other exception clears both fields and is rethrown.
		/// </summary>
		private void LoadRecords() {
			try {
				try {
					EmfMetafile metafile = new EmfMetafile(this.CurrentFilename);
					EmfMetaRecordsCollection records = metafile.GetMetafileRecords(Rectangle.Empty);
					// The window and the subscribers of MetafileRefreshed are updated on the window's thread
					this.Invoke(new MethodInvoker(delegate {
						// The new file and its records replace the old ones together, once both are read
						EmfMetafile previous = _metafile;
						_metafile = metafile;
						_metaRecords = records;
						OnMetafileRefreshed();
						// No frame shows the previous file any more
						if (previous != null) previous.Dispose();
						this.statusBar.Text = string.Format("Records count: {0}", _metaRecords.Count);
					}));
					// Invoke waits for the swap to finish, so the commands are enabled only once
					// the new file is in place.
					EnableButtons();
				} finally {
					this.Invoke(new MethodInvoker(ResetWait));
				}
			} 
			catch(ExternalException ex) {
				ShowError(ex.Message);
			}
			catch(IOException ex) {
				ShowError(ex.Message);
			}
			catch {
				_metafile = null;
				_metaRecords = null;
				throw;
			}
		}

		/// <summary>
		/// Invalidate only marks the viewer for repainting; the drawing happens on the next paint
		/// message.
		/// </summary>
		private void RefreshMetafileViewer() {
			this.metafileViewer.Invalidate();
		}
		
		/// <summary>
		/// Clears all three view-mode checks and disables the zoom menu; only the Normal handler
		/// enables it again.
		/// </summary>
		private void ResetViewButtons() {
			this.menuButtonViewBestFitItem.Checked = false;
			this.menuButtonViewNormalItem.Checked = false;
			this.menuButtonViewStretchItem.Checked = false;
			this.menuButtonZoomItem.Enabled = false;
		}

		private void CheckForUpdates() {
			if (this.checkForUpdateResult == null) {
				// Send request
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://lab.example/EmfToXaml/update.xml");
				// The request itself is passed as the state object so the callback can call
				// EndGetResponse on it.
				this.checkForUpdateResult = request.BeginGetResponse(new AsyncCallback(OnCheckForUpdates), request);
			}
		}

		/// <summary>
		/// Reads the XML answer, compares its version element with the application's version, and
		/// on a newer one offers to open the location element's address.
		/// </summary>
		private void OnCheckForUpdates(IAsyncResult ar) {
			try {
				try {
					WebResponse response = ((HttpWebRequest)ar.AsyncState).EndGetResponse(ar);
					using (Stream st = response.GetResponseStream()) {
						XmlDocument doc = new XmlDocument();
						// With no resolver, loading fetches no external resources such as DTDs.
						doc.XmlResolver = null;
						doc.Load(st);
						Version v = new Version(doc.DocumentElement.GetElementsByTagName("version")[0].InnerText);
						// Version compares component by component, so 1.2.10 counts as newer than
						// 1.2.9.
						if (v > new Version(Application.ProductVersion)) {
							string text = string.Format("New version available {0} released on {1:D}." + Environment.NewLine + Environment.NewLine + "Do you want to download it now?", 
								v, DateTime.Parse(doc.DocumentElement.GetElementsByTagName("date")[0].InnerText));
							DialogResult answer = MessageBox.Show(text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
							if (answer == DialogResult.Yes) {
								string url = doc.DocumentElement.GetElementsByTagName("location")[0].InnerText;
								Uri uri;
								// Only an absolute http or https address is handed to
								// Process.Start, which opens it with the shell's handler; any
								// other location is skipped without a message.
								if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
									System.Diagnostics.Process.Start(uri.AbsoluteUri);
							}
						}
					}
				} finally {
					// Cleared even when the request or parsing fails, so the user can check again.
					this.checkForUpdateResult = null;
				}
			} catch (Exception ex) {
				// Not only the request: an answer that is not XML, or lacks an element, or a version or date that cannot be read
				this.ShowError(ex.Message);
			}
		}
		
		/// <summary>
		/// Shared by both unhandled-exception hooks; a null exception is ignored. On OK the
		/// feedback form gets the full exception text and is parented to the main window when one
		/// exists.
		/// </summary>
		private static void HandleException(Exception exception) {
			if (exception != null) {
				string message = string.Format("Unhandled exception was raised.\r\n{0}\r\n\r\nDo you want to send a report to the author?", exception.Message);
				DialogResult r = MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
				if (r == DialogResult.OK) {
					using (FeedbackForm fb = new Sylavel.EmfToXaml.WinEmfToXaml.Controls.FeedbackForm(mainForm, "Unhandled exception", exception.ToString())) {
						if (mainForm != null) fb.ShowDialog(mainForm);
						else fb.ShowDialog();
					}
				}
			}
		}

	#endregion

		#region " Event handlers "
		/// <summary>
		/// The viewer is repainted only when play all is off; a negative index means no selection
		/// and empties the property grid.
		/// </summary>
		private void FramesList_SelectedFrameIndexChanged(object sender, EventArgs e) {
			if (!this.PlayAllFrames)
				this.RefreshMetafileViewer();
			if (this.framesList.SelectedFrameIndex >= 0)
				this.frameProperties.SelectedObject = 
					this.Frames[this.framesList.SelectedFrameIndex].MetaRecord;
			else
				this.frameProperties.SelectedObject = null;
		}

		private void comboBoxZoomItem_SelectedValueChanged(object sender, EventArgs e) {
			ComboBox cmb = (ComboBox)sender;
			try {
				// Strips percent signs and parses with the current culture: "150%" gives 150, so
				// Zoom becomes 1.5. Text that is not a number throws FormatException and the combo
				// is reset to the current zoom, e.g. "100%" when Zoom is 1.
				float v = Convert.ToSingle(cmb.Text.Replace("%",string.Empty));
				this.metafileViewer.Zoom = v / 100;
				this.RefreshMetafileViewer();
			} catch (FormatException) {
				cmb.Text = Convert.ToString(this.metafileViewer.Zoom * 100) + "%";
			}
		}

		private void comboBoxZoomItem_KeyUp(object sender, KeyEventArgs e) {
			// Enter applies typed text that the selection-change event alone would not apply.
			if (e.KeyCode == Keys.Enter) 
				comboBoxZoomItem_SelectedValueChanged(sender, EventArgs.Empty);

		}
		
		private void menuAboutButtonItem_Activate(object sender, System.EventArgs e) {
			using (AboutForm form = new AboutForm()) {
				form.ShowDialog(this);
			}
		}

		private void menuButtonExportItem_Activate(object sender, System.EventArgs e) {
			using (ExportForm form = new ExportForm(this)) {
				form.ShowDialog(this);
			}
		}

		private void menuButtonExitItem_Activate(object sender, System.EventArgs e) {
			this.Close();
		}

		private void menuButtonOpenMetafileItem_Activate(object sender, System.EventArgs e) {
			DialogResult resultDialog = this.openFileDialog.ShowDialog(this);
			if (resultDialog == DialogResult.OK) {	
				// Stored before loading because LoadRecords reads the file name through
				// CurrentFilename.
				_currentFilename = this.openFileDialog.FileName;
				this.LoadMetafile();
			}
		}



		private void menuButtonViewNormalItem_Activate(object sender, System.EventArgs e) {
			this.ResetViewButtons();
			this.metafileViewer.ViewMode = ViewMode.Normal;
			this.menuButtonViewNormalItem.Checked = true;
			// Normal size is the only view mode that enables the zoom menu.
			this.menuButtonZoomItem.Enabled = true;
			this.RefreshMetafileViewer();
		}

		private void menuButtonViewBestFitItem_Activate(object sender, System.EventArgs e) {
			this.ResetViewButtons();
			this.menuButtonViewBestFitItem.Checked = true;
			this.metafileViewer.ViewMode = ViewMode.BestFit;
			this.RefreshMetafileViewer();
		}

		private void menuButtonViewStretchItem_Activate(object sender, System.EventArgs e) {
			this.ResetViewButtons();
			this.menuButtonViewStretchItem.Checked = true;
			this.metafileViewer.ViewMode = ViewMode.Stretch;
			this.RefreshMetafileViewer();
		}

		private void menuButtonViewDrawingItem_Activate(object sender, System.EventArgs e) {
			// XOR flips only the Drawing flag: from Drawing|Object a click leaves Object and
			// unchecks this item; assigning through the property refreshes the frames list.
			this.ViewFrameMode ^= ViewFrameModes.Drawing;
			this.menuButtonViewDrawingItem.Checked = ((this.ViewFrameMode & ViewFrameModes.Drawing) == ViewFrameModes.Drawing);
		}

		private void menuButtonViewObjectItem_Activate(object sender, System.EventArgs e) {
			this.ViewFrameMode ^= ViewFrameModes.Object;
			this.menuButtonViewObjectItem.Checked = ((this.ViewFrameMode & ViewFrameModes.Object) == ViewFrameModes.Object);
		}

		private void menuButtonViewGenericsItem_Activate(object sender, System.EventArgs e) {
			this.ViewFrameMode ^= ViewFrameModes.Generic;
			this.menuButtonViewGenericsItem.Checked = ((this.ViewFrameMode & ViewFrameModes.Generic) == ViewFrameModes.Generic);
		}

		/// <summary>
		/// Both the menu item and the toolbar button call this, so the button's check is copied
		/// from the menu's.
		/// </summary>
		private void menuButtonPlayAllItem_Activate(object sender, System.EventArgs e) {
			this.menuButtonPlayAllItem.Checked = ! this.menuButtonPlayAllItem.Checked;
			this.buttonPlayAllItem.Checked = this.menuButtonPlayAllItem.Checked;
			this.RefreshMetafileViewer();
		}

		private void menuButtonZoomInItem_Activate(object sender, System.EventArgs e) {
			this.metafileViewer.Zoom += zoomIncrease;
			this.RefreshComboZoom();
		}

		private void MetafileViewer_ZoomChanged(object sender, EventArgs e) {
			this.RefreshMetafileViewer();
		}

		private void menuButtonZoomOutItem_Activate(object sender, System.EventArgs e) {
			this.metafileViewer.Zoom -= zoomIncrease;
			this.RefreshComboZoom();
		}

		private void RefreshComboZoom() {
			// "{0:0}" rounds to a whole percent, so a float zoom near 1.1 shows as "110%".
			this.comboBoxZoomItem.ComboBox.Text = string.Format("{0:0}%", this.metafileViewer.Zoom * 100);
		}

		
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e) {
			HandleException(e.Exception);
		}

		/// <summary>
		/// ExceptionObject need not be an Exception; the cast then gives null, which
		/// HandleException skips.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			HandleException(e.ExceptionObject as Exception);
		}
		
		private void menuSendButton_Activate(object sender, System.EventArgs e) {
			using (FeedbackForm form = new FeedbackForm(this)) {
				form.ShowDialog(this);
			}
		}

		private void menuCheckUpdatesButton_Activate(object sender, System.EventArgs e) {
			this.CheckForUpdates();
		}
		
		/// <summary>
		/// The toolbar button shares the menu item's handler.
		/// </summary>
		private void buttonSendItem_Activate(object sender, System.EventArgs e) {
			this.menuSendButton_Activate(sender, e);
		}

		private void menuButtonEditCopyAsBitmapItem_Activate(object sender, System.EventArgs e) {
			if (Metafile == null)
				return;
			
			Rectangle r = this.metafileViewer.GetDrawRectangle();
			// Moves the draw rectangle to the origin so the drawing starts at the bitmap's
			// top-left: a rectangle at (20,30) sized 400x300 becomes (0,0,400,300) and the bitmap
			// is 400x300.
			r.Offset(-r.X, -r.Y);
			using (Image img = new Bitmap(r.Width, r.Height)) {
				using (Graphics g = Graphics.FromImage(img)) {
					this.metafileViewer.DrawMetafile(g, r);
				}
				// Passing true keeps the data on the clipboard after the application exits; it is
				// placed there before the bitmap is disposed.
				Clipboard.SetDataObject(img, true);
			}
		}
		#endregion
	}
}
