// The level's objects: a character prefab per CharacterID for CharacterManager, one obstacle prefab per PrefabName at Obstacles/<PrefabName>.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HappyRacingStart
{
	public static partial class Scene
	{
		#region Characters
		// What CharacterManager.charactersPrefab (and charactersPayedVersionPrefab) hold: one character per CharacterID.
		public static List<Character> CharacterPrefabs()
		{
			List<Character> characters = new List<Character>();
			foreach (FieldInfo id in typeof(CharacterID).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				characters.Add(CharacterPrefab((string)id.GetValue(null), (CharacterRagdollType)Enum.Parse(typeof(CharacterRagdollType), id.Name)));
			}
			return characters;
		}

		public static void SetUpCharacterManager(CharacterManager manager)
		{
			List<Character> characters = CharacterPrefabs();
			Set(manager, "charactersPrefab", characters);
			Set(manager, "charactersPayedVersionPrefab", new List<Character>(characters));
			Set(manager, "firstUpgradeMaxSpeedKoeff", 1.1f);
			Set(manager, "secondUpgradeMaxSpeedKoeff", 1.2f);
			Set(manager, "firstUpgradeAccelerationKoeff", 1.1f);
			Set(manager, "secondUpgradeAccelerationKoeff", 1.2f);
		}

		private static Character CharacterPrefab(string id, CharacterRagdollType type)
		{
			GameObject root = EngineHost.CreatePrefab(id);
			Character character = root.AddComponent<Character>();
			Vehicle vehicle = Node(root.transform, "Vehicle", "Vehicle", Vector2.zero).AddComponent<Vehicle>();
			CharacterPart body = Part(vehicle.transform, "VehicleBody", new Vector2(0f, 0.7f), CharacterPartType.Body, 0, 100f, null, new Vector2(2f, 0.4f));
			CharacterPart left = Part(body.transform, "WheelLeft", new Vector2(-0.8f, -0.3f), CharacterPartType.Wheel, 1, 50f, body.Body, new Vector2(0.8f, 0.8f));
			CharacterPart right = Part(body.transform, "WheelRight", new Vector2(0.8f, -0.3f), CharacterPartType.Wheel, 2, 50f, body.Body, new Vector2(0.8f, 0.8f));
			Motor motor = Node(body.transform, "Motor", null, Vector2.zero).AddComponent<Motor>();
			Ragdoll ragdoll = RagdollObject(root.transform, type, body.Body);
			List<Rotator> wheels = new List<Rotator>();
			foreach (CharacterPart wheel in new[] { left, right })
			{
				wheels.Add(new Rotator { rotateBody = wheel.Body, MaxSpeed = 1500f, SpeedAcceleration = 3000f });
			}
			Set(vehicle, "partsList", new List<CharacterPart> { body, left, right });
			Set(vehicle, "groundColliders", new List<Collider2D> { left.Collider, right.Collider });
			Set(vehicle, "groundRotator", wheels);
			Set(vehicle, "airRotator", new Rotator { rotateBody = body.Body, MaxSpeed = 300f, SpeedAcceleration = 10f });
			Set(vehicle, "accelerationInput", new AccelerationInput());
			Set(vehicle, "ragdolls", new List<Ragdoll> { ragdoll });
			Set(vehicle, "ground", (LayerMask)LayerMask.GetMask("Static", "Dynamic"));
			Set(vehicle, "motor", motor);
			Set(vehicle, "maxSpeed", 600f);
			Set(vehicle, "speedAcceleration", 1200f);
			Set(character, "characterID", id);
			Set(character, "vehicle", vehicle);
			Set(character, "followRigid", body.Body);
			Set(character, "ragdollList", new List<Ragdoll> { ragdoll });
			SerializedDefaults(root);
			return character;
		}

		// A ragdoll (Body; Head, Butt and arms under it, forearms under the arms, legs under the butt, shins under the legs); with a vehicle body, the main one bound to it, else a loose one (CharacterObstacle).
		private static Ragdoll RagdollObject(Transform parent, CharacterRagdollType type, Rigidbody2D vehicleBody)
		{
			Ragdoll ragdoll = Node(parent, "Ragdoll", "Character", vehicleBody != null ? new Vector2(0f, 1.3f) : Vector2.zero).AddComponent<Ragdoll>();
			CharacterPart body = Part(ragdoll.transform, "Body", Vector2.zero, CharacterPartType.Body, 0, 100f, vehicleBody, new Vector2(0.5f, 0.8f));
			CharacterPart head = Part(body.transform, "Head", new Vector2(0f, 0.65f), CharacterPartType.Head, 1, 50f, body.Body, new Vector2(0.5f, 0.5f));
			CharacterPart butt = Part(body.transform, "Butt", new Vector2(0f, -0.5f), CharacterPartType.Butt, 2, 40f, body.Body, new Vector2(0.45f, 0.3f));
			List<CharacterPart> parts = new List<CharacterPart> { body, head, butt };
			// Each limb of a side joined to the part above it: arm to body, forearm to arm, leg to butt, shin to leg.
			foreach (string side in new[] { "Left", "Right" })
			{
				float x = side == "Left" ? -0.15f : 0.15f;
				CharacterPart arm = Part(body.transform, "Arm" + side, new Vector2(x, 0.1f), CharacterPartType.Arm, parts.Count, 30f, body.Body, new Vector2(0.15f, 0.4f));
				CharacterPart leg = Part(butt.transform, "Leg" + side, new Vector2(x, -0.3f), CharacterPartType.Leg, parts.Count + 1, 30f, butt.Body, new Vector2(0.18f, 0.45f));
				parts.AddRange(new[] { arm, Part(arm.transform, "Forearm" + side, new Vector2(0f, -0.35f), CharacterPartType.Forearm, parts.Count + 2, 20f, arm.Body, new Vector2(0.12f, 0.35f)),
					leg, Part(leg.transform, "Shin" + side, new Vector2(0f, -0.4f), CharacterPartType.Shin, parts.Count + 3, 20f, leg.Body, new Vector2(0.15f, 0.4f)) });
			}
			List<Joint2D> binding = vehicleBody != null ? new List<Joint2D> { body.GetComponent<HingeJoint2D>() } : new List<Joint2D>();
			List<Ragdoll.VehicleNecessaryBindingJoints> necessary = new List<Ragdoll.VehicleNecessaryBindingJoints>();
			if (vehicleBody != null)
			{
				necessary.Add(new Ragdoll.VehicleNecessaryBindingJoints { BindingJoints = new List<Joint2D>(binding) });
			}
			Set(ragdoll, "ragdollType", vehicleBody != null ? RagdollType.MainCharacter : RagdollType.None);
			Set(ragdoll, "mainRagdollType", type);
			Set(ragdoll, "characterHealth", 150f);
			Set(ragdoll, "partsList", parts);
			Set(ragdoll, "vehicleBindingJoints", binding);
			Set(ragdoll, "necessaryBindingJoints", necessary);
			Set(ragdoll, "ground", (LayerMask)LayerMask.GetMask("Static", "Dynamic"));
			Set(ragdoll, "jumpForce", 10f);
			return ragdoll;
		}

		// A body part: rigidbody, collider (box, or circle for wheels and heads), hinge to the given body, record object.
		private static CharacterPart Part(Transform parent, string name, Vector2 position, CharacterPartType type, int id, float health, Rigidbody2D connected, Vector2 size)
		{
			GameObject node = Node(parent, name, null, position);
			node.AddComponent<Rigidbody2D>();
			if (type == CharacterPartType.Wheel || type == CharacterPartType.Head)
			{
				node.AddComponent<CircleCollider2D>().radius = size.x * 0.5f;
			}
			else
			{
				node.AddComponent<BoxCollider2D>().size = size;
			}
			if (connected != null)
			{
				HingeJoint2D joint = node.AddComponent<HingeJoint2D>();
				joint.connectedBody = connected;
				JointHandler handler = node.AddComponent<JointHandler>();
				Set(handler, "joint", joint);
				Set(handler, "identifier", name);
			}
			CharacterPart part = node.AddComponent<CharacterPart>();
			Set(part, "partType", type);
			Set(part, "partId", id);
			Set(part, "partHealth", health);
			node.AddComponent<TransformRecordObject>();
			return part;
		}

		// A child object inside a prefab (or a prefab root when parent is null), on the named layer or its parent's.
		private static GameObject Node(Transform parent, string name, string layer, Vector2 position)
		{
			GameObject node = EngineHost.CreatePrefab(name);
			if (parent != null)
			{
				node.transform.SetParent(parent, false);
				node.layer = parent.gameObject.layer;
			}
			if (layer != null)
			{
				node.layer = LayerMask.NameToLayer(layer);
			}
			node.transform.localPosition = position;
			return node;
		}
		#endregion

		#region Obstacles
		public static void RegisterObstacles()
		{
			Obstacle<StartPlatform>("Static");
			Obstacle<FinishPlatform>("Trigger", o => Trigger<BoxCollider2D>(o).size = new Vector2(2f, 10f));
			Obstacle<CheckPoint>("Trigger", o => Trigger<BoxCollider2D>(o).size = new Vector2(2f, 10f));
			Obstacle<MultiplayerPitGirls>("Obstacle");
			Obstacle<BezierPlatform>("Static", o => Set(o, "platformCollider", o.gameObject.AddComponent<PolygonCollider2D>()));
			Obstacle<Stone>("Dynamic", o => Body<CircleCollider2D>(o).radius = 0.5f);
			Obstacle<SpikedStone>("Dynamic", o =>
			{
				Body<CircleCollider2D>(o).radius = 0.5f;
				Trigger<CircleCollider2D>(o).radius = 0.6f;
			});
			Obstacle<TriggerZone>("Trigger", o => Set(o, "zoneCollider", Trigger<BoxCollider2D>(o)));
			Obstacle<Stater>("Trigger", o => Set(o, "zoneCollider", Trigger<BoxCollider2D>(o)));
			Obstacle<Composer>("Obstacle");
			Obstacle<Transformer>("Obstacle");
			Obstacle<Button>("Trigger", o => Trigger<BoxCollider2D>(o));
			Obstacle<SlomoZone>("Trigger", o => Set(o, "zoneCollider", Trigger<PolygonCollider2D>(o)));
			Obstacle<TutorialTrigger>("Trigger", o => Set(o, "triggerZone", Trigger<BoxCollider2D>(o)));
			Obstacle<PinballJumperLink>("Obstacle");
			Obstacle<CharacterObstacle>("Obstacle", o => Set(o, "ragdolls", Ragdolls()));
			Obstacle<ChickenObstacle>("Obstacle", o =>
			{
				Set(o, "chickenRigidBody", o.gameObject.AddComponent<Rigidbody2D>());
				Set(o, "chickenCollider", o.gameObject.AddComponent<BoxCollider2D>());
				Set(o, "triggerCollider", Trigger<CircleCollider2D>(o));
				Set(o, "groundMask", (LayerMask)GameLayers.ObstaclesCollideLayer);
				Set(o, "characterMask", (LayerMask)GameLayers.CharacterStuffLayer);
			});
			Obstacle<CircularSaw>("Obstacle", o =>
			{
				Trigger<CircleCollider2D>(o);
				Set(o, "sawObject", Node(o.transform, "sawObject", null, Vector2.zero).AddComponent<CircleCollider2D>().gameObject);
			});
			Obstacle<DovesObstacle>("Obstacle", o =>
			{
				Trigger<BoxCollider2D>(o);
				Set(o, "dovePrefab", Prefab<Dove>("Dove", d => { d.gameObject.AddComponent<Rigidbody2D>(); d.gameObject.AddComponent<CircleCollider2D>(); }));
			});
			Obstacle<ExplodeObjectBase>("Obstacle", o => Set(o, "trigger", Trigger<CircleCollider2D>(o)));
			Obstacle<FlyingMine>("Obstacle", o =>
			{
				Mine(o);
				Set(o, "description", new FlyingMineDescription { speedCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)) });
			});
			Obstacle<LandMine>("Obstacle", Mine);
			Obstacle<MultiplayerLandMine>("Obstacle", Mine);
			Obstacle<Gates>("Obstacle");
			Obstacle<Geizer>("Obstacle", o =>
			{
				Set(o, "soundsTriggerCollider", Trigger<CircleCollider2D>(o));
				Set(o, "baseCollider", Area(o));
			});
			Obstacle<MultiplayerGeizer>("Obstacle", o =>
			{
				Set(o, "soundTriggeredCollider", Trigger<CircleCollider2D>(o));
				Set(o, "baseCollider", Area(o));
			});
			Obstacle<GlassPlatform>("Obstacle", o =>
			{
				Set(o, "glassCollider", o.gameObject.AddComponent<BoxCollider2D>());
				Set(o, "glassPiecesPrefabs", new[] { Prefab<tk2dSprite>("GlassPiece") });
				Set(o, "glassDestroyedPiecesPrefabs", new[] { Prefab<tk2dSprite>("GlassDestroyedPiece") });
			});
			Obstacle<HangingPlatform>("Obstacle");
			Obstacle<Harpoon>("Obstacle", o =>
			{
				Set(o, "trigger", Trigger<CircleCollider2D>(o));
				Set(o, "arrowObject", Prefab<PierceObject>("Arrow", a => { Set(a, "body", a.gameObject.AddComponent<Rigidbody2D>()); a.gameObject.AddComponent<BoxCollider2D>(); }));
			});
			Obstacle<Jumper>("Obstacle");
			Obstacle<Letters>("Obstacle", o =>
			{
				List<Letter> letters = new List<Letter>();
				foreach (LetterType type in Enum.GetValues(typeof(LetterType)))
				{
					letters.Add(Prefab<Letter>("Letter" + type, l => Set(l, "type", type)));
				}
				Set(o, "lettersPrefabs", letters);
			});
			Obstacle<SpikedPlatform>("Obstacle", o =>
			{
				Set(o, "spikesCollider", Trigger<BoxCollider2D>(o));
				Set(o, "spikePrefab", Prefab<Spike>("Spike"));
			});
			Obstacle<Swing>("Obstacle");
			Obstacle<WreckingBall>("Obstacle");
		}

		// An obstacle prefab registered at Obstacles/<PrefabName>: base references a scene leaves empty stay empty, child colliders
		// report their collisions to the obstacle (CollisionMonitor).
		private static void Obstacle<T>(string layer, Action<T> setup = null) where T : ObstacleBase
		{
			T obstacle = Prefab<T>(typeof(T).Name, o =>
			{
				o.gameObject.layer = LayerMask.NameToLayer(layer);
				if (setup != null)
				{
					setup(o);
				}
				Set(o, "baseTransform", o.transform);
			});
			foreach (string field in new[] { "baseRigidBody", "baseCollider" })
			{
				Component placeholder = (Component)Get(obstacle, field);
				if (placeholder != null && placeholder.name == field && placeholder.transform.parent == obstacle.transform)
				{
					placeholder.transform.SetParent(null, false);
					Set(obstacle, field, null);
				}
			}
			foreach (Collider2D collider in obstacle.GetComponentsInChildren<Collider2D>(true))
			{
				if (collider.gameObject != obstacle.gameObject && !collider.isTrigger && collider.GetComponent<CollisionMonitor>() == null)
				{
					Set(collider.gameObject.AddComponent<CollisionMonitor>(), "parent", obstacle);
				}
			}
			SerializedDefaults(obstacle.gameObject);
			obstacle.name = obstacle.PrefabName;
			Resources.Register(ResourceManager.FOLDER_OBSTACLES + "/" + obstacle.PrefabName, obstacle.gameObject);
		}

		private static C Trigger<C>(Component owner) where C : Collider2D
		{
			C collider = owner.gameObject.AddComponent<C>();
			collider.isTrigger = true;
			return collider;
		}

		private static C Body<C>(Component owner) where C : Collider2D
		{
			owner.gameObject.AddComponent<Rigidbody2D>();
			return owner.gameObject.AddComponent<C>();
		}

		// The geysers' force area: a trigger box above the base, on a child so its messages stay apart from the sound trigger.
		private static BoxCollider2D Area(Component owner)
		{
			BoxCollider2D area = Node(owner.transform, "ForceArea", null, new Vector2(0f, 3f)).AddComponent<BoxCollider2D>();
			area.size = new Vector2(2f, 6f);
			area.isTrigger = true;
			return area;
		}

		private static void Mine(ObstacleBase mine)
		{
			Set(mine, "triggerZoneCollider", Trigger<CircleCollider2D>(mine));
			Set(mine, "mineRigidBody", mine.gameObject.AddComponent<Rigidbody2D>());
			Set(mine, "explosionMask", (LayerMask)GameLayers.ObstaclesCollideLayer);
		}

		private static List<CharacterObstacle.CharacterRagdoll> Ragdolls()
		{
			List<CharacterObstacle.CharacterRagdoll> ragdolls = new List<CharacterObstacle.CharacterRagdoll>();
			foreach (FieldInfo id in typeof(CharacterID).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				CharacterRagdollType type = (CharacterRagdollType)Enum.Parse(typeof(CharacterRagdollType), id.Name);
				Ragdoll ragdoll = RagdollObject(null, type, null);
				SerializedDefaults(ragdoll.gameObject);
				ragdolls.Add(new CharacterObstacle.CharacterRagdoll { type = type, ragdollPrefb = ragdoll });
			}
			return ragdolls;
		}
		#endregion
	}
}
