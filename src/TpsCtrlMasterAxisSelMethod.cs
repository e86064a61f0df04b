using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace DRAVEVIO.Robotics.Tps.Calibration
{
	/// <summary>
	/// Class contains common methods for
	/// TpsCtrlMasterAxisCalibMethodSel and TpsCtrlMasterAxisResetMethodSel
	/// </summary>
	public abstract class TpsCtrlMasterAxisSelMethod : TpsCtrlMasterListViewCalib
	{
		// Member variables
		/// <summary>Include all axes context menu.</summary>
		private MenuItem _miIncludeAll;

		/// <summary>Exclude all axes context menu.</summary>
		private MenuItem _miExcludeAll;

		/// <summary>MechUnit (rev. 1.1).</summary>
		private MechUnit _mechUnit;
		
		/// <summary>Axis Calibration method.</summary>
		private Method _method;
		
		
		/// <summary>Axis ready string, equal to "Ready". To be set by sub classes.</summary>
		protected string _strReady;
		
		/// <summary>Axis not ready string, equal to "Not Ready". To be set by sub classes.</summary>
		protected string _strNotReady;
		
		/// <summary>Process text.</summary>
		protected string _strprocessText;
		
		/// <summary>
		/// The action button starts disabled; Init turns it on only when some axis is checked.
		/// </summary>
		public TpsCtrlMasterAxisSelMethod()
		{
			try
			{
				InitializeComponent();
				
				_miIncludeAll = new MenuItem();
				_miIncludeAll.Click += new System.EventHandler(this.OnIncludeAll_Click);
				_miExcludeAll = new MenuItem();
				_miExcludeAll.Click += new System.EventHandler(this.OnExcludeAll_Click);
				MainMenu mm = new MainMenu();
				mm.MenuItems.Add(_miIncludeAll);
				mm.MenuItems.Add(_miExcludeAll);
				base.Menu = mm;
				base.ActionItemEnabled = true;
				base.CancelItemEnabled = true;
				base.ActionItem.Enabled = false;
				
				InitializeText(); 
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlMasterAxisSelMethod", exc);
			}
		}
		
		
		protected void InitializeText()
		{
			LabelItemType.Text = _calibTpsRM.GetString("VIEWCAL_TXT_MECHUNIT:");
			_chHeader1.Text = _calibTpsRM.GetString("COMMON_TXT_AXIS");
			_chHeader2.Text = _calibTpsRM.GetString("VIEWCAL_TXT_STATUS");
			
			_miIncludeAll.Text = _calibTpsRM.GetString("VIEWCAL_TXT_INCLUDEALL");
			_miExcludeAll.Text = _calibTpsRM.GetString("VIEWCAL_TXT_EXLUCDEALL");
			
			base.CancelItem.Text = _calibTpsRM.GetString("COMMON_TXT_CLOSE");
		}
		
		/// <summary> Update the ListViewItem according to status. </summary>
		protected virtual void UpdateListViewItem(ListViewItem item) { }

		/// <summary> Pop up warning dialog. </summary>
		protected virtual void WarningDialog()
		{
			try
			{
				// Default behaviour runs the method without asking: the event args carry the action
				// text, which Warning_Close takes as the operator's go-ahead.
				Warning_Close(null, new MessageBoxEventArgs(DialogResult.OK, base.ActionItem.Text, null));
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.GenerateException(this, "WarningDialog", exc);
			}
		}

		/// <summary>
		/// Initial method for all sub classes.
		/// </summary>
		/// <param name="method">Axis calibration method for getting ready.</param>
		protected void Init(MechUnit mechUnit, Method method)
		{
			try
			{
				// Check input arguments
				if (null == mechUnit)
				{
					throw new ArgumentNullException("mechUnit", "");
				}
				if (null == method)
				{
					throw new ArgumentNullException("method", "");
				}
				
				// Check boxes select the axes to run; row selection highlight is hidden so only
				// the check state counts.
				_lvItems.CheckBoxes = true;
				_lvItems.MultiSelect = true;
				_lvItems.ShowSelection = false;
				
				//Set member variables
				_mechUnit = mechUnit;
				_method = method;
				
				//set UI
				LabelItem.Text = _mechUnit.MechUnitInfo.Name;
				LabelDescription.Text = _calibTpsRM.GetDesc(method);
				
				// Add axes of standard manipulators.
				bool axisReady = false;
				foreach (AxisInfo axisInfo in _mechUnit.Axes)
				{
					// Add non-locked axis only, bypass locked axis
					if (Axis.GetAxisStatus(axisInfo) != MechUnitStatus.Locked)      // Rev. 1.2.
					{
						// Put non-locked axis into listview
						ListViewItem axisItem = new ListViewItem(axisInfo.Name);
						axisItem.Tag = axisInfo;
						_lvItems.Items.Add(axisItem);
						
						// Set sub item status according to axis specific status.
						UpdateListViewItem(axisItem);
						
						// Check axis status.
						if (axisItem.Checked)
						{
							axisItem.SubItems.Add(_strNotReady);  // Axie "Ready" String. Revision .3.5.
							axisReady = true;
						}
						else
						{
							axisItem.SubItems.Add(_strReady);     // Axie "Ready" String. Revision .3.5.
						}

					}
					else   // List the locked axes, grey locked axes.   Rev. 1.2.
					{
						ListViewItem lockedAxisItem = new ListViewItem(_calibTpsRM.GetString("VIEWCAL_TXT_LOCKED"));
						lockedAxisItem.Enabled = false;
						lockedAxisItem.Tag = axisInfo;
						_lvItems.Items.Add(lockedAxisItem);
					}
				}
				if (true == axisReady)
				{
					base.ActionItem.Enabled = true;
				}
			}
			catch (GeneralException genExc)
			{
				ExceptionHelp.ReThrowException(this, "Init", genExc);
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.GenerateException(this, "Init", exc);
			}
		}
		
		
		private void InitializeComponent()
		{
			LabelItemType.Text = "VIEWCAL_TXT_MECHUNIT";
			
			base._lvItems.ItemActivate += new System.EventHandler(this.OnItems_ItemActivate);
		}
		
		private void OnIncludeAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Loop over all ListViewItem including all AxisInfo.
				foreach (ListViewItem item in _lvItems.Items)
				{
					try
					{
						AxisInfo axisInfo = ((AxisInfo)item.Tag);
						
						// Check Axis status
						if (Axis.GetAxisStatus(axisInfo) != MechUnitStatus.Locked)
						{
							// Include only non-locked axes
							item.Checked = true;
						}
						else
						{
							// Locked axes are always unchecked so they never reach the method
							// parameter.
							item.Checked = false;
						}
					}
					catch (System.Exception exc)  // rev. 1.5.
					{
						ExceptionHelp.TraceHandledSystemExceptions(
							this, "OnIncludeAll_Click", exc,
							" ListViewItem '" + item.Text + "' item.Tag is not of type AxisInfo! ");
					}
				}
				
				// Invalidate the list once!
				_lvItems.Invalidate();
				
				// Set ActionItem button.
				base.ActionItem.Enabled = true;
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.GenerateException(this, "OnIncludeAll_Click", exc);
			}
		}
		
		private void OnExcludeAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Loop over all ListViewItem including all AxisInfo.
				foreach (ListViewItem item in _lvItems.Items)
				{
					item.Checked = false;
				}
				
				// Invalidate the list once!
				_lvItems.Invalidate();
				
				// Set ActionItem button.
				base.ActionItem.Enabled = false;
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.GenerateException(this, "OnExcludeAll_Click", exc);
			}
		}
		

		/// <summary>
		/// Go to warning dialog when "Update" button is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void ActionItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				WarningDialog();
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.HandleException(this, "ActionItem_Click", exc);
			}
		}
		
		
		/// <summary>
		/// After verifing the warning, go to progress window of running calibration method.
		/// Put AxisInfo collection into methodparameter and init.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Warning_Close(object sender, MessageBoxEventArgs e)
		{
			try
			{
				// Only the button whose text equals the action item text goes on; any other answer
				// closes without running.
				if (e.ButtonText != base.ActionItem.Text)
				{
					return;
				}
				
				// Collect selected axes
				AxisInfoCollection axisInfos = new AxisInfoCollection();
				foreach (ListViewItem item in _lvItems.Items)
				{
					if (item.Checked)
					{
						axisInfos.Add((AxisInfo)item.Tag);
					}
				}
				
				// Assign axis collection to Method
				_method.Parameters.Clear();
				MethodParameter methodParam = new MethodParameter("", RapidDataType.Axis, axisInfos);
				_method.Parameters.Add(methodParam);
				
				//show status progress window
				TpsCtrlProgressWnd progressWnd = new TpsCtrlProgressWnd();
				progressWnd.Closed += new System.EventHandler(this.OnProgressClosed);
				progressWnd.Init(_method, _strprocessText);
				
				// Disable parent window before: Rev. 1.2.
				this.Enabled = false;
				
				// View clear calibration axis progress window
				progressWnd.ShowMe(this.Parent);
			}
			catch(System.Exception exc)
			{
				ExceptionHelp.HandleException(this, "Warning_Close", exc);
			}
		}
		
		/// <summary>
		/// Show message when motion progress is closed, and display related calibratied or error message.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnProgressClosed(object sender, System.EventArgs e)
		{
			TpsCtrlProgressWnd progressWnd = null;
			try
			{
				progressWnd = (TpsCtrlProgressWnd)sender;
				
				// A failed start leaves no MethodResult.
				bool methodResult = progressWnd.MethodResult != null && progressWnd.MethodResult.Success;
				bool axisReady = false;
				
				// Display the operational result.
				string messageResult = null;
				string messageCaption = null;
				if (true == methodResult)
				{
					// In "AxesCalib", do the following on success.
					// Loop over all ListViewItem including selected AxisInfo.
					AxisInfoCollection axisInfos = (AxisInfoCollection)_method.Parameters[0].Value;
					foreach (ListViewItem item in _lvItems.Items)
					{
						if (axisInfos.Contains((AxisInfo)item.Tag))
						{
							// Update listview status item (forwarding to concrete class)
							UpdateListViewItem(item);
							
							// Check calibration status
							if (item.Checked == true)
							{
								axisReady = true;
							}
							else
							{
								// Update sub item status, axie "Ready" string. Revision 3.5.
								item.SubItems[1].Text = _strReady;
							}
						}
					}
					
					// Invalidate all over
					_lvItems.Invalidate();  // Rev 1.1

					// Enable ActionItem "Update" button only if axes remain to be done.
					base.ActionItem.Enabled = axisReady;

					// Reformat text to display
					if (base.ActionItem.Text == _calibTpsRM.GetString("VIEWCAL_TXT_METHOD_UPDATE"))
					{
						messageResult = _calibTpsRM.GetString("VIEWCAL_TXT_FINE_MSGSUCCESSFUL");
						messageCaption = _calibTpsRM.GetString("VIEWCAL_TXT_METHOD_FINECALIB");
					}
					else
					{
						messageResult = _calibTpsRM.GetString("VIEWCAL_TXT_FINE_MSGSUCCESS");
						messageCaption = _calibTpsRM.GetString("VIEWCAL_TXT_METHOD_FINE");
					}
					
				} // End of successful display process.
				
				// Update all status information
				this.Enabled = true;
				
				// Display Ready set status according to method result
				if (true == methodResult)  // True = Result successful, false = result failure
				{
					//show message
					GTPUMessageBox.Show(
						this, null,
						messageResult,
						messageCaption,
						MessageBoxIcon.None,
						MessageBoxButtons.OK);
				}
			}
			catch(System.Exception exc)
			{
				ExceptionHelp.HandleException(this, "OnProgressClosed", exc);
			}
			finally
			{
				if (null != progressWnd )
				{
					progressWnd.Dispose();
					progressWnd = null;
				}
			}
		}
		
		
		/// <summary>
		/// Activating a row re-checks whether any axis is still checked and enables the action
		/// button only then.
		/// </summary>
		private void OnItems_ItemActivate(object sender, System.EventArgs e)
		{
			try
			{
				// count the checked items
				bool checkedItems = false;
				foreach(ListViewItem item in _lvItems.Items)
				{
					if (item.Checked == true)
					{
						checkedItems = true;
						break;
					}
				}
				
				// enable exit button
				base.ActionItem.Enabled = checkedItems;
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.HandleException(this, "OnItems_ItemActivate", exc);
			}
		}
		
	}  // TpsCtrlMasterAxisSelMethod
	
}  // namespace
