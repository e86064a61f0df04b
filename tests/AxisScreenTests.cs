/*
 * Xunit tests that drive the axis calibration screens on a positioner unit STN_1 whose three axes
 * start not calibrated, with revolution counters not updated, and locked. xUnit builds a new
 * instance for each test, so every test gets its own unit and host form from the constructor, and
 * Dispose closes the form. Each test opens a screen through Open, presses its buttons, and answers
 * its dialogs through Ui. It then checks the list rows and the axis statuses, which
 * Method.RunMethod sets to Calibrated for the axes it is handed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Calibration;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

public class AxisScreenTests : IDisposable
{
    /// <summary>
    /// Form that every screen is shown on; the confirmation and result messages are read and
    /// answered on it.
    /// </summary>
    readonly Form _host;
    readonly MechUnit _positioner;

    public AxisScreenTests()
    {
        Setup.Task();
        _positioner = Setup.Unit("STN_1", MechUnitStatus.NotCalibrated, MechUnitStatus.NotBaseFrCounterUpd, MechUnitStatus.Locked);
        _host = Ui.Host();
    }

    public void Dispose() { _host.Dispose(); }

    /// <summary>
    /// Wires onReady to MethodReady before Init, so a handler can make the run fail, then shows the
    /// screen on the host. A null onReady adds no handler, because adding null to an event leaves
    /// it unchanged.
    /// </summary>
    T Open<T>(string method, MethodReadyEventHandler onReady = null) where T : GTPUMasterDialog_Input1, IMechCalibUI, new()
    {
        T screen = new T();
        Method run = new Method(method, "AX");
        run.MethodReady += onReady;
        screen.Init(_positioner, run);
        screen.ShowMe(_host);
        return screen;
    }

    /// <summary>
    /// Renders each row as a check mark followed by its subitem texts, e.g. "[x] 1 Not calibrated";
    /// the first subitem is the item's own text.
    /// </summary>
    static string[] Rows(Control screen)
    {
        return Ui.List(screen).Items.Cast<System.Windows.Forms.ListViewItem>()
            .Select(i => (i.Checked ? "[x] " : "[ ] ") + string.Join(" ", i.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text)))
            .ToArray();
    }

    /// <summary>
    /// Presses the action, confirms it by answering with the same text, then waits until a result
    /// message is up so the caller can read it.
    /// </summary>
    void Confirm(GTPUMasterDialog_Input1 screen, string action)
    {
        Ui.Press(screen, action);
        Ui.Answer(_host, action);
        Ui.WaitUntil(() => Ui.Message(_host) != null);
    }

    /// <summary>
    /// Only the not-calibrated axis starts checked, so only axis 0 becomes Calibrated and axis 1
    /// keeps NotBaseFrCounterUpd. With no row left checked, the action turns off while the screen
    /// stays enabled.
    /// </summary>
    [Fact]
    public void FineCalibrationRunsOnTheCheckedAxesAndShowsThemReady()
    {
        TpsCtrlMasterAxisCalibMethodSel screen = Open<TpsCtrlMasterAxisCalibMethodSel>("FineCalibration");
        Assert.Equal(new[] { "[x] 1 Not calibrated", "[ ] 2 Calibrated", "[ ] Locked axis" }, Rows(screen));
        // The locked axis row is disabled; the pendant's ListViewItem type is needed to read
        // Enabled.
        Assert.False(((DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem)Ui.List(screen).Items[2]).Enabled);

        Confirm(screen, "Fine calibration");
        Assert.Equal("Fine calibration of the axes succeeded.", Ui.Answer(_host, "OK"));
        Assert.Equal(MechUnitStatus.Calibrated, _positioner.Axes[0].Status);
        Assert.Equal(MechUnitStatus.NotBaseFrCounterUpd, _positioner.Axes[1].Status);
        Assert.Equal("[ ] 1 Calibrated", Rows(screen)[0]);
        Assert.False(screen.ActionItem.Enabled);
        Assert.True(screen.Enabled);
    }

    /// <summary>
    /// A MethodReady handler that throws makes the run fail, since RunMethod raises the event last.
    /// The screen must show the failure text and turn its action back on.
    /// </summary>
    [Fact]
    public void ARunThatFailsTellsWhyAndLeavesTheScreenUsable()
    {
        TpsCtrlMasterAxisCalibMethodSel screen = Open<TpsCtrlMasterAxisCalibMethodSel>("FineCalibration",
            delegate { throw new InvalidOperationException("connection lost"); });
        Confirm(screen, "Fine calibration");
        Assert.Equal("The calibration method failed.", Ui.Answer(_host, "OK"));
        Assert.True(screen.Enabled);
        Assert.True(screen.ActionItem.Enabled);
    }

    /// <summary>An axis screen that keeps the default warning dialog.</summary>
    class UnaskedAxisSel : TpsCtrlMasterAxisSelMethod, IMechCalibUI
    {
        public UnaskedAxisSel() { ActionItem.Text = "Run"; }

        /// <summary>
        /// Passes straight to the base Init, giving Open a public Init to call on T.
        /// </summary>
        public new void Init(MechUnit mechUnit, Method method) { base.Init(mechUnit, method); }

        /// <summary>
        /// Checks only not-calibrated axes, so of the three only axis 0 is checked and then
        /// calibrated.
        /// </summary>
        protected override void UpdateListViewItem(DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item)
        {
            item.Checked = Axis.GetAxisStatus((AxisInfo)item.Tag) == MechUnitStatus.NotCalibrated;
        }
    }

    /// <summary>
    /// With the default warning there is no confirmation to answer: pressing Run leads straight to
    /// the result message.
    /// </summary>
    [Fact]
    public void TheDefaultWarningRunsTheActionWithoutAsking()
    {
        UnaskedAxisSel screen = Open<UnaskedAxisSel>("FineCalibration");
        Ui.Press(screen, "Run");
        Ui.WaitUntil(() => Ui.Message(_host) != null);
        Assert.Equal("Fine calibration of the axes succeeded.", Ui.Answer(_host, "OK"));
        Assert.Equal(MechUnitStatus.Calibrated, _positioner.Axes[0].Status);
    }

    /// <summary>
    /// Cancel leaves axis 0 not calibrated. Include all then checks the two unlocked axes but not
    /// the locked third one, and the action turns back on.
    /// </summary>
    [Fact]
    public void CancelRunsNothingAndIncludeAllLeavesTheLockedAxisOut()
    {
        TpsCtrlMasterAxisCalibMethodSel screen = Open<TpsCtrlMasterAxisCalibMethodSel>("FineCalibration");
        Ui.Press(screen, "Fine calibration");
        Ui.Answer(_host, "Cancel");
        Assert.Equal(MechUnitStatus.NotCalibrated, _positioner.Axes[0].Status);

        Ui.Press(screen, "Exclude all");
        Assert.False(screen.ActionItem.Enabled);
        Ui.Press(screen, "Include all");
        Assert.Equal(new[] { true, true, false }, Rows(screen).Select(r => r.StartsWith("[x]")));
        Assert.True(screen.ActionItem.Enabled);
    }

    /// <summary>
    /// Each tap on axis 1's box toggles it, and the action is enabled only while some row is
    /// checked. A tap on the locked axis 2 leaves it unchecked and the action off.
    /// </summary>
    [Fact]
    public void ATapOnAnAxisBoxTurnsTheActionOnAndOff()
    {
        TpsCtrlMasterAxisResetMethodSel screen = Open<TpsCtrlMasterAxisResetMethodSel>("RevCountersCalibration");
        Ui.Press(screen, "Exclude all");
        Ui.TapBox(Ui.List(screen), 1);
        Assert.True(Ui.List(screen).Items[1].Checked);
        Assert.True(screen.ActionItem.Enabled);
        Ui.TapBox(Ui.List(screen), 1);
        Assert.False(Ui.List(screen).Items[1].Checked);
        Assert.False(screen.ActionItem.Enabled);
        Ui.TapBox(Ui.List(screen), 2);
        Assert.False(Ui.List(screen).Items[2].Checked);
        Assert.False(screen.ActionItem.Enabled);
    }

    /// <summary>
    /// The reset screen checks only the axis whose revolution counters aren't updated. The update
    /// makes axis 1 Calibrated and leaves axis 0 NotCalibrated.
    /// </summary>
    [Fact]
    public void RevolutionCounterUpdateChecksOnlyTheAxisThatNeedsItAndMakesItReady()
    {
        TpsCtrlMasterAxisResetMethodSel screen = Open<TpsCtrlMasterAxisResetMethodSel>("RevCountersCalibration");
        Assert.Equal(new[] { "[ ] 1 Calibrated", "[x] 2 Revolution counters not updated", "[ ] Locked axis" }, Rows(screen));

        Confirm(screen, "Update");
        Assert.Equal("The revolution counters of the axes were updated.", Ui.Answer(_host, "OK"));
        Assert.Equal(MechUnitStatus.Calibrated, _positioner.Axes[1].Status);
        Assert.Equal(MechUnitStatus.NotCalibrated, _positioner.Axes[0].Status);
        Assert.Equal("[ ] 2 Calibrated", Rows(screen)[1]);
    }
}
