/*
 * Drives the data-calibration points screen on a host form. Each test fills a shared method
 * collection, opens the screen on a declared data value through Open, then acts through the Ui
 * helpers and checks the combo boxes, the list rows and the committed results. The constructor
 * resets the in-memory controller with Setup.Task before the host form exists, so each test starts
 * from a controller holding only T_ROB1 and MainModule. Every test adds its methods before calling
 * Open, which hands the collection to Init.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Calibration;
using Xunit;

public class DataScreenTests : IDisposable
{
    readonly Form _host;
    readonly TpsCtrlDataMethodPoints _screen = new TpsCtrlDataMethodPoints();
    readonly MethodCollection _methods = new MethodCollection();

    public DataScreenTests()
    {
        Setup.Task();
        _host = Ui.Host();
    }

    public void Dispose() { _host.Dispose(); }

    /// <summary>
    /// Picks a combo box by its place in a depth-first walk of the screen's controls. In these
    /// tests, index 0 is the method selector and index 1 is the point count box, so a layout change
    /// that reorders controls shifts these indices.
    /// </summary>
    ComboBox Box(int index) { return Ui.All(_screen).OfType<ComboBox>().ElementAt(index); }

    /// <summary>
    /// Gives the first column text of each row of the first list view found, which is the screen's
    /// points list.
    /// </summary>
    string[] Rows() { return Ui.List(_screen).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }

    void Open(DataCalibBase data)
    {
        _screen.Init(data, _methods);
        _screen.ShowMe(_host);
    }

    void OpenTool()
    {
        // Added in this order, so selector index 0 is TCP with four points and index 1 is ToolXZ
        // with six.
        _methods.Add(Setup.PointsMethod("TCP", "TCP", "Point1", "Point2", "Point3", "Point4"));
        _methods.Add(Setup.PointsMethod("ToolXZ", "TXZ", "Point1", "Point2", "Point3", "Point4", "Elong1", "Elong2"));
        Open(new ToolDataCalib(Setup.Data("tooldata", "tool1", "[TRUE,[[0,0,100],[1,0,0,0]],[1,[0,0,1],[1,0,0,0],0,0,0]]"), false));
    }

    [Fact]
    public void SwitchingTheMethodListsThatMethodsPoints()
    {
        OpenTool();
        Assert.Equal("TCP (default orientation)", Box(0).Text);
        Assert.Equal(4, Rows().Length);
        // Index 1 switches to ToolXZ, whose two extra parameters appear as elongator rows after
        // the four numbered points.
        Box(0).SelectedIndex = 1;
        Assert.Equal(new[] { "Point 1", "Point 2", "Point 3", "Point 4", "Elongator point 1", "Elongator point 2" }, Rows());
    }

    [Fact]
    public void ChoosingTheNumberOfPointsOfAnNPointMethodResizesItsPoints()
    {
        _methods.Add(Setup.PointsMethod("WobjFrameCalib", "WF", "Point1", "Point2", "Point3"));
        Method pose = new Method("PoseCalib", "PC");
        pose.Parameters.Add(new MethodParameter("NumPoints", RapidDataType.Num, 4));
        // The Points parameter holds a four-point parameter list of its own as its value, matching
        // NumPoints of 4, and the count box is expected to start at 4.
        pose.Parameters.Add(new MethodParameter("Points", (RapidDataType)43, Setup.PointsMethod("", "", "Point1", "Point2", "Point3", "Point4").Parameters));
        _methods.Add(pose);
        Open(new DataCalibBase(Setup.Data("wobjdata", "wobj1", "[FALSE,TRUE,\"\",[[0,0,0],[1,0,0,0]],[[0,0,0],[1,0,0,0]]]")));

        // Index 1 selects PoseCalib, the second method added.
        Box(0).SelectedIndex = 1;
        Assert.Equal("4", Box(1).Text);
        Assert.Equal(4, Rows().Length);
        Box(1).SelectedItem = "5";
        Assert.Equal(new[] { "Point 1", "Point 2", "Point 3", "Point 4", "Point 5" }, Rows());
        // Going from five points down to three drops rows from the end and also writes 3 back into
        // the NumPoints parameter of the method object itself.
        Box(1).SelectedItem = "3";
        Assert.Equal(3, Rows().Length);
        Assert.Equal(3, pose.Parameters.GetParamItem("NumPoints").Value);
    }

    [Fact]
    public void CalculateOnToolDataShowsTheResultAndOkCommitsAndCloses()
    {
        // A calibrated unit made active, so the ModPos presses below read its jogged position.
        MechUnit robot = Setup.Unit("ROB_1", MechUnitStatus.Calibrated);
        new Motion().ActiveMechUnitName = "ROB_1";
        OpenTool();
        // Tapping row 0 first gives ModPos a target row, and each press then moves the selection
        // on.
        Ui.Tap(Ui.List(_screen), 0);
        // Teaches Y at 0, 10, 20 and 30, whose mean is 15, the value the result list and the
        // commit are expected to show.
        for (int i = 0; i < 4; i++)
        {
            robot.Position.Y = 10 * i;
            Ui.Press(_screen, "ModPos");
        }
        Ui.Press(_screen, "OK");
        // The result page may not exist right after OK, so the test polls up to five seconds for
        // it.
        Ui.WaitUntil(() => Ui.Page<TpsCtrlCalculationResult>(_host) != null);
        TpsCtrlCalculationResult result = Ui.Page<TpsCtrlCalculationResult>(_host);
        Assert.Equal("Tool: tool1", result.LabelItemType.Text + " " + result.LabelItem.Text);
        Assert.Equal("15", Ui.List(result).Items[1].SubItems[1].Text);

        Ui.Press(result, "OK");
        Assert.Equal(15.0, _methods[0].CommittedResult.GetParamItem("Y").Value);
        // A null Parent shows the data screen was taken off the host after the commit.
        Assert.Null(_screen.Parent);
    }
}
