// Stand-in for the teach pendant's message box (DRAVEVIO.Robotics.Tps.Windows.Forms), on real
// Windows Forms: a modeless box over the owner's window; a press closes it and calls the handler.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    /// <summary>The answer: the pressed button's result and text, and the caller's state. A new
    /// MessageBoxEventArgs() answers nothing.</summary>
    public class MessageBoxEventArgs : EventArgs
    {
        public MessageBoxEventArgs() : this(DialogResult.None, string.Empty, null) { }

        public MessageBoxEventArgs(DialogResult result, string buttonText, object state)
        {
            DialogResult = result;
            ButtonText = buttonText;
            State = state;
        }

        public DialogResult DialogResult { get; private set; }
        public string ButtonText { get; private set; }
        public object State { get; private set; }
    }

    public static class GTPUMessageBox
    {
        public static void Show(Control owner, MessageBoxEventHandler handler, string text)
        {
            Show(owner, handler, text, string.Empty, MessageBoxIcon.None, MessageBoxButtons.OK);
        }

        public static void Show(Control owner, MessageBoxEventHandler handler, string text, string caption,
            MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            Show(owner, handler, text, caption, icon, buttons, null);
        }

        /// <summary>The pendant code asks for OK or Yes/No.</summary>
        public static void Show(Control owner, MessageBoxEventHandler handler, string text, string caption,
            MessageBoxIcon icon, MessageBoxButtons buttons, object state)
        {
            if (buttons == MessageBoxButtons.YesNo)
                Open(owner, handler, text, caption, state, new[] { "Yes", "No" }, new[] { DialogResult.Yes, DialogResult.No });
            else
                Open(owner, handler, text, caption, state, new[] { "OK" }, new[] { DialogResult.OK });
        }

        /// <summary>Buttons with texts of the caller's choice; the answer carries the pressed text.</summary>
        public static void Show(Control owner, MessageBoxEventHandler handler, string text, string caption,
            MessageBoxIcon icon, string[] buttonTexts)
        {
            Open(owner, handler, text, caption, null, buttonTexts, new DialogResult[buttonTexts.Length]);
        }

        static void Open(Control owner, MessageBoxEventHandler handler, string text, string caption, object state,
            string[] texts, DialogResult[] results)
        {
            Control host = owner.FindForm() ?? owner;
            Panel box = new Panel { Name = "GTPUMessageBox", Size = new Size(440, 200), BorderStyle = BorderStyle.FixedSingle, BackColor = Color.WhiteSmoke };
            box.Location = new Point((host.ClientSize.Width - box.Width) / 2, (host.ClientSize.Height - box.Height) / 2);
            box.Controls.Add(new Label { Text = text, Font = TpsFont.Font12b, Bounds = new Rectangle(10, 34, 418, 110) });
            box.Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Height = 26, BackColor = Color.SteelBlue, ForeColor = Color.White });
            for (int i = 0; i < texts.Length; i++)
            {
                System.Windows.Forms.Button button = new System.Windows.Forms.Button { Text = texts[i], Bounds = new Rectangle(328 - 110 * (texts.Length - 1 - i), 150, 100, 38) };
                MessageBoxEventArgs answer = new MessageBoxEventArgs(results[i], texts[i], state);
                button.Click += delegate
                {
                    host.Controls.Remove(box);
                    box.Dispose();
                    if (handler != null)
                        handler(owner, answer);
                };
                box.Controls.Add(button);
            }
            host.Controls.Add(box);
            box.BringToFront();
        }
    }
}
