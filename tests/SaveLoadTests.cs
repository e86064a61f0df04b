/*
 * Covers saving taught points into a new RAPID module and loading saved data back into the points
 * screen. Each test starts from a fresh task, a one-axis calibrated track and a three-point method
 * on a shown screen. Field initializers run in declaration order before the constructor body, so
 * Setup.Task clears the controller before the track is created. OpenSave teaches all three points,
 * which enables Save, and opens the name dialog. LoadFrom walks the load dialog from the module
 * list to whichever dialog follows it. ModuleText and TaughtX read the results back from the task
 * and the method.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Calibration;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

public class SaveLoadTests : IDisposable
{
    readonly Form _host;
    readonly Task _task = Setup.Task();
    readonly MechUnit _track = Setup.Unit("TRACK_1", MechUnitStatus.Calibrated);
    readonly Method _method = Setup.PointsMethod("LinTrackCalibration", "BF", "Point1", "Point2", "Point3");
    readonly TpsCtrlMechUnitMethodPoints _screen = new TpsCtrlMechUnitMethodPoints();

    public SaveLoadTests()
    {
        _host = Ui.Host();
        _screen.Init(_track, _method);
        _screen.ShowMe(_host);
    }

    public void Dispose() { _host.Dispose(); }

    void Teach()
    {
        Ui.Tap(Ui.List(_screen), 0);
        for (int i = 1; i <= 3; i++)
        {
            // Rows 0 to 2 get X of 100, 200 and 300, the values the saved declarations are checked
            // against.
            _track.Position.X = 100 * i;
            Ui.Press(_screen, "ModPos");
        }
    }

    GTPUMasterDialog_Input1 OpenSave()
    {
        Teach();
        Ui.Press(_screen, "Save...");
        return Ui.Page<GTPUMasterDialog_Input1>(_host);
    }

    static TextBox NameBox(Control page) { return Ui.All(page).OfType<TextBox>().First(); }

    string ModuleText(string name)
    {
        // Finds the module by name among the task's modules and wraps it only long enough to read
        // its text.
        using (Module module = new Module(_task.Modules.Single(m => m.Name == name)))
            return module.Text;
    }

    double TaughtX(int row) { return ((RobTarget)_method.Parameters[row].Value).X; }

    [Fact]
    public void SaveProposesAFreeNameAndWritesOneDeclarationPerPoint()
    {
        GTPUMasterDialog_Input1 add = OpenSave();
        // The proposed name joins the method's short name and the unit name. Once BF_TRACK_1
        // exists, the next proposal appends 1, giving BF_TRACK_11.
        Assert.Equal("BF_TRACK_1", NameBox(add).Text);
        Ui.Press(add, "OK");
        // Each point is named p, then the short name, an underscore and the parameter name. A
        // confirmation comes first, then the report of what was saved.
        Assert.Equal("Module BF_TRACK_1 will be created with pBF_Point1, pBF_Point2, pBF_Point3. Continue?", Ui.Answer(_host, "Yes"));
        Assert.Equal("Saved pBF_Point1, pBF_Point2, pBF_Point3 in module BF_TRACK_1.", Ui.Answer(_host, "OK"));
        string text = ModuleText("BF_TRACK_1");
        // Declarations follow parameter order, each a LOCAL VAR robtarget holding the taught X.
        // Only the start of each value is checked.
        Assert.StartsWith("MODULE BF_TRACK_1\n  ! Points are read in order of declaration.", text);
        Assert.Contains("LOCAL VAR robtarget pBF_Point2 := [[200,0,0],", text);
        Assert.Contains("pBF_Point3 := [[300,0,0],", text);

        Ui.Press(_screen, "Save...");
        Assert.Equal("BF_TRACK_11", NameBox(Ui.Page<GTPUMasterDialog_Input1>(_host)).Text);
    }

    [Fact]
    public void ABlankNameTurnsTheActionOffAndTheAlphaPadRefusesABadName()
    {
        GTPUMasterDialog_Input1 add = OpenSave();
        TextBox name = NameBox(add);
        // Whitespace alone counts as blank, like an empty name, and turns the action off.
        name.Text = "  ";
        Assert.False(add.ActionItem.Enabled);
        name.Text = "Points";
        Assert.True(add.ActionItem.Enabled);
        name.Text = string.Empty;
        Assert.False(add.ActionItem.Enabled);

        // Entering a name through the ABC pad: a name starting with a digit is refused, the pad
        // stays open on the dialog, and the name box keeps its earlier empty text.
        Ui.All(add).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "ABC...").PerformClick();
        AlphaPad pad = Ui.Page<AlphaPad>(_host);
        pad.SelectedText = "1Points";
        Ui.All(pad).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick();
        Assert.Contains("not a valid RAPID name", Ui.Answer(_host, "OK"));
        Assert.Same(add, pad.Parent);
        Assert.Equal(string.Empty, name.Text);
    }

    void SaveWhileExecutionStopped(string answer)
    {
        // A stopped task makes the save ask about the program pointer after the first
        // confirmation. The answer argument picks the branch.
        _task.ExecutionStopped = true;
        Ui.Press(OpenSave(), "OK");
        Ui.Answer(_host, "Yes");
        Assert.Equal("Execution is stopped in task T_ROB1. Reset its program pointer and save?", Ui.Answer(_host, answer));
    }

    [Fact]
    public void ExecutionStoppedAndYesResetsTheProgramPointerAndSaves()
    {
        SaveWhileExecutionStopped("Yes");
        Assert.StartsWith("Saved pBF_Point1, pBF_Point2, pBF_Point3", Ui.Answer(_host, "OK"));
        Assert.Contains("pBF_Point1 := [[100,0,0],", ModuleText("BF_TRACK_1"));
        // Yes also clears ExecutionStopped on the task.
        Assert.False(_task.ExecutionStopped);
    }

    [Fact]
    public void ExecutionStoppedAndNoShowsTheErrorAndDeletesTheModule()
    {
        SaveWhileExecutionStopped("No");
        // No aborts the write, and the module created for it is removed again.
        Assert.Equal("The points could not be saved. Module BF_TRACK_1 will be deleted.", Ui.Answer(_host, "OK"));
        Assert.DoesNotContain(_task.Modules, m => m.Name == "BF_TRACK_1");
    }

    [Fact]
    public void NoMastershipRetriesOnceThenShowsTheErrorAndDeletesTheModule()
    {
        // Refused mastership makes the write fail. The write error box comes first, then the same
        // deletion notice as a refused reset.
        _task.MastershipRefused = true;
        Ui.Press(OpenSave(), "OK");
        Ui.Answer(_host, "Yes");
        Assert.Equal("The points could not be written.", Ui.Answer(_host, "OK"));
        Assert.Equal("The points could not be saved. Module BF_TRACK_1 will be deleted.", Ui.Answer(_host, "OK"));
        Assert.DoesNotContain(_task.Modules, m => m.Name == "BF_TRACK_1");
    }

    /// <summary>
    /// moduleRow indexes the module list of the select dialog, and screen defaults to this class's
    /// points screen. The returned page is whatever is front-most after OK: the hand-link dialog
    /// when some names do not match.
    /// </summary>
    GTPUMasterDialog_Input1 LoadFrom(int moduleRow, TpsCtrlMasterMethodPoints screen = null)
    {
        Ui.Press(screen ?? _screen, "Load...");
        GTPUMasterDialog_Input1 select = Ui.Page<GTPUMasterDialog_Input1>(_host);
        // Every load checks that the module list carries exactly two small images.
        Assert.Equal(2, Ui.List(select).SmallImageList.Images.Count);
        Ui.Tap(Ui.List(select), moduleRow);
        Ui.Press(select, "OK");
        return Ui.Page<GTPUMasterDialog_Input1>(_host);
    }

    [Fact]
    public void LoadLinksThePointsByNameAndReplacesTheTaughtOnesAfterAsking()
    {
        // Saved is added after MainModule, so it is row 1 in the module list. Its points are
        // declared out of order, so a match shows that linking goes by name, not by position.
        _task.NewModule("Saved", "Saved.mod", 0);
        Setup.Point("Saved", "pBF_Point3", 30);
        Setup.Point("Saved", "pBF_Point1", 10);
        Setup.Point("Saved", "pBF_Point2", 20);
        Teach();
        LoadFrom(1);
        Assert.Equal("Loading replaces the points taught. Continue?", Ui.Answer(_host, "Yes"));
        Assert.Equal("Loaded: Point1, Point2, Point3.", Ui.Answer(_host, "OK"));
        Assert.Equal(new[] { 10.0, 20, 30 }, new[] { TaughtX(0), TaughtX(1), TaughtX(2) });
    }

    /// <summary>A points screen whose point is a pose.</summary>
    class PoseMethodPoints : TpsCtrlMechUnitMethodPoints
    {
        /// <summary>
        /// Makes the screen describe its one point as Frame of type pose, which the load below
        /// matches to the pPF_Frame persistent.
        /// </summary>
        protected override ArrayList GenerateDataToSave() { return new ArrayList { new DataEx("Frame", "pose", null) }; }
    }

    [Fact]
    public void LoadLinksAPosePointByName()
    {
        // Declared in MainModule, row 0 of the module list, under the p, short name, underscore,
        // point naming pattern.
        Setup.Data("pose", "pPF_Frame", "[[1,2,3],[1,0,0,0]]");
        Method method = Setup.PointsMethod("PoseFrame", "PF", "Frame");
        PoseMethodPoints screen = new PoseMethodPoints();
        screen.Init(_track, method);
        screen.ShowMe(_host);
        LoadFrom(0, screen);
        Assert.Equal("Loaded: Frame.", Ui.Answer(_host, "OK"));
        Assert.Equal("[[1,2,3],[1,0,0,0]]", method.Parameters[0].Value.ToString());
    }

    [Fact]
    public void LoadWithANameThatDoesNotMatchLinksItByHandFromTheUnusedData()
    {
        // No pBF_Point3 exists, so Point3 is left to be linked by hand, and pSpare is the only
        // unlinked data offered.
        _task.NewModule("Saved", "Saved.mod", 0);
        Setup.Point("Saved", "pBF_Point1", 10);
        Setup.Point("Saved", "pBF_Point2", 20);
        Setup.Point("Saved", "pSpare", 33);
        GTPUMasterDialog_Input1 link = LoadFrom(1);
        Assert.Equal("Some points have no data of the same name in the module. Link them by hand?", Ui.Answer(_host, "Yes"));
        Assert.Equal("-", Ui.List(link).Items[2].SubItems[1].Text);

        Ui.Tap(Ui.List(link), 2);
        System.Windows.Forms.ComboBox data = Ui.All(link).OfType<System.Windows.Forms.ComboBox>().Single();
        Assert.Equal(new[] { "pSpare" }, data.Items.Cast<object>().Select(o => o.ToString()));
        data.SelectedIndex = 0;
        // Lets the screen handle the selection before the row text is read.
        Ui.Pump();
        Assert.Equal("Saved/pSpare", Ui.List(link).Items[2].SubItems[1].Text);

        Ui.Press(link, "OK");
        Assert.Equal("Loaded: Point1, Point2, Point3.", Ui.Answer(_host, "OK"));
        // Point3 takes pSpare's X of 33, while the other two are linked by name.
        Assert.Equal(new[] { 10.0, 20, 33 }, new[] { TaughtX(0), TaughtX(1), TaughtX(2) });
    }
}
