// The example: plays the teach pendant host for one calibration screen, on the stand-in controller.
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Calibration;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

/// <summary>
/// Main fills the controller model, opens the calibration screen named by the argument in a host
/// window with jog fields, and after that window closes prints what the methods committed, the
/// positioner's axis states and the restart count.
/// </summary>
static class Program
{
    const string Usage = "usage: Example fine|revcounter|baseframe|tool|wobj";

    /// <summary>
    /// Windows Forms expects its UI thread to run in a single-threaded apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        // Exactly one argument is taken; otherwise name is null, which Array.IndexOf never finds
        // in the list, so usage is printed. The match is case-sensitive.
        string name = args.Length == 1 ? args[0] : null;
        if (Array.IndexOf(new[] { "fine", "revcounter", "baseframe", "tool", "wobj" }, name) < 0)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        // The controller: task T_ROB1, its units, a module with saved points, tool and work object.
        new Task(new TaskInfo("T_ROB1")).NewModule("CalibData", "CalibData.mod", 0);
        MechUnit robot = Unit("ROB_1", MechanicalUnitType.MotionModIR, MechUnitStatus.Calibrated, MechUnitStatus.Calibrated,
            MechUnitStatus.Calibrated, MechUnitStatus.Calibrated, MechUnitStatus.Calibrated, MechUnitStatus.Calibrated);
        new Motion().ActiveMechUnitName = "ROB_1";
        MechUnit track = Unit("TRACK_1", MechanicalUnitType.MotionModIRExtMechunit, MechUnitStatus.Calibrated);
        // Unit names these axes "1", "2" and "3". Axis 1 is the one the fine screen checks
        // (NotCalibrated), axis 2 the one the revolution counter screen checks
        // (NotBaseFrCounterUpd), and the locked axis 3 matches neither.
        MechUnit positioner = Unit("STN_1", MechanicalUnitType.MechUnitOwnCtrl,
            MechUnitStatus.NotCalibrated, MechUnitStatus.NotBaseFrCounterUpd, MechUnitStatus.Locked);
        // i = 1, 2, 3 give X 500, 1000, 1500 and Y 20, 80, 180.
        for (int i = 1; i <= 3; i++)
            Declare("robtarget", "pBF_Point" + i, new RobTarget { X = 500 * i, Y = 20 * i * i }.ToString());
        // Integer division and remainder put the four points at Z 400 on a small grid: (830, 0),
        // (800, 30), (830, 30), (800, 60).
        for (int i = 1; i <= 4; i++)
            Declare("robtarget", "pTCP_Point" + i, new RobTarget { X = 800 + 30 * (i % 2), Y = 30 * (i / 2), Z = 400 }.ToString());
        Method baseFrame = Points(new Method("LinTrackCalibration", "BF"), "Point", 3);
        MethodCollection toolMethods = new MethodCollection();
        toolMethods.Add(Points(new Method("TCP", "TCP"), "Point", 4));
        // Chained Points calls append in order, so ToolZ lists Point1 to Point4 and then Elong1.
        // ToolXZ on the next line ends with Elong1 and Elong2.
        toolMethods.Add(Points(Points(new Method("ToolZ", "TZ"), "Point", 4), "Elong", 1));
        toolMethods.Add(Points(Points(new Method("ToolXZ", "TXZ"), "Point", 4), "Elong", 2));
        MethodCollection wobjMethods = new MethodCollection();
        wobjMethods.Add(Points(new Method("WobjFrameCalib", "WF"), "Point", 3));
        Method pose = new Method("PoseCalib", "PC");
        pose.Parameters.Add(new MethodParameter("NumPoints", RapidDataType.Num, 4));
        // This parameter of type 43 holds a whole collection, Point1 to Point4, taken from an
        // unnamed method. TpsCtrlDataMethodPoints finds it by that name and type, and reads
        // NumPoints 4 to set its point count.
        pose.Parameters.Add(new MethodParameter("Points", (RapidDataType)43, Points(new Method("", ""), "Point", 4).Parameters));
        wobjMethods.Add(pose);

        // The screen named on the command line, and the unit it reads.
        GTPUMasterDialog screen;
        // jogged stays the robot for tool and wobj. The branches below switch it to the track or
        // the positioner, and the jog label and fields use its final value.
        MechUnit jogged = robot;
        if (name == "tool" || name == "wobj")
        {
            TpsCtrlDataMethodPoints data = new TpsCtrlDataMethodPoints();
            if (name == "tool")
                data.Init(new ToolDataCalib(Declare("tooldata", "tool1", "[TRUE,[[0,0,120],[1,0,0,0]],[1.5,[0,0,40],[1,0,0,0],0,0,0]]"), false), toolMethods);
            else
                data.Init(new DataCalibBase(Declare("wobjdata", "wobj1", "[FALSE,TRUE,\"\",[[600,0,200],[1,0,0,0]],[[0,0,0],[1,0,0,0]]]")), wobjMethods);
            screen = data;
        }
        else
        {
            IMechCalibUI mech;
            if (name == "baseframe")
            {
                mech = new TpsCtrlMechUnitMethodPoints();
                // The assignment inside the argument both picks the track for jogging and passes
                // it to the screen.
                mech.Init(jogged = track, baseFrame);
            }
            else
            {
                // The cast gives the conditional operator a type that both branches convert to.
                mech = name == "fine" ? (IMechCalibUI)new TpsCtrlMasterAxisCalibMethodSel() : new TpsCtrlMasterAxisResetMethodSel();
                mech.Init(jogged = positioner, new Method(name == "fine" ? "FineCalibration" : "RevCountersCalibration", "AX"));
            }
            screen = (GTPUMasterDialog)mech;
        }
        screen.Text = "Calibration";

        // The host window: the screen above, the jog fields below.
        Form host = new Form { Text = "Teach pendant", ClientSize = new Size(640, 480), FormBorderStyle = FormBorderStyle.FixedSingle, MaximizeBox = false };
        Panel area = new Panel { Bounds = new Rectangle(0, 0, 640, 440) };
        host.Controls.Add(area);
        host.Controls.Add(new Label { Text = "Jog " + jogged.MechUnitInfo.Name + ":", Bounds = new Rectangle(8, 452, 110, 20) });
        string[] axes = { "X", "Y", "Z" };
        for (int i = 0; i < 3; i++)
        {
            // This keeps a copy per pass. The for variable is one variable shared by all closures,
            // so without the copy every handler would see 3 after the loop and write Z.
            int axis = i;
            NumericUpDown field = new NumericUpDown { Minimum = -5000, Maximum = 5000, DecimalPlaces = 1, Increment = 10, Bounds = new Rectangle(150 + 160 * i, 448, 110, 24) };
            field.ValueChanged += delegate
            {
                double value = (double)field.Value;
                // Every change writes the value straight into the jogged unit's position, one axis
                // per field.
                if (axis == 0) jogged.Position.X = value;
                else if (axis == 1) jogged.Position.Y = value;
                else jogged.Position.Z = value;
            };
            host.Controls.Add(new Label { Text = axes[i], Bounds = new Rectangle(130 + 160 * i, 452, 20, 20) });
            host.Controls.Add(field);
        }
        // Closing the screen closes the host, which ends Application.Run below and leads to the
        // printout.
        screen.Closed += delegate { host.Close(); };
        host.Shown += delegate { screen.ShowMe(area); };
        Application.Run(host);

        // What the screen left in the controller.
        foreach (Method method in new[] { baseFrame, toolMethods[0], toolMethods[1], toolMethods[2], wobjMethods[0], pose })
            if (method.CommittedResult != null)
                Console.WriteLine("{0} committed: {1}", method.Name, string.Join(", ", method.CommittedResult.ConvertAll(p => p.Name + " " + p.Value)));
        foreach (AxisInfo axis in positioner.Axes)
            Console.WriteLine("STN_1 axis {0}: {1}", axis.Name, axis.Status);
        Console.WriteLine("controller restarts: {0}", DRAVEVIO.Robotics.Dcl.Controller.Restarts);
        return 0;
    }

    /// <summary>
    /// The unit gets one axis per status, named "1" upward in argument order; no statuses gives a
    /// unit without axes.
    /// </summary>
    static MechUnit Unit(string name, MechanicalUnitType type, params MechUnitStatus[] axes)
    {
        MechUnitInfo info = new MechUnitInfo(name, type, "T_ROB1");
        for (int i = 0; i < axes.Length; i++)
            info.Axes.Add(new AxisInfo((i + 1).ToString(), axes[i]));
        return new MechUnit(info);
    }

    /// <summary>
    /// Appends count robtarget parameters named prefix1 to prefixN, each with a null value, after
    /// any already there. It returns the same method so calls can nest; a count below 1 adds none.
    /// </summary>
    static Method Points(Method method, string prefix, int count)
    {
        for (int i = 1; i <= count; i++)
            method.Parameters.Add(new MethodParameter(prefix + i, RapidDataType.Robtarget, null));
        return method;
    }

    /// <summary>
    /// Writes a persistent variable into module CalibData of T_ROB1, then browses that module for
    /// the type and returns the first entry with the name.
    /// </summary>
    static RapidDataInfo Declare(string type, string name, string value)
    {
        // The parent URL must name the module created at the start of Main. The write comes before
        // the browse so that the new data is found.
        RapidData data = new RapidData(type) { ParentUrl = "/T_ROB1/CalibData", Name = name, SymbolType = SymbolType.Persistent };
        data.Write(value, RapidData.ValueType.Full);
        using (RapidDataBrowser browser = new RapidDataBrowser())
            return browser.GetRapidData("/T_ROB1/CalibData", type, false, true, SymbolSearchMethod.Block).Find(d => d.Name == name);
    }
}
