// The host's typed commands: frames and waits, the screen (the renderer's stand-in: it reads the
// bound contexts of the visible views), clicks on bound commands, typing into bound values, and the
// phone's touches and back key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using EZData;
using UnityEngine;

namespace Host
{
	public static class Commands
	{
		/// <summary>
		/// Runs one typed line; false on quit.
		/// </summary>
		public static bool Execute(string line, TextWriter output)
		{
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return true;
			switch (words[0])
			{
			case "quit":
				Application.Quit();
				return false;
			case "wait":
				Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "frames":
				Engine.Frames(int.Parse(words[1]));
				break;
			case "screen":
				output.Write(Screen());
				break;
			case "click":
				output.WriteLine(words.Length >= 4 ? Click(words[1], int.Parse(words[2]), words[3]) : Click(words[1]));
				break;
			case "type":
				output.WriteLine(Type(words[1], string.Join(" ", words.Skip(2))));
				break;
			case "swipe":
				Swipe(words[1]);
				break;
			case "tap":
				Tap();
				break;
			case "doubletap":
				Tap();
				Tap();
				break;
			case "back":
				Input.SetKey(KeyCode.Escape, true);
				Engine.Frame();
				Input.SetKey(KeyCode.Escape, false);
				Engine.Frame();
				break;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
			}
			return true;
		}

		/// <summary>
		/// The contexts of the views that are shown: active, and not hidden by their Visible value.
		/// </summary>
		public static List<Context> Views()
		{
			List<Context> views = new List<Context>();
			foreach (NguiRootContext view in UnityEngine.Object.FindObjectsOfType(typeof(NguiRootContext)))
			{
				Context context = view.GetContext();
				if (context == null || !view.gameObject.activeInHierarchy)
					continue;
				PropertyInfo visible = context.GetType().GetProperty("Visible");
				if (visible != null && !(bool)visible.GetValue(context))
					continue;
				views.Add(context);
			}
			return views;
		}

		public static string Screen()
		{
			StringWriter text = new StringWriter();
			UnityEngine.Object gui = UnityEngine.Object.FindObjectOfType(typeof(GUIController));
			text.WriteLine("scene " + Engine.LoadedScene + (gui ? ", state " + ((GUIController)gui).CurrentState : ""));
			foreach (Context context in Views())
			{
				text.WriteLine("view " + context.GetType().FullName);
				Write(text, context, "  ");
			}
			return text.ToString();
		}

		static void Write(TextWriter text, Context context, string indent)
		{
			foreach (PropertyInfo p in context.GetType().GetProperties())
			{
				object value = p.GetValue(context);
				if (value is Collection && p.Name != "Items")
				{
					Collection list = (Collection)value;
					text.WriteLine(indent + "list " + p.Name + " (" + list.ItemsCount + ")");
					for (int i = 0; i < list.ItemsCount; i++)
					{
						text.WriteLine(indent + "  row " + i);
						Write(text, (Context)list.GetType().GetMethod("GetItem").Invoke(list, new object[] { i }), indent + "    ");
					}
				}
				else if (value is Context)
				{
					text.WriteLine(indent + p.Name + ":");
					Write(text, (Context)value, indent + "  ");
				}
				else if (value is Property && p.Name.EndsWith("Property"))
					text.WriteLine(indent + p.Name.Substring(0, p.Name.Length - "Property".Length) + " = " + Show(value.GetType().GetMethod("GetValue").Invoke(value, null)));
			}
			List<string> commands = CommandsOf(context).Select(m => m.Name).ToList();
			if (commands.Count > 0)
				text.WriteLine(indent + "commands: " + string.Join(", ", commands));
		}

		static string Show(object value)
		{
			if (value is UnityEngine.Object)
				return (UnityEngine.Object)value ? ((UnityEngine.Object)value).name : "none";
			return value == null ? "none" : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		static IEnumerable<MethodInfo> CommandsOf(Context context)
		{
			return context.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.IsSpecialName
					&& typeof(Context).IsAssignableFrom(m.DeclaringType) && m.DeclaringType != typeof(Context));
		}

		/// <summary>
		/// The value at a dotted path of properties (such as "Provider.Global") under a context.
		/// </summary>
		static object Find(Context context, string path)
		{
			object value = context;
			foreach (string name in path.Split('.'))
			{
				PropertyInfo p = value == null ? null : value.GetType().GetProperty(name);
				value = p == null ? null : p.GetValue(value);
			}
			return value;
		}

		/// <summary>
		/// The views a touch reaches: while a dialog is open it covers the screen, so only its own.
		/// </summary>
		static IEnumerable<Context> Pressable()
		{
			GameObject dialog = DialogManager.Dialog;
			return dialog ? dialog.GetComponentsInChildren<NguiRootContext>().Select(v => v.GetContext()).Where(c => c != null) : Views();
		}

		/// <summary>
		/// Presses the button bound to a command of a visible view (NAME, or a path such as
		/// Provider.Connect into a nested context), as NData's command binding does.
		/// </summary>
		public static string Click(string name)
		{
			int dot = name.LastIndexOf('.');
			foreach (Context view in Pressable())
			{
				Context context = dot < 0 ? view : Find(view, name.Substring(0, dot)) as Context;
				MethodInfo command = context == null ? null : CommandsOf(context).FirstOrDefault(m => m.Name == name.Substring(dot + 1));
				if (command != null)
					return Invoke(context, command);
			}
			return "no visible command " + name;
		}

		/// <summary>
		/// Presses the button bound to a command of one row of a visible view's list.
		/// </summary>
		public static string Click(string list, int row, string name)
		{
			foreach (Context context in Pressable())
			{
				object items = Find(context, list);
				if (!(items is Collection))
					continue;
				Context item = (Context)items.GetType().GetMethod("GetItem").Invoke(items, new object[] { row });
				MethodInfo command = item == null ? null : CommandsOf(item).FirstOrDefault(m => m.Name == name);
				if (command != null)
					return Invoke(item, command);
			}
			return "no visible command " + list + " " + row + " " + name;
		}

		/// <summary>
		/// Sets the string value NAME (or a path such as Provider.Name) of a visible view's context, as
		/// typing into its bound input does.
		/// </summary>
		public static string Type(string name, string text)
		{
			foreach (Context view in Pressable())
			{
				Property<string> value = Find(view, name + "Property") as Property<string>;
				if (value != null)
				{
					value.SetValue(text);
					Engine.Frame();
					return "typed " + name;
				}
			}
			return "no visible value " + name;
		}

		static string Invoke(Context context, MethodInfo command)
		{
			command.Invoke(context, null);
			Engine.Frame();
			return "clicked " + command.Name;
		}

		static Vector2 Centre()
		{
			return new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
		}

		/// <summary>
		/// A finger down, moved half an inch, and lifted, one frame each.
		/// </summary>
		public static void Swipe(string direction)
		{
			Vector2 d = direction == "left" ? -Vector2.right : direction == "right" ? Vector2.right : direction == "up" ? Vector2.up : -Vector2.up;
			Vector2 from = Centre();
			Vector2 to = from + d * UnityEngine.Screen.dpi * 0.5f;
			Touches(new Touch(0, from, Vector2.zero, TouchPhase.Began), new Touch(0, to, to - from, TouchPhase.Moved), new Touch(0, to, Vector2.zero, TouchPhase.Ended));
		}

		public static void Tap()
		{
			Vector2 at = Centre();
			Touches(new Touch(0, at, Vector2.zero, TouchPhase.Began), new Touch(0, at, Vector2.zero, TouchPhase.Ended));
		}

		static void Touches(params Touch[] frames)
		{
			foreach (Touch touch in frames)
			{
				Input.SetTouches(touch);
				Engine.Frame();
			}
			Input.SetTouches();
			Engine.Frame();
		}
	}
}
