/*
 * Lets an operator record a robot position for every robtarget parameter of a calibration method,
 * store those points in a RAPID module, load them back, and then run the method and accept its
 * result. The constructor builds the Positions and ModPos menus. One of the two Init overloads
 * binds either a mechanical unit or a calibration data object together with the method, and
 * InitListView turns each robtarget parameter into a list row whose Tag is the parameter object
 * itself. Saving runs through the add-module dialog, AddModule_Closed and SavePoints, which write
 * one RapidData per defined point; running the method goes through CreateBaseFrame,
 * OnProgressClosed and OnCalculationResult_Closed, ending in Commit and ReStartDialog. The task
 * object is created lazily and shared by loading, saving and error handling, and the point list
 * stored while naming points for the module dialog is the same list that is later written.
 */
namespace DRAVEVIO.Robotics.Tps.Calibration
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Resources;
    using System.Data;
    using System.ComponentModel;
    using System.Text;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Dcl.Rapid;
    using DRAVEVIO.Robotics.Dcl.Motion;
    using DRAVEVIO.Robotics.Tps;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using DialogResult = System.Windows.Forms.DialogResult;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
    using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

    /// <summary>
    /// Base view for recording, loading and saving the points of a calibration method
    /// </summary>
    public abstract class TpsCtrlMasterMethodPoints : TpsCtrlMasterListViewCalib
    {
        /// <summary>
        /// _miPositions is a submenu holding Reset all, Load and Save, while _miModPos sits beside
        /// it on the main menu; their texts and enabled states are set later by InitializeText and
        /// EnableMenus.
        /// </summary>
        private MenuItem _miPositions;
        private MenuItem _miModPos;
        private MenuItem _miLoad;
        private MenuItem _miSave;
        private MenuItem _miReset;

        /// <summary>
        /// Created only by the calibration data Init overload; when no mechanical unit is bound,
        /// OnModPos_Click reads positions through this object's active mechanical unit name.
        /// </summary>
        protected DRAVEVIO.Robotics.Dcl.Motion.Motion _motionServer;
        /// <summary>
        /// Status text for a row whose point holds a value. It stays empty until InitializeText
        /// runs, and AddRobTargetsToListView copies it into each row, so it must be set before rows
        /// are built.
        /// </summary>
        protected string _strModified = "";

        /// <summary>
        /// When true, SavePoints starts a method run in its finally block after writing the points,
        /// clearing the flag first so the run starts only once.
        /// </summary>
        private bool _createBaseFrame;
        /// <summary>
        /// The method whose Parameters back the list rows. Row edits change these parameter objects
        /// in place, and Commit is called on it once a result is accepted.
        /// </summary>
        protected DRAVEVIO.Robotics.Dcl.Rapid.Method _method;
        /// <summary>
        /// A null _mechUnit selects the calibration data path in OnModPos_Click, CreateTask and
        /// OnProgressClosed; the calibration data Init overload sets it to null.
        /// </summary>
        protected DRAVEVIO.Robotics.Dcl.Motion.MechUnit _mechUnit;
        protected DRAVEVIO.Robotics.Dcl.Rapid.DataCalibBase _dataCalib;
        /// <summary>
        /// Once set, a later save closes the view instead of opening the module dialog;
        /// SavePointsAndCreateFrame sets it after starting its own save.
        /// </summary>
        private bool _saveFirst;
        /// <summary>
        /// Result of the last method run. CreateBaseFrame clears it before each run, and
        /// OnProgressClosed takes it from the progress window.
        /// </summary>
        protected DRAVEVIO.Robotics.Dcl.Rapid.MethodReadyEventArgs _methodReadyEventArgs;
        protected DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType _coordinateSystem = CoordinateSystemType.Tool;
        /// <summary>
        /// Created on first need by CreateTask, reused by loading, saving and module deletion, and
        /// disposed with the view.
        /// </summary>
        private DRAVEVIO.Robotics.Dcl.Rapid.Task _task;
        /// <summary>
        /// Module chosen in the add-module dialog. Its name appears in the save result and save
        /// error texts, and DeleteModule_Closed removes it from the task.
        /// </summary>
        private DRAVEVIO.Robotics.Dcl.Rapid.ModuleInfo _mInfo;
        /// <summary>
        /// Point list stored by GetRapidDataPointsName while the module dialog is prepared and read
        /// back by AddModule_Closed, so that call must happen before the dialog closes.
        /// </summary>
        private ArrayList _rapidData;
        /// <summary>
        /// One RapidData per defined point. SavePoints pairs _datas[i] with pointsData[i]; the two
        /// line up when every point is defined, which the Save item's enabling requires.
        /// </summary>
        private ArrayList _datas;
        private bool _okButton = false;

        /// <summary>
        /// Builds a main menu of Positions (Reset all, Load, Save) followed by ModPos and turns on
        /// the action and cancel items.
        /// </summary>
        public TpsCtrlMasterMethodPoints()
            : base()
        {
            try
            {
                InitializeComponent();
                ABBinit();
                _miPositions = new MenuItem();
                _miReset = new MenuItem();
                _miReset.Click += new System.EventHandler(this.OnReset_Click);
                _miLoad = new MenuItem();
                _miLoad.Click += new System.EventHandler(this.OnLoad_Click);
                _miSave = new MenuItem();
                _miSave.Click += new System.EventHandler(this.OnSave_Click);
                _miPositions.MenuItems.Add(_miReset);
                _miPositions.MenuItems.Add(_miLoad);
                _miPositions.MenuItems.Add(_miSave);
                _miModPos = new MenuItem();
                _miModPos.Click += new System.EventHandler(this.OnModPos_Click_Int);
                MainMenu mm = new MainMenu();
                mm.MenuItems.Add(_miPositions);
                mm.MenuItems.Add(_miModPos);
                base.Menu = mm;
                base.ActionItemEnabled = true;
                base.CancelItemEnabled = true;
                // Must run after the menu items exist, because it assigns their Text.
                InitializeText();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlMasterMethodPoints", ex);
            }
        }

        /// <summary>
        /// Writes every RapidData in _datas, calls ResetPCP on the task, reports the names of the
        /// saved points and, if _createBaseFrame is set, starts a method run. With force true, only
        /// the first write uses Write(true) and the others write the full value text. A failed
        /// write on the normal path can ask a yes/no question whose Yes calls this method again
        /// with force true.
        /// </summary>
        private void SavePoints( bool force, ArrayList pointsData )
        {
            try
            {
                // A copy of force that is cleared after the first write, so the forced Write(true)
                // covers only the first point.
                bool tmpForce = force;
                StringBuilder sb = new StringBuilder( );
                for (int i = 0; i < _datas.Count; i++)
                {
                    RapidData rd = (RapidData)_datas[i];
                    try
                    {
                        if( tmpForce )
                        {
                            rd.Write( true );
                            tmpForce = false;
                        }
                        else
                        {
                            // Writes the point value as text in full, so pointsData[i].Value must
                            // be non-null here, which holds when every point is defined.
                            rd.Write(((DataEx)pointsData[i]).Value.ToString(), RapidData.ValueType.Full);
                        }
                    }
                    catch( GeneralException ge )
                    {
                        ExceptionHelp.TraceHandledSystemExceptions( this, "SavePoints", ge, "failed to write point " + rd.Name );
                        // The exception's HResult is read as a controller return code, which
                        // decides the handling below.
                        ReturnCodeRobAPI hresult = (ReturnCodeRobAPI)ge.HResult;
                        if( !force )
                        {
                            // For these two codes the point list travels as the message box state.
                            // ResetPP_Close retries with force true on Yes and shows the save
                            // error on No. A forced retry skips this branch, so a second failure
                            // goes to the generic error.
                            if( hresult == ReturnCodeRobAPI.ExecutionStopped ||
                                hresult == ReturnCodeRobAPI.CannotReadProtectedPos )
                            {
                                string strMessage;
                                string strCaption;
                                strMessage = string.Format( _calibTpsRM.GetString( "VIEWRDA_TXT_RESETPP" ), _task.Info.Name );
                                strCaption = _calibTpsRM.GetString("VIEWRDA_TXT_WARNING");
                                GTPUMessageBox.Show( this, new MessageBoxEventHandler( ResetPP_Close ),
                                    strMessage, strCaption, MessageBoxIcon.Question, MessageBoxButtons.YesNo, pointsData );
                                return;
                            }
                        } 

                        // With no mastership, a forced rewrite is attempted once straight away, with
                        // no question to the operator.
                        if (!force && hresult == ReturnCodeRobAPI.InsufficientRightsOrMastershipNeeded)
                        {
                            // Passing the same point list as state lets the forced retry rewrite
                            // exactly the data that failed.
                            ResetPP_Close(null, new MessageBoxEventArgs(DialogResult.Yes, String.Empty, pointsData));
                            return;
                        }

                        // show unhandled errors
                        string msgstr= _calibTpsRM.GetString("VIEWRDA_TXT_CHANGES_ERROR");
                        // Any other failure, or any failure during a forced write, ends here. The
                        // generic error box leads on OK to OnError and then to
                        // DeleteModule_Closed, every RapidData is disposed, and the remaining
                        // points are not written.
                        string caption = _calibTpsRM.GetString("VIEWRDA_TXT_ERROR");
                        GTPUMessageBox.Show( this, new MessageBoxEventHandler(OnError),
                            msgstr, caption, MessageBoxIcon.Question, MessageBoxButtons.OK);
                        foreach (RapidData d in _datas)
                        {
                            d.Dispose();
                        }
                        return;
                    }

                    // Only points written without error reach this line, so the result message
                    // names exactly the saved points.
                    sb.Append(rd.Name);
                    sb.Append(", ");
                }
                try
                {
                    // A ResetPCP failure is only traced, so the result message still appears after
                    // the points were written.
                    _task.ResetPCP();
                }
                catch( GeneralException e )
                {
                    ExceptionHelp.TraceHandledSystemExceptions( this, "SavePoints", e );
                }
                // Drops the trailing ", ", so "pM_Point1, pM_Point2, " becomes "pM_Point1,
                // pM_Point2"; with no saved names the none text is shown instead.
                if (sb.Length != 0)
                    sb.Remove(sb.Length - 2, 2);
                else
                    sb.Append(_calibTpsRM.GetString("VIEWCAL_TXT_NONE"));
                GTPUMessageBox.Show( this, null,
                    string.Format( _calibTpsRM.GetString("VIEWCAL_TXT_POINT_SAVE_RESULT"), sb.ToString( ), _mInfo.Name ),
                    _miSave.Text, MessageBoxIcon.Asterisk, MessageBoxButtons.OK );
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "SavePoints", e );
            }
            finally
            {
                try
                {
                    // This runs even after a write error or an early return. The flag is cleared
                    // before the run starts so that a nested or repeated SavePoints call does not
                    // start a second run.
                    if( _createBaseFrame )
                    {
                        _createBaseFrame = false;
                        this.CreateBaseFrame( );
                    }
                }
                catch (Exception E)
                {
                    ExceptionHelp.GenerateException( this, "SavePoints", E );
                }
            }

        }


        
        /// <summary>
        /// Creates _task only once. With calibration data it uses aux[1], the second '/'-separated
        /// segment of the data URL (for example "X/Y/Z" gives "Y"); otherwise it uses the
        /// mechanical unit's task name. Later calls keep the existing task.
        /// </summary>
        private void CreateTask()
        {
            try
            {
                if(_task == null)
                {
                    string sysId;
                    if( _dataCalib != null )
                    {
                        string[] aux = _dataCalib.RapidDataInfo.Url.Split('/');
                        sysId = aux[1] ;
                    }
                    else
                    {
                        sysId = _mechUnit.Task;
                    }
                    _task = new Task( new TaskInfo( sysId ) );
                }
            }
            catch(GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "CreateTask", ge);
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException(this, "CreateTask", e);
            }
        }

        /// <summary>
        /// Initialise the common text labels - good method for OEM development
        /// </summary>
        protected void InitializeText()
        {
            // Must be set before AddRobTargetsToListView runs, because rows copy this text when
            // they are created.
            _strModified = _calibTpsRM.GetString("VIEWCAL_TXT_MODIFIED");
            _chHeader1.Text = _calibTpsRM.GetString("VIEWCAL_TXT_POINT");
            _chHeader2.Text = _calibTpsRM.GetString("VIEWCAL_TXT_STATUS");
            _miPositions.Text = _calibTpsRM.GetString("VIEWCAL_TXT_POSITIONS");
            _miLoad.Text = _calibTpsRM.GetString("VIEWCAL_TXT_LOAD");
            _miSave.Text = _calibTpsRM.GetString("VIEWCAL_TXT_SAVE");
            _miModPos.Text = _calibTpsRM.GetString("COMMON_TXT_MODPOS");
            _miReset.Text = _calibTpsRM.GetString("VIEWCAL_TXT_RESETALL");
            LabelAction.Text = _calibTpsRM.GetString("VIEWCAL_TXT_MODIFYPOSITIONS");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            try
            {
                // The IsDisposed guard makes a second call do nothing. The base is disposed first,
                // then on explicit disposal the motion object, the task and every RapidData owned
                // by this view.
                if (!IsDisposed)
                {
                    base.Dispose( disposing );
                    if( disposing )
                    {
                        if( _motionServer != null )
                            _motionServer.Dispose();
                        if( _task != null )
                            _task.Dispose( );
                        if (_datas != null)
                        {
                            foreach (RapidData rdata in _datas)
                                rdata.Dispose();
                        }
                    }
                }
            }
            catch(GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "Dispose", e);
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException(this, "Dispose", e);
            }
        }

        /// <summary>
        /// Turns parameter names that start with "Point" or "Elong" into a localized label, a space
        /// and the rest of the name; for example "Point3" becomes the approach-point text followed
        /// by " 3". Any other name, or an error while building the text, returns the raw parameter
        /// name. Derived views can override this to label their own parameters.
        /// </summary>
        protected virtual string GetParamDescription( MethodParameter param )
        {
            try
            {
                string strPointName = "Point";
                StringBuilder sb = new StringBuilder();
                if (param.Name.StartsWith(strPointName))
                {
                    // Point
                    sb.Append(_calibTpsRM.GetString("VIEWCAL_TXT_POINT_APPROACH"));
                    sb.Append(" ");
                    sb.Append(param.Name.Substring(strPointName.Length));
                    return sb.ToString();
                }
                else
                {
                    // Checked only when the name does not start with "Point", so "Point" takes
                    // precedence.
                    strPointName = "Elong";
                    if (param.Name.StartsWith(strPointName))
                    {
                        sb.Append(_calibTpsRM.GetString("VIEWCAL_TXT_POINT_ELONGATOR"));
                        sb.Append(" ");
                        sb.Append(param.Name.Substring(strPointName.Length));
                        return sb.ToString();
                    }
                }
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "GetParamDescription", e );
            }
            return param.Name;
        }

        /// <summary>
        /// Passes default event arguments to Restart_Closed, so the controller restart runs only if
        /// their default DialogResult is Yes; the view closes either way. Derived views can
        /// override this to ask the operator first.
        /// </summary>
        protected virtual void ReStartDialog()
        {
            try
            {
                Restart_Closed(null, new MessageBoxEventArgs());
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException(this, "ReStartDialog", e);
            }
        }

        /// <summary>
        /// Binds a mechanical unit and a method, labels the view with the unit's name and fills the
        /// list; positions are then read from this unit in the active task frame. A null argument
        /// throws before any field is changed.
        /// </summary>
        protected void Init(DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit, Method method)
        {
            if( mechUnit == null )
                throw new ArgumentNullException( "mechUnit", "TpsCtrlLinkData" );

            if( method == null )
                throw new ArgumentException( "method", "TpsCtrlLinkData" );

            try
            {
                _mechUnit = mechUnit;
                _method = method;

                this.LabelItem.Text = mechUnit.MechUnitInfo.Name;

                InitListView();
            }
            catch( Exception e )
            {
                ExceptionHelp.GenerateException( this, "Init", e );
            }
        }
        /// <summary>
        /// Binds a calibration data object instead. It clears _mechUnit so that position reading,
        /// task lookup and result setup take the data path, creates the motion object used to read
        /// positions, and labels the view with the data name.
        /// </summary>
        protected void Init(DataCalibBase dataCalib, Method method)
        {
            if( dataCalib == null )
                throw new ArgumentNullException( "dataCalib", "TpsCtrlLinkData" );

            if( method == null )
                throw new ArgumentException( "method", "TpsCtrlLinkData" );

            try
            {
                _mechUnit = null;
                _motionServer = new Motion();

                _dataCalib = dataCalib;
                _method = method;

                this.LabelItem.Text = dataCalib.Name;

                InitListView();
            }
            catch(GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "Init", e);
            }
            catch( Exception e )
            {
                ExceptionHelp.GenerateException( this, "Init", e );
            }
        }

        /// <summary>
        /// Rebuilds every row from the method parameters, which also refreshes the status texts and
        /// the menus after a reset or a load.
        /// </summary>
        protected virtual void InitListView()
        {
            try
            {
                _lvItems.Items.Clear();
                AddRobTargetsToListView(_method.Parameters);
                _lvItems.Invalidate();
            }
            catch( Exception e )
            {
                ExceptionHelp.GenerateException( this, "InitListView", e );
            }
        }

        /// <summary>
        /// Clears the robtarget values of the method; the rows keep their old status text until
        /// InitListView runs.
        /// </summary>
        protected virtual void ResetRobTargets()
        {
            try
            {
                ResetRobTargetsFromCollection(_method.Parameters);
            }
            catch( Exception e )
            {
                ExceptionHelp.GenerateException( this, "ResetRobTargets", e );
            }
        }

        /// <summary>
        /// One row per value of the result: its name, then its value.
        /// </summary>
        protected virtual void FormatResultString(object result, ListView.ListViewItemCollection resultItems)
        {
            // Any result that is not a parameter collection, including null, adds no rows.
            MethodParameterCollection values = result as MethodParameterCollection;
            if (values == null)
                return;
            foreach (MethodParameter value in values)
            {
                ListViewItem item = new ListViewItem(value.Name);
                item.SubItems.Add(Convert.ToString(value.Value));
                resultItems.Add(item);
            }
        }

        /// <summary>
        /// Returns one DataEx per row whose Tag is a parameter, typed "robtarget" and in row order;
        /// rows without a value give entries with Defined false. If an error occurs, whatever was
        /// built so far is returned.
        /// </summary>
        protected virtual ArrayList GenerateDataToSave()
        {
            ArrayList arrayData = new ArrayList();
            try
            {
                MethodParameter param;
                foreach( ListViewItem item in _lvItems.Items )
                {
                    param = item.Tag as MethodParameter;
                    if (param != null)
                        arrayData.Add(new DataEx(param.Name, "robtarget", param.Value));
                }
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "GenerateDataToSave", e );
            }
            return arrayData;
        }

        /// <summary>
        /// Sets the value of the first row whose parameter name equals name exactly
        /// (case-sensitive); a name with no matching row is ignored.
        /// </summary>
        protected virtual void MatchLoadedValue(string name, object value)
        {
            try
            {
                MethodParameter mp;
                foreach (ListViewItem item in _lvItems.Items)
                {
                    mp = item.Tag as MethodParameter;
                    if (mp != null && mp.Name == name)
                    {
                        mp.Value = value;
                        break;
                    }			
                }
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "MatchLoadedValue", e );
            }
        }


        /// <summary>
        /// Action and Save need every row to have a value, Reset all needs at least one value, and
        /// Load needs at least one row. For example, three rows with two values turn Action and
        /// Save off and Reset all and Load on. An empty list turns all four off.
        /// </summary>
        protected void EnableMenus()
        {
            try
            {
                bool actionEnabled = true, clearEnabled = false, loadEnabled = false;

                if (_lvItems.Items.Count == 0)
                {
                    actionEnabled = false;
                }
                else
                {
                    loadEnabled = true;
                    foreach(ListViewItem item in _lvItems.Items)
                    {
                        // Every row Tag must be a MethodParameter, as AddRobTargetsToListView sets
                        // it. An exception here skips the assignments below, so the menus keep
                        // their previous states.
                        if (((MethodParameter)item.Tag).Value == null)
                            actionEnabled = false;
                        else
                            clearEnabled = true;
                    }
                }

                this.ActionItem.Enabled  = actionEnabled;
                this._miSave.Enabled     = actionEnabled;
                this._miReset.Enabled    = clearEnabled;
                this._miLoad.Enabled = loadEnabled;
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "EnableMenus", e );
            }
        }

        /// <summary>
        /// After a ModPos, moves the selection one row down, calls the activate handler so ModPos
        /// stays enabled, and scrolls the row into view. With no selection, or with the last row
        /// selected, nothing changes.
        /// </summary>
        private void SelectNextPosition()
        {
            try
            {
                ListViewItem li = _lvItems.SelectedItem;
                if (li != null && li.Index < _lvItems.Items.Count - 1)
                {
                    _lvItems.SelectedIndex = li.Index + 1;
                    OnItems_ItemActivate(_lvItems, EventArgs.Empty);
                    _lvItems.EnsureVisible(_lvItems.SelectedIndex);
                }
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "SelectNextPosition", e );
            }
        }

        /// <summary>
        /// Returns result unchanged and shows the not-calibrated message when the position read
        /// failed.
        /// </summary>
        protected bool CheckGetPos(bool result)
        {
            try
            {
                if (!result)
                {
                    GTPUMessageBox.Show( this, null,
                        _calibTpsRM.GetString("VIEWCAL_TXT_MECHUNIT_NOTCALIBRATED") );
                }
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "CheckGetPos", e );
            }
            return result;
        }

        /// <summary>
        /// Only robtarget parameters are cleared, and other parameter types keep their values; a
        /// null collection does nothing.
        /// </summary>
        protected void ResetRobTargetsFromCollection(MethodParameterCollection col)
        {
            try
            {
                if( col == null )
                    return;
                foreach(MethodParameter param in col)
                    if (param.Type == RapidDataType.Robtarget)
                        param.Value = null;
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "ResetRobTargetsFromCollection", e );
            }
        }

        /// <summary>
        /// Adds one row per robtarget parameter, with the Tag set to the parameter and the status
        /// "-" or the modified text, then recomputes the menus. ModPos stays disabled until a row
        /// is activated.
        /// </summary>
        protected void AddRobTargetsToListView(MethodParameterCollection parameters)
        {
            try
            {
                // Removing the handler before adding it keeps exactly one ItemActivate
                // subscription however often the list is rebuilt.
                _lvItems.ItemActivate -= new System.EventHandler(this.OnItems_ItemActivate);
                _lvItems.ItemActivate += new System.EventHandler(this.OnItems_ItemActivate);
                _miModPos.Enabled = false;
				
                // With no parameters the method returns before EnableMenus, so the menus keep
                // their earlier states.
                if (parameters == null)
                    return;

                ListViewItem item;
                foreach(MethodParameter param in parameters)
                {
                    if (param.Type == RapidDataType.Robtarget)
                    {
                        item = new ListViewItem( GetParamDescription(param) );
                        _lvItems.Items.Add(item);
                        item.Tag = param;
                        if( param.Value == null )
                            item.SubItems.Add("-");
                        else
                            item.SubItems.Add(_strModified);
                    }
                }
                EnableMenus();
            }
            catch(Exception e)
            {
                ExceptionHelp.GenerateException( this, "AddRobTargetsToListView", e );
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._chHeader1.Text = "VIEWCAL_TXT_POINT";
            this._chHeader2.Text = "VIEWCAL_TXT_STATUS";
        }
        #endregion

        private void ABBinit()
        {
            _lvItems.Name="CalMasMetPoiLV";
        }

        /// <summary>
        /// Opens the link-data dialog with the current points, the method and the task;
        /// LinkPoints_Closed applies the loaded values if it closes with OK.
        /// </summary>
        private void OnLoad_Click(System.Object sender, System.EventArgs e)
        {


            try
            {
                CreateTask();

                TpsCtrlLinkData linkPoints = new TpsCtrlLinkData();
                linkPoints.Icon = this.Icon;
                linkPoints.Data = GenerateDataToSave();
                linkPoints.Text = this.Text; //the same icon and title as parent form.
                linkPoints.Closed+=new EventHandler(LinkPoints_Closed);
                linkPoints.Init(_method, _task);
                linkPoints.ShowMe(this);
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnLoad_Click", excp);
            }
        }

        /// <summary>
        /// Unless _saveFirst is set, opens the add-module dialog with a default module name of the
        /// method short name, "_" and the view label (for example "M" and "U" give "M_U"), and
        /// shows the point names in it. When _saveFirst is set, the view closes instead.
        /// </summary>
        private void SaveAndOpenMasterDialogInput()
        {
            try
            {
                this.CreateTask();

                _okButton = true;

                if (!_saveFirst)
                {
                    TpsCtrlAddModule wnd = new TpsCtrlAddModule();
                    wnd.InitialModuleName = string.Format("{0}_{1}", _method.ShortName, this.LabelItem.Text);
                    wnd.Init(_task);
                    wnd.Icon = this.Icon;
                    StringBuilder textForm = new StringBuilder();
                    textForm.Append(this.Text);
                    textForm.Append(" - ");
                    textForm.Append(wnd.Text);
                    wnd.Text = textForm.ToString();
                    // Besides returning the names, this call stores _rapidData, the list that
                    // AddModule_Closed writes, so the names shown and the data saved come from the
                    // same snapshot.
                    wnd.RapidDataPointsName = this.GetRapidDataPointsName();
                    wnd.Closed += new EventHandler(AddModule_Closed);
                    wnd.ShowMe(this);
                }
                else
                    base.CloseMe();
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException( this, "SaveAndOpenMasterDialogInput", excp );
            }
        }

        /// <summary>
        /// Forwards to ActionItem_Click with the Save menu item as sender; its text routes the call
        /// to saving.
        /// </summary>
        private void OnSave_Click(System.Object sender, System.EventArgs e)
        {
            ActionItem_Click(sender, e);
        }

        /// <summary>
        /// Asks for confirmation first; WarningReset_Close clears the points only on Yes.
        /// </summary>
        protected virtual void OnReset_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                string msgstr= _calibTpsRM.GetString("VIEWCAL_TXT_POINT_RESET");
                string caption = _calibTpsRM.GetString("VIEWCAL_TXT_GTPUWARNING");
                GTPUMessageBox.Show( this, new MessageBoxEventHandler(WarningReset_Close), msgstr, caption, MessageBoxIcon.Warning, MessageBoxButtons.YesNo );
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnReset_Click", excp);
            }
        }

        protected virtual void OnGotoPos_Click(object sender, EventArgs e)
        {
            try
            {
                ListViewItem item = _lvItems.SelectedItem;
                if (item != null)
                {
                    GTPUMessageBox.Show(this, new MessageBoxEventHandler(OnGotoPos_Ack_Closed), "Robot will move", "Warning", MessageBoxIcon.Question, MessageBoxButtons.YesNo);
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnGotoPos_Click", excp);
            }
        }
        private void OnGotoPos_Ack_Closed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    GTPUMessageBox.Show(this, null, "Robot will not move in this version", "Warning", MessageBoxIcon.Information, MessageBoxButtons.OK);
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnGotoPos_Ack_Closed", excp);
            }
        }

        /// <summary>
        /// Clearing the values and then rebuilding the list resets every status to "-" and turns
        /// Save and Action off.
        /// </summary>
        private void WarningReset_Close(System.Object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    ResetRobTargets();
                    InitListView();
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "WarningReset_Close", excp);
            }
        }

        /// <summary>
        /// Menu handler for ModPos. It records the position through the overridable OnModPos_Click
        /// and then advances to the next row, so points can be taught in sequence.
        /// </summary>
        private void OnModPos_Click_Int(object sender, System.EventArgs e)
        {
            try
            {
                OnModPos_Click(sender, e);
                SelectNextPosition();
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnModPos_Click_Int", excp);
            }
        }

        private void _close(object sender, EventArgs e)
        {
            try
            {
                CloseMe();
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "_close", excp);
            }
        }

        /// <summary>
        /// Reads the current position into the selected row's parameter. With a mechanical unit it
        /// reads in the active task frame; without one it reads in world coordinates through the
        /// motion object's active unit, using GetPositionTool0 for a non-stationary tool
        /// calibration and GetPosition otherwise. A failed read shows a message and leaves the row
        /// unchanged.
        /// </summary>
        protected virtual void OnModPos_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                ListViewItem item = _lvItems.SelectedItem;
                if (item == null)
                    return;

                RobTarget rt = new RobTarget();
                bool result = false;

                if( _mechUnit == null ) //allow the modification for data calibration
                {
                    // If the motion object is missing, result stays false and the not-calibrated
                    // message appears.
                    if (_motionServer != null)
                    {
                        if ((_dataCalib is ToolDataCalib) && !(((ToolDataCalib)_dataCalib).Stationary))
                            result = MechUnit.GetPositionTool0(_motionServer.ActiveMechUnitName, ref rt, CoordinateSystemType.World);
                        else
                            result = MechUnit.GetPosition(_motionServer.ActiveMechUnitName, ref rt, CoordinateSystemType.World);
                    }
                }
                else
                {
                    result = _mechUnit.GetPosition(ref rt, CoordinateSystemType.ActiveTask);
                }
                if( !CheckGetPos( result ) )
                    return;

                ((MethodParameter)item.Tag).Value = rt;

                // SubItems[1] is the status column that AddRobTargetsToListView created for every
                // row.
                item.SubItems[1].Text = this._strModified;
                _lvItems.Invalidate();

                // Recomputes the menus, so Save and Action turn on once the last empty point gets
                // a value.
                this.EnableMenus();
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnModPos_Click", excp);
            }
        }

        /// <summary>
        /// Routes by the sender's text: the Save menu item starts the save flow, and any other
        /// sender starts a method run directly.
        /// </summary>
        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                if (mi.Text == _miSave.Text)
                    SaveAndOpenMasterDialogInput();
                else
                {
                    try
                    {
                        this.CreateBaseFrame();
                        // Clearing the flag after starting the run stops a later SavePoints from
                        // starting a second run.
                        _createBaseFrame = false;
                    }
                    catch (Exception ef)
                    {
                        ExceptionHelp.GenerateException( this, "CreateFrame Save OK", ef );
                    }
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "ActionItem_Click", excp);
            }
        }

        /// <summary>
        /// When ModPos is enabled, meaning a row has been activated since the list was last built,
        /// quitting needs confirmation through ToCloseToQuickSet; otherwise the view closes with
        /// Cancel straight away.
        /// </summary>
        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (_miModPos.Enabled)
                {
                    string msgstr = _calibTpsRM.GetString("VIEWCAL_TXT_QUITTING");
                    string caption = _calibTpsRM.GetString("VIEWRDA_TXT_WARNING");
                    GTPUMessageBox.Show( this, new MessageBoxEventHandler(ToCloseToQuickSet), msgstr, caption, MessageBoxIcon.Question, MessageBoxButtons.YesNo );
                }
                else
                {
                    this.DialogResult =  DialogResult.Cancel;
                    CloseMe();
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "CancelItem_Click", excp);
            }

        }

        /// <summary>
        /// Closes with Cancel only on Yes; No keeps the view open with its points.
        /// </summary>
        private void ToCloseToQuickSet(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    this.DialogResult =  DialogResult.Cancel;
                    CloseMe();
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "ToCloseToQuickSet", excp);
            }
        }

        /// <summary>
        /// Runs when the progress window opened by CreateBaseFrame closes. A successful result
        /// opens the result window, filled by FormatResultString and initialised from the
        /// mechanical unit or, without one, from the calibration data info. Otherwise the view is
        /// re-enabled and an error is shown. The progress window is disposed in every case.
        /// </summary>
        private void OnProgressClosed(System.Object sender, System.EventArgs e)
        {
            TpsCtrlProgressWnd progressWnd = null;
            try
            {
                progressWnd = (TpsCtrlProgressWnd)sender;
                _methodReadyEventArgs = progressWnd.MethodResult;
                if( _methodReadyEventArgs != null && _methodReadyEventArgs.Success )
                {
                    TpsCtrlCalculationResult result = new TpsCtrlCalculationResult();
                    StringBuilder textForm = new StringBuilder();
                    textForm.Append(this.Text);
                    textForm.Append(" - ");
                    textForm.Append(this.LabelDescription.Text);
                    result.Text = textForm.ToString();
                    result.Icon = this.Icon;
                    this.FormatResultString( _methodReadyEventArgs.Result, result.ResultItems );

                    if( _mechUnit != null )
                        result.Init( _mechUnit, _method );
                    else
                        result.Init( _dataCalib.RapidDataInfo, _method );

                    result.Closed += new EventHandler(OnCalculationResult_Closed);
                    // Shown on the parent window; this view stays disabled until
                    // OnCalculationResult_Closed re-enables it.
                    result.ShowMe( this.Parent );
                }
                else
                {
                    this.Enabled = true;
                    GTPUMessageBox.Show(this, null, _calibTpsRM.GetString("VIEWMRS_TXT_CALMETHOD_NOK"),
                        _calibTpsRM.GetString("VIEWMRS_COMMONTXT_WARNING"), MessageBoxIcon.Error, MessageBoxButtons.OK);
                    this.Invalidate();
                }
            }
            catch(Exception excep)
            {
                ExceptionHelp.HandleException(this, "OnProgressClosed", excep);
            }
            finally
            {
                if( progressWnd != null )
                {
                    progressWnd.Dispose();
                    progressWnd = null;
                }
            }
        }

        /// <summary>
        /// Re-enables the view and, when the result is accepted with OK, commits the method and
        /// calls ReStartDialog. A GeneralException from either call shows a saving error and leaves
        /// the view open. The result window is disposed in every case.
        /// </summary>
        protected virtual void OnCalculationResult_Closed(object sender, EventArgs e)
        {
            TpsCtrlCalculationResult resultWnd = null;
            try
            {
                resultWnd = (TpsCtrlCalculationResult)sender;
                this.Enabled = true;

                if (resultWnd.DialogResult == DialogResult.OK)
                {
                    try
                    {
                        _method.Commit();
                        ReStartDialog();
                    }
                    catch ( GeneralException )
                    {
                        string strText = _calibTpsRM.GetString("VIEWCAL_TXT_ERROR_SAVING_DATA");
                        string strCaption = _calibTpsRM.GetString("VIEWCAL_TXT_GTPUERROR");
                        GTPUMessageBox.Show(this, null, strText, strCaption, MessageBoxIcon.Error, MessageBoxButtons.OK);
                    }
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnCalculationResult_Closed", excp);
            }
            finally
            {
                if( resultWnd != null )
                {
                    resultWnd.Dispose();
                    resultWnd = null;
                }
            }
        }

        /// <summary>
        /// Restarts the controller in reset mode only on Yes, then closes the view whatever the
        /// answer.
        /// </summary>
        protected void Restart_Closed(object sender, MessageBoxEventArgs me)
        {
            try
            {
                if (me.DialogResult == DialogResult.Yes)
                {
                    using (DRAVEVIO.Robotics.Dcl.Controller controller = new DRAVEVIO.Robotics.Dcl.Controller())
                    {
                        controller.Restart(DRAVEVIO.Robotics.Dcl.Controller.RestartModeType.Reset);
                    }
                }
                CloseMe();
            }
            catch (Exception excep)
            {
                ExceptionHelp.HandleException(this, "Restart_Closed", excep);
            }
        }

        /// <summary>
        /// Activating any row enables ModPos, which also makes Cancel ask for confirmation.
        /// </summary>
        private void OnItems_ItemActivate(object sender, EventArgs e)
        {
            this._miModPos.Enabled = true;
        }

        /// <summary>
        /// Builds the comma-separated RAPID names of the defined points and stores the point list
        /// in _rapidData. Each name is "p" for a robtarget or pose, the method short name, "_" and
        /// the parameter name; for example short name "M" with points "Point1" and "Point2" gives
        /// "pM_Point1, pM_Point2". Undefined points are skipped, and an empty string means that no
        /// point is defined.
        /// </summary>
        protected string GetRapidDataPointsName()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                _rapidData = GenerateDataToSave();

                for (int i = 0; i < _rapidData.Count; i++)
                {
                    DataEx d = (DataEx)_rapidData[i];
                    if( d.Defined )
                    {
                        string begin = string.Empty;
                        switch( d.DataType )
                        {
                            case "robtarget":
                            case "pose":
                                begin = "p";
                                break;
                        }
                        sb.Append(string.Format( "{0}{1}_{2}", begin, _method.ShortName, d.Name) + ", ");
                    }
                }
                if( sb.Length != 0 )
                    sb.Remove(sb.Length - 2, 2);
            }
            catch (Exception e)
            {
                ExceptionHelp.HandleException( this, "GetRapidDataPointsName", e );
            }
            return sb.ToString();
        }

        /// <summary>
        /// On OK, records the chosen module, looks up its robtarget declarations and builds one
        /// RapidData per defined point. A declaration with the expected name is reused; otherwise a
        /// new one of the point's type is created. It then writes the points through SavePoints and
        /// inserts a comment into the module text. The dialog is disposed in every case.
        /// </summary>
        private void AddModule_Closed(System.Object sender, EventArgs e)
        {
            TpsCtrlAddModule addModdlg = null;
            try
            {
                addModdlg = (TpsCtrlAddModule)sender;
                if (addModdlg.DialogResult == DialogResult.OK)
                {
                    _mInfo = addModdlg.NewModuleInfo;

                    ArrayList rapidData = _rapidData;
                    RapidDataInfoCollection col;
                    using (RapidDataBrowser rdb = new RapidDataBrowser())
                    {
                        // Only robtarget symbols of the chosen module are searched for
                        // declarations to reuse.
                        col = rdb.GetRapidData( _mInfo.Url, RapidDataType.Robtarget.ToString().ToLower(), false, true, SymbolSearchMethod.Background );
                    }
                    // Disposes the RapidData objects of an earlier save before the list is
                    // replaced.
                    if (_datas != null)
                    {
                        foreach (RapidData r in _datas)
                            r.Dispose();

                    }
                    _datas = new ArrayList();
                    for (int i = 0; i < rapidData.Count; i++)
                    {
                        DataEx d = (DataEx)rapidData[i];
                        if( d.Defined )
                        {
                            string begin = string.Empty;
                            switch( d.DataType )
                            {
                                case "robtarget":
                                case "pose":
                                    begin = "p";
                                    break;
                            }

                            // Same naming rule as GetRapidDataPointsName, so the names shown in
                            // the module dialog are the names declared and written here.
                            string defId = string.Format("{0}{1}_{2}", begin, _method.ShortName, d.Name);
                            RapidData rd = null;
                            foreach (RapidDataInfo info in col)
                            {
                                if (info.Name == defId)
                                {
                                    rd = new RapidData(info);
                                    break;
                                }
                            }
                            if (rd == null)
                                rd = new RapidData(d.DataType);

                            // Reused and new declarations alike are set up as local symbols of the
                            // chosen module with the expected name.
                            rd.ParentUrl = _mInfo.Url;
                            rd.Local = true;
                            rd.SymbolType = SymbolType.Ansidata;
                            rd.Name = defId;
                            _datas.Add(rd);
                        }
                    }
                    // SavePoints reports its own outcome with message boxes; the module comment
                    // below is inserted once it returns, whether or not every write succeeded.
                    SavePoints(false, rapidData);
					
                    using( Module module = new Module(_mInfo) )
                    {
                        string strComment = "! Points are read in order of declaration.\n  ! Please do not change the order of points!\n\n  ";
                        RobObjectListType listType = RobObjectListType.LocalType;
                        TextPos textPos;
                        // Gets the text position that the comment is inserted at.
                        module.GetObjectListExt(module.Info.Url, listType, out textPos);
                        TextInfo textInfo = new TextInfo(strComment, textPos);
                        module.SetText(textInfo, ReplaceMode.InsertComment, QueryMode.ObjectTimeStamp);
                    }//using module
                }
            }
            catch (Exception excp)
            {
                ExceptionHelp.HandleException(this, "AddModule_Closed", excp);
            }
            finally
            {
                if (addModdlg != null)
                {
                    addModdlg.Dispose();
                    addModdlg = null;
                }
            }
        }

        /// <summary>
        /// Removes the module chosen for saving once the save error box is acknowledged with OK.
        /// </summary>
        private void DeleteModule_Closed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.OK) //It's a bad luck if the deletion does not take place. but this should not happen ever
                {
                    _task.DeleteModule(_mInfo);
                }
            }
            catch (Exception excp)
            {
                ExceptionHelp.HandleException(this, "DeleteModule_Closed", excp);
            }
        }

        /// <summary>
        /// Shows the save error naming the target module; acknowledging it leads to
        /// DeleteModule_Closed.
        /// </summary>
        private void OnError(object sender, MessageBoxEventArgs e)
        {
            try
            {
                string msgstr = string.Format(_calibTpsRM.GetString("VIEWCAL_TXT_ERROR_SAVING_POINTS"),
                    _mInfo.Name);
                // Error saving point positions to 
                string caption = _calibTpsRM.GetString("VIEWCAL_TXT_GTPUERROR");
                GTPUMessageBox.Show( this, new MessageBoxEventHandler(DeleteModule_Closed),
                    msgstr, caption, MessageBoxIcon.Stop, MessageBoxButtons.OK);
            }
            catch (Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnError", excp);
            }
        }

        /// <summary>
        /// On Yes, retries SavePoints with force true and the point list carried in the box state;
        /// any other answer goes to the save error.
        /// </summary>
        private void ResetPP_Close(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                    SavePoints(true, (ArrayList)e.State);
                else
                    OnError(null, new MessageBoxEventArgs());
            }
            catch (Exception excp)
            {
                ExceptionHelp.HandleException(this, "ResetPP_Close", excp);
            }
        }


        /// <summary>
        /// On OK, asks before overwriting if any row already has a value. When every row is empty,
        /// it applies the loaded data at once by calling OnLoad_Acknowledge_Closed with Yes. The
        /// dialog is disposed in every case, after its Data has been handed on.
        /// </summary>
        private void LinkPoints_Closed(System.Object sender, EventArgs e)
        {
            TpsCtrlLinkData linkPoints = null;
            try
            {
                linkPoints = (TpsCtrlLinkData)sender;
                if (linkPoints.DialogResult == DialogResult.OK)
                {
                    foreach (ListViewItem item in _lvItems.Items)
                    {
                        if (((MethodParameter)item.Tag).Value != null)
                        {
                            string msgstr = _calibTpsRM.GetString("VIEWCAL_TXT_POINT_LOAD_BEFORE");
                            string caption = _calibTpsRM.GetString("VIEWCAL_TXT_GTPUWARNING");
                            GTPUMessageBox.Show( this, new MessageBoxEventHandler(OnLoad_Acknowledge_Closed), msgstr, caption, MessageBoxIcon.Warning,
                                MessageBoxButtons.YesNo, linkPoints.Data );
                            return;
                        }
                    }
                    OnLoad_Acknowledge_Closed(null, new MessageBoxEventArgs(DialogResult.Yes, string.Empty, linkPoints.Data));
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "LinkPoints_Closed", excp);
            }
            finally
            {
                if ( linkPoints != null)
                {
                    linkPoints.Dispose();
                    linkPoints = null;
                }
            }
        }
	
        /// <summary>
        /// On Yes, clears all robtargets, copies each defined loaded value into the row with the
        /// same name and lists the loaded names; a loaded name with no matching row is still listed
        /// but sets nothing. InitListView then refreshes the statuses and the menus.
        /// </summary>
        private void OnLoad_Acknowledge_Closed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    ResetRobTargets();
                    StringBuilder sb = new StringBuilder();
                    foreach (DataEx d in (ArrayList)e.State)
                    {
                        if( d.Defined )
                        {
                            MatchLoadedValue(d.Name, d.Value);
                            sb.Append(d.Name);
                            sb.Append(", ");
                        }

                    }
                    if (sb.Length != 0)
                        sb.Remove(sb.Length - 2, 2);
                    else
                        sb.Append("None");
					
                    GTPUMessageBox.Show( this, null, string.Format(_calibTpsRM.GetString("VIEWCAL_TXT_POINT_LOAD_RESULT"), sb.ToString()),
                        _miLoad.Text, MessageBoxIcon.Asterisk, MessageBoxButtons.OK );
                    InitListView();
                }

            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "OnLoad_Acknowledge_Closed", excp);
            }
        }
        /// <summary>
        /// On Yes, opens the save flow and then sets _saveFirst, so a later save closes the view;
        /// on No, clears _createBaseFrame and starts a method run directly.
        /// </summary>
        private void SavePointsAndCreateFrame(object sender, MessageBoxEventArgs e)
        {
            try
            {
                if (e.DialogResult == DialogResult.Yes)
                {
                    this.SaveAndOpenMasterDialogInput();
                    // Set after the call so that this save still opens the module dialog.
                    _saveFirst = true;
                }
                else
                {
                    if( _createBaseFrame )
                        _createBaseFrame = false;

                    this.CreateBaseFrame();
                }
            }
            catch(Exception excp)
            {
                ExceptionHelp.HandleException(this, "SavePointsAndCreateFrame", excp);
            }
        }

        /// <summary>
        /// Starts a method run: opens a progress window for _method, disables this view and clears
        /// the previous result. OnProgressClosed takes over when the window closes.
        /// </summary>
        private void CreateBaseFrame()
        {
            TpsCtrlProgressWnd progress = new TpsCtrlProgressWnd();
            progress.Init(_method, _calibTpsRM.GetString("VIEWCAL_TXT_PROCESS_START"));
            progress.Closed += new EventHandler(OnProgressClosed);
            this.Enabled = false;
            _methodReadyEventArgs = null;
            progress.ShowMe( this.Parent );
        }

        /// <summary>
        /// Wraps a method for display in a combo box; its text is the resource manager's
        /// description of the method.
        /// </summary>
        protected class ComboBoxItem
        {
            private DRAVEVIO.Robotics.Dcl.Rapid.Method _method;
            private CalibTpsResourceManager _calibTpsRM;

            public DRAVEVIO.Robotics.Dcl.Rapid.Method Method
            {
                get	{ return _method; }
            }

            public override string ToString()
            {
                return _calibTpsRM.GetDesc( _method );
            }

            public ComboBoxItem(DRAVEVIO.Robotics.Dcl.Rapid.Method m)
            {
                try
                {
                    Init(m);
                }
                catch (Exception e)
                {
                    ExceptionHelp.HandleException(this, "Init", e);
                }
            }

            private void Init(DRAVEVIO.Robotics.Dcl.Rapid.Method m)
            {
                try
                {
                    _method = m;
                    // Each item creates its own resource manager, which ToString uses for the
                    // method description.
                    _calibTpsRM = new CalibTpsResourceManager();
                }
                catch (Exception e)
                {
                    ExceptionHelp.HandleException(this, "Init", e);
                }
            }
        }

        /// <summary>
        /// One named point value passed between the list, the load dialog and the save code.
        /// Defined is true exactly when the value given to the constructor is non-null, and only
        /// defined entries are saved or loaded.
        /// </summary>
        protected internal class DataEx
        {
            internal string Name;
            internal string DataType;
            internal object Value;
            internal bool Defined;
            internal RapidDataInfo LinkedInfo;
            internal string ModuleNameDefined;
            public DataEx(string name, string dataType, object value)
            {
                Name = name;
                Defined = value != null;
                Value = value;
                DataType = dataType;
                ModuleNameDefined = string.Empty;
            }
        }
    }
}
