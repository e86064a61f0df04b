using System;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace DRAVEVIO.Robotics.Tps.Calibration
{
    /// <summary>
    /// Points screen of a mechanical unit's calibration method. The committed result takes effect
    /// after a restart, so the operator is asked whether to restart the controller now.
    /// </summary>
    public class TpsCtrlMechUnitMethodPoints : TpsCtrlMasterMethodPoints, IMechCalibUI
    {
        public new void Init(MechUnit mechUnit, Method method)
        {
            base.Init(mechUnit, method);
            LabelItemType.Text = _calibTpsRM.GetString("VIEWCAL_TXT_MECHUNIT:");
            LabelDescription.Text = _calibTpsRM.GetDesc(method);
        }

        protected override void ReStartDialog()
        {
            try
            {
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(Restart_Closed),
                    _calibTpsRM.GetString("VIEWCAL_TXT_RESTART"), _calibTpsRM.GetString("VIEWCAL_TXT_GTPUWARNING"),
                    MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ReStartDialog", e);
            }
        }
    }
}
