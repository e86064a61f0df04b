// Stand-in for the controller's motion access (DRAVEVIO.Robotics.Dcl.Motion,
// DRAVEVIO.Robotics.Controllers.MotionDomain): mechanical units with axes and a position that the
// host sets, as jogging would.
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    public enum MechanicalUnitType { MotionModIR, MotionModIRExtMechunit, MechUnitOwnCtrl }
}

namespace DRAVEVIO.Robotics.Dcl.Motion
{
    using DRAVEVIO.Robotics.Controllers.MotionDomain;

    public enum MechUnitStatus { Calibrated, NotCalibrated, NotBaseFrCounterUpd, NotCommutated, Locked }

    public class AxisInfo
    {
        public AxisInfo(string name, MechUnitStatus status)
        {
            Name = name;
            Status = status;
        }
        public string Name { get; private set; }
        /// <summary>Stand-in: the axis status, which the host sets and a method changes.</summary>
        public MechUnitStatus Status { get; set; }
    }

    public class AxisInfoCollection : List<AxisInfo> { }

    public static class Axis
    {
        public static MechUnitStatus GetAxisStatus(AxisInfo axis) { return axis.Status; }
    }

    public class MechUnitInfo
    {
        public MechUnitInfo(string name, MechanicalUnitType type, string task)
        {
            Name = name;
            Type = type;
            Task = task;
            Axes = new AxisInfoCollection();
        }
        public string Name { get; private set; }
        public MechanicalUnitType Type { get; private set; }
        public string Task { get; private set; }
        public AxisInfoCollection Axes { get; private set; }
    }

    /// <summary>A mechanical unit; a new one joins the controller under its name.</summary>
    public class MechUnit
    {
        internal static readonly Dictionary<string, MechUnit> All = new Dictionary<string, MechUnit>();

        public MechUnit(MechUnitInfo info)
        {
            MechUnitInfo = info;
            Position = new RobTarget();
            All[info.Name] = this;
        }

        public MechUnitInfo MechUnitInfo { get; private set; }
        public string Task { get { return MechUnitInfo.Task; } }
        public AxisInfoCollection Axes { get { return MechUnitInfo.Axes; } }

        /// <summary>Stand-in: the unit's current position, which the host jogs.</summary>
        public RobTarget Position { get; private set; }

        /// <summary>The current position; false while the unit isn't calibrated.</summary>
        public bool GetPosition(ref RobTarget target, CoordinateSystemType coordinates)
        {
            if (GetMechUnitStatus(MechUnitInfo) != MechUnitStatus.Calibrated)
                return false;
            target = new RobTarget();
            target.FillFromString(Position.ToString());
            return true;
        }

        public static bool GetPosition(string name, ref RobTarget target, CoordinateSystemType coordinates)
        {
            MechUnit unit;
            return name != null && All.TryGetValue(name, out unit) && unit.GetPosition(ref target, coordinates);
        }

        /// <summary>The stand-in's units carry no tool: tool0 is the unit's own position.</summary>
        public static bool GetPositionTool0(string name, ref RobTarget target, CoordinateSystemType coordinates)
        {
            return GetPosition(name, ref target, coordinates);
        }

        /// <summary>Not commutated, else not calibrated, else revolution counters not updated,
        /// else calibrated; locked axes don't count.</summary>
        public static MechUnitStatus GetMechUnitStatus(MechUnitInfo info)
        {
            MechUnitStatus[] order = { MechUnitStatus.NotCommutated, MechUnitStatus.NotCalibrated, MechUnitStatus.NotBaseFrCounterUpd };
            foreach (MechUnitStatus status in order)
                if (info.Axes.Exists(a => a.Status == status))
                    return status;
            return MechUnitStatus.Calibrated;
        }
    }

    public class Motion : System.IDisposable
    {
        internal static string Active;

        /// <summary>The active unit; the host sets it.</summary>
        public string ActiveMechUnitName
        {
            get { return Active; }
            set { Active = value; }
        }

        public void Dispose() { }
    }
}
