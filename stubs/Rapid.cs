// Stand-in for the controller's RAPID program access (DRAVEVIO.Robotics.Dcl.Rapid,
// DRAVEVIO.Robotics.Controllers.RapidDomain): one in-memory controller whose tasks hold modules,
// and modules hold data declarations. Urls are /<task>/<module> and /<task>/<module>/<data>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public enum CoordinateSystemType { World, Tool, ActiveTask }

    public interface IRapidData
    {
        void FillFromString(string value);
    }

    /// <summary>A RAPID value printed and parsed as a literal of bracketed number groups.</summary>
    public abstract class RapidLiteral : IRapidData
    {
        readonly int[] _groups;
        readonly string _pattern;
        protected double[] _values;

        protected RapidLiteral(int[] groups, double[] values)
        {
            const string number = @"\s*([-+]?[0-9.]+(?:[eE][-+]?[0-9]+)?)\s*";
            _groups = groups;
            _values = values;
            _pattern = @"^\[" + string.Join(",", groups.Select(n => @"\s*\[" + string.Join(",", Enumerable.Repeat(number, n)) + @"\]\s*")) + @"\]$";
        }

        public void FillFromString(string value)
        {
            Match m = Regex.Match(value ?? string.Empty, _pattern);
            if (!m.Success)
                throw new FormatException("Not a " + GetType().Name + ": " + value);
            _values = m.Groups.Cast<Group>().Skip(1).Select(g => double.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            int i = 0;
            foreach (int n in _groups)
            {
                sb.Append(i == 0 ? "[" : ",[");
                sb.Append(string.Join(",", _values.Skip(i).Take(n).Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
                sb.Append("]");
                i += n;
            }
            return sb.Append("]").ToString();
        }
    }

    /// <summary>A robot position: [[x,y,z],[q1,q2,q3,q4],[cf1,cf4,cf6,cfx],[e1,...,e6]].</summary>
    public class RobTarget : RapidLiteral
    {
        public RobTarget() : base(new[] { 3, 4, 4, 6 }, new double[] { 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 9E9, 9E9, 9E9, 9E9, 9E9, 9E9 }) { }

        public double X { get { return _values[0]; } set { _values[0] = value; } }
        public double Y { get { return _values[1]; } set { _values[1] = value; } }
        public double Z { get { return _values[2]; } set { _values[2] = value; } }
    }

    /// <summary>A frame: [[x,y,z],[q1,q2,q3,q4]].</summary>
    public class Pose : RapidLiteral
    {
        public Pose() : base(new[] { 3, 4 }, new double[] { 0, 0, 0, 1, 0, 0, 0 }) { }
    }
}

namespace DRAVEVIO.Robotics.Dcl.Rapid
{
    /// <summary>Robtarget and robtarget are one value. A point collection ("Points" of an N-point
    /// method) has the type 43.</summary>
    public enum RapidDataType { Robtarget = 1, robtarget = Robtarget, Axis, Tooldata, Wobjdata, Pose, Num }
    public enum SymbolType { Constant, Variable, Persistent, Ansidata }
    public enum SymbolSearchMethod { Block, Background }
    public enum ModuleType { Program, System }
    public enum RobObjectListType { LocalType }
    public enum ReplaceMode { InsertComment }
    public enum QueryMode { ObjectTimeStamp }

    public class TaskInfo
    {
        public TaskInfo(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class ModuleInfo
    {
        public ModuleInfo(string name, TaskInfo task)
        {
            Name = name;
            Url = "/" + task.Name + "/" + name;
        }
        public string Name { get; private set; }
        public string Url { get; private set; }
        public ModuleType Type { get; internal set; }
    }

    /// <summary>A data declaration of a module.</summary>
    public class RapidDataInfo
    {
        public string Name { get; internal set; }
        public string DataType { get; internal set; }
        public SymbolType SymbolType { get; internal set; }
        public bool IsArray { get; internal set; }
        public string Url { get; internal set; }
        internal bool Local;
        internal string Value;

        internal string Declaration()
        {
            string kind = SymbolType == SymbolType.Constant ? "CONST" : SymbolType == SymbolType.Persistent ? "PERS" : "VAR";
            return string.Format("{0}{1} {2} {3} := {4};", Local ? "LOCAL " : "", kind, DataType, Name, Value);
        }
    }

    public class RapidDataInfoCollection : List<RapidDataInfo> { }

    class ModuleData
    {
        internal string Name;
        internal ModuleType Type;
        internal string Comment = string.Empty;
        internal List<RapidDataInfo> Data = new List<RapidDataInfo>();
    }

    class TaskData
    {
        internal List<ModuleData> Modules = new List<ModuleData>();
        internal bool ExecutionStopped;
        internal bool MastershipRefused;
        internal Task.ProgramChangeHandler ProgramChange;

        internal ModuleData Find(string name)
        {
            return Modules.Find(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A RAPID task of the controller. The stand-in makes the task when it binds to a name
    /// that the controller doesn't hold yet.</summary>
    public class Task : IDisposable
    {
        public class ProgramArgs : EventArgs { }
        public delegate void ProgramChangeHandler(object sender, ProgramArgs e);

        internal static readonly Dictionary<string, TaskData> All = new Dictionary<string, TaskData>(StringComparer.OrdinalIgnoreCase);
        readonly TaskData _data;

        public Task(TaskInfo info)
        {
            Info = info;
            if (!All.TryGetValue(info.Name, out _data))
                All[info.Name] = _data = new TaskData();
        }

        public TaskInfo Info { get; private set; }
        public string Name { get { return Info.Name; } }

        /// <summary>Stand-in: execution stopped in the task; an unforced write is refused.</summary>
        public bool ExecutionStopped
        {
            get { return _data.ExecutionStopped; }
            set { _data.ExecutionStopped = value; }
        }

        /// <summary>Stand-in: another client holds mastership; every data write is refused.</summary>
        public bool MastershipRefused
        {
            get { return _data.MastershipRefused; }
            set { _data.MastershipRefused = value; }
        }

        public event ProgramChangeHandler ProgramChange
        {
            add { _data.ProgramChange += value; }
            remove { _data.ProgramChange -= value; }
        }

        public ModuleInfo[] Modules
        {
            get { return _data.Modules.Select(m => new ModuleInfo(m.Name, Info) { Type = m.Type }).ToArray(); }
        }

        /// <summary>attributes: 1 NoStepIn, 2 SysModule, 4 SysRefreshModule.</summary>
        public void NewModule(string name, string fileName, int attributes)
        {
            if (_data.Find(name) != null)
                throw new GeneralException(ReturnCodeRobAPI.NameAlreadyDefined);
            _data.Modules.Add(new ModuleData { Name = name, Type = (attributes & 2) != 0 ? ModuleType.System : ModuleType.Program });
            Changed();
        }

        public void DeleteModule(ModuleInfo module)
        {
            _data.Modules.Remove(Module.Find(module.Url));
            Changed();
        }

        /// <summary>Resets the program pointer, which ends the stopped execution.</summary>
        public void ResetPCP() { _data.ExecutionStopped = false; }

        public void Dispose() { }

        void Changed()
        {
            if (_data.ProgramChange != null)
                _data.ProgramChange(this, new ProgramArgs());
        }
    }

    /// <summary>A place in a module's text; the stand-in knows one: where the declarations start.</summary>
    public class TextPos
    {
        internal TextPos() { }
    }

    public class TextInfo
    {
        public TextInfo(string text, TextPos pos) { Text = text; }
        internal string Text;
    }

    public class Module : IDisposable
    {
        readonly ModuleData _data;

        public Module(ModuleInfo info)
        {
            Info = info;
            _data = Find(info.Url);
        }

        public ModuleInfo Info { get; private set; }

        /// <summary>The module's text: header, comments, then the declarations.</summary>
        public string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder("MODULE " + _data.Name + "\n  " + _data.Comment);
                foreach (RapidDataInfo d in _data.Data)
                    sb.Append(d.Declaration()).Append("\n  ");
                return sb.Append("\nENDMODULE\n").ToString();
            }
        }

        /// <summary>Gives the position where the declarations start.</summary>
        public void GetObjectListExt(string url, RobObjectListType listType, out TextPos start)
        {
            start = new TextPos();
        }

        /// <summary>Inserts a comment where GetObjectListExt points: before the declarations.</summary>
        public void SetText(TextInfo text, ReplaceMode mode, QueryMode query)
        {
            _data.Comment = text.Text + _data.Comment;
        }

        public void Dispose() { }

        internal static ModuleData Find(string url)
        {
            string[] parts = url.Split('/');
            TaskData task;
            ModuleData module = parts.Length > 2 && Task.All.TryGetValue(parts[1], out task) ? task.Find(parts[2]) : null;
            if (module == null)
                throw new GeneralException(ReturnCodeRobAPI.ObjectNotFound);
            return module;
        }
    }

    /// <summary>A RAPID data: bound to a declaration, or a new one that Write declares.</summary>
    public class RapidData : IDisposable
    {
        public enum ValueType { Full }

        RapidDataInfo _info;
        readonly string _dataType;
        string _value;

        public RapidData(RapidDataInfo info)
        {
            _info = info;
            _dataType = info.DataType;
            Name = info.Name;
            SymbolType = info.SymbolType;
            ParentUrl = info.Url.Substring(0, info.Url.LastIndexOf('/'));
        }

        public RapidData(string dataType) { _dataType = dataType; }

        public string Name { get; set; }
        public string ParentUrl { get; set; }
        public bool Local { get; set; }
        public SymbolType SymbolType { get; set; }

        /// <summary>Keeps the value and writes it.</summary>
        public void Write(string value, ValueType type)
        {
            _value = value;
            Write(false);
        }

        /// <summary>Writes the kept value; force resets the program pointer of a stopped task.</summary>
        public void Write(bool force)
        {
            ModuleData module = Module.Find(ParentUrl);
            TaskData task = Task.All[ParentUrl.Split('/')[1]];
            if (task.MastershipRefused)
                throw new GeneralException(ReturnCodeRobAPI.InsufficientRightsOrMastershipNeeded);
            if (task.ExecutionStopped)
            {
                if (!force)
                    throw new GeneralException(ReturnCodeRobAPI.ExecutionStopped);
                task.ExecutionStopped = false;
            }
            if (_info == null)
            {
                _info = module.Data.Find(d => string.Equals(d.Name, Name, StringComparison.OrdinalIgnoreCase));
                if (_info == null)
                {
                    _info = new RapidDataInfo
                    {
                        Name = Name, DataType = _dataType, Local = Local, Url = ParentUrl + "/" + Name,
                        SymbolType = SymbolType == SymbolType.Ansidata ? SymbolType.Variable : SymbolType
                    };
                    module.Data.Add(_info);
                }
            }
            _info.Value = _value;
        }

        public void Dispose() { }
    }

    public class RapidDataBrowser : IDisposable
    {
        /// <summary>The declarations of a data type in a module; local ones only when asked.</summary>
        public RapidDataInfoCollection GetRapidData(string moduleUrl, string dataType, bool recursive, bool includeLocal, SymbolSearchMethod search)
        {
            RapidDataInfoCollection found = new RapidDataInfoCollection();
            found.AddRange(Module.Find(moduleUrl).Data.Where(d => (includeLocal || !d.Local) &&
                string.Equals(d.DataType, dataType, StringComparison.OrdinalIgnoreCase)));
            return found;
        }

        public string ReadCurrentValue(RapidDataInfo info) { return info.Value; }

        public void Dispose() { }
    }
}
