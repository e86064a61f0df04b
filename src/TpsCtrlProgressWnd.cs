/*
 * Shows a small centred wait dialog while a calibration method runs and closes it when the method
 * reports completion. Init must supply the method and action text before ShowMe. ShowMe shows the
 * dialog, subscribes to MethodReady and starts the method. OnMethodReady stores the result and
 * requests a repaint, the next paint starts a 100 ms timer, and the first tick closes the dialog,
 * after which the caller reads MethodResult. If starting fails, an error box is shown and its
 * close callback ends the dialog with DialogResult.Abort.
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


namespace DRAVEVIO.Robotics.Tps.Calibration
{
    using Tps = DRAVEVIO.Robotics.Tps.Windows.Forms;
    class TpsCtrlProgressWnd : Tps.GTPUMasterDialog
    {
        private System.Windows.Forms.Label LabelAction;
        private System.Windows.Forms.Label _lbWait;

        /// <summary>
        /// Null until MethodReady fires; once set, it lets OnPaint start the closing timer.
        /// </summary>
        MethodReadyEventArgs _methodReadyEventArgs;
        CalibTpsResourceManager _calibTpsRM;

        private Method _method;
        private System.Windows.Forms.Timer _timer;
        private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM;
        /// <summary>
        /// True until the closing timer has been started, so later paints after the result do not
        /// start it again.
        /// </summary>
        private bool _valid = true;


        /// <summary>
        /// Fonts are set after InitializeComponent creates the labels. InitializeText uses only
        /// _calibTpsRM, so _tpsRM can be created after it.
        /// </summary>
        public TpsCtrlProgressWnd()
        {
            try
            {
                InitializeComponent();
                LabelAction.Font = Tps.TpsFont.Font14;
                _lbWait.Font = Tps.TpsFont.Font14;
                _calibTpsRM = new CalibTpsResourceManager();
                InitializeText();
                _tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();
            }
            catch (Exception ex)
            {
                RO.ExceptionHelp.GenerateException(this, "TpsCtrlProgressWnd", ex);
            }
        }
        public MethodReadyEventArgs MethodResult
        {
            get
            {
                return _methodReadyEventArgs;
            }
        }
        protected void InitializeText()
        {
            this.Text = _calibTpsRM.GetString("VIEWCAL_TXT_PROGRESSWND");
            _lbWait.Text = _calibTpsRM.GetString("VIEWCAL_TXT_PROGRESSWND_WAIT");
        }

        /// <summary>
        /// Closing starts from a paint rather than directly from OnMethodReady, so the dialog
        /// closes only after it has repainted following the result.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                base.OnPaint(pe);
                if (_methodReadyEventArgs != null && _valid == true)
                {
                    _valid = false;
                    _timer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                RO.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }

        /// <summary>
        /// Maps a return code to localised error texts; codes without a case get the general method
        /// error text. Both outputs start empty, so if a lookup throws, the exception is only
        /// traced and the caller gets whatever texts were already set.
        /// </summary>
        private void getErrorMessage(ReturnCodeRobAPI error, out string caption, out string message)
        {
            caption = String.Empty;
            message = String.Empty;

            try
            {
                caption = _tpsRM.GetString("VIEWCAL_TXT_GTPUERROR");
                switch (error)
                {
                    case ReturnCodeRobAPI.ResultNotFullRank:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_NOTFULLRANK");
                        break;
                    case ReturnCodeRobAPI.ToFewOrManyTargets:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_TOFEWORMANYTARGETS");
                        break;
                    case ReturnCodeRobAPI.BadDisplResult:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_BADDISPLRESULT");
                        break;
                    case ReturnCodeRobAPI.CollapsedPlane:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_COLLAPSEDPLANE");
                        break;
                    case ReturnCodeRobAPI.CollapsedNormal:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_COLLAPSEDNORM");
                        break;
                    case ReturnCodeRobAPI.TrackNotImplmented:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_TRACKNOTIMPL");
                        break;
                    case ReturnCodeRobAPI.UndefinedFrameCoord:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_UNDEFFRAMECOORD");
                        break;
                    case ReturnCodeRobAPI.XAxisStartEndIsToClose:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_XAXISSTARTENDTOCLOSE");
                        break;
                    case ReturnCodeRobAPI.DefinitionCollapsed:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_DEFCOLLAPSED");
                        break;
                    case ReturnCodeRobAPI.UnknownOriginSwitch:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_UNKORIGINSWITCH");
                        break;
                    case ReturnCodeRobAPI.DefinitionPointsAreToClose:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_DEFPOINTSTOCLOSE");
                        break;
                    case ReturnCodeRobAPI.PositionOutsideReach:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_POSOUTREACH");
                        break;
                    case ReturnCodeRobAPI.PositionConfigurationInconsistent:
                        message = _tpsRM.GetString("VIEWCAL_TXT_ERR_POSCONFINC");
                        break;
                    default:
                        message = _tpsRM.GetString("VIEWCAL_TXT_METHOD_ERROR");
                        break;

                }

            }
            catch (GeneralException ge)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "getErrorMessage", ge);
            }
            catch (Exception ex)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "getErrorMessage", ex);

            }
        }

        /// <summary>
        /// Each call creates a new timer. The dialog is centred in the parent: a 640 by 480 parent
        /// and this 288 by 152 dialog give the point (176, 164). The handler is attached before
        /// RunMethod, so a MethodReady raised during that call is still received.
        /// </summary>
        public void ShowMe(Control newParent)
        {
            try
            {

                _timer = new Timer();
                _timer.Tick += new EventHandler(Timer_Tick);
                _timer.Interval = 100;
                this.Location = new System.Drawing.Point((newParent.Width - this.Width) / 2, (newParent.Height - this.Height) / 2);
                base.ShowMe(newParent);

                _method.MethodReady += new MethodReadyEventHandler(OnMethodReady);
                _method.RunMethod();
            }
            catch (GeneralException ge)
            {
                string caption;
                string message;
                // The GeneralException's HResult is read as a ReturnCodeRobAPI to choose the
                // message. The dialog stays open until the user closes the box, whose callback
                // aborts it.
                this.getErrorMessage((ReturnCodeRobAPI)ge.HResult, out caption, out message);
                Tps.GTPUMessageBox.Show(this.Parent, MethodFailed_Close, message, caption, System.Windows.Forms.MessageBoxIcon.Stop, MessageBoxButtons.OK);
                ExceptionHelp.HandleException(this, "ShowMe", ge);
            }
            catch (Exception ex)
            {
                // Any other error ends the dialog the same way, with the general method error.
                Tps.GTPUMessageBox.Show(this.Parent, MethodFailed_Close, _tpsRM.GetString("VIEWCAL_TXT_METHOD_ERROR"), _tpsRM.GetString("VIEWCAL_TXT_GTPUERROR"), System.Windows.Forms.MessageBoxIcon.Stop, MessageBoxButtons.OK);
                ExceptionHelp.HandleException(this, "ShowMe", ex);
            }
        }

        private void OnError(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Must run before ShowMe, which calls RunMethod on the stored method. A null method throws
        /// straight to the caller.
        /// </summary>
        public void Init(Method method, string actionText)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method", "");
            }

            LabelAction.Text = actionText;
            _method = method;
        }

        private void InitializeComponent()
        {
            this._lbWait = new System.Windows.Forms.Label();
            this.LabelAction = new System.Windows.Forms.Label();
            this.MainPanel.Controls.Add(this._lbWait);
            this.MainPanel.Controls.Add(this.LabelAction);
            this.MainPanel.Size = new System.Drawing.Size(286, 124);

            this._lbWait.Location = new System.Drawing.Point(7, 78);
            this._lbWait.Size = new System.Drawing.Size(272, 48);
            this._lbWait.Text = "VIEWCAL_TXT_PROGRESSWND_WAIT.";
            this._lbWait.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.LabelAction.Location = new System.Drawing.Point(8, 22);
            this.LabelAction.Size = new System.Drawing.Size(272, 48);
            this.LabelAction.Text = "LabelAction";
            this.LabelAction.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.Size = new System.Drawing.Size(288, 152);
            this.FormAppearance = true;
        }
        /// <summary>
        /// Runs when the error box closes. Setting Abort before CloseMe marks the dialog as failed
        /// for the caller.
        /// </summary>
        void MethodFailed_Close(Object sender, Tps.MessageBoxEventArgs me)
        {
            try
            {
                this.DialogResult = DialogResult.Abort;
                CloseMe();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "MethodFailed_Close", ex);
            }

        }
        /// <summary>
        /// Detaches itself so the result is taken once. Invalidate only requests a repaint; OnPaint
        /// then starts the closing timer.
        /// </summary>
        void OnMethodReady(Object sender, MethodReadyEventArgs me)
        {
            try
            {
                _methodReadyEventArgs = me;
                _method.MethodReady -= OnMethodReady;
                Invalidate();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnMethodReady", ex);
            }

        }

        /// <summary>
        /// The timer is disabled first so the close runs on one tick only.
        /// </summary>
        private void Timer_Tick(Object myObject, EventArgs myEventArgs)
        {
            try
            {
                _timer.Enabled = false;
                this.CloseMe();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "Timer_Tick", ex);
            }

        }


    }
}
