using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
namespace DRAVEVIO.Robotics.Tps.Calibration {
	
	/// <summary>
	/// Creates a new module.
	/// </summary>
	internal class TpsCtrlAddModule : GTPUMasterDialog_Input1 {
		/// <summary>
		/// Shows and edits the proposed module name. Leading and trailing blanks are trimmed
		/// wherever the name is checked or used.
		/// </summary>
		private TextBox _tbName;
		private Label _lbName;
		private Button _btName;

        private Task _task = null;
		private ModuleInfo _moduleInfo = null;
		private TpsResourceManager _tpsRM = null;
		private string _initialModuleName = null;

		private Font _fCourier16;

        private string _rapidDataPointsName;

		/// <summary>
		/// Gets the RapidModuleInfo about a added RAPID module.
		/// </summary>
		public ModuleInfo NewModuleInfo {
			get { return _moduleInfo; }
		}

		/// <summary>
		/// Initial name of the module, if interested to set initial name.
		/// </summary>
		public string InitialModuleName {
			set { _initialModuleName = value; }
		}

		/// <summary>
		/// Name of the RapidData with points. Used in confirmation text.
		/// </summary>
		public string RapidDataPointsName {
			set { _rapidDataPointsName = value; }
		}
	
		/// <summary>
		/// Constructs the screen.
		/// </summary>
		public TpsCtrlAddModule() {
			try {
				_tpsRM = new TpsResourceManager();

				InitializeComponent();
					
				_initialModuleName = string.Empty;

				// Menues
				base.Menu = new MainMenu();

				// Softkeys
				base.ActionItemEnabled = true;
				base.CancelItemEnabled = true;

				// Texts
				InitializeText();
			}
			catch(Exception e) {
				ExceptionHelp.GenerateException(this, "TpsCtrlAddModule", e);		
			}
		}

		/// <summary>
		/// Must run before GetValidModuleName or saving, because both read the module list and
		/// create modules through _task.
		/// </summary>
		public void Init(Task task) {
			if (null == task) {
				throw new ArgumentNullException("task", "TpsCtrlAddModuleInit");
			}

			try {
				_task = task;

                LabelItem.Text = _task.Name;

				// Pre-fills a free name. The field stays empty if every candidate is already
				// taken.
				_tbName.Text = GetValidModuleName();
			}
			catch(GeneralException e) {
				ExceptionHelp.ReThrowException(this, "Init", e);
			}
			catch(Exception e) {
				ExceptionHelp.GenerateException(this, "Init", e);		
			}
		}

		/// <summary>
		/// Initializes the components of the page
		/// </summary>
		private void InitializeComponent() {
			_tbName = new TextBox();
			_lbName = new Label();
			_btName = new Button();

			_fCourier16 = new Font("Courier New", 16f, FontStyle.Bold);

			// _lbName:
			_lbName.Font = TpsFont.Font12b;
			_lbName.Location = new Point(50, 82);
			_lbName.Size = new Size(210, 23);
			
			// _tbName:
			_tbName.Font = _fCourier16;
			_tbName.ForeColor = Color.Green;
			_tbName.Location = new Point(268, 80);
			_tbName.Size = new Size(232, 30);
			_tbName.TextChanged += new EventHandler(Name_TextChanged);

			// _btName:
			_btName.Font = TpsFont.Font12b;
			_btName.Location = new Point(500, 80);
			_btName.Size = new Size(100, 30);
			_btName.Click += new EventHandler(ButtonName_Click);
			_btName.Text = "ABC...";

			// TpsCtrlAddModule:
			MainPanel.Controls.Add(_btName);   
			MainPanel.Controls.Add(_lbName);   
			MainPanel.Controls.Add(_tbName);  
		}

		/// <summary>
		/// Initializes all texts for the screen
		/// </summary>
		private void InitializeText() {
			// Set texts on components
			LabelDescription.Text = _tpsRM.GetString("VIEWCAL_TXT_ADDMODULE_DESC");
            LabelItemType.Text = _tpsRM.GetString("VIEWCAL_TXT_SELECTMODULE_TASK:");
			LabelAction.Text = _tpsRM.GetString("VIEWCAL_TXT_ADDMODULE_ACTION");
			_lbName.Text = _tpsRM.GetString("VIEWCAL_TXT_ADDMODULE_NEWNAME:");

			this.Text = _tpsRM.GetString("VIEWCAL_TXT_ADDMODULE");
		}

		/// <summary>
		/// Gets an available RAPID module name.
		/// </summary>
		/// <returns>An availbale RAPID module name or null if none was available.</returns>
		public string GetValidModuleName() {
			string name = string.Empty;

			try {
				bool exist = false;

				// Get available object names
                ModuleInfo[] moduleInfosArray = _task.Modules;

				// Try to create a name at most 1000 times.
				for(int i = 0, DefaultMax = 1000; i < DefaultMax; i++) {
										
					// Construct a string with initial module name and a number!
					StringBuilder builder;
					// The constructor sets this to string.Empty, so the "Module" branch applies
					// unless InitialModuleName is assigned before Init.
					if(_initialModuleName != string.Empty) {
						builder = new StringBuilder(_initialModuleName);					
					}
					else {
						if(i == 0) {
							// Moving i to 1 skips the bare "Module" candidate. The loop counter
							// moves with it, so the default name sequence starts at "Module1".
							i = 1;
						}
						builder = new StringBuilder("Module");
					}
					
					if(i > 0) {
						builder.Append(i);
					}
					name = builder.ToString();

					// Check if this name exist in the RAPID program
					exist = false;
					// The match is case-sensitive and is checked only against modules already
					// loaded in the task.
					foreach(ModuleInfo moduleInfo in moduleInfosArray) {
						if(moduleInfo.Name == name) {
							exist = true;
							break;
						}
					}
				
					// If we don't find it, use it!
					if (!exist) {
						break;
					}
				}
				
				// exist stays true only when all 1000 candidates collided, and then the method
				// returns string.Empty rather than a taken name.
				if (exist) {
					name = string.Empty;
				}
			}
			catch(GeneralException e) {
				ExceptionHelp.ReThrowException(this, "GetValidModuleName", e);
			}
			catch(Exception e) {
				ExceptionHelp.GenerateException(this, "GetValidModuleName", e);		
			}
		
			return name;
		}

		/// <summary>
		/// Button "ABC..." pressed, open the Alphapad!
		/// </summary>
		/// <param name="Sender">The object generating the event</param>
		/// <param name="EventArgs">Association for the event</param>
		private void ButtonName_Click(object Sender, System.EventArgs EventArgs) {
			try {
				AlphaPad alphaPad = new AlphaPad();
				alphaPad.Closing += new CancelEventHandler(AlphaPad_Closing);
				alphaPad.Closed += new EventHandler(AlphaPad_Closed);
				alphaPad.SelectedText = _tbName.Text;
				alphaPad.Text = this.Text;
				alphaPad.Icon = base.Icon;
				alphaPad.ShowMe(this);
			}
			catch(Exception e) {
				ExceptionHelp.HandleException(this, "ButtonName_Click", e);		
			}
		}
		
		/// <summary>
		/// The alpha pad is still "active", do some validation.
		/// </summary>
		private void AlphaPad_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			try {
				AlphaPad alphaPad = (AlphaPad)sender;
					
                // Is the Cancel button pressed? If so just exist without checking
				// otherwise do the following checks!
				if(alphaPad.DialogResult == DialogResult.OK) {
					// Cancelling the close keeps the pad open while the typed name is rejected.
					// Only OK is checked, so Cancel always closes without validation.
					e.Cancel = !DRAVEVIO.Robotics.Tps.Controls.TpsCtrlAddModule.IsValidName(alphaPad, alphaPad.SelectedText.Trim(), _task);
				}
			}
			catch(Exception ex) {
				ExceptionHelp.HandleException(this, "AlphaPad_Closing", ex);		
			}
		}
		
		/// <summary>
		/// The alpha pad is no more active, treat the result.
		/// </summary>
		private void AlphaPad_Closed(object sender, System.EventArgs e) {
			try {
				AlphaPad alphaPad = (AlphaPad)sender;
			
                // Is the Cancel button pressed? If not copy the new name!
				if(alphaPad.DialogResult == DialogResult.OK) {
					// The untrimmed text is copied here. Trimming happens later, when the name is
					// validated and used.
					_tbName.Text = alphaPad.SelectedText;
                }

                // The pad is created anew on every button press, so it is disposed here after its
                // result has been read.
                alphaPad.Dispose();
			}
			catch(Exception ex) {
				ExceptionHelp.HandleException(this, "AlphaPad_Closed", ex);		
			}
		}

		/// <summary>
		/// Text changed, enable/disable action buttons.
		/// </summary>
		private void Name_TextChanged(object sender, System.EventArgs e) {  
			// A blank or whitespace-only name disables the action softkey.
			base.ActionItem.Enabled = _tbName.Text.Trim().Length != 0;
		}

		/// <summary>
		/// Letting parent class dispose...
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			try {
				// Check if instance is disposed
				if(!IsDisposed) {
					if(disposing) {
						// Dispose objects
						_fCourier16.Dispose();
						_tbName.Dispose();
						_lbName.Dispose();
						_btName.Dispose();
					}
				}

				// Call base class item release
				base.Dispose(disposing);
			}
			catch(Exception e) {
				ExceptionHelp.HandleException(this, "Dispose", e);		
			}
		}

        /// <summary>
        /// Save points.
        /// </summary>
        /// <param name="sender">The object generating the event</param>
        /// <param name="e">Arguments for the event</param>
        private void SavePoints(object sender, MessageBoxEventArgs e) {
			try {
				// Only the Yes answer continues. No leaves the dialog open with nothing created.
				if(e.DialogResult == DialogResult.Yes) {
					// Valid name?
					string name = _tbName.Text.Trim();
                    // The name is checked again because text typed directly into the box never
                    // passed the AlphaPad check.
                    if (!DRAVEVIO.Robotics.Tps.Controls.TpsCtrlAddModule.IsValidName(this, name, _task)) {
						return;
					}

					// Create module
					try {
                        // The module file name is the module name plus ".mod". For example,
                        // "Module1" becomes "Module1.mod".
                        _task.NewModule(name, name + ".mod", 0); //Attribute (NoStepIn, SysModule, SysRefreshModule)
					}
					catch(GeneralException e1) {
                        DclConsole.WriteLine("[TpsCtrlAddModule in Calib] Unable to create Module. {0}", e1);
						GTPUMessageBox.Show(this, null, string.Format(_tpsRM.GetString("VIEWCAL_TXT_ADDMODULE_ERROR"), name), _tpsRM.GetString("VIEWCAL_TXT_GTPUERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
						// On failure _moduleInfo keeps its previous value and the page does not
						// advance.
						return;
					}
					// NewModuleInfo is set only after the module was created successfully.
					_moduleInfo = new ModuleInfo(name, _task.Info);

					// Go to confirm page
					base.ActionItem_Click(sender, e);	
				}
			}
			catch(Exception ex) {
				ExceptionHelp.HandleException(this, "SavePoints", ex);		
			}
		}		


		/// <summary>
		/// ActionItem clicked!
		/// </summary>
		/// <param name="sender">The object generating the event.</param>
		/// <param name="e">Arguments for the event.</param>
		protected override void ActionItem_Click(object sender, EventArgs e) {
			try {
                // The first placeholder gets the trimmed module name and the second the points
                // data name. RapidDataPointsName should therefore be set before the action is
                // pressed.
                string message = string.Format(_tpsRM.GetString("VIEWCAL_TXT_POINT_SAVE_MSG"), _tbName.Text.Trim(), _rapidDataPointsName);
                string caption = _tpsRM.GetString("VIEWCAL_TXT_POINT_SAVE_TITLE");
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(SavePoints), message, caption, MessageBoxIcon.Asterisk, MessageBoxButtons.YesNo);                
			}
			catch(Exception ex) {
				ExceptionHelp.HandleException(this, "ActionItem_Click", ex);		
			}
		}
	}
}
