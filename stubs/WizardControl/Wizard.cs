// Stand-in for WizardControl, the third-party wizard library that no registry serves.
// Only the members the export form calls: a welcome page, the wizard pages under a banner, a finish page,
// with Back / Next / Cancel, done with WinForms panels and buttons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WizardControl
{
	public class WizardPageEventArgs : EventArgs
	{
		public WizardPageEventArgs(WizardPage page)
		{
			Page = page;
		}

		public WizardPage Page { get; private set; }
	}

	public class WizardPageValidateEventArgs : WizardPageEventArgs
	{
		public WizardPageValidateEventArgs(WizardPage page) : base(page)
		{
			Valid = true;
		}

		/// <summary>false keeps the wizard on the page.</summary>
		public bool Valid { get; set; }
	}

	/// <summary>A page of the wizard, shown under the banner with its heading and description.</summary>
	public class WizardPage : Panel
	{
		public string Heading { get; set; }

		public string Description { get; set; }
	}

	public class Wizard : UserControl
	{
		public delegate void FinishedEventHandler(object sender, EventArgs e);
		public delegate void CancelledEventHandler(object sender, EventArgs e);
		public delegate void AfterPageDisplayedEventHandler(object sender, WizardPageEventArgs e);
		public delegate void ValidatePageEventHandler(object sender, WizardPageValidateEventArgs e);

		public event FinishedEventHandler Finished;
		public event CancelledEventHandler Cancelled;
		public event AfterPageDisplayedEventHandler AfterPageDisplayed;
		public event ValidatePageEventHandler ValidatePage;

		private readonly List<WizardPage> _pages = new List<WizardPage>();
		private readonly Panel _banner = new Panel();
		private readonly Label _heading = new Label();
		private readonly Label _description = new Label();
		private readonly PictureBox _bannerPicture = new PictureBox();
		private readonly Panel _cover = new Panel();
		private readonly PictureBox _coverPicture = new PictureBox();
		private readonly Label _coverText = new Label();
		private readonly Panel _buttons = new Panel();
		private readonly Button _back = new Button();
		private readonly Button _next = new Button();
		private readonly Button _cancel = new Button();
		private int _index = -1;

		public Wizard()
		{
			_heading.Font = new Font(Font, FontStyle.Bold);
			_heading.SetBounds(12, 8, 380, 18);
			_description.SetBounds(24, 30, 370, 30);
			_bannerPicture.Dock = DockStyle.Right;
			_bannerPicture.SizeMode = PictureBoxSizeMode.Zoom;
			_banner.Height = 64;
			_banner.Dock = DockStyle.Top;
			_banner.BackColor = SystemColors.Window;
			_banner.Controls.AddRange(new Control[] { _heading, _description, _bannerPicture });

			_coverPicture.Dock = DockStyle.Left;
			_coverPicture.Width = 164;
			_coverPicture.SizeMode = PictureBoxSizeMode.Zoom;
			_coverText.Dock = DockStyle.Fill;
			_coverText.Padding = new Padding(12);
			_cover.Dock = DockStyle.Fill;
			_cover.BackColor = SystemColors.Window;
			_cover.Controls.AddRange(new Control[] { _coverText, _coverPicture });

			_back.Text = "< Back";
			_next.Text = "Next >";
			_cancel.Text = "Cancel";
			_back.Click += (sender, e) => ShowPage(_index - 1);
			_next.Click += (sender, e) => GoNext();
			_cancel.Click += (sender, e) => Cancel();
			_buttons.Height = 44;
			_buttons.Dock = DockStyle.Bottom;
			_buttons.Controls.AddRange(new Control[] { _back, _next, _cancel });
			_buttons.Resize += (sender, e) =>
			{
				_cancel.SetBounds(_buttons.Width - 87, 10, 75, 23);
				_next.SetBounds(_buttons.Width - 172, 10, 75, 23);
				_back.SetBounds(_buttons.Width - 249, 10, 75, 23);
			};
			Controls.AddRange(new Control[] { _cover, _banner, _buttons });
			ShowPage(-1);
		}

		public Image BannerBitmap
		{
			get { return _bannerPicture.Image; }
			set { _bannerPicture.Image = value; }
		}

		public Image WelcomeBitmap { get; set; }

		public string WelcomeText { get; set; }

		public string FinishSuccessText { get; set; }

		/// <summary>true: Finish and Cancel close the form that holds the wizard.</summary>
		public bool CloseForm { get; set; }

		public string NextText
		{
			get { return _next.Text; }
			set { _next.Text = value; }
		}

		public Button NextButton
		{
			get { return _next; }
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			WizardPage page = e.Control as WizardPage;
			if (page != null)
			{
				_pages.Add(page);
				page.Visible = false;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ShowPage(_index);
		}

		private void GoNext()
		{
			if (_index == _pages.Count)
			{
				if (Finished != null) Finished(this, EventArgs.Empty);
				if (CloseForm && FindForm() != null) FindForm().Close();
				return;
			}
			if (_index >= 0)
			{
				WizardPageValidateEventArgs e = new WizardPageValidateEventArgs(_pages[_index]);
				if (ValidatePage != null) ValidatePage(this, e);
				if (!e.Valid) return;
			}
			ShowPage(_index + 1);
		}

		private void Cancel()
		{
			if (Cancelled != null) Cancelled(this, EventArgs.Empty);
			if (CloseForm && FindForm() != null) FindForm().Close();
		}

		/// <summary>Shows the welcome page (-1), a wizard page, or the finish page (after the last).</summary>
		private void ShowPage(int index)
		{
			_index = index;
			bool cover = index < 0 || index >= _pages.Count;
			for (int i = 0; i < _pages.Count; i++)
				_pages[i].Visible = i == index;
			_cover.Visible = cover;
			_banner.Visible = !cover;
			_back.Enabled = index >= 0;
			_next.Text = index >= _pages.Count ? "Finish" : "Next >";
			if (cover)
			{
				_coverPicture.Image = WelcomeBitmap;
				_coverText.Text = index < 0 ? WelcomeText : FinishSuccessText;
				return;
			}
			WizardPage page = _pages[index];
			_heading.Text = page.Heading;
			_description.Text = page.Description;
			page.SetBounds(21, _banner.Bottom + 7, Width - 42, _buttons.Top - _banner.Bottom - 14);
			page.BringToFront();
			if (AfterPageDisplayed != null) AfterPageDisplayed(this, new WizardPageEventArgs(page));
		}
	}
}
