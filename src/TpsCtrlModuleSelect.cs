/*
 * Shows the modules of a controller task in a list view, one row per module with its name and, for
 * program and system modules, a type text and icon. Init stores the task and fills the list.
 * ShowMe subscribes to the task's ProgramChange event so the list is rebuilt when the program
 * changes, and Dispose removes that subscription. Activating a row enables the action button and
 * stores the row's ModuleInfo, which callers read through the ModuleInfo property.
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
    class TpsCtrlModuleSelect : TpsCtrlMasterListViewCalib
    {
        /// <summary>
        /// Null until Init sets it. ShowMe and Dispose change the event subscription only when it
        /// is set.
        /// </summary>
        Task _task;
        private ModuleInfo _mInfo;
        private ImageList _ilImages;

        /// <summary>
        /// Null until a row has been activated.
        /// </summary>
        public ModuleInfo ModuleInfo
        {
            get { return _mInfo; }
        }

        /// <summary>
        /// The image list is built before InitializeComponent because that method assigns it to the
        /// list view. Image 0 is the program module icon and image 1 the system icon, the order
        /// Task_ProgramChange relies on.
        /// </summary>
        public TpsCtrlModuleSelect(): base()
        {
            try
            {
                _ilImages = new ImageList();
                _ilImages.ImageSize = new System.Drawing.Size(16, 16);
                _ilImages.Images.Add(_calibTpsRM.GetImage("tpu-docmod.png"));
                _ilImages.Images.Add(_calibTpsRM.GetImage("tpu-docsys.png"));    
                InitializeComponent();
                _task = null;
                this.Menu = new Tps.MainMenu();
                ActionItemEnabled = true;
                CancelItemEnabled = true;
                InitializeText();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlModuleSelect", ex);
            }
        }

        private void InitializeComponent()
        {
            _lvItems.View = View.Details;
            _lvItems.SmallImageList = _ilImages;
            _lvItems.ShowSelection = true;
            _lvItems.ItemActivate += new EventHandler(OnItems_ItemActivate);
        }

        /// <summary>
        /// Rebuilds the list from scratch and tags each row with its ModuleInfo so activation can
        /// read it back. Modules of any other type get no type text and keep the default image
        /// index. The event args are never read, which lets Init call this directly with null.
        /// </summary>
        private void Task_ProgramChange(object sender, Task.ProgramArgs e)
        {
            try
            {
                _lvItems.Items.Clear();
                foreach (ModuleInfo mi in _task.Modules)
                {
                    Tps.ListViewItem item = new Tps.ListViewItem(mi.Name);
                    switch (mi.Type)
                    {
                        case ModuleType.Program:
                            item.SubItems.Add(_calibTpsRM.GetString("VIEWRCO_TXT_MODTYPEPROGRAM"));
                            item.ImageIndex = 0;
                            break;
                        case ModuleType.System:
                            item.SubItems.Add(_calibTpsRM.GetString("VIEWRCO_TXT_MODTYPESYSTEM"));
                            item.ImageIndex = 1;
                            break;
                    }
                    item.Tag = mi;
                    _lvItems.Items.Add(item);

                }
                ActionItem.Enabled = false; //disable action button since no item is selected
            }
            catch (GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "Task_ProgramChange", ge);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "Task_ProgramChange", ex);
            }
        }

        private void InitializeText()
        {
            _chHeader1.Text = _calibTpsRM.GetString("VIEWRCO_TXT_MODNAMECH");
            _chHeader2.Text = _calibTpsRM.GetString("VIEWRCO_TXT_MODTYPECH");
            LabelAction.Text = _calibTpsRM.GetString("VIEWCAL_TXT_SELECTMODULE_ACTION");
            LabelDescription.Text = _calibTpsRM.GetString("VIEWCAL_TXT_SELECTMODULE_DESC");
            LabelItemType.Text = _calibTpsRM.GetString("VIEWCAL_TXT_SELECTMODULE_TASK:");
            this.Text = _calibTpsRM.GetString("VIEWCAL_TXT_SELECTMODULE");
        }


        /// <summary>
        /// The IsDisposed check keeps a repeated Dispose from detaching the handler again. The
        /// handler is removed only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!this.IsDisposed)
                {
                    if (disposing && _task != null)
                    {
                        _task.ProgramChange -= new Task.ProgramChangeHandler(Task_ProgramChange);
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// Only activation, not mere selection, enables the action button and records the module.
        /// </summary>
        private void OnItems_ItemActivate(object sender, System.EventArgs e)
        {
            try
            {
                if (_lvItems.SelectedItem != null)
                {
                    ActionItem.Enabled = true;
                    _mInfo = (ModuleInfo)(_lvItems.SelectedItem.Tag);
                }


            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnItems_ItemActivate", ex);
            }
        }
        /// <summary>
        /// A null task throws an ArgumentNullException inside the try, so it is reported through
        /// GenerateException like any other error. The list is filled at once, without waiting for
        /// a ProgramChange event.
        /// </summary>
        public void Init(Task task)
        {
            try
            {
                if (task == null)
                {
                    throw new System.ArgumentNullException("task", "Init");
                }
                _task = task;
                LabelItem.Text = _task.Name;
                Task_ProgramChange(this, null);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "Init", ex);
            }
        }
        /// <summary>
        /// Subscribes only if Init has already set a task.
        /// </summary>
        public void ShowMe(Control newParent)
        {
            try
            {
                if (_task != null)
                {
                    // Detaching before attaching keeps exactly one handler, the one Dispose drops,
                    // when the same instance is shown again.
                    _task.ProgramChange -= new Task.ProgramChangeHandler(Task_ProgramChange);
                    _task.ProgramChange += new Task.ProgramChangeHandler(Task_ProgramChange);
                }
                base.ShowMe(newParent);

            }
            catch (GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "ShowMe", ge);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ShowMe", ex);
            }
        }
    }
}
