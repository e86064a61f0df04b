// Stand-in for the controller access library's error handling and controller object
// (DRAVEVIO.Robotics, DRAVEVIO.Robotics.Dcl). The real library can't be had; this one only keeps
// what the calibration screens call and reports to the console.
using System;
using System.Runtime.ExceptionServices;

namespace DRAVEVIO.Robotics
{
    public enum ReturnCodeRobAPI
    {
        ExecutionStopped = 1, CannotReadProtectedPos, InsufficientRightsOrMastershipNeeded,
        ResultNotFullRank, ToFewOrManyTargets, BadDisplResult, CollapsedPlane, CollapsedNormal,
        TrackNotImplmented, UndefinedFrameCoord, XAxisStartEndIsToClose, DefinitionCollapsed,
        UnknownOriginSwitch, DefinitionPointsAreToClose, PositionOutsideReach,
        PositionConfigurationInconsistent, NameAlreadyDefined, ObjectNotFound
    }

    /// <summary>A controller error; HResult holds its ReturnCodeRobAPI.</summary>
    public class GeneralException : Exception
    {
        public GeneralException(ReturnCodeRobAPI code) : base("Controller error: " + code)
        {
            HResult = (int)code;
        }
    }

    /// <summary>ReThrowException rethrows; every other call writes a report and returns.</summary>
    public class ExceptionHelp
    {
        public static void ReThrowException(object sender, string where, Exception e)
        {
            ExceptionDispatchInfo.Capture(e).Throw();
        }

        public static void GenerateException(object sender, string where, Exception e) { Report(sender, where, e, null); }

        public static void HandleException(object sender, string where, Exception e) { Report(sender, where, e, null); }

        public static void TraceUnhandledSystemExceptions(object sender, string where, Exception e) { Report(sender, where, e, null); }

        public static void TraceHandledSystemExceptions(object sender, string where, Exception e, string note = null)
        {
            Report(sender, where, e, note);
        }

        static void Report(object sender, string where, Exception e, string note)
        {
            Console.WriteLine("[{0}.{1}] {2} {3}", sender == null ? "" : sender.GetType().Name, where, note, e.Message);
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl
{
    public class ExceptionHelp : DRAVEVIO.Robotics.ExceptionHelp { }

    public static class DclConsole
    {
        public static void WriteLine(string format, params object[] args) { Console.WriteLine(format, args); }
    }

    /// <summary>The robot controller. The stand-in only counts the restarts it is asked for.</summary>
    public class Controller : IDisposable
    {
        public enum RestartModeType { Reset }

        /// <summary>Stand-in: the restarts asked for since the last Clear.</summary>
        public static int Restarts { get; private set; }

        public void Restart(RestartModeType mode) { Restarts++; }

        public void Dispose() { }

        /// <summary>Stand-in: empties the in-memory controller (tasks, units, restarts).</summary>
        public static void Clear()
        {
            Restarts = 0;
            Rapid.Task.All.Clear();
            Motion.MechUnit.All.Clear();
            Motion.Motion.Active = null;
        }
    }
}
