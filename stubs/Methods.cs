// Stand-in for the controller's calibration methods (DRAVEVIO.Robotics.Dcl.Rapid): a method
// computes from its own parameters, in memory, and reports through MethodReady.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;

namespace DRAVEVIO.Robotics.Dcl.Rapid
{
    public class MethodParameter
    {
        public MethodParameter(string name, RapidDataType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }
        public string Name { get; private set; }
        public RapidDataType Type { get; private set; }
        public object Value { get; set; }
    }

    public class MethodParameterCollection : List<MethodParameter>
    {
        public MethodParameter GetParamItem(string name) { return Find(p => p.Name == name); }
    }

    public class MethodCollection : List<Method> { }

    public class MethodReadyEventArgs : EventArgs
    {
        public MethodReadyEventArgs(bool success, object result)
        {
            Success = success;
            Result = result;
        }
        public bool Success { get; private set; }
        public object Result { get; private set; }
    }

    public delegate void MethodReadyEventHandler(object sender, MethodReadyEventArgs e);

    public class Method
    {
        MethodParameterCollection _result;

        public Method(string name, string shortName)
        {
            Name = name;
            ShortName = shortName;
            Parameters = new MethodParameterCollection();
        }

        public string Name { get; private set; }
        public string ShortName { get; private set; }
        public MethodParameterCollection Parameters { get; private set; }
        public event MethodReadyEventHandler MethodReady;

        /// <summary>Stand-in: the result that Commit stored in the controller.</summary>
        public MethodParameterCollection CommittedResult { get; private set; }

        /// <summary>With an axis collection, those axes become calibrated. With points, a missing
        /// point or two points closer than 1 mm fail; else the result is the points' mean (X, Y, Z)
        /// and the largest distance of a point from it (MaxError).</summary>
        public void RunMethod()
        {
            _result = null;
            MethodParameter axes = Parameters.Find(p => p.Type == RapidDataType.Axis);
            if (axes != null)
            {
                foreach (AxisInfo axis in (AxisInfoCollection)axes.Value)
                    axis.Status = MechUnitStatus.Calibrated;
            }
            else
            {
                List<RobTarget> points = new List<RobTarget>();
                if (!CollectPoints(Parameters, points) || points.Count == 0)
                    throw new GeneralException(ReturnCodeRobAPI.ToFewOrManyTargets);
                for (int i = 0; i < points.Count; i++)
                    for (int j = i + 1; j < points.Count; j++)
                        if (Distance(points[i], points[j]) < 1.0)
                            throw new GeneralException(ReturnCodeRobAPI.DefinitionPointsAreToClose);
                RobTarget mean = new RobTarget { X = points.Average(p => p.X), Y = points.Average(p => p.Y), Z = points.Average(p => p.Z) };
                _result = new MethodParameterCollection();
                _result.Add(new MethodParameter("X", RapidDataType.Num, Math.Round(mean.X, 2)));
                _result.Add(new MethodParameter("Y", RapidDataType.Num, Math.Round(mean.Y, 2)));
                _result.Add(new MethodParameter("Z", RapidDataType.Num, Math.Round(mean.Z, 2)));
                _result.Add(new MethodParameter("MaxError", RapidDataType.Num, Math.Round(points.Max(p => Distance(p, mean)), 2)));
            }
            if (MethodReady != null)
                MethodReady(this, new MethodReadyEventArgs(true, _result));
        }

        public void Commit() { CommittedResult = _result; }

        static bool CollectPoints(MethodParameterCollection parameters, List<RobTarget> points)
        {
            foreach (MethodParameter p in parameters)
            {
                if (p.Type == (RapidDataType)43 && !CollectPoints((MethodParameterCollection)p.Value, points))
                    return false;
                if (p.Type == RapidDataType.Robtarget)
                {
                    if (p.Value == null)
                        return false;
                    points.Add((RobTarget)p.Value);
                }
            }
            return true;
        }

        static double Distance(RobTarget a, RobTarget b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
        }
    }

    /// <summary>A tool or work object data to calibrate.</summary>
    public class DataCalibBase
    {
        public DataCalibBase(RapidDataInfo info) { RapidDataInfo = info; }
        public RapidDataInfo RapidDataInfo { get; private set; }
        public string Name { get { return RapidDataInfo.Name; } }
    }

    public class ToolDataCalib : DataCalibBase
    {
        public ToolDataCalib(RapidDataInfo info, bool stationary) : base(info) { Stationary = stationary; }
        public bool Stationary { get; private set; }
    }
}
