// Stand-in for the teach pendant's resources (DRAVEVIO.Robotics.Tps.Resources) and its module-name
// check (DRAVEVIO.Robotics.Tps.Controls). The texts come from the English text table Texts.resx;
// the pendant's images can't be had, so every image is a blank placeholder.
using System.Drawing;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public class TpsResourceManager : ResourceManager
    {
        public TpsResourceManager() : base("DRAVEVIO.Robotics.Tps.Resources.Texts", typeof(TpsResourceManager).Assembly) { }

        /// <summary>A blank placeholder of the pendant's icon size, whatever the name.</summary>
        public Image GetImage(string name)
        {
            return new Bitmap(32, 32);
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Controls
{
    public static class TpsCtrlAddModule
    {
        /// <summary>RAPID name rules and no module of that name in the task (case ignored); else the
        /// operator is told why in a message box on the owner.</summary>
        public static bool IsValidName(Control owner, string name, Task task)
        {
            string reason = null;
            if (!Regex.IsMatch(name, "^[A-Za-z][A-Za-z0-9_]{0,31}$"))
                reason = "'" + name + "' is not a valid RAPID name: 1 to 32 letters, digits or _, starting with a letter.";
            else
                foreach (ModuleInfo module in task.Modules)
                    if (string.Equals(module.Name, name, System.StringComparison.OrdinalIgnoreCase))
                        reason = "A module named '" + module.Name + "' already exists in " + task.Name + ".";
            if (reason == null)
                return true;
            GTPUMessageBox.Show(owner, null, reason, "Invalid name", MessageBoxIcon.Error, MessageBoxButtons.OK);
            return false;
        }
    }
}
