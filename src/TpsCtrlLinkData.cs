/*
 * Links the points of a calibration method to RAPID variables in a program module, first by name
 * and then by hand. Init must run first, because it stores the method and task and creates the
 * data browser that the later steps use. ShowMe opens a module picker at once, and when the picker
 * closes with OK, the code collects the module's matching data and tries to link each unlinked
 * point by its expected name. If every point links outside link mode, the view goes straight to
 * the action step. Otherwise the operator is asked whether to link by hand, which turns on link
 * mode. In link mode, activating a list row shows a drop-down of compatible unused data over that
 * row, and a pick links the point and redraws the list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;

namespace DRAVEVIO.Robotics.Tps.Calibration
{
	/// <summary>
	/// Each list row is tagged with its DataEx point, and column two shows the linked
	/// "module/variable" or "-".
	/// </summary>
	internal class TpsCtrlLinkData : TpsCtrlMasterListViewCalib
	{
		#region private class
		
		//comboboxitem for selecting rapid target
		private class ComboBoxItem
		{
			/// <summary>
			/// Holds the data behind a drop-down entry, so that a selection can be linked without
			/// looking the data up by name.
			/// </summary>
			internal RapidDataInfo RapidDataInfo;
			
			public override string ToString()
			{
				// The drop-down shows this text, so each entry appears under its RAPID data name.
				return RapidDataInfo.Name;
			}
			
			public ComboBoxItem(RapidDataInfo rdInfo)
			{
				RapidDataInfo = rdInfo;
			}
		}
		
		// overriding OnMouseDown function to open combobox automatically
		private class MyComboBox : ComboBox
		{
			public void PerformMouseDown()
			{
				// Simulates a left-button press at (1,1), so the drop-down opens without the
				// operator tapping it.
				base.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
			}
		}
		#endregion
		
		#region private variables
		/// <summary>
		/// select CALIBRATION menu
		/// </summary>
		private MenuItem _miSelect;
		
		/// <summary>
		/// linked data
		/// </summary>
		private ArrayList _data;
		
		/// <summary>
		/// availlable rapid data for linking
		/// </summary>
		private RapidDataInfoCollection _availableData;
		
		/// <summary>
		/// calibration method
		/// </summary>
		private Method _method;
		
		/// <summary>
		/// current task or taskpanel
		/// </summary>
		private Task _task;
		
		/// <summary>
		/// rapid databrowser
		/// </summary>
		private RapidDataBrowser _rdBrowser;
		
		/// <summary>
		/// module info
		/// </summary>
		private ModuleInfo _mInfo;
		
		/// <summary>
		/// combobox for selecting rapid target
		/// </summary>
		private MyComboBox _cbRobTargets;
		
		// current selected ListViewItem
		private ListViewItem _itemSelected;
		
		/// <summary>
		/// Set by ShowMe, and used as the owner of the module picker and message boxes while link
		/// mode is off.
		/// </summary>
		private Control _newParent;
		
		/// <summary>
		/// Stays false until the operator agrees to link by hand. After that, choosing a module
		/// only refreshes the list instead of moving on to the action step.
		/// </summary>
		private bool _linkMode;
		#endregion
		
		
		public ArrayList Data
		{
			get
			{
				return _data;
			}
			set
			{
				try
				{
					// Assigning the same list again keeps its links. A new list has every point
					// reset to unlinked, so stale links are not carried over.
					if (_data != value)  //new object
					{
						_data = value;
						// set all defined status to false
						foreach(TpsCtrlMasterMethodPoints.DataEx dEx in _data)
						{
							dEx.Defined = false;
						}
					}
				}
				catch (System.Exception exc)
				{
					DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "set_Data", exc);
				}
			}
		}
		
		
		public TpsCtrlLinkData()
		{
			try
			{
				InitializeComponent();
				_miSelect = new MenuItem();
				_miSelect.Click += new System.EventHandler(this.OnSelect_Click);
				
				MainMenu mm = new MainMenu();
				mm.MenuItems.Add(_miSelect);
				base.Menu = mm;
				base.ActionItemEnabled = true;
				base.CancelItemEnabled = true;
				base.ActionItem.Enabled = true;
				// Initialize text for all labels with resource strings
				InitializeText();
				
				// Brings the drop-down above the list view, so it draws over the row it edits.
				_cbRobTargets.BringToFront();
				_cbRobTargets.Font = TpsFont.Font12b;
				
				_method = null;
				_itemSelected = null;
				_mInfo = null;
				_linkMode = false;
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlLinkData", exc);
			}
		}
		
		private void InitializeComponent()
		{
			_cbRobTargets = new MyComboBox();
			//set it to false, set syn. true when it is allowed to displayed.
			_cbRobTargets.Visible = false;
			
			base._lvItems.ItemActivate += new EventHandler(this.OnItems_ItemActivate);
			base.MainPanel.Controls.Add(_cbRobTargets);
		}
		
		
		private void InitializeText()
		{
			base._chHeader1.Text = _calibTpsRM.GetString("VIEWCAL_TXT_POINT");
			base._chHeader2.Text = _calibTpsRM.GetString("VIEWCAL_TXT_MODULE_TARGET");
			_miSelect.Text = _calibTpsRM.GetString("VIEWCAL_TXT_LINK_SELECTMODULE");
			LabelDescription.Text = _calibTpsRM.GetString("VIEWCAL_TXT_LINK_DESC");
			LabelAction.Text = _calibTpsRM.GetString("VIEWCAL_TXT_LINK_ACTION");
			LabelItemType.Text = _calibTpsRM.GetString("VIEWCAL_TXT_METHOD:");
			this.Text = _calibTpsRM.GetString("VIEWCAL_TXT_LINK");
		}
		
		
		private void OnSelect_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Clears and hides any open drop-down before the picker opens, so an unfinished
				// row edit cannot be completed against a different module.
				_cbRobTargets.SelectedIndex = -1;
				_cbRobTargets.Refresh();
				_cbRobTargets.Visible = false;
				
				TpsCtrlModuleSelect TpsCtrlModSel = new TpsCtrlModuleSelect();
				//set tpscontrodule icon
				TpsCtrlModSel.Icon = base.Icon;
				
				//concat calibrationmaster.Text + Module select dialog text
				StringBuilder sb = new StringBuilder();
				sb.Append(this.Text);
				sb.Append(" - ");
				sb.Append(TpsCtrlModSel.Text);
				
				TpsCtrlModSel.Text = sb.ToString();
				
				TpsCtrlModSel.Init(_task);
				TpsCtrlModSel.Closed += new EventHandler(this.SelectModule_Closed);
				// In link mode the picker is owned by this view; otherwise it is owned by the
				// parent given to ShowMe.
				if (_linkMode)
				{
					TpsCtrlModSel.ShowMe(this);
				}
				else
				{
					TpsCtrlModSel.ShowMe(_newParent);
				}
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "OnSelect_Click", exc);
			}
		}
		
		
		private void AddDataType(RapidDataBrowser rdBrowse, string dataType)
		{
			try
			{
				// Queries the module in _mInfo for data of one type through the _rdBrowser field,
				// so _mInfo must be set before this runs.
				RapidDataInfoCollection rdInfoColl = _rdBrowser.GetRapidData(_mInfo.Url, dataType, false, true, SymbolSearchMethod.Block);
				foreach(RapidDataInfo rdInfo in rdInfoColl)
				{
					// Arrays and symbols other than variables and persistents are left out, so
					// only single values that can be linked are offered.
					if (!rdInfo.IsArray)
					{
						if (rdInfo.SymbolType == SymbolType.Variable ||
						    rdInfo.SymbolType == SymbolType.Persistent)
						{
							_availableData.Add(rdInfo);
						}
					}
				}
			}
			catch (GeneralException genexc)
			{
				// GeneralException is rethrown as it is, and any other exception goes through
				// GenerateException.
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "AddDataType", genexc);
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "AddDataType", exc);
			}
		}
		
		/// <summary>
		/// whether to go on to auto link, or enable manual link
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SelectModule_Closed(object sender, System.EventArgs e)
		{
			TpsCtrlModuleSelect TpsCtrlModSel = null;
			try
			{
				TpsCtrlModSel = (TpsCtrlModuleSelect)sender;
				if (TpsCtrlModSel.DialogResult == DialogResult.OK)
				{
					_mInfo = TpsCtrlModSel.ModuleInfo;
					
					// Records each data type already queried, so each type is read from the module
					// once. For example, three robtarget points and one pose point give two
					// queries.
					ArrayList types= new ArrayList();
					_availableData = new RapidDataInfoCollection();
					
					
					// gather all rapiddata needed in this module
					foreach(TpsCtrlMasterMethodPoints.DataEx data in _data)
					{
						bool existType = false;
						foreach(string type in types)
						{
							if (type == data.DataType)
							{
								existType = true;
							}
						}
						
						if (!existType)  //new one
						{
							AddDataType(_rdBrowser, data.DataType);
							types.Add(data.DataType);
						}
					}
					
					
					// Starts true and is ANDed with each point's state, so one point still
					// unlinked after matching makes it false.
					bool defined = true;  //assume linked
					foreach(TpsCtrlMasterMethodPoints.DataEx data in _data)
					{
						// Points that are already linked are skipped, so a link made earlier
						// survives a new module choice.
						if (!data.Defined)
						{
							foreach(RapidDataInfo rdInfo in _availableData)
							{
								string prefix = string.Empty;
								
								// robtarget and pose points expect a "p" prefix, and other types
								// expect none.
								switch (data.DataType)
								{
									case "robtarget":
									case "pose":
										prefix = "p";
										break;
									default:
										break;
								}
								
								//concat name
								string expectedName = string.Format("{0}{1}_{2}", prefix, _method.ShortName, data.Name);                              
								if ( rdInfo.Name == expectedName )
								{
									MatchPoint(rdInfo, data);
									// The search stops at the first name match, even if MatchPoint
									// fails. In that case the point stays unlinked.
									break;
								}
							}
						}
						defined &= data.Defined;
					}
					// Outside link mode this decides the next step. In link mode the list is only
					// redrawn with the new links.
					if (!_linkMode)
					{
						if (defined)
						{
							// no need to link manually
							base.ShowMe(_newParent);
							// go on to Update/auto
							this.ActionItem_Click(this.ActionItem, EventArgs.Empty);
						}
						else
						{
							// need to link manually, pop up a ack dialog
							GTPUMessageBox.Show(_newParent,
							                    new MessageBoxEventHandler(LinkManuallyAck_Closed),
							                    _calibTpsRM.GetString("VIEWCAL_TXT_LINK_BEFORE"),
							                    _calibTpsRM.GetString("VIEWCAL_TXT_LOAD"),
							                    MessageBoxIcon.Question,
							                    MessageBoxButtons.YesNo);
							// The finally block still disposes the picker on this early return.
							return;
						}
					}
					else
					{
						InitListView();
					}
				}
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "SelectModule_Closed", exc);
			}
			finally
			{
				// Runs on every outcome, including Cancel, so each picker is disposed once its
				// result has been read.
				if(TpsCtrlModSel !=null )
				{
					TpsCtrlModSel.Dispose();
					TpsCtrlModSel=null;
				}
			}
		}
		
		
		/// <summary>
		/// return true or false,whether the two variable are the same in value
		/// </summary>
		/// <param name="dInfo"></param>
		/// <param name="dEx"></param>
		/// <returns></returns>
		private bool MatchPoint(RapidDataInfo dInfo, TpsCtrlMasterMethodPoints.DataEx dEx)
		{
			try
			{
				// The value is parsed into a RobTarget or Pose before any field of dEx changes, so a
				// failed read or parse leaves the point unlinked and returns false.
				string rdInfoValue = _rdBrowser.ReadCurrentValue(dInfo);
				
				IRapidData rdValue;
				switch (dInfo.DataType)
				{
					case "robtarget":
						rdValue = new RobTarget();  // strongly typed
						break;
					case "pose":
						rdValue = new Pose();  // strongly typed
						break;
					default:
						// Only robtarget and pose can be linked, each parsed as its own type.
						// Any other type makes the link fail.
						throw new System.ArgumentException("Data type not implemented in TpsCtrlLinkData");
				}
				// Throws on text it cannot parse, before dEx is touched.
				rdValue.FillFromString(rdInfoValue);
				dEx.Defined = true;
				dEx.LinkedInfo = dInfo;
				dEx.ModuleNameDefined = _mInfo.Name;
				dEx.Value = rdValue;
				return true;
			}
			catch(GeneralException genexc)
			{
				ExceptionHelp.ReThrowException(this, "MatchPoint", genexc);
			}
			catch(System.Exception exc)
			{
				ExceptionHelp.TraceUnhandledSystemExceptions(this, "MatchPoint", exc);
			}
			// Reached when a non-GeneralException was traced, including the unsupported-type case.
			return false;
		}
		
		
		private void LinkManuallyAck_Closed(object sender, MessageBoxEventArgs e)
		{
			try
			{
				// The view is shown before the answer is acted on. Yes turns on link mode and
				// fills the list. No moves on to the action step with the points that did link.
				base.ShowMe(_newParent);   // Rev. 1.5.
				if (e.DialogResult == DialogResult.Yes)
				{
					InitListView();
					_linkMode = true;
				}
				else
				{
					this.ActionItem_Click(this.ActionItem, EventArgs.Empty);
				}
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "LinkManuallyAck_Closed", exc);
			}
		}
		
		
		/// <summary>
		/// refresh listview to see the updates
		/// </summary>
		private void InitListView()
		{
			try
			{
				base._lvItems.Items.Clear();
				foreach(TpsCtrlMasterMethodPoints.DataEx dEx in _data)
				{
					ListViewItem item = new ListViewItem(dEx.Name);
					item.Tag = dEx;
					if (dEx.Defined)
					{
						// Only linked points have LinkedInfo, which is why the "-" branch exists.
						item.SubItems.Add(string.Format("{0}/{1}",dEx.ModuleNameDefined, dEx.LinkedInfo.Name));
					}
					else
					{
						item.SubItems.Add("-");
					}
					base._lvItems.Items.Add(item);
				}
				
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitListView", exc);
			}
		}
		
		
		private void OnRobTarget_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Nothing happens unless a row was activated first.
				if (null == _itemSelected)
				{
					return;
				}
				if (_cbRobTargets.SelectedIndex != -1)
				{
					object o = _cbRobTargets.SelectedItem;
					// The "none" placeholder is a plain string, not a ComboBoxItem, so it is
					// skipped here and never reaches the cast below.
					if (o.ToString() != _calibTpsRM.GetString("VIEWCAL_TXT_NONE") )
					{
						TpsCtrlMasterMethodPoints.DataEx dEx = (TpsCtrlMasterMethodPoints.DataEx)_itemSelected.Tag;
						//match points
						MatchPoint(((ComboBoxItem)_cbRobTargets.SelectedItem).RapidDataInfo, dEx);
					}
				}
				
				// The drop-down is reset and hidden, and the row is released, whether or not a
				// link was made. The list is then rebuilt to show the result.
				_cbRobTargets.SelectedIndex = -1;
				_cbRobTargets.Refresh();
				_cbRobTargets.Visible = false;
				_itemSelected = null;
				
				_lvItems.Focus();
				InitListView();
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "OnRobTarget_SelectedIndexChanged", exc);
			}
		}
		
		
		private void OnItems_ItemActivate(object sender, System.EventArgs e)
		{
			try
			{
				ListViewItem item = ((ListView)sender).SelectedItem;
				// Detaches the handler while the items are rebuilt, so clearing and filling cannot
				// trigger a link. It is attached again only after the drop-down opens.
				_cbRobTargets.SelectedIndexChanged -= new System.EventHandler(this.OnRobTarget_SelectedIndexChanged);
				_cbRobTargets.Items.Clear();
				foreach(RapidDataInfo rdInfo in _availableData)
				{
					//check whether this rapiddata was defined in method points already
					bool isUsed = false;
					// Data already linked to any point, matched by name, is left out, so one RAPID
					// symbol links to at most one point.
					foreach(TpsCtrlMasterMethodPoints.DataEx dEx in _data)
					{
						if (dEx.Defined)
						{
							if (dEx.LinkedInfo.Name == rdInfo.Name)
							{
								isUsed = true;
								break;
							}
						}
					}
					
					// Only unused data of the same type as the activated point is offered.
					if (false==isUsed && ((TpsCtrlMasterMethodPoints.DataEx)item.Tag).DataType == rdInfo.DataType)
					{
						_cbRobTargets.Items.Add(new ComboBoxItem(rdInfo));
					}
				}
				
				// An empty list gets the "none" entry, so the drop-down can still open and be
				// dismissed.
				if (0 == _cbRobTargets.Items.Count)
				{
					_cbRobTargets.Items.Add(_calibTpsRM.GetString("VIEWCAL_TXT_NONE"));
				}
				
				//position cb
				Rectangle r = item.Bounds;
				// Places the drop-down over column two of the activated row, 2 pixels in from the
				// column edge.
				_cbRobTargets.Location = new Point(_lvItems.Columns[0].Width + 2, r.Top);
				_cbRobTargets.Size = new Size(_lvItems.Columns[1].Width - 2, r.Height);
				
				_itemSelected = item;
				
				_cbRobTargets.Visible = true;
				_cbRobTargets.PerformMouseDown();
				_cbRobTargets.SelectedIndexChanged += new System.EventHandler(this.OnRobTarget_SelectedIndexChanged);
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException(this, "OnItems_ItemActivate", exc);
			}
		}
		
		
		/// <summary>
		/// Disposes the data browser made in Init before the base class, and does nothing if the
		/// view is already disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!this.IsDisposed)
				{
					if (null != _rdBrowser)
					{
						_rdBrowser.Dispose();
					}
					base.Dispose(disposing);
				}
			}
			catch (System.Exception exc)
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "Dispose", exc);
			}
		}
		
		
		/// <summary>
		/// Must be called before ShowMe: the name matching reads _method.ShortName, and the module
		/// queries use _rdBrowser.
		/// </summary>
		public void Init(Method method, Task task)
		{
			if (null == method)
			{
				throw new System.ArgumentNullException("method", "TpsCtrlLinkData");
			}
			if (null == task)
			{
				throw new System.ArgumentException("task", "TpsCtrlLinkData");
			}
			try
			{
				_method = method;
				_task = task;
				LabelItem.Text = _calibTpsRM.GetDesc(_method);
				// The browser is owned by this view and is released in Dispose.
				_rdBrowser = new RapidDataBrowser();
				InitListView();
			}
			catch (GeneralException genexc)
			{
				ExceptionHelp.ReThrowException(this, "Init", genexc);
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.GenerateException(this, "Init", exc);
			}
		}
		
		
		public void ShowMe(Control newParent)
		{
			try
			{
				_newParent = newParent;
				base.ShowMe(newParent);
				// Opens the module picker right after the view is shown, with no sender.
				OnSelect_Click(null, System.EventArgs.Empty);
			}
			catch (System.Exception exc)
			{
				ExceptionHelp.GenerateException(this, "ShowMe", exc);
			}
		}
		
	}  // class
}  // namespace
