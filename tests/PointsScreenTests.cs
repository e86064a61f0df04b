/*
 * Exercises the mechanical-unit points screen for a three-point LinTrackCalibration method on the
 * one-axis unit TRACK_1. The tests cover teaching rows with ModPos, resetting, cancelling, and
 * running the calculation through to its result page or its error boxes. The constructor builds a
 * fresh controller, unit, method and screen for each test and shows the screen on the host, so
 * each test can start pressing at once. Teach is the shared step: it selects row 0, then moves the
 * track to each given X and presses ModPos, relying on the screen to move the selection to the
 * next row after each press.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Calibration;
using Xunit;

public class PointsScreenTests : IDisposable
{
    readonly Form _host;
    readonly MechUnit _track;
    /// <summary>
    /// Three robtarget parameters with no value. The tests read each parameter's Value to see what
    /// ModPos stored.
    /// </summary>
    readonly Method _method = Setup.PointsMethod("LinTrackCalibration", "BF", "Point1", "Point2", "Point3");
    readonly TpsCtrlMechUnitMethodPoints _screen = new TpsCtrlMechUnitMethodPoints();

    public PointsScreenTests()
    {
        Setup.Task();
        _track = Setup.Unit("TRACK_1", MechUnitStatus.Calibrated);
        _host = Ui.Host();
        _screen.Init(_track, _method);
        _screen.ShowMe(_host);
    }

    public void Dispose() { _host.Dispose(); }

    void Teach(params double[] xs)
    {
        // A second call restarts from row 0 and overwrites points already taught.
        Ui.Tap(Ui.List(_screen), 0);
        foreach (double x in xs)
        {
            _track.Position.X = x;
            Ui.Press(_screen, "ModPos");
        }
    }

    [Fact]
    public void ModPosTeachesTheJoggedPositionRowByRowAndResetAllClearsIt()
    {
        ListView list = Ui.List(_screen);
        Teach(100, 200);

        Assert.Equal(100, ((RobTarget)_method.Parameters[0].Value).X);
        Assert.Equal(200, ((RobTarget)_method.Parameters[1].Value).X);
        // After two presses, the second row shows Modified and the third is still untaught and
        // selected. OK and Save stay off until all three points exist.
        Assert.Equal("Modified", list.Items[1].SubItems[1].Text);
        Assert.Equal("-", list.Items[2].SubItems[1].Text);
        Assert.Equal(2, list.SelectedIndices[0]);
        Assert.False(Ui.Item(_screen, "OK").Enabled);
        Assert.False(Ui.Item(_screen, "Save...").Enabled);

        // Re-teaching from row 0 overwrites the two points and adds the third, which turns OK and
        // Save on.
        Teach(100, 200, 300);
        Assert.True(Ui.Item(_screen, "OK").Enabled);
        Assert.True(Ui.Item(_screen, "Save...").Enabled);

        Ui.Press(_screen, "Reset all");
        // Answering Yes clears every parameter value, and the first row shows - again.
        Assert.Equal("Clear every point taught?", Ui.Answer(_host, "Yes"));
        Assert.All(_method.Parameters, p => Assert.Null(p.Value));
        Assert.Equal("-", Ui.List(_screen).Items[0].SubItems[1].Text);
        Assert.False(Ui.Item(_screen, "OK").Enabled);
    }

    [Fact]
    public void ModPosOnAUnitThatIsNotCalibratedStoresNothing()
    {
        // Setting the only axis of the unit to not calibrated is enough for ModPos to refuse and
        // leave the parameter empty.
        _track.Axes[0].Status = MechUnitStatus.NotCalibrated;
        Teach(100);
        Assert.Contains("not calibrated", Ui.Answer(_host, "OK"));
        Assert.Null(_method.Parameters[0].Value);
    }

    [Fact]
    public void CancelAfterATapAsksFirstAndNoKeepsTheScreen()
    {
        // A single tap already counts as a change. Cancel asks before leaving, No keeps the screen
        // parented to the host, and Yes removes it.
        Ui.Tap(Ui.List(_screen), 0);
        Ui.Press(_screen, "Cancel");
        Assert.Equal("Points taught will be lost. Quit?", Ui.Answer(_host, "No"));
        Assert.Same(_host, _screen.Parent);

        Ui.Press(_screen, "Cancel");
        Ui.Answer(_host, "Yes");
        Assert.Null(_screen.Parent);
    }

    [Fact]
    public void CalculateShowsTheResultAndOkCommitsAndRestarts()
    {
        // With X at 100, 200 and 600, the mean is 300, the expected X. The expected MaxError of
        // 300 is the distance from 600 to that mean.
        Teach(100, 200, 600);
        Ui.Press(_screen, "OK");
        Ui.WaitUntil(() => Ui.Page<TpsCtrlCalculationResult>(_host) != null);
        TpsCtrlCalculationResult result = Ui.Page<TpsCtrlCalculationResult>(_host);
        ListView values = Ui.List(result);
        // Only rows 0 and 3 of the result list, X and MaxError, are checked.
        Assert.Equal(new[] { "X", "300" }, new[] { values.Items[0].Text, values.Items[0].SubItems[1].Text });
        Assert.Equal(new[] { "MaxError", "300" }, new[] { values.Items[3].Text, values.Items[3].SubItems[1].Text });

        Ui.Press(result, "OK");
        Assert.Equal(300.0, _method.CommittedResult.GetParamItem("X").Value);
        // After the commit, the screen offers a controller restart. Yes is counted by
        // Controller.Restarts, and the screen is removed.
        Assert.Contains("Restart the controller now?", Ui.Answer(_host, "Yes"));
        Assert.Equal(1, Controller.Restarts);
        Assert.Null(_screen.Parent);
    }

    [Fact]
    public void CalculateWithTwoPointsAtOneSpotTellsWhyAndKeepsTheScreenUsable()
    {
        // 100 and 100.5 are only half a unit apart, which the calculation rejects as too close.
        // Two boxes follow, each awaited in turn: the specific reason, then the general notice.
        Teach(100, 100.5, 300);
        Ui.Press(_screen, "OK");
        Ui.WaitUntil(() => Ui.Message(_host) != null);
        Assert.Equal("Two definition points are too close to each other.", Ui.Answer(_host, "OK"));
        Ui.WaitUntil(() => Ui.Message(_host) != null);
        Assert.Equal("The calibration was not done.", Ui.Answer(_host, "OK"));
        // The screen is enabled again, no result page opened, and nothing was committed.
        Assert.True(_screen.Enabled);
        Assert.Null(Ui.Page<TpsCtrlCalculationResult>(_host));
        Assert.Null(_method.CommittedResult);
    }

    [Fact]
    public void CalculateThatFailsWithAnotherErrorTellsAndKeepsTheScreenUsable()
    {
        Teach(100, 200, 300);
        // A throwing MethodReady handler makes the calculation fail for a reason unrelated to the
        // points. The screen is expected to show the generic failure text, then the same closing
        // notice.
        _method.MethodReady += delegate { throw new InvalidOperationException("connection lost"); };
        Ui.Press(_screen, "OK");
        Ui.WaitUntil(() => Ui.Message(_host) != null);
        Assert.Equal("The calibration method failed.", Ui.Answer(_host, "OK"));
        Ui.WaitUntil(() => Ui.Message(_host) != null);
        Assert.Equal("The calibration was not done.", Ui.Answer(_host, "OK"));
        Assert.True(_screen.Enabled);
    }
}
