using System;
using System.Drawing;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Tps.Calibration {
	/// <summary>
	/// Displays the result from a calculation action during calibration.
	/// </summary>
	public class TpsCtrlCalculationResult : TpsCtrlMasterListViewCalib {

		/// <summary>
		/// Gets the listview items.
		/// </summary>
		public ListView.ListViewItemCollection ResultItems {
			// Callers fill the page by adding items to this collection directly.
			get { return _lvItems.Items; }
		}

        /// <summary>
		/// Creates the page.
		/// </summary>
		public TpsCtrlCalculationResult() {
			try {
				// Initialize componets
				InitializeComponent();
                
                // Display in gray.
                _lvItems.ForeColor = Color.Gray;

                // Listview's header values
                _chHeader1.Text = string.Empty;
                // Both headers are blanked so the placeholder texts from the base layout are never
                // shown.
                _chHeader2.Text = string.Empty;

                InitializeText();

				// Menues
				base.Menu = new MainMenu();

				// Softkeys
				base.CancelItemEnabled = true;
				base.ActionItemEnabled = true;
			}
			catch(Exception e) {
				ExceptionHelp.GenerateException(this, "TpsCtrlCalculationRestult", e);		
			}
		}

		/// <summary>
		/// Initializes all text.
		/// </summary>
		protected void InitializeText() {
            // These overwrite the resource keys that InitializeComponent put in as placeholder
            // texts.
            LabelAction.Text = _calibTpsRM.GetString("VIEWCAL_TXT_RESULT_CONFIRM");
            LabelDescription.Text = _calibTpsRM.GetString("VIEWCAL_TXT_RESULT_CALCULATION");
		}

		/// <summary>
		/// Initializes the result page for presenting a mechanical unit calculation result.
		/// </summary>
		/// <param name="mechUnit">The mechanical unit.</param>
        /// <param name="method">Calibration method.</param>
		public void Init(MechUnit mechUnit, Method method) {
			if(null == mechUnit) {
				throw new ArgumentNullException("mechUnit", "TpsCtrlCalculationResult");
			}
			// method is required but is not otherwise used by this overload.
			if(null == method) {
				throw new ArgumentNullException("method", "TpsCtrlCalculationResult");
			}

			try {
                LabelItemType.Text = _calibTpsRM.GetString("VIEWCAL_TXT_MECHUNIT:");
				LabelItem.Text = mechUnit.MechUnitInfo.Name;
			}
			catch(Exception e) {
				ExceptionHelp.GenerateException(this, "Init", e);		
			}
		}

		/// <summary>
		/// Initializes the result page for presenting a rapid data calculation result.
		/// </summary>
		/// <param name="dataInfo">Rapid data information.</param>
		/// <param name="method">Calibration method.</param>
		public void Init (RapidDataInfo dataInfo, Method method) {
			if(null == method) {
				throw new ArgumentNullException("method", "TpsCtrlCalculationResult");
			}

			try {
				// Type names are compared case-insensitively. A type that is not tooldata,
				// wobjdata or pose leaves LabelItemType unchanged.
				if(string.Compare(dataInfo.DataType, RapidDataType.Tooldata.ToString(), true) == 0) {
                    LabelItemType.Text = _calibTpsRM.GetString("RAPID_TXT_TOOL:");
				}

				if(string.Compare(dataInfo.DataType, RapidDataType.Wobjdata.ToString(), true) == 0) {
                    LabelItemType.Text = _calibTpsRM.GetString("RAPID_TXT_WORKOBJECT:");
				} 

				if(string.Compare(dataInfo.DataType, RapidDataType.Pose.ToString(), true) == 0) {
                    LabelItemType.Text = _calibTpsRM.GetString("RAPID_TXT_POSE:");
				} 

				LabelItem.Text = dataInfo.Name;
			}
			catch(Exception e) {
				ExceptionHelp.GenerateException(this, "Init", e);		
			}
		}

        /// <summary>
        /// Initializes the components of the page.
        /// </summary>
        private void InitializeComponent() {
            // InfoLabelAction: Confirm with EnterOK or Cancel
            // Please overwrite the text before display message
            LabelAction.Size = new Size(624, 24);
            LabelAction.Text = "VIEWCAL_TXT_RESULT_CONFIRM";

            // Please overwrite the text before display message
            LabelDescription.Text = "VIEWCAL_TXT_RESULT_CALCULATION";
        }
    }
}
