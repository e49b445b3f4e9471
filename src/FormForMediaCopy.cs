/*
 * A resizable dialog that shows a media caption, a heading and a multi-select list of a video
 * event's effect plug-in names, with Cancel and Continue buttons that set DialogResult. The
 * copyIndex constructor picks the title and heading: 0 is a whitelist, while 1 and any other value
 * are red blacklists. Callers fill rows with UpdateListBox.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using System.Drawing;

namespace ZalvaRa
{
	class FormForMediaCopy : Form
	{
		public ListBox listBox;
		public Label label;
		public Label currentMediaLabel;


		public FormForMediaCopy()
			: base()
		{
			InitializeComponent();
		}

		public FormForMediaCopy(int copyIndex) : base()
		{
			InitializeComponent();
			// 0 reads as add, 1 as update, and any other value falls through to replace.
			Text = copyIndex == 0 ? "Add Effects to all of same Media" : copyIndex == 1 ? "Update Effects for all of same Media" : "Replace Effects for all of same Media";
			label.ForeColor = copyIndex == 0 ? Global.TextColor() : Global.RedColor();
			label.Text = copyIndex == 0 ? "Whitelist - Selected will be added:" : copyIndex == 1 ? "Blacklist - Selected WILL NOT be updated:" : "Blacklist - Selected WILL NOT be copied:";
			listBox.ForeColor = copyIndex == 0 ? Global.TextColor() : Global.RedColor();
		}

		void InitializeComponent()
		{
			Size = new Size(500, 500);
			StartPosition = FormStartPosition.CenterParent;
			MinimumSize = new Size(300, 300);

			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel
			{
				BackColor = Global.BGColor(),
				Dock = DockStyle.Fill,
				Padding = new Padding(10),
			};

			Button cancel = new ThemedTempButton()
			{
				DialogResult = DialogResult.Cancel,
				Text = "Cancel",
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left,
			};
			CancelButton = cancel;

			Button ok = new ThemedTempButton()
			{
				DialogResult = DialogResult.OK,
				Text = "Continue",
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right,
			};
			AcceptButton = ok;

			label = new ThemedLabel()
			{
				TextAlign = ContentAlignment.BottomLeft,
				Font = Global.LargeFont(),
			};

			currentMediaLabel = new ThemedLabel();

			listBox = new ThemedListBox()
			{
				SelectionMode = SelectionMode.MultiExtended,
			};

			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 10));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 10));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			tableLayoutPanel.Controls.Add(currentMediaLabel, 0, 0);
			tableLayoutPanel.SetColumnSpan(currentMediaLabel, 2);
			tableLayoutPanel.Controls.Add(label, 0, 1);
			tableLayoutPanel.SetColumnSpan(label, 2);
			tableLayoutPanel.Controls.Add(listBox, 0, 2);
			tableLayoutPanel.SetColumnSpan(listBox, 2);
			tableLayoutPanel.Controls.Add(cancel, 0, 3);
			tableLayoutPanel.Controls.Add(ok, 1, 3);

			Controls.Add(tableLayoutPanel);
		}

		public void SetCurrentMediaLabel(string myString)
		{
			currentMediaLabel.Text = myString;
		}

		public void UpdateListBox(VideoEvent videoEvent)
		{
			// Redrawing stays suspended until EndUpdate, so the list repaints once after the
			// rebuild.
			listBox.BeginUpdate();
			// One row per effect of this event, in chain order, so row j stands for Effects[j].
			listBox.Items.Clear();
			for (int i = 0; i < videoEvent.Effects.Count; i++)
			{
				Effect effect = videoEvent.Effects[i];
				string name = effect.PlugIn.Name;
				listBox.Items.Add(name);
			}
			listBox.EndUpdate();
		}
	}
}
