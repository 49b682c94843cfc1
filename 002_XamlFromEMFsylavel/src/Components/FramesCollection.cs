using System;
using System.Collections;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Components
{
	/// <summary>
	/// I frame del metafile caricato nella MainForm, uno per record
	/// </summary>
	public class FramesCollection
	{
		private MainForm _mainForm;
		/// <summary>
		/// Never mutated in place; a refresh builds a new list and swaps the reference.
		/// </summary>
		private ArrayList _list = new ArrayList();

		public event EventHandler FramesRefreshed;
		public event EventHandler SkipChanged;

		public FramesCollection(MainForm mainForm)
		{
			_mainForm = mainForm;
			_mainForm.MetafileRefreshed += new EventHandler(MainForm_MetafileRefreshed);
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public Frame this[int index]
		{
			get { return (Frame)_list[index]; }
		}

		/// <summary>
		/// Restituisce il frame del record, null se non c'è
		/// </summary>
		public Frame GetFromMetaRecord(EmfMetaRecord record)
		{
			foreach (Frame frame in _list)
				if (frame.MetaRecord == record) return frame;
			return null;
		}

		private void MainForm_MetafileRefreshed(object sender, EventArgs e)
		{
			// Sul thread della form: la lista dei frame non deve cambiare mentre viene disegnata
			if (_mainForm.InvokeRequired) { _mainForm.Invoke(new EventHandler(MainForm_MetafileRefreshed), new object[]{sender, e}); return; }
			// The list is built aside and swapped in at once, so a reader sees either the old list
			// or the complete new one.
			ArrayList list = new ArrayList();
			// One shared handler relays every frame's SkipChanged through the collection's event,
			// with the frame as sender.
			EventHandler handler = new EventHandler(Frame_SkipChanged);
			foreach (EmfMetaRecord record in _mainForm.MetaRecords)
			{
				Frame frame = new Frame(this, record);
				frame.SkipChanged += handler;
				list.Add(frame);
			}
			_list = list;
			// Raised after the swap, so subscribers already read the new frames.
			if (FramesRefreshed != null) FramesRefreshed(this, EventArgs.Empty);
		}

		private void Frame_SkipChanged(object sender, EventArgs e)
		{
			if (SkipChanged != null) SkipChanged(sender, e);
		}
	}
}
