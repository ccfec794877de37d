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
				case "type":
					TypeText(argument);
					break;
				case "background":
				case "foreground":
					EngineHost.ApplicationPause(words[0] == "background");
					break;
				case "move":
					Move(argument);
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
			// A tap reaches a button on the screen (within the GUI camera's view), of that name the one nearest its middle.
			Vector3 view = GUIManager.GUICamera.transform.position;
			Rect extents = GUIManager.GUICamera.ScreenExtents;
			tk2dUIItem item = Pick(Buttons().Where(b => Mathf.Abs(b.transform.position.x - view.x) <= extents.width / 2f && Mathf.Abs(b.transform.position.y - view.y) <= extents.height / 2f)
				.OrderBy(b => Vector2.Distance(b.transform.position, view)), name);
			if (item == null)
			{
				output.WriteLine("no active button named " + name + " in view");
				return;
			}
			if (!(how == "click" ? item.RaiseClick() : how == "down" ? item.RaiseDown() : item.RaiseUp()))
			{
				output.WriteLine(how + " " + name + " refused: GUI input is locked");
			}
		}

		// Text typed on the phone's keyboard into the focused text field: it replaces the field's text (nothing: empty).
		private void TypeText(string text)
		{
			UITextInput input = UnityEngine.Object.FindObjectsOfType<UITextInput>().FirstOrDefault(field => (bool)Scene.Get(field, "isFocused"));
			if (input == null)
			{
				output.WriteLine("no focused text input");
				return;
			}
			input.Text = text;
		}

		// Carries an object (with what hangs under it) to a point "X Y" or to another named object, as the physics would.
		private void Move(string argument)
		{
			string[] words = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			GameObject body = words.Length > 1 ? Find(words[0]) : null;
			GameObject target = words.Length == 2 ? Find(words[1]) : null;
			float x = 0f, y = 0f;
			if (body == null || (target == null && !(words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))))
			{
				output.WriteLine("move needs an active object and a point X Y or another active object");
				return;
			}
			body.transform.position = target != null ? target.transform.position : new Vector3(x, y, body.transform.position.z);
			output.WriteLine(body.name + " at " + body.transform.position);
		}

		// Delivers the trigger and collision messages between two named objects, as the physics engine would.
		private void Touch(string argument)
		{
			string[] names = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			GameObject first = names.Length == 2 ? Find(names[0]) : null;
			GameObject second = names.Length == 2 ? Find(names[1]) : null;
			Collider2D[] firstColliders = Colliders(first), secondColliders = Colliders(second);
			if (firstColliders.Length == 0 || secondColliders.Length == 0)
			{
				output.WriteLine("touch needs two active objects with colliders");
				return;
			}
			foreach (Collider2D a in firstColliders)
			{
				foreach (Collider2D b in secondColliders)
				{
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
			}
		}

		// An object's colliders: its own and its children's that move with its body (a blade on a saw, not a head on a body).
		private static Collider2D[] Colliders(GameObject owner)
		{
			Rigidbody2D body = owner != null ? owner.GetComponentInParent<Rigidbody2D>() : null;
			return owner == null ? new Collider2D[0] : owner.GetComponentsInChildren<Collider2D>().Where(c => c.attachedRigidbody == body).ToArray();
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

		// Where buttons are looked for: the active popup first, then the active screen, then the proposal corner.
		private static IEnumerable<Transform> Roots()
		{
			return new Component[] { GUIManager.ActivePopup, GUIManager.ActiveScreen, GUIManager.ProposalScreen }.Where(control => control != null && control.gameObject.activeInHierarchy).Select(control => control.transform);
		}

		private static IEnumerable<tk2dUIItem> Buttons()
		{
			return Roots().SelectMany(root => root.GetComponentsInChildren<tk2dUIItem>());
		}

		// The scene's active object so named, the player's own rider first (see Pick).
		private static GameObject Find(string name)
		{
			Character player = LevelManager.Instance != null && LevelManager.Instance.CurrentLevel != null ? LevelManager.Instance.CurrentLevel.LevelCharacter : null;
			return Pick(EngineHost.SceneObjects.SelectMany(g => g.GetComponentsInChildren<Transform>()).OrderBy(t => player == null || t.GetComponentInParent<Character>() != player), name)?.gameObject;
		}

		// NAME is the first of the candidates so named, NAME#N the Nth.
		private static T Pick<T>(IEnumerable<T> candidates, string name) where T : Component
		{
			int hash = name.LastIndexOf('#'), number;
			if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out number))
			{
				number = 1;
				hash = name.Length;
			}
			return candidates.Where(c => c.name == name.Substring(0, hash)).Skip(number - 1).FirstOrDefault();
		}
	}
}
