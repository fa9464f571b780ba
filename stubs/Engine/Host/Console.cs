// The console host (stands in for the device screen and touch): prints the scene, open popups, labels, inputs
// and what can be tapped, and runs typed commands (tap, type, key, wait, screen, quit) on the player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineConsole
	{
		const string Help = "commands: tap N | tap Class.method | type N text | key escape | pause | wait S | screen | quit";

		class Tappable
		{
			public string title;
			public string key;
			public string objectName;
			public int section;
			public Action action;
		}

		// One look at the screen: the open popups (top last) and, grouped by the popup they sit in (0 = the
		// scene), the inputs and labels (one numbering, for "type") and what can be tapped.
		class View
		{
			public List<Component> popups = new List<Component>();
			public List<Component> texts = new List<Component>();
			public List<Tappable> taps = new List<Tappable>();
		}

		static bool IsPopup(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (t.Name == "PopupUI") return true;
			return false;
		}

		static View Look()
		{
			View v = new View();
			List<GameObject> active = EnginePlayer.AllObjects().Where(go => go != null && go.activeInHierarchy).ToList();
			foreach (GameObject go in active)
				v.popups.AddRange(go.GetComponents<Component>().Where(c => c != null && IsPopup(c.GetType())));
			v.popups = v.popups.OrderBy(p => p.GetComponentsInChildren<UIPanel>().Select(u => u.depth).DefaultIfEmpty(0).Max()).ToList();
			Assembly engine = typeof(EngineConsole).Assembly;
			foreach (GameObject go in active)
			{
				int section = Section(v, go);
				foreach (Component c in go.GetComponents<Component>())
				{
					if (c == null) continue;
					if (c is UIInput || c is UILabel) v.texts.Add(c);
					UIButton button = c as UIButton;
					if (button != null && button.enabled && button.onClick.Count > 0)
					{
						UILabel label = go.GetComponentInChildren<UILabel>();
						string title = go.name + (label != null && !string.IsNullOrEmpty(label.text) ? " \"" + label.text + "\"" : "");
						v.taps.Add(new Tappable { title = title, key = go.name, objectName = go.name, section = section, action = () => go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver) });
					}
					Type type = c.GetType();
					if (type.Assembly == engine) continue;
					foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
					{
						if (m.DeclaringType.Assembly == engine || m.GetParameters().Length != 0) continue;
						if (!m.Name.StartsWith("onClick") && !m.Name.StartsWith("OnClick")) continue;
						Component target = c;
						MethodInfo method = m;
						string key = type.Name + "." + m.Name;
						v.taps.Add(new Tappable { title = key, key = key, objectName = go.name, section = section, action = () => method.Invoke(target, null) });
					}
				}
			}
			v.texts = v.texts.OrderBy(c => Section(v, c.gameObject)).ThenBy(c => c is UIInput ? 0 : 1).ToList();
			v.taps = v.taps.OrderBy(t => t.section).ToList();
			foreach (Tappable t in v.taps)
				if (v.taps.Count(o => o.key == t.key) > 1) t.title += " [" + t.objectName + "]";
			return v;
		}

		static int Section(View v, GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				int i = v.popups.FindIndex(p => p.gameObject == t.gameObject);
				if (i >= 0) return i + 1;
			}
			return 0;
		}

		public static string Screen()
		{
			View v = Look();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("== Scene: " + SceneManager.GetActiveScene().name);
			if (v.popups.Count > 0)
				sb.AppendLine("Popups (top last): " + string.Join(" > ", v.popups.Select(p => p.GetType().Name)));
			for (int s = 0; s <= v.popups.Count; s++)
			{
				if (s > 0) sb.AppendLine("-- Popup " + v.popups[s - 1].GetType().Name + (s == v.popups.Count ? " (top)" : ""));
				for (int i = 0; i < v.texts.Count; i++)
				{
					if (Section(v, v.texts[i].gameObject) != s) continue;
					UIInput input = v.texts[i] as UIInput;
					string text = input != null ? input.value : ((UILabel)v.texts[i]).text ?? "";
					sb.AppendLine("  #" + (i + 1) + " " + (input != null ? "input " : "") + v.texts[i].name + ": \"" + text.Replace("\n", "\\n") + "\"");
				}
				for (int i = 0; i < v.taps.Count; i++)
					if (v.taps[i].section == s) sb.AppendLine("  " + (i + 1) + ". " + v.taps[i].title);
			}
			return sb.ToString();
		}

		public static bool Tap(int n)
		{
			List<Tappable> taps = Look().taps;
			if (n < 1 || n > taps.Count) return false;
			Invoke(taps[n - 1]);
			return true;
		}

		public static bool Tap(string classDotMethod)
		{
			Tappable t = Look().taps.FirstOrDefault(o => o.key == classDotMethod || o.title == classDotMethod);
			if (t == null) return false;
			Invoke(t);
			return true;
		}

		static void Invoke(Tappable t)
		{
			try { t.action(); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		public static bool SetText(int n, string text)
		{
			List<Component> texts = Look().texts;
			if (n < 1 || n > texts.Count) return false;
			UIInput input = texts[n - 1] as UIInput;
			if (input != null) input.value = text;
			else ((UILabel)texts[n - 1]).text = text;
			return true;
		}

		public static void Run(TextReader input, TextWriter output)
		{
			output.Write(Screen());
			string line;
			while (!EnginePlayer.Quit && (line = input.ReadLine()) != null)
			{
				string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0) continue;
				output.WriteLine("> " + line.Trim());
				string cmd = parts[0].ToLowerInvariant();
				if (cmd == "quit") break;
				try
				{
					if (!Execute(cmd, parts, output)) continue;
				}
				catch (Exception e)
				{
					output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
					EnginePlayer.Advance(1f);
				}
				if (EnginePlayer.Quit) break;
				output.Write(Screen());
			}
			output.Flush();
		}

		static bool Execute(string cmd, string[] parts, TextWriter output)
		{
			int n;
			float s;
			bool ok;
			if (cmd == "screen") return true;
			if (cmd == "wait" && parts.Length > 1 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s))
			{
				EnginePlayer.Advance(s);
				return true;
			}
			if (cmd == "tap" && parts.Length > 1)
				ok = int.TryParse(parts[1], out n) ? Tap(n) : Tap(string.Join(" ", parts, 1, parts.Length - 1));
			else if (cmd == "type" && parts.Length > 1 && int.TryParse(parts[1], out n))
				ok = SetText(n, parts.Length > 2 ? parts[2] : "");
			else if (cmd == "key" && parts.Length > 1 && parts[1].ToLowerInvariant() == "escape")
			{
				Input.PressKey(KeyCode.Escape);
				ok = true;
			}
			else if (cmd == "pause")
			{
				EnginePlayer.Pause(true);
				EnginePlayer.Pause(false);
				ok = true;
			}
			else
			{
				output.WriteLine(Help);
				return false;
			}
			if (!ok)
			{
				output.WriteLine("no such item: " + parts[1]);
				return false;
			}
			EnginePlayer.Advance(1f);
			return true;
		}
	}
}
