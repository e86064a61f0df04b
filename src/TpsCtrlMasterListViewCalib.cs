/*
 * Abstract base page that places a two-column details list view on the dialog's main panel. It
 * also creates the CalibTpsResourceManager that derived pages use for their texts. The constructor
 * builds the list before setting its colour and item-count display. Derived constructors run
 * afterwards, so they can override these settings.
 */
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
	/// Base page with a list view for calibration.
	/// </summary>
	public abstract class TpsCtrlMasterListViewCalib : GTPUMasterDialog_Input1 {
        protected CalibTpsResourceManager _calibTpsRM = null;
        protected ListView _lvItems;
        protected ColumnHeader _chHeader1;
        protected ColumnHeader _chHeader2;

        public TpsCtrlMasterListViewCalib() {
            try {
                InitializeComponent();

                // Display in green.
                _lvItems.ForeColor = Color.Green;
                _lvItems.ShowNumberOfItems = true;

                _calibTpsRM = new CalibTpsResourceManager();
            }
            catch(Exception e) {
                ExceptionHelp.GenerateException(this, "TpsCtrlMasterListViewCalib", e);
            }
        }

        /// <summary>
        /// Dispose resources for both managed and unmanaged code.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            // Check if instance is disposed
            if(!IsDisposed) { 
                // Only the list view is disposed here. The IsDisposed check keeps a repeated call
                // from reaching the base Dispose again.
                if(disposing) {
                    _lvItems.Dispose();
                }
                
                // Call base class item release
                base.Dispose(disposing);      
            }
        }

		/// <summary>
		/// Both column widths, 200 and 435, total 635 pixels, which fits inside the 640-pixel list.
		/// </summary>
		private void InitializeComponent()
		{
			this._lvItems = new ListView();
			this._chHeader1 = new ColumnHeader();
			this._chHeader2 = new ColumnHeader();
			this.MainPanel.Controls.Add(this._lvItems);
			// 
			// _lvItems
			// 
			this._lvItems.Columns.Add(this._chHeader1);
			this._lvItems.Columns.Add(this._chHeader2);
			this._lvItems.Location = new System.Drawing.Point(-1, -1);
			this._lvItems.Size = new System.Drawing.Size(640, 224);
			this._lvItems.View = System.Windows.Forms.View.Details;
			// 
			// _chHeader1
			// 
			this._chHeader1.Text = "_chHeader1";
			this._chHeader1.Width = 200;
			// 
			// _chHeader2
			// 
			this._chHeader2.Text = "_chHeader2";
			this._chHeader2.Width = 435;
		}
    }
}
