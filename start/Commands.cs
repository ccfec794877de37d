// The start's commands (README lists them): each line of standard input is one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace HappyRacingStart
{
	public class Commands
	{
		private readonly TextWriter output;

		public Commands(TextWriter output)
		{
			this.output = output;
		}

		public void Run(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return;
			}
			string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
			output.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "frames":
					Frames(int.Parse(argument, CultureInfo.InvariantCulture));
					break;
				case "click":
				case "down":
				case "up":
					Press(words[0], argument);
					break;
				case "tilt":
					Input.SetAcceleration(new Vector3(float.Parse(argument, CultureInfo.InvariantCulture), Input.acceleration.y, Input.acceleration.z));
					break;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
					break;
				case "touch":
					Touch(argument);
					break;
				case "screen":
					Screen();
					break;
				case "prefs":
					foreach (KeyValuePair<string, object> pair in PlayerPrefs.Entries)
					{
						output.WriteLine(pair.Key + " = " + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
					}
					break;
				default:
					output.WriteLine("unknown command: " + words[0]);
					break;
			}
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EngineHost.Frame();
				Input.EndFrame();
			}
		}

		private void Press(string how, string name)
		{
			tk2dUIItem item = Buttons().FirstOrDefault(b => b.name == name);
			if (item == null)
			{
				output.WriteLine("no active button named " + name);
				return;
			}
			if (how == "click")
			{
				item.RaiseClick();
			}
			else if (how == "down")
			{
				item.RaiseDown();
			}
			else
			{
				item.RaiseUp();
			}
		}

		// Delivers the trigger and collision messages between two named objects, as the physics engine would.
		private void Touch(string argument)
		{
			string[] names = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			GameObject first = names.Length == 2 ? Find(names[0]) : null;
			GameObject second = names.Length == 2 ? Find(names[1]) : null;
			Collider2D a = first != null ? first.GetComponentInChildren<Collider2D>() : null;
			Collider2D b = second != null ? second.GetComponentInChildren<Collider2D>() : null;
			if (a == null || b == null)
			{
				output.WriteLine("touch needs two active objects with colliders");
				return;
			}
			if (a.isTrigger || b.isTrigger)
			{
				Deliver(b, "OnTriggerEnter2D", a);
				Deliver(a, "OnTriggerEnter2D", b);
			}
			else
			{
				Deliver(b, "OnCollisionEnter2D", new Collision2D(a, b));
				Deliver(a, "OnCollisionEnter2D", new Collision2D(b, a));
			}
		}

		private static void Deliver(Collider2D receiver, string message, object argument)
		{
			receiver.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D body = receiver.attachedRigidbody;
			if (body != null && body.gameObject != receiver.gameObject)
			{
				body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void Screen()
		{
			GUIScreen screen = GUIManager.ActiveScreen;
			GUIPopup popup = GUIManager.ActivePopup;
			output.WriteLine("screen: " + (screen != null ? screen.Type.ToString() : "none") + ", popup: " + (popup != null && popup.gameObject.activeInHierarchy ? popup.TypePopup.ToString() : "none"));
			foreach (Transform root in Roots())
			{
				foreach (tk2dUIItem item in root.GetComponentsInChildren<tk2dUIItem>())
				{
					output.WriteLine("  button " + item.name);
				}
				foreach (tk2dTextMesh label in root.GetComponentsInChildren<tk2dTextMesh>())
				{
					if (!string.IsNullOrEmpty(label.text))
					{
						output.WriteLine("  label " + label.name + ": " + label.text.Replace("\n", " "));
					}
				}
			}
		}

		// Where buttons are looked for: the active popup first, then the active screen.
		private static IEnumerable<Transform> Roots()
		{
			return new Component[] { GUIManager.ActivePopup, GUIManager.ActiveScreen }.Where(control => control != null && control.gameObject.activeInHierarchy).Select(control => control.transform);
		}

		private static IEnumerable<tk2dUIItem> Buttons()
		{
			return Roots().SelectMany(root => root.GetComponentsInChildren<tk2dUIItem>());
		}

		private static GameObject Find(string name)
		{
			return EngineHost.SceneObjects.SelectMany(g => g.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
		}
	}
}
