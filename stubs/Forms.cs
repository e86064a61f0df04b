// Stand-in for the teach pendant's Windows Forms framework (DRAVEVIO.Robotics.Tps.Windows.Forms),
// built on the real Windows Forms: dialogs that show over their parent, the bottom menu bar,
// the one-tap list view, the combo box, the alpha pad and the fonts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public static class TpsFont
    {
        public static readonly Font Font12b = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold, GraphicsUnit.Pixel);
        public static readonly Font Font14 = new Font(FontFamily.GenericSansSerif, 14f, GraphicsUnit.Pixel);
    }

    /// <summary>A pendant dialog: a control that ShowMe puts over its parent (centred with a frame
    /// when FormAppearance) and CloseMe takes away again.</summary>
    public class GTPUMasterDialog : UserControl
    {
        readonly Label _title = new Label();
        Image _icon;

        public event CancelEventHandler Closing;
        public event EventHandler Closed;

        public GTPUMasterDialog()
        {
            AutoScaleMode = AutoScaleMode.None;
            Size = new Size(640, 390);
            _title.Dock = DockStyle.Top;
            _title.Height = 26;
            _title.Font = TpsFont.Font12b;
            _title.ImageAlign = ContentAlignment.MiddleLeft;
            _title.BackColor = Color.SteelBlue;
            _title.ForeColor = Color.White;
            MainPanel = new Panel { Location = new Point(1, 27), Size = new Size(638, 224) };
            Controls.Add(MainPanel);
            Controls.Add(_title);
        }

        public Panel MainPanel { get; private set; }
        public DialogResult DialogResult { get; set; }
        public bool FormAppearance { get; set; }

        public Image Icon
        {
            get { return _icon; }
            set { _icon = value; _title.Image = value; }
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; _title.Text = "      " + value; }
        }

        public void ShowMe(Control parent)
        {
            if (FormAppearance)
            {
                BorderStyle = BorderStyle.FixedSingle;
                Location = new Point((parent.ClientSize.Width - Width) / 2, (parent.ClientSize.Height - Height) / 2);
            }
            else
            {
                Bounds = parent.ClientRectangle;
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }
            parent.Controls.Add(this);
            BringToFront();
        }

        /// <summary>Raises Closing, which may cancel; else leaves the parent and raises Closed.</summary>
        public void CloseMe()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (Closing != null)
                Closing(this, e);
            if (e.Cancel)
                return;
            if (Parent != null)
                Parent.Controls.Remove(this);
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }
    }

    /// <summary>A pendant page: info area on top, main panel, and a bottom bar that holds the menu's
    /// items, then the action and cancel items.</summary>
    public class GTPUMasterDialog_Input1 : GTPUMasterDialog
    {
        readonly FlowLayoutPanel _bar = new FlowLayoutPanel();
        MainMenu _menu;
        bool _actionItemEnabled, _cancelItemEnabled;

        public GTPUMasterDialog_Input1()
        {
            InfoPanel = new Panel { Location = new Point(0, 26), Size = new Size(640, 112) };
            LabelDescription = new Label { Location = new Point(16, 6), Size = new Size(608, 26), Font = TpsFont.Font12b };
            LabelItemType = new Label { Location = new Point(16, 40), Size = new Size(170, 26) };
            LabelItem = new Label { Location = new Point(190, 40), Size = new Size(434, 26), Font = TpsFont.Font12b };
            LabelAction = new Label { Location = new Point(16, 76), Size = new Size(608, 26) };
            InfoPanel.Controls.AddRange(new Control[] { LabelDescription, LabelItemType, LabelItem, LabelAction });
            MainPanel.Bounds = new Rectangle(0, InfoPanel.Bottom, 640, 224);
            _bar.Dock = DockStyle.Bottom;
            _bar.Height = 46;
            Controls.Add(InfoPanel);
            Controls.Add(_bar);
            ActionItem = new MenuItem { Text = "OK" };
            CancelItem = new MenuItem { Text = "Cancel" };
            ActionItem.Click += delegate(object sender, EventArgs e) { ActionItem_Click(sender, e); };
            CancelItem.Click += delegate(object sender, EventArgs e) { CancelItem_Click(sender, e); };
        }

        public Panel InfoPanel { get; private set; }
        public Label LabelDescription { get; private set; }
        public Label LabelItemType { get; private set; }
        public Label LabelItem { get; private set; }
        public Label LabelAction { get; private set; }
        public MenuItem ActionItem { get; private set; }
        public MenuItem CancelItem { get; private set; }

        public MainMenu Menu
        {
            get { return _menu; }
            set { _menu = value; BuildBar(); }
        }

        public bool ActionItemEnabled
        {
            get { return _actionItemEnabled; }
            set { _actionItemEnabled = value; BuildBar(); }
        }

        public bool CancelItemEnabled
        {
            get { return _cancelItemEnabled; }
            set { _cancelItemEnabled = value; BuildBar(); }
        }

        protected virtual void ActionItem_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            CloseMe();
        }

        protected virtual void CancelItem_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            CloseMe();
        }

        void BuildBar()
        {
            while (_bar.Controls.Count > 0)
                _bar.Controls[0].Dispose();
            List<MenuItem> items = _menu == null ? new List<MenuItem>() : new List<MenuItem>(_menu.MenuItems);
            if (_actionItemEnabled)
                items.Add(ActionItem);
            if (_cancelItemEnabled)
                items.Add(CancelItem);
            foreach (MenuItem item in items)
                _bar.Controls.Add(new BarButton(item));
        }

        /// <summary>A bar button follows its item; an item with sub-items opens them as a popup.</summary>
        class BarButton : System.Windows.Forms.Button
        {
            readonly MenuItem _item;

            public BarButton(MenuItem item)
            {
                _item = item;
                Size = new Size(100, 38);
                item.Changed += Follow;
                Follow(item, EventArgs.Empty);
            }

            void Follow(object sender, EventArgs e)
            {
                Text = _item.Text;
                Enabled = _item.Enabled;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _item.Changed -= Follow;
                base.Dispose(disposing);
            }

            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);
                if (_item.MenuItems.Count == 0)
                {
                    _item.PerformClick();
                    return;
                }
                ContextMenuStrip popup = new ContextMenuStrip();
                foreach (MenuItem sub in _item.MenuItems)
                {
                    MenuItem target = sub;
                    popup.Items.Add(sub.Text, null, delegate { target.PerformClick(); }).Enabled = sub.Enabled;
                }
                popup.Show(this, new Point(0, 0), ToolStripDropDownDirection.AboveRight);
            }
        }
    }

    public class MainMenu
    {
        public MainMenu() { MenuItems = new List<MenuItem>(); }
        public List<MenuItem> MenuItems { get; private set; }
    }

    public class MenuItem
    {
        string _text = string.Empty;
        bool _enabled = true;

        public MenuItem() { MenuItems = new List<MenuItem>(); }

        public event EventHandler Click;
        internal event EventHandler Changed;

        public List<MenuItem> MenuItems { get; private set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnChanged(); }
        }

        /// <summary>Clicks the item, with the item as sender; a disabled item does nothing.</summary>
        public void PerformClick()
        {
            if (_enabled && Click != null)
                Click(this, EventArgs.Empty);
        }

        void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>The pendant list: one tap activates a row.</summary>
    public class ListView : System.Windows.Forms.ListView
    {
        public ListView()
        {
            Activation = ItemActivation.OneClick;
            FullRowSelect = true;
            MultiSelect = false;
            HideSelection = false;
        }

        /// <summary>The pendant shows the count of rows; the stand-in keeps the setting only.</summary>
        public bool ShowNumberOfItems { get; set; }

        public bool ShowSelection
        {
            get { return !HideSelection; }
            set { HideSelection = !value; }
        }

        public ListViewItem SelectedItem
        {
            get { return SelectedItems.Count == 0 ? null : SelectedItems[0] as ListViewItem; }
        }

        public int SelectedIndex
        {
            get { return SelectedIndices.Count == 0 ? -1 : SelectedIndices[0]; }
            set
            {
                SelectedItems.Clear();
                if (value >= 0)
                    Items[value].Selected = Items[value].Focused = true;
            }
        }

        bool _pressed;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// A disabled row can't be checked: its check is taken back. A tap that changes a row's
        /// check activates the row, as the pendant's one-tap list does.
        /// </summary>
        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            ListViewItem item = e.Item as ListViewItem;
            if (item != null && !item.Enabled && item.Checked)
                item.Checked = false;
            else
            {
                base.OnItemChecked(e);
                if (_pressed && item != null && item.Enabled)
                {
                    item.Selected = item.Focused = true;
                    OnItemActivate(EventArgs.Empty);
                }
            }
        }
    }

    public class ListViewItem : System.Windows.Forms.ListViewItem
    {
        bool _enabled = true;

        public ListViewItem(string text) : base(text) { }

        /// <summary>A disabled row is greyed and can't be checked.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                ForeColor = value ? Color.Empty : Color.Gray;
                if (!value)
                    Checked = false;
            }
        }
    }

    public class ColumnHeader : System.Windows.Forms.ColumnHeader { }

    public class Button : System.Windows.Forms.Button { }

    /// <summary>The pendant combo box: a pick list that opens on a press.</summary>
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        public ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            DroppedDown = true;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
                DroppedDown = false;
        }
    }

    /// <summary>The pendant's text entry: a text box with OK and Cancel.</summary>
    public class AlphaPad : GTPUMasterDialog
    {
        readonly TextBox _text = new TextBox();

        public AlphaPad()
        {
            FormAppearance = true;
            Size = new Size(420, 140);
            MainPanel.Size = new Size(418, 110);
            _text.Bounds = new Rectangle(10, 10, 396, 30);
            _text.Font = TpsFont.Font14;
            MainPanel.Controls.Add(_text);
            AddButton("OK", DialogResult.OK, 196);
            AddButton("Cancel", DialogResult.Cancel, 306);
        }

        public string SelectedText
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        void AddButton(string text, DialogResult result, int x)
        {
            Button button = new Button { Text = text, Bounds = new Rectangle(x, 60, 100, 38) };
            button.Click += delegate { DialogResult = result; CloseMe(); };
            MainPanel.Controls.Add(button);
        }
    }
}
