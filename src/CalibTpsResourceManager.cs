/*
 * Maps calibration values to display texts and images through the resource lookups inherited from
 * TpsResourceManager. The status method asks MechUnit for the unit's current status and picks a
 * resource key for it. The description method switches on the method's name string. The two image
 * methods choose a file name and load it through the base GetImage. Unmatched inputs fall back to
 * a fixed text, the raw method name or a generic image.
 */
using System;
using System.Drawing;
using System.Resources;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl.Rapid;
using MechanicalUnitType = DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType;

namespace DRAVEVIO.Robotics.Tps.Calibration
{
    public class CalibTpsResourceManager : TpsResourceManager
    {
        #region FUNCTION GetStatusMechUnit
        public string GetStatusMechUnit(MechUnitInfo mech)
        {
            // The status is queried on each call, so the returned text reflects the unit's state
            // at the time of the lookup.
            MechUnitStatus Status = MechUnit.GetMechUnitStatus(mech);

            switch (Status)
            {
                case MechUnitStatus.NotCommutated:
                    return GetString("VIEWCAL_TXT_NOTCOMMUTATED");
                case MechUnitStatus.NotCalibrated:
                    return GetString("VIEWCAL_TXT_NOTCALIBRATED");
                case MechUnitStatus.NotBaseFrCounterUpd:
                    return GetString("VIEWCAL_TXT_NOTREVCOUNTUPDATED");
                case MechUnitStatus.Calibrated:
                    return GetString("VIEWCAL_TXT_CALIBRATED");
                default:
                    // Any status without a case here gets this fixed English text instead of a
                    // resource lookup.
                    return "Status not defined";
            }
        }
        #endregion

        /// <summary>
        /// Returns calibration method defined in resource file.
        /// </summary>
        /// <param name="method">Calibration method.</param>
        /// <returns>Method name used in the application.</returns>
        public string GetDesc(Method method)
        {
            // Matching is exact and case-sensitive on the name string, and "Show Status" includes
            // a space. Several methods share one key; for example, WobjFrameCalib,
            // LinTrackCalibration and OrbitCalibration all map to VIEWCAL_TXT_METHOD_POINTS3.
            switch (method.Name)
            {
                /// TCPRobot
                case "TCP":
                    return GetString("VIEWCAL_TXT_METHOD_TCP_POINTS4");
                case "TCPNOTORIENT":
                    return GetString("VIEWCAL_TXT_METHOD_TCP_POINTS4NOTORIENT");
                /// TLDRobot
                case "ToolZ":
                    return GetString("VIEWCAL_TXT_METHOD_TCP_POINTS4Z");
                case "ToolXZ":
                    return GetString("VIEWCAL_TXT_METHOD_TCP_POINTS4XZ");
                ///WObjDataRobot
                case "PoseCalib":
                    return GetString("VIEWCAL_TXT_METHOD_POINTSN");
                case "WobjFrameCalib":
                    return GetString("VIEWCAL_TXT_METHOD_POINTS3");
                ///ExternalMechUnitCalibration
                case "NoChange":
                    return GetString("VIEWCAL_TXT_METHOD_NOCHANGE");
                case "LoadParameters":
                    return GetString("VIEWCAL_TXT_METHOD_LOAD");
                case "TypeResolverOffsetValues":
                    return GetString("VIEWCAL_TXT_METHOD_RESOFFSET");
                case "FineCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_FINE");
                case "Commutation":
                    return GetString("VIEWCAL_TXT_METHOD_COMMUTATE");
                case "RevCountersCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_REVCOUNT");
                case "IRBRobotCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_POINTS4XZ");
                case "IRBRobotCalibrationRelative":
                    return GetString("VIEWMRS_TXT_CALMETHOD_NPOINTSREL");
                case "LinTrackCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_POINTS3");
                case "LinConveyorCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_POINTS4");
                case "OrbitCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_POINTS3");
                case "RotConveyorCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_POINTS4Z");
                case "FreeRotAxisCalibration":
                    return GetString("VIEWCAL_TXT_METHOD_POINTS4Z");
                case "Show Status":
                    return GetString("VIEWCAL_TXT_METHOD_SMBSHOW");
                case "Update":
                    return GetString("VIEWCAL_TXT_METHOD_UPDATE");
                case "Advanced":
                    return GetString("VIEWCAL_TXT_METHOD_ADVANCED");
                case "RotAxisCalibration":
                    // String.Format inserts the AxisNo parameter's value into the resource text.
                    // Without that parameter, control leaves the switch and reaches the final
                    // return.
                    if (method.Parameters.GetParamItem("AxisNo") != null)
                    {
                        return String.Format(GetString("VIEWCAL_TXT_METHOD_POINTS4_AX_N"), method.Parameters.GetParamItem("AxisNo").Value);
                    }
                    else
                    {
                        ///AxisNo has not been defined for this calibration method.
                        break;
                    }
            }
            // Used for any name with no case above, and for RotAxisCalibration without AxisNo, so
            // every method still gets a visible label.
            return method.Name;
        }

		/// <summary>
		/// Finds an image depending on the current value of a specified motion method.
		/// </summary>
		/// <param name="method">A motion method.</param>
		/// <returns>An image.</returns>
		public Image GetImage(Method method) {
			// The method argument is never read, so every call loads the same button image.
			try {
				return base.GetImage("selectbutton48up.gif");
			}
			catch(Exception e) {
				// If the helper returns instead of throwing, the caller receives null and must
				// cope with a missing image.
				ExceptionHelp.GenerateException(this, "GetImage", e);
			}
			return null;
		}
		/// <summary>
		/// Finds an image depending on the type of a specified mechanical unit.
		/// </summary>
		/// <param name="type">A mechanical unit type.</param>
		/// <returns>An image.</returns>
		public Image GetImage(MechanicalUnitType type) {
			try {
				string imagePath;
				// MotionModIRExtMechunit and every type without its own case share the multi-axis
				// image. Only MechUnitOwnCtrl gets the single-axis one.
				switch (type) {
		    		case MechanicalUnitType.MotionModIR: 
						imagePath = "IRB140.png"; 
						break;
					case MechanicalUnitType.MotionModIRExtMechunit:
						imagePath = "Tpu-ExternalMultiAxis.png";
						break;
					case MechanicalUnitType.MechUnitOwnCtrl: 
						imagePath = "Tpu-ExternalSingleAxis.png"; 
						break;
					default:
						imagePath = "Tpu-ExternalMultiAxis.png";
						break;
				}
				// A failure while loading the chosen file also reaches the catch below.
				return base.GetImage(imagePath);
			}
			catch(Exception e) {
				ExceptionHelp.GenerateException(this, "GetImage", e);
			}
			return null;
		}
	}
}
