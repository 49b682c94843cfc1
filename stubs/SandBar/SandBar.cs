// Stand-in for TD.SandBar, the third-party menu and tool bar library that no registry serves.
// Only the members the program calls, done with WinForms' MenuStrip, ToolStrip and panels.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
	public enum ToolBarLayout
	{
		Horizontal,
		Vertical
	}

	/// <summary>The look of the bars; WinForms draws them here.</summary>
	public class WhidbeyRenderer
	{
	}

	public class SandBarManager : Component
	{
		public Form OwnerForm { get; set; }

		public WhidbeyRenderer Renderer { get; set; }
	}

	/// <summary>A docking area for tool bars and menu bars.</summary>
	public class ToolBarContainer : Panel
	{
		public Guid Guid { get; set; }

		public SandBarManager Manager { get; set; }
	}

	/// <summary>Space around a tool bar item.</summary>
	public class Margins
	{
		public int Left, Top, Right, Bottom;
	}

	/// <summary>The items of a bar or of a menu, shown by its WinForms strip.</summary>
	public class ToolbarItemBaseCollection
	{
		private readonly ToolStripItemCollection _strip;
		private readonly List<ToolbarItemBase> _items = new List<ToolbarItemBase>();

		internal ToolbarItemBaseCollection(ToolStripItemCollection strip)
		{
			_strip = strip;
		}

		public void AddRange(ToolbarItemBase[] items)
		{
			foreach (ToolbarItemBase item in items)
			{
				_strip.Add(item.Separator);
				_strip.AddRange(item.Parts);
				_items.Add(item);
			}
		}

		internal IEnumerable<ToolbarItemBase> All()
		{
			foreach (ToolbarItemBase item in _items)
			{
				yield return item;
				if (item is MenuButtonItem)
					foreach (ToolbarItemBase child in ((MenuButtonItem)item).Items.All())
						yield return child;
			}
		}
	}

	/// <summary>An item of a bar or menu: raises Activate when clicked.</summary>
	public abstract class ToolbarItemBase : Component
	{
		private Icon _icon;
		private bool _checked;
		private readonly ToolStripSeparator _separator = new ToolStripSeparator { Available = false };

		public event EventHandler Activate;

		internal abstract ToolStripItem Item { get; }

		internal virtual ToolStripItem[] Parts
		{
			get { return new[] { Item }; }
		}

		protected void Hook()
		{
			Item.Click += (sender, e) => PerformActivate();
		}

		/// <summary>Raises Activate, as a click or the item's shortcut does.</summary>
		public void PerformActivate()
		{
			if (Enabled && Activate != null)
				Activate(this, EventArgs.Empty);
		}

		public virtual string Text
		{
			get { return Item.Text; }
			set { Item.Text = value; }
		}

		public string ToolTipText
		{
			get { return Item.ToolTipText; }
			set { Item.ToolTipText = value; }
		}

		public bool Enabled
		{
			get { return Item.Enabled; }
			set { Item.Enabled = value; }
		}

		/// <summary>The separator shown before the item when it begins a group.</summary>
		internal ToolStripSeparator Separator
		{
			get { return _separator; }
		}

		public bool BeginGroup
		{
			get { return _separator.Available; }
			set { _separator.Available = value; }
		}

		public bool Checked
		{
			get { return _checked; }
			set
			{
				_checked = value;
				if (Item is ToolStripButton) ((ToolStripButton)Item).Checked = value;
				if (Item is ToolStripMenuItem) ((ToolStripMenuItem)Item).Checked = value;
			}
		}

		public Icon Icon
		{
			get { return _icon; }
			set
			{
				_icon = value;
				Item.Image = value == null ? null : value.ToBitmap();
			}
		}
	}

	/// <summary>A tool bar button.</summary>
	public class ButtonItem : ToolbarItemBase
	{
		private readonly ToolStripButton _button = new ToolStripButton();

		public ButtonItem()
		{
			_button.DisplayStyle = ToolStripItemDisplayStyle.Image;
			Hook();
		}

		internal override ToolStripItem Item
		{
			get { return _button; }
		}
	}

	/// <summary>A combo box on a tool bar, after its caption.</summary>
	public class ComboBoxItem : ToolbarItemBase
	{
		private readonly ToolStripComboBox _combo = new ToolStripComboBox();
		private readonly ToolStripLabel _label = new ToolStripLabel();

		internal override ToolStripItem Item
		{
			get { return _combo; }
		}

		internal override ToolStripItem[] Parts
		{
			get { return new ToolStripItem[] { _label, _combo }; }
		}

		public ComboBox ComboBox
		{
			get { return _combo.ComboBox; }
		}

		public ComboBox.ObjectCollection Items
		{
			get { return _combo.Items; }
		}

		public override string Text
		{
			get { return _label.Text; }
			set { _label.Text = value; }
		}

		public string DefaultText
		{
			get { return _combo.Text; }
			set { _combo.Text = value; }
		}

		public int MinimumControlWidth
		{
			get { return _combo.Width; }
			set { _combo.Width = value; }
		}

		public Margins Padding { get; } = new Margins();
	}

	/// <summary>A menu entry, with its shortcut and its own sub-items.</summary>
	public class MenuButtonItem : ToolbarItemBase
	{
		private readonly ToolStripMenuItem _menu = new ToolStripMenuItem();
		private Shortcut _shortcut;

		public MenuButtonItem()
		{
			Items = new ToolbarItemBaseCollection(_menu.DropDownItems);
			Hook();
		}

		internal override ToolStripItem Item
		{
			get { return _menu; }
		}

		public ToolbarItemBaseCollection Items { get; private set; }

		public Shortcut Shortcut
		{
			get { return _shortcut; }
			set
			{
				_shortcut = value;
				_menu.ShortcutKeyDisplayString = new KeysConverter().ConvertToString((Keys)value);
			}
		}
	}

	/// <summary>A menu of the menu bar.</summary>
	public class MenuBarItem : MenuButtonItem
	{
	}

	/// <summary>A tool bar.</summary>
	public class ToolBar : ToolStrip
	{
		public ToolBar()
		{
			Dock = DockStyle.Top;
			GripStyle = ToolStripGripStyle.Hidden;
			Items = new ToolbarItemBaseCollection(base.Items);
		}

		public new ToolbarItemBaseCollection Items { get; private set; }

		public Guid Guid { get; set; }

		public int DockLine { get; set; }
	}

	/// <summary>The menu bar; it also runs its items' shortcuts for the form that owns it.</summary>
	public class MenuBar : MenuStrip
	{
		private Form _ownerForm;

		public MenuBar()
		{
			Items = new ToolbarItemBaseCollection(base.Items);
		}

		public new ToolbarItemBaseCollection Items { get; private set; }

		public Guid Guid { get; set; }

		public Form OwnerForm
		{
			get { return _ownerForm; }
			set
			{
				_ownerForm = value;
				value.KeyPreview = true;
				value.KeyDown += OwnerForm_KeyDown;
			}
		}

		private void OwnerForm_KeyDown(object sender, KeyEventArgs e)
		{
			foreach (ToolbarItemBase item in Items.All())
			{
				MenuButtonItem menu = item as MenuButtonItem;
				if (menu != null && menu.Shortcut != Shortcut.None && (Keys)menu.Shortcut == e.KeyData && menu.Enabled)
				{
					menu.PerformActivate();
					e.Handled = true;
					return;
				}
			}
		}
	}

	/// <summary>The client area of a container bar.</summary>
	public class ContainerBarClientPanel : Panel
	{
		public ContainerBarClientPanel()
		{
			Dock = DockStyle.Fill;
		}
	}

	/// <summary>A docked bar that shows its title above its client panel.</summary>
	public class ContainerBar : Panel
	{
		private const int titleHeight = 22;

		public ContainerBar()
		{
			Dock = DockStyle.Right;
			base.Padding = new System.Windows.Forms.Padding(2, titleHeight + 2, 2, 2);
		}

		public bool AddRemoveButtonsVisible { get; set; }

		public bool AllowHorizontalDock { get; set; }

		public bool AllowVerticalDock { get; set; }

		public bool Closable { get; set; }

		public bool DrawActionsButton { get; set; }

		public ToolBarLayout Flow { get; set; }

		public Guid Guid { get; set; }

		public int DockLine { get; set; }

		public WhidbeyRenderer Renderer { get; set; }

		[Browsable(true)]
		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle title = new Rectangle(0, 0, Width, titleHeight);
			e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, title);
			TextRenderer.DrawText(e.Graphics, Text, Font, title, SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}
}
