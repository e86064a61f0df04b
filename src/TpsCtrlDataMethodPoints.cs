/*
 * Builds on the inherited points screen. Init labels the item as tool or work object, selects the
 * first method, and sets the point count from the first method that has NumPoints. The two
 * overrides extend the inherited list filling and reset to the robtargets nested in a method's
 * Points parameter.
 */
using System;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Tps.Calibration
{
    /// <summary>
    /// Points screen of a tool or work object data: a choice of methods and, when a method has
    /// "NumPoints", of how many points to teach. The point collection "Points" of an N-point method
    /// is listed with the method's other points.
    /// </summary>
    public class TpsCtrlDataMethodPoints : TpsCtrlMasterMethodPoints_Dif
    {
        /// <summary>
        /// This hides rather than overrides base Init, so a call through a base-class reference
        /// skips the label and the point count.
        /// </summary>
        public new void Init(DataCalibBase dataCalib, MethodCollection methods)
        {
            try
            {
                base.Init(dataCalib, methods);
                LabelItemType.Text = _calibTpsRM.GetString(dataCalib is ToolDataCalib ? "RAPID_TXT_TOOL:" : "RAPID_TXT_WORKOBJECT:");
                _cbMethods.SelectedIndex = 0;
                foreach (Method method in methods)
                {
                    MethodParameter numPoints = method.Parameters.GetParamItem("NumPoints");
                    if (numPoints != null)
                    {
                        // Only the first method with NumPoints counts. PoseCalib's 4 in the
                        // example gives EnableNoPoints(3, 6, 1).
                        EnableNoPoints(3, 6, (int)numPoints.Value - 3);
                        break;
                    }
                }
            }
            catch (GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "Init", ge);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "Init", e);
            }
        }

        /// <summary>
        /// Returns null unless the method has a parameter named Points of type 43; callers pass
        /// that null on unchanged.
        /// </summary>
        private static MethodParameterCollection PointsOf(Method method)
        {
            MethodParameter points = method.Parameters.GetParamItem("Points");
            if (points != null && points.Type == (RapidDataType)43)
                return (MethodParameterCollection)points.Value;
            return null;
        }

        protected override void InitListView()
        {
            try
            {
                base.InitListView();
                AddRobTargetsToListView(PointsOf(_method));
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "InitListView", e);
            }
        }

        protected override void ResetRobTargets()
        {
            try
            {
                base.ResetRobTargets();
                // Every method in the list is reset, not just the selected one.
                foreach (ComboBoxItem item in _cbMethods.Items)
                    ResetRobTargetsFromCollection(PointsOf(item.Method));
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ResetRobTargets", e);
            }
        }
    }
}
