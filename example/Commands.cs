// Typed commands of the example: what a player's clicks, drags and keys would do, one a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Parses and runs one text command at a time, feeding simulated input through HostInput and
    /// calling EngineHost.Frame between steps so each input change lands on its own frame.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Set by the quit command. Program's read loop checks it before reading the next line and
        /// stops when it is true.
        /// </summary>
        public static bool QuitTyped;
        /// <summary>
        /// The invariant culture reads a decimal point as a decimal point on every machine's
        /// locale, so scripts parse the same everywhere.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// Runs one typed command; returns what it prints (show, inspect, call results, errors).
        public static string Run(string line)
        {
            // Splits on runs of spaces or tabs and drops empty pieces, so "click  1 2" gives three
            // words. A null line is treated as empty.
            string[] w = (line ?? "").Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines, and lines starting with #, are script comments and print nothing.
            if (w.Length == 0 || w[0].StartsWith("#")) return "";
            try
            {
                // A missing argument indexes past w and throws, and a bad number throws
                // FormatException. Both land in the catch below and come back as an error line, so
                // the read loop keeps going.
                switch (w[0])
                {
                    case "wait": EngineHost.RunSeconds(F(w[1])); return "";
                    case "call": return Call(w[1], w.Skip(2).ToArray());
                    case "click": Click(F(w[1]), F(w[2])); return "";
                    case "drag": Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); return "";
                    // Key names match KeyCode case-insensitively, so "key space" works. One frame
                    // runs after the press.
                    case "key": HostInput.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); EngineHost.Frame(); return "";
                    case "uidrag": UIDrag(w[1], F(w[2]), F(w[3])); return "";
                    // The text is the rest of the line rejoined with single spaces, so repeated
                    // spaces inside it collapse to one.
                    case "type": return TypeText(w[1], string.Join(" ", w.Skip(2)));
                    case "move": return Move(w[1], F(w[2]), F(w[3]));
                    case "scene": SceneManager.LoadScene(w[1]); EngineHost.Frame(); return "";
                    // With no filter, every active object is listed. Otherwise the words after
                    // show are rejoined and used as a case-insensitive substring filter.
                    case "show": return Show(w.Length > 1 ? string.Join(" ", w.Skip(1)) : null);
                    case "inspect": return Inspect(Find(w[1]));
                    case "quit": QuitTyped = true; return "";
                    default: return "unknown command: " + w[0];
                }
            }
            catch (Exception e)
            {
                // A method called through MethodInfo.Invoke has its exception wrapped, so the
                // inner exception is reported instead to show the real cause.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                // Only the first stack frame is kept, so the error stays on one line, e.g. "error:
                // NullReferenceException: ... at Foo.Bar ()".
                string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
                return "error: " + e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " " + at : "");
            }
        }

        /// <summary>
        /// Every numeric argument of wait, click, drag, uidrag and move is parsed here.
        /// </summary>
        static float F(string s) { return float.Parse(s, Inv); }

        // ---- finding things ----
        public static Type FindType(string name)
        {
            // Scans every loaded assembly. The first component type whose short or full name
            // matches wins, so two types sharing a short name resolve to whichever is met first.
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                // An assembly that cannot load all its types still yields the ones it could; the
                // null entries are dropped.
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return t;
            }
            throw new Exception("no component type " + name);
        }

        public static List<Component> Active(Type t)
        {
            // ActiveComponents is generic, so it is bound to the runtime type through reflection
            // before it is invoked.
            MethodInfo m = typeof(EngineHost).GetMethod("ActiveComponents").MakeGenericMethod(t);
            return ((IEnumerable)m.Invoke(null, null)).Cast<Component>().ToList();
        }

        /// "Type" or "Type#n": the n-th (from 0) active component of that type, in creation order.
        public static Component Find(string spec)
        {
            // "Coin#2" gives n = 2, the third active Coin, and plain "Coin" gives n = 0. A
            // non-numeric part after # makes int.Parse throw.
            string[] p = spec.Split('#');
            int n = p.Length > 1 ? int.Parse(p[1]) : 0;
            List<Component> all = Active(FindType(p[0]));
            // An index past the end reports the spec and the count, e.g. "no active Coin#2 (1
            // active)".
            if (n >= all.Count) throw new Exception("no active " + spec + " (" + all.Count + " active)");
            return all[n];
        }

        public static GameObject FindObject(string name)
        {
            // Every GameObject has a Transform, so listing active Transforms lists all active
            // objects.
            List<GameObject> all = Active(typeof(Transform)).Select(c => c.gameObject).ToList();
            // An exact name match is preferred. Failing that, the first object whose full path
            // ends with name is used, so "Panel/Button" can single out one of several objects
            // named Button. EndsWith is plain text matching, so "ton" would match too.
            GameObject go = all.FirstOrDefault(g => g.name == name) ?? all.FirstOrDefault(g => Path(g).EndsWith(name));
            if (go == null) throw new Exception("no active object " + name);
            return go;
        }

        public static string Path(GameObject g)
        {
            string p = g.name;
            // Walks up the parents to the root, prepending each name, e.g. "Canvas/Panel/Button".
            for (Transform t = g.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
            return p;
        }

        // ---- call ----
        static string Call(string target, string[] args)
        {
            // The text after the last dot is the method name and the rest is the component spec,
            // so "Shop#1.Buy" calls Buy on the second active Shop. With no dot, dot is -1 and
            // Substring throws, which is reported as an error.
            int dot = target.LastIndexOf('.');
            Component c = Find(target.Substring(0, dot));
            string name = target.Substring(dot + 1);
            Button button = c.GetComponent<Button>();
            // A button that is not interactable refuses the call, the way a click on a disabled
            // button would do nothing.
            if (button != null && !button.interactable) return c.gameObject.name + ": the button is not interactable";
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                // A method fits when it has at least as many parameters as there are arguments and
                // every extra parameter is optional. The first fit in reflection order is used, so
                // overloads are picked by that order, not by argument types.
                if (m.Name != name || ps.Length < args.Length || ps.Skip(args.Length).Any(p => !p.IsOptional)) continue;
                object[] values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
                object r = m.Invoke(c, values);
                // Void methods print nothing; all others print their result through Format.
                return m.ReturnType == typeof(void) ? "" : Format(r);
            }
            throw new Exception("no public method " + name + " with " + args.Length + " arguments on " + c.GetType().Name);
        }

        static object Convert(string s, Type t)
        {
            // Typing "" (two quote characters) passes an empty string, since an empty word cannot
            // be typed between spaces.
            if (t == typeof(string)) return s == "\"\"" ? "" : s;
            if (t == typeof(int)) return int.Parse(s, Inv);
            if (t == typeof(float)) return float.Parse(s, Inv);
            if (t == typeof(double)) return double.Parse(s, Inv);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            // GameObject and component parameters are named by object name or path and resolved as
            // FindObject does. A component type missing from that object gives null.
            if (t == typeof(GameObject)) return FindObject(s);
            if (typeof(Component).IsAssignableFrom(t)) return FindObject(s).GetComponent(t);
            // Colours are named by a static Color property such as red, lower-cased first. An
            // unknown name makes GetProperty return null, and GetValue then throws.
            if (t == typeof(Color)) return typeof(Color).GetProperty(s.ToLowerInvariant(), BindingFlags.Static | BindingFlags.Public).GetValue(null);
            throw new Exception("can't pass a " + t.Name);
        }

        // ---- mouse and keys ----
        public static void MouseTo(float x, float y)
        {
            // Takes world coordinates at z 0 and converts them to screen coordinates with the main
            // camera.
            HostInput.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
        }

        public static void Click(float x, float y)
        {
            // Marks the pointer as not over UI, so world click handlers act on the click.
            HostInput.SetPointerOverUI(false);
            MouseTo(x, y);
            // Each input change gets its own frame, so code that reads button-down and button-up
            // in separate frames sees both.
            EngineHost.Frame();
            HostInput.SetMouseButton(0, true);
            EngineHost.Frame();
            HostInput.SetMouseButton(0, false);
            EngineHost.Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2)
        {
            HostInput.SetPointerOverUI(false);
            MouseTo(x1, y1);
            EngineHost.Frame();
            HostInput.SetMouseButton(0, true);
            EngineHost.Frame();
            // Moves in ten equal steps from start to end. For (0,0) to (10,0), the mouse goes to x
            // 1, 2, ... 10, one frame each, and ends exactly on the target.
            for (int i = 1; i <= 10; i++)
            {
                MouseTo(x1 + (x2 - x1) * i / 10f, y1 + (y2 - y1) * i / 10f);
                EngineHost.Frame();
            }
            HostInput.SetMouseButton(0, false);
            EngineHost.Frame();
        }

        /// Drags a palette item (a UI drag handler) into the world at (x, y), each step on its own frame.
        public static void UIDrag(string spec, float x, float y)
        {
            Component item = Find(spec);
            GameObject go = item.gameObject;
            // One event object is shared by the begin, drag and end calls, as it would be in a
            // single gesture.
            PointerEventData ev = new PointerEventData(EventSystem.current);
            // The press happens over the UI item at its transform position. The pointer then
            // leaves the UI before moving into the world, so the drop reads as a world placement.
            HostInput.SetPointerOverUI(true);
            HostInput.SetMousePosition(go.transform.position);
            HostInput.SetMouseButton(0, true);
            EngineHost.Frame();
            // Begin-drag handlers are called directly, one frame after the press.
            Each<IBeginDragHandler>(go, h => h.OnBeginDrag(ev));
            EngineHost.Frame();
            HostInput.SetPointerOverUI(false);
            MouseTo(x, y);
            EngineHost.Frame();
            // Only one drag call is made, after the mouse reaches the target; no intermediate
            // positions are sent.
            Each<IDragHandler>(go, h => h.OnDrag(ev));
            EngineHost.Frame();
            HostInput.SetMouseButton(0, false);
            EngineHost.Frame();
            Each<IEndDragHandler>(go, h => h.OnEndDrag(ev));
            EngineHost.Frame();
        }

        /// <summary>
        /// Calls act on each component of go that implements T. An exception in one handler is
        /// logged, and the remaining handlers still run.
        /// </summary>
        static void Each<T>(GameObject go, Action<T> act)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                try { act((T)(object)c); }
                catch (Exception e) { EngineHost.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
            }
        }

        static string TypeText(string name, string text)
        {
            // Picks the first active field whose name matches exactly, or whose path contains name
            // anywhere.
            InputField f = Active(typeof(InputField)).Cast<InputField>().FirstOrDefault(i => i.gameObject.name == name || Path(i.gameObject).Contains(name));
            if (f == null) throw new Exception("no active input field " + name);
            // The text is assigned in one step rather than typed key by key.
            f.text = text;
            return "";
        }

        static string Move(string name, float x, float y)
        {
            GameObject go = FindObject(name);
            // Keeps the object's z, so its depth relative to the camera stays unchanged.
            go.transform.position = new Vector3(x, y, go.transform.position.z);
            EngineHost.Frame();
            return "";
        }

        // ---- show and inspect ----
        public static string Show(string filter)
        {
            StringBuilder sb = new StringBuilder();
            // The header gives the scene name and the game time to two decimals.
            sb.AppendLine("scene " + SceneManager.GetActiveScene().name + ", t=" + Time.time.ToString("0.00", Inv));
            foreach (GameObject g in Active(typeof(Transform)).Select(c => c.gameObject))
            {
                string line = Path(g) + State(g);
                // The filter is matched against the whole printed line, so it can select by path
                // or by state such as "hidden".
                if (filter == null || line.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0) sb.AppendLine(line);
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Builds the state suffix of a show line. Each part appears only when it differs from the
        /// default, which keeps lines short.
        /// </summary>
        static string State(GameObject g)
        {
            StringBuilder sb = new StringBuilder();
            Text t = g.GetComponent<Text>();
            if (t != null) sb.Append(" text=\"" + t.text + "\"");
            InputField inp = g.GetComponent<InputField>();
            if (inp != null) sb.Append(" input=\"" + inp.text + "\"");
            Image i = g.GetComponent<Image>();
            if (i != null)
            {
                sb.Append(" image=" + (i.sprite == null ? "none" : i.sprite.name));
                // Fill is printed only when the image is not full, e.g. 0.5 for a half-empty
                // health bar.
                if (i.fillAmount != 1f) sb.Append(" fill=" + i.fillAmount.ToString("0.###", Inv));
                if (i.color != Color.white) sb.Append(" color=" + Col(i.color));
                string tint = Tint(i);
                if (tint != null) sb.Append(" tint=" + tint);
            }
            Button b = g.GetComponent<Button>();
            if (b != null && !b.interactable) sb.Append(" not-interactable");
            SpriteRenderer r = g.GetComponent<SpriteRenderer>();
            if (r != null)
            {
                Vector3 p = g.transform.position;
                // Positions are rounded to two decimals.
                sb.Append(" sprite=" + (r.sprite == null ? "none" : r.sprite.name) + " pos=(" + p.x.ToString("0.##", Inv) + ", " + p.y.ToString("0.##", Inv) + ")");
                if (r.color != Color.white) sb.Append(" color=" + Col(r.color));
                if (!r.enabled) sb.Append(" hidden");
                if (r.sortingOrder != 0) sb.Append(" order=" + r.sortingOrder);
                float rz = g.transform.eulerAngles.z;
                // Rotation is printed only above 0.01 degrees, read from euler z, which lies
                // between 0 and 360.
                if (Mathf.Abs(rz) > 0.01f) sb.Append(" rot=" + rz.ToString("0.#", Inv));
                Vector3 s = g.transform.localScale;
                // Only x is printed, though a difference on either axis triggers the entry.
                if (s.x != 1f || s.y != 1f) sb.Append(" scale=" + s.x.ToString("0.###", Inv));
            }
            return sb.ToString();
        }

        // The tint CrossFadeColor/CrossFadeAlpha set, kept apart from color by the engine stand-in.
        static string Tint(Image i)
        {
            // Returns null when untinted, so State leaves the entry out.
            return i.shownColor == Color.white ? null : Col(i.shownColor);
        }

        static string Col(Color c)
        {
            // Prints each channel to two decimals, e.g. Color.red gives (1, 0, 0, 1).
            return "(" + c.r.ToString("0.##", Inv) + ", " + c.g.ToString("0.##", Inv) + ", " + c.b.ToString("0.##", Inv) + ", " + c.a.ToString("0.##", Inv) + ")";
        }

        public static string Inspect(Component c)
        {
            // The header is the full type name plus the object's path.
            StringBuilder sb = new StringBuilder(c.GetType().FullName + " on " + Path(c.gameObject));
            foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public))
            {
                object v;
                // Public fields are always read. Properties are read only when they take no index,
                // can be read, and are declared outside the engine's own assembly, which skips the
                // inherited Component properties.
                if (m is FieldInfo f) v = f.GetValue(c);
                else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0 && p.CanRead && p.DeclaringType.Assembly != typeof(Component).Assembly)
                {
                    // A property whose getter throws is left out rather than failing the whole
                    // listing.
                    try { v = p.GetValue(c); } catch { continue; }
                }
                else continue;
                sb.Append("\n  " + m.Name + " = " + Format(v));
            }
            return sb.ToString();
        }

        static string Format(object v) { return Format(v, 0); }

        static string Format(object v, int depth)
        {
            if (v == null) return "null";
            // This check comes before the general engine object case, so a mixer prints through
            // its ToString rather than its name.
            if (v is UnityEngine.Audio.AudioMixer mixer) return mixer == null ? "null (destroyed)" : mixer.ToString();
            // A destroyed engine object compares equal to null through its overloaded ==, so it is
            // reported as destroyed rather than read.
            if (v is UnityEngine.Object o) return o == null ? "null (destroyed)" : o.name + " (" + o.GetType().Name + ")";
            if (v is string s) return "\"" + s + "\"";
            if (v is float fl) return fl.ToString("0.###", Inv);
            if (v is Color c) return Col(c);
            // Collections show at most 20 items, and each item is formatted one level deeper.
            if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Take(20).Select(x => Format(x, depth + 1))) + "]";
            // Objects of classes outside the core library are expanded into their public fields.
            // The expansion stops at depth 3, which bounds cycles between objects.
            if (v.GetType().IsClass && depth < 3 && v.GetType().Assembly != typeof(object).Assembly)
                return "{" + string.Join(", ", v.GetType().GetFields().Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
            // Everything else, such as non-float numbers, bools, enums and structs, is converted
            // with the invariant culture.
            return System.Convert.ToString(v, Inv);
        }
    }
}
