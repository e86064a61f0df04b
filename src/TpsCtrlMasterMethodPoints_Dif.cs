/*
 * Extends the method-and-points calibration view with a combo box of calibration methods and an
 * optional combo box for the number of points. A subclass calls Init to fill the method list and
 * EnableNoPoints to offer a range of point counts. Picking a method makes it the current _method
 * and reloads the list view. Picking a count grows or shrinks that method's Points robtarget
 * collection and updates its NumPoints parameter. The point handler is detached while a method
 * change syncs the count box, so only a user's count choice runs it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using RO = DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl.Motion;
namespace DRAVEVIO.Robotics.Tps.Calibration
{
    using Tps = DRAVEVIO.Robotics.Tps.Windows.Forms;
    public abstract class TpsCtrlMasterMethodPoints_Dif : TpsCtrlMasterMethodPoints
    {
        Label _lbPoints;
        /// <summary>
        /// Set only by EnableNoPoints; while false, a method change leaves the count box untouched.
        /// </summary>
        bool _pointsEnabled;
        protected Tps.ComboBox _cbPoints;
        protected Label _lbMethod;
        protected Tps.ComboBox _cbMethods;

        /// <summary>
        /// InitializeComponent runs first because the fonts and texts below need the controls to
        /// exist. Both labels and combo boxes take the base description label's font.
        /// InitializeText then replaces the resource keys written during layout. Errors go to
        /// ExceptionHelp instead of leaving the constructor.
        /// </summary>
        public TpsCtrlMasterMethodPoints_Dif()
            : base()
        {
            try
            {
                InitializeComponent();
                ABBinit();
                _lbMethod.Font = base.LabelDescription.Font;
                _cbMethods.Font = _lbMethod.Font;
                _lbPoints.Font = base.LabelDescription.Font;
                _cbPoints.Font = _lbMethod.Font;
                _pointsEnabled = false;
                InitializeText();
                base.Name = "CalMasMetPoiDif";
            }

            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlMasterMethodPoints_Dif", ex);
            }
        }





        /// <summary>
        /// Attaches or detaches the count handler together with showing or hiding the label and
        /// box, so a hidden box never edits the method's points. Removing a handler that is not
        /// attached has no effect.
        /// </summary>
        void ShowNoPoints(bool bShow)
        {
            try
            {
                if (bShow == true)
                {
                    _cbPoints.SelectedIndexChanged += new EventHandler(_cbPoints_SelectedIndexChanged);
                }
                else
                {
                    _cbPoints.SelectedIndexChanged -= new EventHandler(_cbPoints_SelectedIndexChanged);
                }
                _lbPoints.Visible = bShow;
                _cbPoints.Visible = bShow;
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ShowNoPoints", ex);
            }
        }
        protected void InitializeText()
        {
            _lbMethod.Text = _calibTpsRM.GetString("VIEWCAL_TXT_METHOD:");
            base.LabelAction.Text = _calibTpsRM.GetString("VIEWCAL_TXT_SELECTMETHOD");
            _lbPoints.Text = _calibTpsRM.GetString("VIEWCAL_TXT_NOPOINTS:");

        }
        /// <summary>
        /// Adds one item per method, in collection order, and passes the first method to the base
        /// Init as the starting method. A GeneralException is rethrown through ExceptionHelp; any
        /// other error is reported through GenerateException.
        /// </summary>
        protected void Init(DataCalibBase dataCalib, MethodCollection methods)
        {
            try
            {
                _cbMethods.Items.Clear();
                foreach (Method meth in methods)
                {
                    _cbMethods.Items.Add(new TpsCtrlMasterMethodPoints.ComboBoxItem(meth));
                }
                base.Init(dataCalib, methods[0]);
            }
            catch (RO.GeneralException exGe)
            {
                ExceptionHelp.ReThrowException(this, "Init", exGe);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "Init", ex);
            }
        }

        /// <summary>
        /// Lists every count from min to max inclusive as text. For example, min 3 and max 6 give
        /// "3", "4", "5", "6", and indexDefault 1 selects "4". An indexDefault outside the list is
        /// ignored. On the first call the default is selected before ShowNoPoints attaches the
        /// handler, so that selection resizes no collection.
        /// </summary>
        protected void EnableNoPoints(int min, int max, int indexDefault)
        {
            try
            {
                _cbPoints.Items.Clear();
                for (int i = min; i <= max; i++)
                {
                    _cbPoints.Items.Add(i.ToString());
                }
                if (indexDefault >= 0 && indexDefault < _cbPoints.Items.Count)
                {
                    _cbPoints.SelectedIndex = indexDefault;
                }
                _pointsEnabled = true;
                ShowNoPoints(true);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "EnableNoPoints", ex);
            }
        }
        /// <summary>
        /// Keeps the first newPoints entries when shrinking and appends empty robtargets named
        /// prefix plus ordinal when growing. With prefix "Point", going from 4 to 2 removes the
        /// entries at indexes 2 and 3, and going from 4 to 6 appends Point5 and Point6. The removal
        /// indexes and the new names match the collection only when it holds oldPoints entries.
        /// </summary>
        protected void AdjustRobTargetCollection(MethodParameterCollection pointsCol, int oldPoints, int newPoints, string prefixName)
        {
            try
            {
                if (newPoints < oldPoints) //remove entries
                {
                    pointsCol.RemoveRange(newPoints, oldPoints - newPoints);
                }
                else if (newPoints > oldPoints) //add entries
                {
                    for (int i = oldPoints + 1; i <= newPoints; i++)
                    {
                        StringBuilder name = new StringBuilder();
                        name.Append(prefixName);
                        name.Append(i.ToString());
                        pointsCol.Add(new MethodParameter(name.ToString(), RapidDataType.robtarget, null));
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "AdjustRobTargetCollection", ex);
            }
        }

        /// <summary>
        /// Resets the robtargets in the parameters of every listed method, not only the current
        /// one.
        /// </summary>
        protected override void ResetRobTargets()
        {
            try
            {
                foreach (TpsCtrlMasterMethodPoints.ComboBoxItem item in _cbMethods.Items)
                {
                    ResetRobTargetsFromCollection(item.Method.Parameters);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ResetRobTargets", ex);
            }
        }
        /// <summary>
        /// Places both label and combo pairs in the base InfoPanel at y 112 and moves MainPanel to
        /// start at InfoPanel's bottom edge. The count controls stay hidden until EnableNoPoints
        /// shows them. The texts set here are resource keys that InitializeText replaces.
        /// </summary>
        private void InitializeComponent()
        {
            this._cbMethods = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            this._lbMethod = new System.Windows.Forms.Label();
            this._cbPoints = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            this._lbPoints = new System.Windows.Forms.Label();
            _lvItems.Size = new System.Drawing.Size(640, 173);
            LabelAction.Text = "VIEWCAL_TXT_SELECTMETHOD";


            InfoPanel.Controls.Add(this._lbMethod);
            InfoPanel.Controls.Add(this._cbMethods);
            InfoPanel.Controls.Add(this._lbPoints);
            InfoPanel.Controls.Add(this._cbPoints);
            InfoPanel.Size = new System.Drawing.Size(640, 153);
            MainPanel.Location = new System.Drawing.Point(0, InfoPanel.Bottom);
            MainPanel.Size = new System.Drawing.Size(639, 166);
            this._cbMethods.Location = new System.Drawing.Point(128, 112);
            this._cbMethods.Size = new System.Drawing.Size(250, 28);
            this._cbMethods.SelectedIndexChanged += new EventHandler(_cbMethods_SelectedIndexChanged);


            this._lbMethod.Location = new System.Drawing.Point(16, 112);
            this._lbMethod.Size = new System.Drawing.Size(100, 23);
            this._lbMethod.Text = "VIEWCAL_TXT_METHOD:";
            this._lbMethod.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            this._cbPoints.Location = new System.Drawing.Point(550, 112);
            this._cbPoints.Size = new System.Drawing.Size(75, 28);
            this._cbPoints.Visible = false;

            this._lbPoints.Location = new System.Drawing.Point(400, 112);
            this._lbPoints.Size = new System.Drawing.Size(140, 24);
            this._lbPoints.Text = "VIEWCAL_TXT_NOPOINTS:";
            this._lbPoints.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this._lbPoints.Visible = false;




        }
        private void ABBinit()
        {
            _cbMethods.Name = "CalMasPoiDifMetCbox";
            _cbPoints.Name = "CalMasPoiDifPoiCbox";
        }

        /// <summary>
        /// Returns early on a cleared selection and on a reselection of the current method, so the
        /// list view reloads only on a real change.
        /// </summary>
        protected virtual void _cbMethods_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Tps.ComboBox tpsCb = (Tps.ComboBox)sender;
                if (tpsCb.SelectedIndex == -1)
                {
                    return;
                }
                Method method = ((TpsCtrlMasterMethodPoints.ComboBoxItem)tpsCb.Items[tpsCb.SelectedIndex]).Method;
                if (method == _method)
                {
                    return;
                }
                _method = method;
                // The count box is set to the new method's NumPoints with the handler detached, so
                // this programmatic change does not run the count handler and its list view
                // reload.
                if (_pointsEnabled == true)//determine if points matters
                {
                    MethodParameter numPoints = _method.Parameters.GetParamItem("NumPoints");
                    if (numPoints != null)
                    {
                        ShowNoPoints(false);
                        int numpoints = (int)numPoints.Value;
                        _cbPoints.SelectedItem = numpoints.ToString();
                        ShowNoPoints(true);
                    }

                }
                InitListView();


            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_cbMethods_SelectedIndexChanged", ex);
            }
        }
        /// <summary>
        /// Reads the count from the item text, so "5" gives 5. Nothing changes unless the current
        /// method has both NumPoints and Points parameters and Points has the expected
        /// RapidDataType value.
        /// </summary>
        protected virtual void _cbPoints_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (_cbPoints.SelectedIndex == -1)
                {
                    return;
                }
                int points = Convert.ToInt32(_cbPoints.Items[_cbPoints.SelectedIndex].ToString());
                MethodParameter parNumPoints = _method.Parameters.GetParamItem("NumPoints");
                MethodParameter parPoints = _method.Parameters.GetParamItem("Points");
                if (parNumPoints == null || parPoints == null)
                {
                    return;
                }
                if (parPoints.Type != (RapidDataType)43)
                {
                    return;
                }
                // The collection is resized from the old NumPoints value before NumPoints is
                // overwritten. In the reverse order, old and new counts would be equal and the
                // collection would stay unchanged.
                AdjustRobTargetCollection((MethodParameterCollection)parPoints.Value, (int)parNumPoints.Value, points, "Point");
                parNumPoints.Value = points;
                InitListView();

            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_cbPoints_SelectedIndexChanged", ex);
            }
        }
    }






}
