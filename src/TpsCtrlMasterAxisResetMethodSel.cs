/*
 * Revolution counter update screen built on the inherited axis selection. The constructor sets the
 * status texts and the update action name, and UpdateListViewItem checks rows by axis status.
 * WarningDialog shows a warning with the action name and Cancel as buttons, and Init only forwards
 * to the base.
 */
using System;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace DRAVEVIO.Robotics.Tps.Calibration
{
    /// <summary>
    /// Revolution counter update of a mechanical unit: the axes whose counters need updating come
    /// checked.
    /// </summary>
    public class TpsCtrlMasterAxisResetMethodSel : TpsCtrlMasterAxisSelMethod, IMechCalibUI
    {
        /// <summary>
        /// Only the not-ready text and the action name differ from the fine calibration screen.
        /// </summary>
        public TpsCtrlMasterAxisResetMethodSel()
        {
            try
            {
                _strReady = _calibTpsRM.GetString("VIEWCAL_TXT_CALIBRATED");
                _strNotReady = _calibTpsRM.GetString("VIEWCAL_TXT_NOTREVCOUNTUPDATED");
                _strprocessText = _calibTpsRM.GetString("VIEWCAL_TXT_PROCESS_START");
                ActionItem.Text = _calibTpsRM.GetString("VIEWCAL_TXT_METHOD_UPDATE");
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlMasterAxisResetMethodSel", e);
            }
        }

        public new void Init(MechUnit mechUnit, Method method)
        {
            base.Init(mechUnit, method);
        }

        protected override void UpdateListViewItem(ListViewItem item)
        {
            // A row is checked exactly when its axis reads NotBaseFrCounterUpd; in the example
            // that is STN_1 axis 2, while the NotCalibrated axis 1 stays unchecked. A Tag that is
            // not an AxisInfo throws InvalidCastException.
            item.Checked = Axis.GetAxisStatus((AxisInfo)item.Tag) == MechUnitStatus.NotBaseFrCounterUpd;
        }

        /// <summary>
        /// Only the button named like the action goes on to Warning_Close's run.
        /// </summary>
        protected override void WarningDialog()
        {
            try
            {
                // The action text fills {0} of the warning and labels the first button.
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(Warning_Close),
                    string.Format(_calibTpsRM.GetString("VIEWCAL_TXT_AXES_WARNING"), ActionItem.Text),
                    _calibTpsRM.GetString("VIEWCAL_TXT_GTPUWARNING"), MessageBoxIcon.Warning,
                    new string[] { ActionItem.Text, _calibTpsRM.GetString("COMMON_TXT_CANCEL") });
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "WarningDialog", e);
            }
        }
    }
}
