/*
 * Declares one contract: a calibration view is initialised from a mechanical unit and a
 * calibration method.
 */
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using RO = DRAVEVIO.Robotics;
using Tps = DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Motion;
namespace DRAVEVIO.Robotics.Tps.Calibration
{
    public interface IMechCalibUI {
        void Init(MechUnit mechUnit, Method method);
    }
}
