// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Globalization;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;

namespace Rhino.Input
{
    public enum GetResult { NoResult = 0, Cancel = 1, Nothing = 2, Option = 3, Number = 4, Undo = 6, Miss = 7, Point = 8, Object = 12, String = 13 }

    public static class RhinoGet
    {
        public static Rhino.Commands.Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            rhObject = null;
            var go = new GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(acceptNothing);
            var rc = go.Get();
            if (rc == GetResult.Object) rhObject = go.Object(0);
            return go.CommandResult();
        }
    }
}

namespace Rhino.Input.Custom
{
    /// <summary>
    /// Where prompts get their answers: first the words after the command name (RhinoApp.RunScript), then lines
    /// typed (StandInHost.ReadLine). A word is one answer; "" or _Enter is Enter; "!" or end of input cancels.
    /// </summary>
    internal static class CommandLine
    {
        private static readonly Stack<Queue<string>> s_words = new Stack<Queue<string>>(new[] { new Queue<string>() });

        internal static Queue<string> Push(string script)
        {
            var q = new Queue<string>(Split(script));
            s_words.Push(q);
            return q;
        }

        internal static void Pop() { if (s_words.Count > 1) s_words.Pop(); }
        internal static bool IsEnter(string w) => w.Length == 0 || string.Equals(w, "_Enter", StringComparison.OrdinalIgnoreCase);

        /// <summary>The next answer to a prompt: "" for Enter, null for cancel.</summary>
        internal static string Next(string prompt)
        {
            var q = s_words.Peek();
            string word;
            if (q.Count > 0)
            {
                word = q.Dequeue();
                Console.WriteLine(prompt + ": " + word);
            }
            else
            {
                Console.Write(prompt + ": ");
                string line = StandInHost.ReadLine?.Invoke();
                if (line == null) { Console.WriteLine(); return null; }
                if (Console.IsInputRedirected) Console.WriteLine(line);
                var words = Split(line);
                if (words.Count == 0) return "";
                foreach (var w in words) q.Enqueue(w);
                word = q.Dequeue();
            }
            return word == "!" || string.Equals(word, "_Cancel", StringComparison.OrdinalIgnoreCase) ? null : IsEnter(word) ? "" : word;
        }

        /// <summary>Splits at white space; "double quotes" keep spaces inside one word.</summary>
        internal static List<string> Split(string line)
        {
            var words = new List<string>();
            var sb = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line ?? "")
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(c); any = true; }
            }
            if (any) words.Add(sb.ToString());
            return words;
        }

        internal static bool TryNumber(string s, out double d) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);

        /// <summary>A point typed as x,y,z (or x,y with z = 0).</summary>
        internal static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Unset;
            var parts = s.Split(',');
            var v = new double[3];
            if (parts.Length < 2 || parts.Length > 3) return false;
            for (int i = 0; i < parts.Length; i++)
                if (!TryNumber(parts[i].Trim(), out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        internal static string Format(double d) => d.ToString("0.######", CultureInfo.InvariantCulture);
    }

    public class OptionToggle
    {
        private readonly string m_off, m_on;
        public OptionToggle(bool initialValue, string offValue, string onValue) { CurrentValue = initialValue; m_off = offValue; m_on = onValue; }
        public bool CurrentValue { get; set; }
        internal string Text => CurrentValue ? m_on : m_off;

        /// <summary>No value flips it; otherwise the on/off name (or true/false).</summary>
        internal bool Set(string value)
        {
            if (value == null) { CurrentValue = !CurrentValue; return true; }
            value = value.TrimStart('_');
            if (string.Equals(value, m_on, StringComparison.OrdinalIgnoreCase)) CurrentValue = true;
            else if (string.Equals(value, m_off, StringComparison.OrdinalIgnoreCase)) CurrentValue = false;
            else if (bool.TryParse(value, out bool b)) CurrentValue = b;
            else return false;
            return true;
        }
    }

    public class OptionDouble
    {
        private readonly double m_lower = double.MinValue, m_upper = double.MaxValue;
        public OptionDouble(double initialValue) { CurrentValue = initialValue; }
        public OptionDouble(double initialValue, double lowerLimit, double upperLimit) : this(initialValue) { m_lower = lowerLimit; m_upper = upperLimit; }
        public double CurrentValue { get; set; }

        internal bool Set(string value)
        {
            if (!CommandLine.TryNumber(value, out double d) || d < m_lower || d > m_upper) return false;
            CurrentValue = d;
            return true;
        }
    }

    public class OptionInteger
    {
        private readonly int m_lower = int.MinValue, m_upper = int.MaxValue;
        public OptionInteger(int initialValue) { CurrentValue = initialValue; }
        public OptionInteger(int initialValue, int lowerLimit, int upperLimit) : this(initialValue) { m_lower = lowerLimit; m_upper = upperLimit; }
        public int CurrentValue { get; set; }

        internal bool Set(string value)
        {
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) || i < m_lower || i > m_upper) return false;
            CurrentValue = i;
            return true;
        }
    }

    /// <summary>An option on the command line: plain, toggle, number, integer or list.</summary>
    public class CommandLineOption
    {
        internal OptionToggle Toggle;
        internal OptionDouble Double;
        internal OptionInteger Integer;
        internal string[] List;
        internal string ValuePrompt;

        internal CommandLineOption(int index, string englishName, string localName) { Index = index; EnglishName = englishName; LocalName = localName ?? englishName; }
        public int Index { get; }
        public string EnglishName { get; }
        public string LocalName { get; }
        public int CurrentListOptionIndex { get; internal set; } = -1;

        internal bool Is(string name) => string.Equals(EnglishName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(LocalName, name, StringComparison.OrdinalIgnoreCase);

        internal string Display =>
            Toggle != null ? EnglishName + "=" + Toggle.Text
            : Double != null ? EnglishName + "=" + CommandLine.Format(Double.CurrentValue)
            : Integer != null ? EnglishName + "=" + Integer.CurrentValue
            : List != null && CurrentListOptionIndex >= 0 && CurrentListOptionIndex < List.Length ? EnglishName + "=" + List[CurrentListOptionIndex]
            : EnglishName;

        /// <summary>Applies "Name=value" (value given) or "Name" (a toggle flips, others ask for the value).</summary>
        internal bool Apply(string value)
        {
            if (Toggle != null) return Toggle.Set(value);
            if (Double == null && Integer == null && List == null) return true;
            value ??= CommandLine.Next(ValuePrompt ?? EnglishName);
            if (string.IsNullOrEmpty(value)) return false;
            if (Double != null) return Double.Set(value);
            if (Integer != null) return Integer.Set(value);
            int i = Array.FindIndex(List, s => string.Equals(s, value.TrimStart('_'), StringComparison.OrdinalIgnoreCase));
            if (i < 0) return false;
            CurrentListOptionIndex = i;
            return true;
        }
    }

    public abstract class GetBaseClass : IDisposable
    {
        private string m_prompt = "";
        private readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
        private bool m_acceptNumber, m_acceptString;
        internal bool m_acceptNothing;
        internal GetResult m_result = GetResult.NoResult;
        internal CommandLineOption m_option;
        internal double m_number;
        internal string m_string = "";
        internal Point3d m_point = Point3d.Unset;

        public void SetCommandPrompt(string prompt) => m_prompt = prompt ?? "";
        public void AcceptNothing(bool enable) => m_acceptNothing = enable;
        /// <summary>
        /// acceptZero is ignored, so 0 is always taken as a number; in Rhino a false acceptZero
        /// turns zero away.
        /// </summary>
        public void AcceptNumber(bool enable, bool acceptZero) => m_acceptNumber = enable;
        public void AcceptString(bool enable) => m_acceptString = enable;

        private int Add(string englishName, string localName, Action<CommandLineOption> setup = null)
        {
            var o = new CommandLineOption(m_options.Count + 1, englishName, localName);
            setup?.Invoke(o);
            m_options.Add(o);
            return o.Index;
        }

        public int AddOption(string englishOption) => Add(englishOption, null);
        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) { var t = toggleValue; return Add(englishName, null, o => o.Toggle = t); }
        public int AddOptionToggle(LocalizeStringPair optionName, ref OptionToggle toggleValue) { var t = toggleValue; return Add(optionName.English, optionName.Local, o => o.Toggle = t); }
        public int AddOptionDouble(string englishName, ref OptionDouble numberValue) { var d = numberValue; return Add(englishName, null, o => o.Double = d); }

        public int AddOptionDouble(LocalizeStringPair optionName, ref OptionDouble numberValue, string prompt)
        {
            var d = numberValue;
            return Add(optionName.English, optionName.Local, o => { o.Double = d; o.ValuePrompt = prompt; });
        }

        public int AddOptionInteger(LocalizeStringPair optionName, ref OptionInteger intValue, string prompt)
        {
            var v = intValue;
            return Add(optionName.English, optionName.Local, o => { o.Integer = v; o.ValuePrompt = prompt; });
        }

        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex) =>
            Add(englishOptionName, null, o => { o.List = listValues.ToArray(); o.CurrentListOptionIndex = listCurrentIndex; });

        public void ClearCommandOptions() => m_options.Clear();

        public GetResult Result() => m_result;

        public Rhino.Commands.Result CommandResult() => m_result switch
        {
            GetResult.Cancel or GetResult.NoResult => Rhino.Commands.Result.Cancel,
            GetResult.Nothing => Rhino.Commands.Result.Nothing,
            _ => Rhino.Commands.Result.Success,
        };

        public int OptionIndex() => m_option?.Index ?? -1;
        public CommandLineOption Option() => m_option;
        public double Number() => m_number;
        public Point3d Point() => m_point;
        public string StringResult() => m_string;
        /// <summary>
        /// Dispose does nothing in this stub; in Rhino it releases the native getter.
        /// </summary>
        public void Dispose() { }

        internal virtual string DefaultText => null;

        private string PromptText
        {
            get
            {
                string s = m_prompt;
                if (DefaultText != null) s += " <" + DefaultText + ">";
                return m_options.Count == 0 ? s : s + " ( " + string.Join("  ", m_options.Select(o => o.Display)) + " )";
            }
        }

        /// <summary>
        /// Reads answers until one means something: an option, a word parse accepts, a number or string when
        /// accepted. Enter gives onEnter's result, else Nothing (AcceptNothing) or Cancel.
        /// </summary>
        internal GetResult Ask(Func<string, GetResult?> parse, Func<GetResult?> onEnter = null)
        {
            m_option = null;
            while (true)
            {
                string word = CommandLine.Next(PromptText);
                if (word == null) return m_result = GetResult.Cancel;
                if (word.Length == 0) return m_result = onEnter?.Invoke() ?? (m_acceptNothing ? GetResult.Nothing : GetResult.Cancel);
                if (TryOption(word)) return m_result = GetResult.Option;
                var r = parse?.Invoke(word);
                if (r != null) return m_result = r.Value;
                if (m_acceptNumber && CommandLine.TryNumber(word, out m_number)) return m_result = GetResult.Number;
                if (m_acceptString) { m_string = word; return m_result = GetResult.String; }
                RhinoApp.WriteLine("Unknown input: " + word);
            }
        }

        private bool TryOption(string word)
        {
            int eq = word.IndexOf('=');
            string name = (eq > 0 ? word.Substring(0, eq) : word).TrimStart('_');
            var opt = m_options.FirstOrDefault(o => o.Is(name));
            if (opt == null) return false;
            if (!opt.Apply(eq > 0 ? word.Substring(eq + 1) : null)) RhinoApp.WriteLine("Invalid value for option " + opt.EnglishName);
            m_option = opt;
            return true;
        }
    }

    public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

    /// <summary>Objects are typed as #n (n-th object added, 1-based) or by id; #n/e2 and #n/f0 pick edge 2 or face 0 of a brep; commas join several.</summary>
    public class GetObject : GetBaseClass
    {
        private readonly List<ObjRef> m_objects = new List<ObjRef>();
        private GetObjectGeometryFilter m_filter;
        private bool m_preSelect = true, m_unselectOnExit = true;

        public ObjectType GeometryFilter { get; set; } = ObjectType.None;
        public bool GroupSelect { get; set; }
        /// <summary>
        /// This stub never reads SubObjectSelect, so #n/e2 and #n/f0 pick edges and faces even when
        /// it is false; Rhino blocks sub-object picks when it is false.
        /// </summary>
        public bool SubObjectSelect { get; set; } = true;
        /// <summary>
        /// Stored but never read: this stub clears no selection before picking, whereas Rhino, with
        /// this true, deselects everything before post-selection.
        /// </summary>
        public bool DeselectAllBeforePostSelect { get; set; } = true;
        /// <summary>
        /// Stored but never read: Pick does not look at whether an object is already selected.
        /// </summary>
        public bool AlreadySelectedObjectSelect { get; set; }
        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) => m_preSelect = enable;
        public void DisablePreSelect() => m_preSelect = false;
        public void EnableUnselectObjectsOnExit(bool enable) => m_unselectOnExit = enable;
        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => m_filter = filter;

        public int ObjectCount => m_objects.Count;
        public ObjRef Object(int index) => m_objects[index];
        public ObjRef[] Objects() => m_objects.ToArray();

        public GetResult Get() => GetMultiple(1, 1);

        /// <summary>Takes selected objects when pre-selection is on, else picks until maximumNumber (0 = no limit) or Enter.</summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            m_objects.Clear();
            var doc = RhinoDoc.ActiveDoc;
            if (m_preSelect)
            {
                var pre = doc.Objects.GetSelectedObjects(false, false).Where(Accepts).ToList();
                if (pre.Count > 0 && pre.Count >= minimumNumber && (maximumNumber <= 0 || pre.Count <= maximumNumber))
                {
                    m_objects.AddRange(pre.Select(o => new ObjRef(o)));
                    return m_result = GetResult.Object;
                }
            }
            while (true)
            {
                bool picked = false;
                var rc = Ask(w => (picked = Pick(doc, w, maximumNumber)) ? GetResult.Object : null,
                             () => m_objects.Count > 0 ? GetResult.Object : minimumNumber == 0 ? GetResult.Nothing : null);
                if (rc != GetResult.Object) return rc;
                if (!picked || maximumNumber == 1 || (maximumNumber > 0 && m_objects.Count >= maximumNumber)) break;
            }
            if (!m_unselectOnExit) foreach (var r in m_objects) r.Object()?.Select(true);
            return m_result = GetResult.Object;
        }

        private bool Accepts(RhinoObject o) =>
            !o.IsDeleted && !o.IsHidden && ObjectTypes.Matches(o, GeometryFilter) && (m_filter == null || m_filter(o, o.Geometry, ComponentIndex.Unset));

        private bool Pick(RhinoDoc doc, string word, int max)
        {
            var found = new List<ObjRef>();
            foreach (var part in word.Split(','))
            {
                var r = Resolve(doc, part.Trim());
                if (r == null) return false;
                found.Add(r);
                if (GroupSelect && r.Geometry() == r.Object().Geometry)
                    foreach (int g in r.Object().Attributes.GetGroupList() ?? new int[0])
                        found.AddRange(doc.Groups.GroupMembers(g).Where(Accepts).Select(o => new ObjRef(o)));
            }
            foreach (var r in found)
                if ((max <= 0 || m_objects.Count < max) && !m_objects.Any(o => o.ObjectId == r.ObjectId && o.Geometry() == r.Geometry()))
                    m_objects.Add(r);
            return true;
        }

        private ObjRef Resolve(RhinoDoc doc, string s)
        {
            int slash = s.IndexOf('/');
            string sub = slash > 0 ? s.Substring(slash + 1) : null;
            if (slash > 0) s = s.Substring(0, slash);
            RhinoObject obj = s.StartsWith("#") && long.TryParse(s.Substring(1), out long n) ? doc.Objects.FindBySerial(n)
                : Guid.TryParse(s, out Guid id) ? doc.Objects.Find(id) : null;
            if (obj == null) return null;
            if (sub != null)
            {
                var edge = HostGeometry.Edge(obj.Geometry, sub);
                var kinds = edge is Curve ? ObjectType.EdgeFilter | ObjectType.Curve : ObjectType.Surface | ObjectType.Brep;
                bool ok = edge != null && (GeometryFilter == ObjectType.None || (GeometryFilter & kinds) != 0);
                if (!ok) RhinoApp.WriteLine($"{s}/{sub} is not an edge that can be picked here.");
                return ok ? new ObjRef(obj, edge) : null;
            }
            if (Accepts(obj)) return new ObjRef(obj);
            RhinoApp.WriteLine($"{s} ({obj.ObjectType}) cannot be picked here.");
            return null;
        }
    }

    public class GetPointDrawEventArgs : DrawEventArgs
    {
        internal GetPointDrawEventArgs(Point3d point) : base(RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport) { CurrentPoint = point; }
        public Point3d CurrentPoint { get; }
    }

    /// <summary>Points are typed as x,y,z; a typed point is shown to OnDynamicDraw once, as the mouse would before the click.</summary>
    public class GetPoint : GetBaseClass
    {
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;
        /// <summary>
        /// The body is empty, so no transparent command can run during a point prompt in this stub.
        /// </summary>
        public void EnableTransparentCommands(bool enable) { }
        /// <summary>
        /// Returns true without moving any point onto a plane; in Rhino this call constrains picked
        /// points to the target plane.
        /// </summary>
        public bool ConstrainToTargetPlane() => true;

        /// <summary>
        /// Typed x,y,z is taken in world coordinates here, while Rhino reads typed coordinates in
        /// the active construction plane.
        /// </summary>
        public GetResult Get() => Ask(w => CommandLine.TryPoint(w, out var p) ? Picked(p) : null);

        private GetResult Picked(Point3d p)
        {
            m_point = p;
            try { OnDynamicDraw(new GetPointDrawEventArgs(p)); }
            catch (Exception ex) { RhinoApp.WriteLine("Dynamic draw failed: " + ex.Message); }
            return GetResult.Point;
        }

        protected virtual void OnDynamicDraw(GetPointDrawEventArgs e) => DynamicDraw?.Invoke(this, e);
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => Ask(null);
    }

    public class GetString : GetBaseClass
    {
        public GetResult Get() => Ask(w => { m_string = w; return GetResult.String; });
    }

    public class GetNumber : GetBaseClass
    {
        private double? m_default;
        private double m_lower = double.MinValue, m_upper = double.MaxValue;
        private bool m_lowerStrict, m_upperStrict;

        public void SetDefaultNumber(double defaultNumber) => m_default = defaultNumber;
        public void SetLowerLimit(double lowerLimit, bool strictlyGreaterThan) { m_lower = lowerLimit; m_lowerStrict = strictlyGreaterThan; }
        public void SetUpperLimit(double upperLimit, bool strictlyLessThan) { m_upper = upperLimit; m_upperStrict = strictlyLessThan; }
        internal override string DefaultText => m_default.HasValue ? CommandLine.Format(m_default.Value) : null;

        /// <summary>Enter takes the default number unless AcceptNothing is on.</summary>
        public GetResult Get() => Ask(w => CommandLine.TryNumber(w, out double d) ? Accept(d) : null,
                                      () => !m_acceptNothing && m_default.HasValue ? Accept(m_default.Value) : null);

        private GetResult? Accept(double d)
        {
            bool ok = (m_lowerStrict ? d > m_lower : d >= m_lower) && (m_upperStrict ? d < m_upper : d <= m_upper);
            if (!ok) { RhinoApp.WriteLine("Number out of range: " + CommandLine.Format(d)); return null; }
            m_number = d;
            return GetResult.Number;
        }
    }

    public class GetInteger : GetBaseClass
    {
        private int? m_default;
        private int m_lower = int.MinValue, m_upper = int.MaxValue;
        private bool m_lowerStrict, m_upperStrict;

        public void SetDefaultInteger(int defaultValue) => m_default = defaultValue;
        public void SetLowerLimit(int lowerLimit, bool strictlyGreaterThan) { m_lower = lowerLimit; m_lowerStrict = strictlyGreaterThan; }
        public void SetUpperLimit(int upperLimit, bool strictlyLessThan) { m_upper = upperLimit; m_upperStrict = strictlyLessThan; }
        public new int Number() => (int)m_number;
        internal override string DefaultText => m_default?.ToString(CultureInfo.InvariantCulture);

        public GetResult Get() => Ask(w => int.TryParse(w, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? Accept(i) : null,
                                      () => !m_acceptNothing && m_default.HasValue ? Accept(m_default.Value) : null);

        private GetResult? Accept(int i)
        {
            bool ok = (m_lowerStrict ? i > m_lower : i >= m_lower) && (m_upperStrict ? i < m_upper : i <= m_upper);
            if (!ok) { RhinoApp.WriteLine("Integer out of range: " + i); return null; }
            m_number = i;
            return GetResult.Number;
        }
    }
}
