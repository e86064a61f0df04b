/*
 * Drives Windows Forms screens in-process on the test thread. Host shows a 640 by 480 form at the
 * screen origin. Every action ends with Pump, which runs the message loop for a short while so
 * that posted work and new pages appear before the next check. The lookup helpers walk the control
 * tree depth-first: Page finds the deepest match, List finds the first list view, and Message and
 * Answer find the message box among the form's direct children by its control name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

/// <summary>Plays the operator on a host form: presses menu items, taps rows, answers boxes.</summary>
static class Ui
{
    public static Form Host()
    {
        Form form = new Form { ClientSize = new Size(640, 480), StartPosition = FormStartPosition.Manual, Location = Point.Empty };
        form.Show();
        Pump();
        return form;
    }

    public static void Pump(int ms = 30)
    {
        // Runs Application.DoEvents at least once, then keeps going with 2 ms sleeps until ms has
        // passed. With the default 30 ms, that is roughly fifteen rounds.
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        do { Application.DoEvents(); Thread.Sleep(2); } while (DateTime.Now < end);
    }

    public static void WaitUntil(Func<bool> done)
    {
        // Pumps in 10 ms steps for up to five seconds. The final check calls done once more, so a
        // condition met at the last moment still passes, and a missed one fails with timed out.
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!done() && DateTime.Now < end)
            Pump(10);
        Assert.True(done(), "timed out");
    }

    public static IEnumerable<Control> All(Control root)
    {
        // Pre-order walk: a control is yielded before its children, so OfType and First give the
        // match nearest the top in child order.
        foreach (Control c in root.Controls)
        {
            yield return c;
            foreach (Control d in All(c))
                yield return d;
        }
    }

    /// <summary>The front-most open page of the type: the deepest one, on top among siblings.</summary>
    public static T Page<T>(Control root) where T : Control
    {
        // Children are searched before their parent, so a dialog opened inside a page wins over
        // the page. Message boxes are excluded by name, though their children are still searched.
        foreach (Control c in root.Controls)
        {
            T inner = Page<T>(c);
            if (inner != null)
                return inner;
            if (c is T && c.Name != "GTPUMessageBox")
                return (T)c;
        }
        return null;
    }

    public static MenuItem Item(GTPUMasterDialog_Input1 page, string text)
    {
        // Action and Cancel come first, then each top-level menu entry followed by its direct
        // subitems. Only one level of submenus is searched.
        IEnumerable<MenuItem> items = new[] { page.ActionItem, page.CancelItem };
        if (page.Menu != null)
            items = items.Concat(page.Menu.MenuItems.SelectMany(m => new[] { m }.Concat(m.MenuItems)));
        MenuItem found = items.FirstOrDefault(m => m.Text == text);
        Assert.True(found != null, "no menu item " + text);
        return found;
    }

    public static void Press(GTPUMasterDialog_Input1 page, string text)
    {
        MenuItem item = Item(page, text);
        // A press on a disabled item fails the test instead of clicking.
        Assert.True(item.Enabled, text + " is off");
        item.PerformClick();
        Pump();
    }

    public static void Tap(System.Windows.Forms.ListView list, int index)
    {
        ((DRAVEVIO.Robotics.Tps.Windows.Forms.ListView)list).SelectedIndex = index;
        // The row is selected through the subclass's SelectedIndex, then the protected
        // OnItemActivate is invoked by reflection to raise the activation a tap would. The cast
        // throws for a list of any other type.
        typeof(System.Windows.Forms.ListView).GetMethod("OnItemActivate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(list, new object[] { EventArgs.Empty });
        Pump();
    }

    /// <summary>A tap on a row's check box: a press and release sent to the inner control that draws Mono's rows.</summary>
    public static void TapBox(System.Windows.Forms.ListView list, int index)
    {
        // Finds, by type name, the private field holding the inner item control, so the mouse
        // messages reach the control that hit-tests rows.
        Control items = (Control)typeof(System.Windows.Forms.ListView).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Single(f => f.FieldType.Name == "ItemControl").GetValue(list);
        Rectangle row = list.Items[index].Bounds;
        // Packs y into the high 16 bits and x into the low 16 bits. For example, a row at Y 40
        // with height 20 and X 0 gives y 50 and x 8, so (50 << 16) | 8 = 3276808, a point near the
        // row's left edge.
        IntPtr at = (IntPtr)(((row.Y + row.Height / 2) << 16) | (row.X + 8));
        System.Reflection.MethodInfo wndProc = typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Both messages go straight to the protected WndProc rather than through the queue, press
        // first.
        foreach (int message in new[] { 0x201, 0x202 })
            wndProc.Invoke(items, new object[] { System.Windows.Forms.Message.Create(items.Handle, message, (IntPtr)1, at) });
        Pump();
    }

    public static System.Windows.Forms.ListView List(Control page)
    {
        return All(page).OfType<System.Windows.Forms.ListView>().First();
    }

    /// <summary>The front message box's text, or null when none is open.</summary>
    public static string Message(Form form)
    {
        // Only direct children of the form are searched, and the first label inside the box
        // supplies its text.
        Control box = form.Controls.Cast<Control>().FirstOrDefault(c => c.Name == "GTPUMessageBox");
        return box == null ? null : box.Controls.OfType<Label>().First().Text;
    }

    /// <summary>Presses a button of the front message box and gives back the box's text.</summary>
    public static string Answer(Form form, string button)
    {
        // Read before the click, since the box may close on it.
        string text = Message(form);
        Assert.True(text != null, "no message box for " + button);
        Control box = form.Controls.Cast<Control>().First(c => c.Name == "GTPUMessageBox");
        // Single fails the test unless exactly one button has that text.
        box.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == button).PerformClick();
        Pump();
        return text;
    }
}
