/*
 * Checks the texts the resource manager gives for methods and for unit states, with no screen or
 * controller setup. The assembly-level attribute turns off parallel test runs for the whole
 * assembly. As a result, the shared in-memory controller and the UI hosts used by the other
 * classes are never touched by two tests at once.
 */
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Calibration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ResourceManagerTests
{
    readonly CalibTpsResourceManager _rm = new CalibTpsResourceManager();

    [Fact]
    public void GetDescNamesKnownMethodsAndFallsBackToTheRawName()
    {
        Assert.Equal("TCP and Z", _rm.GetDesc(new Method("ToolZ", "TZ")));

        // RotAxisCalibration falls back to its raw name until it has an AxisNo parameter. With
        // AxisNo set to 2, it is described as four points on that axis.
        Method rotAxis = new Method("RotAxisCalibration", "RA");
        Assert.Equal("RotAxisCalibration", _rm.GetDesc(rotAxis));
        rotAxis.Parameters.Add(new MethodParameter("AxisNo", RapidDataType.Num, 2));
        Assert.Equal("4 points, axis 2", _rm.GetDesc(rotAxis));

        Assert.Equal("NoSuchMethod", _rm.GetDesc(new Method("NoSuchMethod", "NS")));
    }

    [Theory]
    [InlineData(MechUnitStatus.NotCommutated, MechUnitStatus.NotCalibrated, "Not commutated")]
    [InlineData(MechUnitStatus.NotBaseFrCounterUpd, MechUnitStatus.NotCalibrated, "Not calibrated")]
    [InlineData(MechUnitStatus.Calibrated, MechUnitStatus.NotBaseFrCounterUpd, "Revolution counters not updated")]
    [InlineData(MechUnitStatus.Calibrated, MechUnitStatus.Locked, "Calibrated")]
    public void GetStatusMechUnitTakesTheWorstAxisAndSkipsLockedOnes(MechUnitStatus first, MechUnitStatus second, string text)
    {
        // Each case builds a two-axis unit. NotCommutated outranks NotCalibrated, NotCalibrated
        // outranks NotBaseFrCounterUpd, and a Locked axis is left out so the other axis decides.
        MechUnitInfo unit = new MechUnitInfo("STN_1", MechanicalUnitType.MechUnitOwnCtrl, "T_ROB1");
        unit.Axes.Add(new AxisInfo("1", first));
        unit.Axes.Add(new AxisInfo("2", second));
        Assert.Equal(text, _rm.GetStatusMechUnit(unit));
    }
}
