using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;

/// <summary>Sets the in-memory controller up as the tests need it.</summary>
static class Setup
{
    public static MechUnit Unit(string name, params MechUnitStatus[] axes)
    {
        MechUnitInfo info = new MechUnitInfo(name, MechanicalUnitType.MotionModIRExtMechunit, "T_ROB1");
        for (int i = 0; i < axes.Length; i++)
            info.Axes.Add(new AxisInfo((i + 1).ToString(), axes[i]));
        return new MechUnit(info);
    }

    public static Method PointsMethod(string name, string shortName, params string[] points)
    {
        Method method = new Method(name, shortName);
        foreach (string point in points)
            method.Parameters.Add(new MethodParameter(point, RapidDataType.Robtarget, null));
        return method;
    }

    /// <summary>Declares a robtarget at x in a module, as a program would.</summary>
    public static void Point(string module, string name, double x)
    {
        RapidData data = new RapidData("robtarget") { ParentUrl = "/T_ROB1/" + module, Name = name, SymbolType = SymbolType.Variable };
        data.Write(new DRAVEVIO.Robotics.Controllers.RapidDomain.RobTarget { X = x }.ToString(), RapidData.ValueType.Full);
    }

    /// <summary>Declares a persistent in MainModule and gives back its declaration.</summary>
    public static RapidDataInfo Data(string type, string name, string value)
    {
        RapidData data = new RapidData(type) { ParentUrl = "/T_ROB1/MainModule", Name = name, SymbolType = SymbolType.Persistent };
        data.Write(value, RapidData.ValueType.Full);
        using (RapidDataBrowser browser = new RapidDataBrowser())
            return browser.GetRapidData("/T_ROB1/MainModule", type, false, true, SymbolSearchMethod.Block).Find(d => d.Name == name);
    }

    /// <summary>An empty controller with task T_ROB1 holding MainModule.</summary>
    public static Task Task()
    {
        Controller.Clear();
        Task task = new Task(new TaskInfo("T_ROB1"));
        task.NewModule("MainModule", "MainModule.mod", 0);
        return task;
    }
}
