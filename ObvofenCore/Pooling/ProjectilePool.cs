/*
 * Keeps a fixed number of projectile slots, moves and collides the active ones each frame, and
 * draws them as flat textured quads. Create builds the projectile groups, each pairing texture,
 * damage, speed and side with a per-frame logic delegate, and the constructor allocates the slots
 * and the shared quad buffers. Shoot claims the lowest-index free slot. Update adds elapsed time
 * to each active slot, runs its group's delegate on the array element by reference, then copies
 * the position into its world matrix. Draw renders active, visible slots group by group. Collision
 * tests share the static Colliders, collisionShips and Sphere.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Obvofen.Core.Factories.Entities;
using Obvofen.Core.Factories.Scenes;
using TalreNo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteEffect = Obvofen.Core.Factories.Entities.SpriteEffect;
#endregion

namespace Obvofen.Core.Pooling
{
	public class ProjectilePool : IDisposable
	{
		/// <summary>
		/// Group index for the Draw and Update loops, held as a field so both methods overwrite the
		/// same value instead of using a local.
		/// </summary>
		private int gIndex;
		/// <summary>
		/// Slot index shared the same way by the Shoot, Draw and Update loops; the collision tests
		/// use their own local counters.
		/// </summary>
		private int i;
		private const string STR_SPRITE_SHADER_PATH = "Shaders/Shader_Sprite";
		/// <summary>
		/// Group definitions in the order Create added them. Slots refer to a group by its GroupID,
		/// not by its position here, and Draw and Update both walk this order.
		/// </summary>
		public readonly Group[] Groups;
		/// <summary>
		/// Fixed at maxItems entries and never resized, so once every slot is active, further shots
		/// are dropped.
		/// </summary>
		public readonly Slot[] Slots;
		/// <summary>
		/// Unit scale handed to Activate by the Shoot overloads that take no scale argument.
		/// </summary>
		private static Vector3 baseScale = Vector3.One;
		/// <summary>
		/// Static, so it is replaced every time a pool is constructed, and every slot's collision
		/// test then uses the level of the most recently built pool.
		/// </summary>
		public static BoundingLineCollection Colliders;
		/// <summary>
		/// Static list that player-fired collision tests walk for targets; the code here only reads
		/// and iterates it.
		/// </summary>
		public static List<ShipEntity> collisionShips = new List<ShipEntity>();
		public PlayScene Owner;
		/// <summary>
		/// One shader, vertex buffer and index buffer serve every projectile; only the texture and
		/// world matrix change between draws.
		/// </summary>
		private SpriteEffect Shader;
		private VertexBuffer Vertices;
		private IndexBuffer Indices;

		/// <summary>
		/// Stores the groups array as given, fills every slot with a default inactive struct, and
		/// builds the shared quad and sprite shader. Engine.Device and Engine.SharedContent must be
		/// ready before this runs.
		/// </summary>
		public ProjectilePool(PlayScene owner, int maxItems, params Group[] groups)
		{
			Owner = owner;
			Groups = groups;
			Slots = new Slot[maxItems];

			// Rebuilds the static level collider set from the owner's level, affecting every
			// pool's collision tests.
			Colliders = new BoundingLineCollection(owner.Level);

			// Slot is a struct, so this only resets each element to its defaults, with Activated
			// false.
			for (int i = 0; i < this.Slots.Length; i++)
			{
				this.Slots[i] = new Slot();
			}

			// A 1×1 quad lying in the XZ plane at y = 0 and centred on the origin, with texture
			// coordinates running from (0,0) to (1,1) across its corners. A slot's world matrix
			// alone therefore sets its size, facing and place.
			VertexPositionTexture[] vertices = new VertexPositionTexture[]
			{
				new VertexPositionTexture(new Vector3(-0.5f, 0, -0.5f), new Vector2(0, 0)),
				new VertexPositionTexture(new Vector3(0.5f, 0, -0.5f), new Vector2(1, 0)),
				new VertexPositionTexture(new Vector3(0.5f, 0, 0.5f), new Vector2(1, 1)),
				new VertexPositionTexture(new Vector3(-0.5f, 0, 0.5f), new Vector2(0, 1))
			};
			Vertices = new VertexBuffer(Engine.Device, typeof (VertexPositionTexture), 4, BufferUsage.WriteOnly);
			Vertices.SetData(vertices);
			Indices = new IndexBuffer(Engine.Device, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);
			// Two triangles, 0-1-2 and 2-3-0, cover the four corners; 16-bit indices are enough
			// for four vertices.
			Indices.SetData(new short[]
			{
				0, 1, 2,
				2, 3, 0
			});

			// The projection matrix is copied once here. Draw refreshes only the view, so a later
			// change to the camera's projection is not seen by this shader.
			this.Shader = new SpriteEffect(Engine.SharedContent.Load<Effect>(STR_SPRITE_SHADER_PATH));
			this.Shader.Projection = this.Owner.Camera.ProjectionMatrix;
			this.Shader.FarPlane = 10f;
		}

		/// <summary>
		/// Builds every projectile group and returns a pool holding them. Most groups share one
		/// delegate: test collision with the standard overload, and on a hit deactivate the slot
		/// and explode at its position. Either way, the position then advances by Trajectory ×
		/// Speed. Because that step runs once per Update call and ignores gameTime, Speed is in
		/// units per frame.
		/// </summary>
		public static ProjectilePool Create(PlayScene owner, int maxItems)
		{
			List<Group> groups = new List<Group>();

			#region Player Projectiles

			ContentManager content = owner.Content;
			// Arguments are texture, ProjectileType id, group name, damage, side and speed. For
			// example, this player laser does 5 damage and moves 0.19 × Trajectory per frame.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Laser"), ProjectileType.PlayerLaser,
				"PlayerLaser", 5, Originator.Player, 0.19f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						// The slot is already inactive here, so from the next frame Update and
						// Draw skip it, although the move step below still runs once more.
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Plasma"),
				ProjectileType.PlayerPlasmaCannon, "PlayerPlasmaCannon", 10, Originator.Player, 0.09f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			#endregion

			#region Enemy Projectiles

			// Enemy groups take the other branch of each collision test: they ignore the ship list
			// and damage only the player ship.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Plasma"),
				ProjectileType.EyeBotPlasmaCannon, "EyeBotPlasmaCannon", 10, Originator.Enemy, 0.09f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			// Same logic as the groups above; only texture, damage and speed differ.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Generic2"), ProjectileType.QuadBotWeapon,
				"QuadBotWeapon", 5, Originator.Enemy, 0.06f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Generic1"),
				ProjectileType.DuTankWeapon, "DuTankWeapon", 5, Originator.Enemy, 0.09f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Generic1"),
				ProjectileType.ClawFishWeapon, "ClawFishWeapon", 10, Originator.Enemy, 0.09f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Laser2"),
				ProjectileType.LaserTurretWeapon, "LaserTurretWeapon", 7, Originator.Enemy, 0.25f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/BugBotSprite"),
				ProjectileType.BugBotWeapon, "BugBotWeapon", 30, Originator.Enemy, 0.1f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			#endregion

			#region Effects

			// Player weapon groups continue here despite the region label; this one and the next
			// share speed 0.28.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/RapidLaser"),
				ProjectileType.PlayerRapidPulveriser, "PlayerRapidPulveriser", 8, Originator.Player, 0.28f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Gravik"),
				ProjectileType.PlayerGravikPulsar, "PlayerGravikPulsar", 30, Originator.Player, 0.28f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/PlasmaBurn"),
				ProjectileType.PlayerPlasmaBurner, "PlayerPlasmaBurner", 40, Originator.Player, 0.07f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			// FindGroup compares names exactly, so a lookup of this group must use the name as
			// written here.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Plasma"),
				ProjectileType.WallTurretCannon, "WallTutrretCannon", 10, Originator.Enemy, 0.09f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Generic1"),
				ProjectileType.GiantClawFishWeapon, "GiantClawFishWeapon", 10, Originator.Enemy, 0.09f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			// Uses the TestCollision overload with an out flag, which also widens the target
			// radius for this group.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/AdeamusBlast"),
				ProjectileType.AdeamusBlast, "AdeamusWeapon", 30, Originator.Enemy, 0.09f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					bool wasPlayer = false;
					if (slot.TestCollision(ref scene, group, out wasPlayer))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position);
						// wasPlayer is set only when the player ship itself was hit, not on walls
						// or doors.
						if (wasPlayer)
						{
							// Freezes the player's movement for 3 seconds and shows a 2-second red
							// message at half alpha. owner is the scene captured from Create, the
							// same object the pool passes in as scene.
							owner.MovementFrozen = TimeSpan.FromSeconds(3);
							owner.Messages.Show("Stunned!", TimeSpan.FromSeconds(2), Color.Red*0.5f);
						}
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			// Speed 0 and no move step, so the mine stays where it was shot. Shoot still needs a
			// trajectory with nonzero X or Z to place it.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Proxy"),
				ProjectileType.PlayerProxy, "PlayerProxy", 200, Originator.Player, 0.0f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Update has already added this frame to the lifetime. The mine cannot go off
					// for its first 3000 ms. After that it detonates on contact within radius 2,
					// or on its own once its lifetime passes 20000 ms.
					if (slot.LifetimeInMilliseconds > 3000)
					{
						// The radius 2 goes to TestCollisionProxy as the reach for enemy targets.
						if (slot.TestCollisionProxy(ref scene, group, 2) || slot.LifetimeInMilliseconds > 20000)
						{
							// Play destroy sound
							slot.Deactivate();
							scene.Explode(ref slot.Position);
							scene.Sounds.Play("Explosion", 0.5f);
						}
					}

					// Blinks: whenever more than 500 ms have built up, Hide flips and the count
					// restarts, and Draw skips hidden slots. The blip sounds only when the mine
					// reappears, so roughly once per second.
					slot.HideAcc += gameTime.ElapsedGameTime;
					if (slot.HideAcc > TimeSpan.FromMilliseconds(500.0))
					{
						slot.Hide = !slot.Hide;
						slot.HideAcc = TimeSpan.Zero;
						if (slot.Hide == false)
						{
							scene.Sounds.Play("Blip1", 0.3f);
						}
					}

					slot.RotationY += 0.1f;
				}));
			// Passes 5 as the splash radius. On any hit it explodes at size 3, and when the hit
			// was not on a static level collider it adds a size-5 explosion.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/NovaBetty"),
				ProjectileType.PlayerNovaBetty, "PlayerNovaBetty", 200, Originator.Player, 0.12f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					bool hitWall;
					if (slot.TestCollisionNovaBetty(ref scene, group, 5, out hitWall))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position, 3);
						// hitWall is true only for the static Colliders check. A hit on a closed
						// or opening door leaves it false, so both explosions play there.
						if (!hitWall)
						{
							scene.Explode(ref slot.Position, 5);
						}
					}

					// Move
					slot.Position += slot.Trajectory*group.Speed;
				}));
			// The enemy version uses the standard test with a single size-2 explosion and no
			// splash damage.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/NovaBetty"),
				ProjectileType.EnemyNovaBetty, "DeathTankNovaBetty", 200, Originator.Enemy, 0.1f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					if (slot.TestCollision(ref scene, group, false))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position, 2);
					}

					// Move
					slot.Position += slot.Trajectory * group.Speed;
				}));
			// Same pattern as the player NovaBetty, with a splash radius of 8 and explosions of
			// size 6 and 9.
			groups.Add(new Group(content.Load<Texture2D>("Sprites/Projectiles/Warhead"),
				ProjectileType.PlayerWarhead, "PlayerWarhead", 500, Originator.Player, 0.12f,
				(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime) =>
				{
					// Collision
					bool hitWall;
					if (slot.TestCollisionNovaBetty(ref scene, group, 8, out hitWall))
					{
						// Play destroy sound
						slot.Deactivate();
						scene.Explode(ref slot.Position, 6);
						if (!hitWall)
						{
							scene.Explode(ref slot.Position, 9);
						}
					}

					// Move
					slot.Position += slot.Trajectory * group.Speed;
				}));
			#endregion

			// The group order here sets the draw and update order.
			return new ProjectilePool(owner, maxItems, groups.ToArray());
		}

		/// <summary>
		/// Returns the first group whose name matches exactly. When none does, FirstOrDefault
		/// yields a default Group with null texture and delegate and zero values.
		/// </summary>
		private Group FindGroup(string groupName)
		{
			return Groups.Where(t => t.GroupName == groupName).FirstOrDefault();
		}

		/// <summary>
		/// Skips any trajectory whose X and Z are both zero, ignoring Y, so a zero or purely
		/// vertical vector fires nothing. Otherwise a linear scan claims the first inactive slot;
		/// if all are active, the shot is silently lost. The other three overloads behave the same
		/// and differ only in passing trajectory by value or taking an explicit scale.
		/// </summary>
		public void Shoot(short groupID, ref Vector3 origin, ref Vector3 trajectory, float rotationY)
		{
			if (trajectory.Z == 0 && trajectory.X == 0)
			{
				return;
			}
			for (i = 0; i < this.Slots.Length; i++)
			{
				if (!Slots[i].Activated)
				{
					Slots[i].Activate(groupID, ref trajectory, rotationY, ref origin, ref baseScale);
					return;
				}
			}
		}

		/// <summary>
		/// Taking trajectory by value lets callers pass an expression; the local copy is then
		/// handed to Activate by reference, which copies it into the slot.
		/// </summary>
		public void Shoot(short groupID, ref Vector3 origin, Vector3 trajectory, float rotationY)
		{
			if (trajectory.Z == 0 && trajectory.X == 0)
			{
				return;
			}
			for (i = 0; i < this.Slots.Length; i++)
			{
				if (!Slots[i].Activated)
				{
					Slots[i].Activate(groupID, ref trajectory, rotationY, ref origin, ref baseScale);
					return;
				}
			}
		}

		/// <summary>
		/// Uses the caller's scale instead of the unit baseScale.
		/// </summary>
		public void Shoot(short groupID, ref Vector3 origin, Vector3 trajectory, float rotationY, ref Vector3 scale)
		{
			if (trajectory.Z == 0 && trajectory.X == 0)
			{
				return;
			}
			for (i = 0; i < this.Slots.Length; i++)
			{
				if (!Slots[i].Activated)
				{
					Slots[i].Activate(groupID, ref trajectory, rotationY, ref origin, ref scale);
					return;
				}
			}
		}

		public void Shoot(short groupID, ref Vector3 origin, ref Vector3 trajectory, float rotationY, ref Vector3 scale)
		{
			if (trajectory.Z == 0 && trajectory.X == 0)
			{
				return;
			}
			for (i = 0; i < this.Slots.Length; i++)
			{
				if (!Slots[i].Activated)
				{
					Slots[i].Activate(groupID, ref trajectory, rotationY, ref origin, ref scale);
					return;
				}
			}
		}

		/// <summary>
		/// For each group, sets its texture once and then scans every slot for active, visible
		/// members of that group, so the cost is groups × slots per frame. Each match gets its own
		/// World and Apply before drawing 4 vertices as 2 triangles from index 0.
		/// </summary>
		public void Draw()
		{
			this.Shader.View = Owner.Camera.ViewMatrix;
			// Additive blending is set here and not restored, so whatever draws next inherits it
			// unless it sets its own state.
			Engine.Device.BlendState = BlendState.Additive;
			Engine.Device.SetVertexBuffer(Vertices);
			Engine.Device.Indices = Indices;

			// The player ship's current position is handed to the shader once per Draw, before any
			// projectile is drawn.
			this.Shader.ShipPosition = this.Owner.PlayerShip.Position;
			this.Shader.DiffuseColor = Color.White;
			for (gIndex = 0; gIndex < this.Groups.Length; gIndex++)
			{
				Group group = this.Groups[gIndex];
				this.Shader.Texture = group.Texture;
				for (i = 0; i < this.Slots.Length; i++)
				{
					if (Slots[i].GroupID == group.GroupID && Slots[i].Activated && !Slots[i].Hide)
					{
						this.Shader.World = Slots[i].World;
						this.Shader.Apply();
						Engine.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
					}
				}
			}
		}

		public void Update(GameTime gameTime)
		{
			// While paused, nothing moves, ages or collides, so mine timers and blink counts hold
			// still.
			if (this.Owner.State == PlayScene.PlaySceneState.Paused)
			{
				return;
			}
			// Runs on the owner's entity list before any projectile logic this frame.
			this.Owner.Entities.ListShips();
			for (this.gIndex = 0; this.gIndex < this.Groups.Length; this.gIndex++)
			{
				for (this.i = 0; this.i < this.Slots.Length; this.i++)
				{
					if (Slots[i].Activated && Slots[i].GroupID == Groups[gIndex].GroupID)
					{
						// Lifetime grows before the logic runs, so the delegate already sees this
						// frame included. For example, at about 16.7 ms a frame, a mine's 3000 ms
						// arming takes roughly 180 frames.
						Slots[i].LifetimeInMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;
						// Slot, group and scene are passed by reference, so the delegate changes
						// the array element itself rather than a copy.
						this.Groups[this.gIndex].UpdateLogic(
							ref this.Slots[this.i],
							ref this.Groups[this.gIndex],
							ref this.Owner,
							ref gameTime
							);
						// Only the translation is refreshed; the rotation and scale baked in by
						// Activate stay as they were.
						Slots[i].World.Translation = Slots[i].Position;
					}
				}
			}
		}

		/// <summary>
		/// Standard dispose pattern. There is no finalizer, so cleanup happens only when Dispose is
		/// called.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Nulling each buffer after disposal makes a second Dispose call do nothing.
			if (disposing)
			{
				if (Vertices != null)
				{
					Vertices.Dispose(); Vertices = null;
				}
				if (Indices != null)
				{
					Indices.Dispose(); Indices = null;
				}
			}
		}
		#region Group Actions

		/// <summary>
		/// All parameters are by reference. Update passes the pool's own array elements and Owner,
		/// so changes to slot state persist.
		/// </summary>
		public delegate void GroupAction(ref Slot slot, ref Group group, ref PlayScene scene, ref GameTime gameTime);

		#endregion

		#region Slot Struct

		/// <summary>
		/// A mutable struct held in the Slots array. Changes must go through the array element or a
		/// ref to it, since a copy would be edited and then lost.
		/// </summary>
		public struct Slot
		{
			/// <summary>
			/// Static and shared by every slot, so each collision test first overwrites its center
			/// and radius before use.
			/// </summary>
			internal static BoundingSphere Sphere = new BoundingSphere(Vector3.Zero, 0.2f);
			internal static Vector3 initialScale = Vector3.One;
			private const string STR_WORLD_MESH = "WorldMesh";
			private const string STR_EXPLOSION = "Explosion";
			private const string STR_EXPLOSION2 = "Explosion2";
			public short GroupID;
			/// <summary>
			/// The only liveness flag; Shoot, Draw and Update all check it.
			/// </summary>
			public bool Activated;
			public Vector3 Trajectory;
			public Vector3 Scale;
			public Vector3 Position;
			public float RotationY;
			public Matrix World;
			/// <summary>
			/// Milliseconds since Activate, advanced only by Update.
			/// </summary>
			public double LifetimeInMilliseconds;
			/// <summary>
			/// Hide and HideAcc drive the blinking mine; Activate resets them so a reused slot
			/// starts visible.
			/// </summary>
			public bool Hide;
			public TimeSpan HideAcc;

			/// <summary>
			/// Fills in the static unit initialScale as the scale.
			/// </summary>
			public void Activate(short groupID, ref Vector3 trajectory, float rotationY, ref Vector3 origin)
			{
				this.Activate(groupID, ref trajectory, rotationY, ref origin, ref initialScale);
			}

			/// <summary>
			/// Copies all inputs into the slot and resets lifetime and blink state. The world
			/// matrix is rotation about Y (degrees converted to radians), then scale, then
			/// translation to origin. Under XNA's row-vector convention, the quad is rotated,
			/// scaled and finally moved into place.
			/// </summary>
			public void Activate(short groupID, ref Vector3 trajectory, float rotationY, ref Vector3 origin, ref Vector3 scale)
			{
				this.GroupID = groupID;
				this.Activated = true;
				this.Trajectory = trajectory;
				this.Scale = scale;
				this.Position = origin;
				this.RotationY = rotationY;
				this.World = Matrix.CreateRotationY(MathHelper.ToRadians(this.RotationY))*
				             Matrix.CreateScale(this.Scale)*
				             Matrix.CreateTranslation(origin);
				LifetimeInMilliseconds = 0;
				this.Hide = false;
				this.HideAcc = TimeSpan.Zero;
			}

			/// <summary>
			/// Only clears the flag; the other fields keep their values until the next Activate.
			/// </summary>
			public void Deactivate()
			{
				this.Activated = false;
			}

			/// <summary>
			/// Checks in a fixed order and stops at the first hit: static level colliders at radius
			/// 0.2, then closed or opening door meshes, then targets. Door and target tests use
			/// radius 2 when multiShips is true and 0.5 otherwise. Player shots look through
			/// collisionShips; shots from any other side test only the player ship.
			/// </summary>
			public bool TestCollision(ref PlayScene scene, Group group, bool multiShips)
			{
				Sphere.Center = Position;
				Sphere.Radius = 0.2f;
				if (Colliders.Intersects(ref Sphere))
				{
					scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
					return true;
				}
				Sphere.Radius = multiShips ? 2f : 0.5f;
				// Player hits on doors play a sound; the enemy branch below returns silently on
				// the same test.
				if (group.Originator == Originator.Player)
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
						    scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(
								Sphere, 0.1f))
							{
								scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
								return true;
							}
						}
					}
				}
				else
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
							scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(
								Sphere, 0.1f))
							{
								return true;
							}
						}
					}
				}


				if (group.Originator == Originator.Player)
				{
					bool result = false;
					for (int i = 0; i < collisionShips.Count; i++)
					{
						if (collisionShips[i].IsEnabled)
						{
							// The current boss is skipped until the boss screen has flashed; with
							// no boss screen, every enabled ship is eligible.
							if (scene.bossScreen == null || collisionShips[i] != scene.bossScreen.Boss ||
							    scene.bossScreen.HasFlashed)
							{
								// A serpentine entity counts as hit when any of its path spheres
								// overlaps the projectile sphere, even partly.
								if (collisionShips[i] is SerpentineEntity)
								{
									foreach (var sphere in (collisionShips[i] as SerpentineEntity).PathPositions)
									{

										if (Sphere.Contains(sphere) != ContainmentType.Disjoint)
										{
											scene.Sounds.Play(STR_EXPLOSION, 0.5f);
											collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
											return true;
										}
									}
								}
								// Turrets are tried in order 0, 1, 2, each only while its health
								// is above zero, and the first overlapped one takes the damage by
								// name. If none match, the body test below still runs.
								if (collisionShips[i] is ArmouredQueenEntity)
								{
									var ship = collisionShips[i] as ArmouredQueenEntity;
									if (ship.turretHealths[0] > 0 && Sphere.Contains(ship.turretSpheres[0]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.000");
										return true;
									}
									if (ship.turretHealths[1] > 0 && Sphere.Contains(ship.turretSpheres[1]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.001");
										return true;
									}
									if (ship.turretHealths[2] > 0 && Sphere.Contains(ship.turretSpheres[2]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.002");
										return true;
									}
								}
								// The body needs its Bounds wholly inside the sphere (Contains).
								// This is stricter than the overlap tests above, so a small sphere
								// can touch a large ship and still miss it.
								if (Sphere.Contains(collisionShips[i].Bounds) == ContainmentType.Contains)
								{
									scene.Sounds.Play(STR_EXPLOSION, 0.5f);
									collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
									// With multiShips, every fully contained ship takes damage and
									// true is returned after the loop; otherwise the first hit
									// ends the test. Every caller in Create passes false.
									if (multiShips)
									{
										result = true;
									}
									else
									{
										return true;
									}
								}
							}
						}
					}
					if (result)
					{
						return true;
					}
				}

				else
				{
					// The player is hit when its position lies inside or on the sphere.
					if (Sphere.Contains(scene.PlayerShip.Position) != ContainmentType.Disjoint)
					{
						scene.Sounds.Play(STR_EXPLOSION, 0.5f);
						scene.PlayerShip.TakeDamage(group.Damage, DamageSource.Enemy);
						Engine.Input.Vibrate(true, true);
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Like TestCollision, but the sphere stays at radius 0.2 for doors and targets, a body
			/// hit needs only overlap, and a hit on a ship spreads damage to others nearby. hitWall
			/// is true only when the static Colliders matched.
			/// </summary>
			public bool TestCollisionNovaBetty(ref PlayScene scene, Group group, float radius, out bool hitWall)
			{
				Sphere.Center = Position;
				Sphere.Radius = 0.2f;
				if (Colliders.Intersects(ref Sphere))
				{
					scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
					hitWall = true;
					return true;
				}
				hitWall = false;
				if (group.Originator == Originator.Player)
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
							scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(Sphere, 0.1f))
							{
								scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
								return true;
							}
						}
					}
				}
				else
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
							scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(Sphere, 0.1f))
							{
								return true;
							}
						}
					}
				}


				if (group.Originator == Originator.Player)
				{
					for (int i = 0; i < collisionShips.Count; i++)
					{
						if (collisionShips[i].IsEnabled)
						{
							if (scene.bossScreen == null || collisionShips[i] != scene.bossScreen.Boss || scene.bossScreen.HasFlashed)
							{
								if (collisionShips[i] is SerpentineEntity)
								{
									foreach (var sphere in (collisionShips[i] as SerpentineEntity).PathPositions)
									{

										if (Sphere.Contains(sphere) != ContainmentType.Disjoint)
										{
											scene.Sounds.Play(STR_EXPLOSION, 0.5f);
											collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
											return true;
										}
									}
								}
								if (collisionShips[i] is ArmouredQueenEntity)
								{
									var ship = collisionShips[i] as ArmouredQueenEntity;
									if (ship.turretHealths[0] > 0 && Sphere.Contains(ship.turretSpheres[0]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.000");
										return true;
									}
									if (ship.turretHealths[1] > 0 && Sphere.Contains(ship.turretSpheres[1]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.001");
										return true;
									}
									if (ship.turretHealths[2] > 0 && Sphere.Contains(ship.turretSpheres[2]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.002");
										return true;
									}
								}
								if (Sphere.Contains(collisionShips[i].Bounds) != ContainmentType.Disjoint)
								{
									Sphere.Radius = radius;
									scene.Sounds.Play(STR_EXPLOSION, 0.5f);
									collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
									scene.Explode(3, ref collisionShips[i].Position, 3);
									// Splash: every other ship within radius of the struck ship,
									// with Health above zero, takes Damage × distance / radius.
									// For the player NovaBetty (damage 200, radius 5), a ship 2
									// units away gets 200 × 0.4 = 80.
									foreach (var ship in collisionShips.Where(t => Vector3.Distance(t.Position, collisionShips[i].Position) < radius && t != collisionShips[i] && t.Health > 0))
									{
										float damageMultiplier = Vector3.Distance(ship.Position, collisionShips[i].Position)/radius;
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage *damageMultiplier, DamageSource.Player);
										scene.Explode(3,ref ship.Position, 3);
									}
									return true;
								}
							}
						}
					}
				}
				else
				{
					if (Sphere.Contains(scene.PlayerShip.Position) != ContainmentType.Disjoint)
					{
						scene.Sounds.Play(STR_EXPLOSION, 0.5f);
						scene.PlayerShip.TakeDamage(group.Damage, DamageSource.Enemy);
						Engine.Input.Vibrate(true, true);
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Used by the mine. Level colliders and doors are tested at radius 0.2. For player
			/// groups, targets are tested at the given radius, set once the first eligible ship is
			/// reached, and a body hit also spreads splash damage as in TestCollisionNovaBetty.
			/// </summary>
			public bool TestCollisionProxy(ref PlayScene scene, Group group, float radius)
			{
				Sphere.Center = Position;
				Sphere.Radius = 0.2f;
				if (Colliders.Intersects(ref Sphere))
				{
					scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
					return true;
				}
				if (group.Originator == Originator.Player)
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
							scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(Sphere, 0.1f))
							{
								scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
								return true;
							}
						}
					}
				}
				else
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
							scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(Sphere, 0.1f))
							{
								return true;
							}
						}
					}
				}


				if (group.Originator == Originator.Player)
				{
					for (int i = 0; i < collisionShips.Count; i++)
					{
						if (collisionShips[i].IsEnabled)
						{
							if (scene.bossScreen == null || collisionShips[i] != scene.bossScreen.Boss ||
								scene.bossScreen.HasFlashed)
							{
								Sphere.Radius = radius;
								if (collisionShips[i] is SerpentineEntity)
								{
									foreach (var sphere in (collisionShips[i] as SerpentineEntity).PathPositions)
									{

										if (Sphere.Contains(sphere) != ContainmentType.Disjoint)
										{
											scene.Sounds.Play(STR_EXPLOSION, 0.5f);
											collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
											return true;
										}
									}
								}
								if (collisionShips[i] is ArmouredQueenEntity)
								{
									var ship = collisionShips[i] as ArmouredQueenEntity;
									if (ship.turretHealths[0] > 0 && Sphere.Contains(ship.turretSpheres[0]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.000");
										return true;
									}
									if (ship.turretHealths[1] > 0 && Sphere.Contains(ship.turretSpheres[1]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.001");
										return true;
									}
									if (ship.turretHealths[2] > 0 && Sphere.Contains(ship.turretSpheres[2]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.002");
										return true;
									}
								}
								if (Sphere.Contains(collisionShips[i].Bounds) != ContainmentType.Disjoint)
								{
									scene.Sounds.Play(STR_EXPLOSION, 0.5f);
									collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
									scene.Explode(3, ref collisionShips[i].Position, 3);
									foreach (var ship in collisionShips.Where(t => Vector3.Distance(t.Position, collisionShips[i].Position) < radius && t != collisionShips[i] && t.Health > 0))
									{
										float damageMultiplier = Vector3.Distance(ship.Position, collisionShips[i].Position) / radius;
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage * damageMultiplier, DamageSource.Player);
										scene.Explode(3, ref ship.Position, 3);
									}
									return true;
								}
							}
						}
					}
				}
				// Runs for every originator, player groups that found no enemy included. It uses
				// the radius the sphere last had: the given radius if any eligible ship was
				// examined, otherwise 0.2.
				if (Sphere.Contains(scene.PlayerShip.Position) != ContainmentType.Disjoint)
				{
					scene.Sounds.Play(STR_EXPLOSION, 0.5f);
					scene.PlayerShip.TakeDamage(group.Damage, DamageSource.Enemy);
					Engine.Input.Vibrate(true, true);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Single-target form of TestCollision used by the Adeamus group; it reports through
			/// wasPlayer whether the player ship was the one hit.
			/// </summary>
			public bool TestCollision(ref PlayScene scene, Group group, out bool wasPlayer)
			{
				Sphere.Center = Position;
				Sphere.Radius = 0.2f;
				// Cleared first, so every false return and every wall or door hit leave it false.
				wasPlayer = false;
				if (Colliders.Intersects(ref Sphere))
				{
					scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
					return true;
				}
				Sphere.Radius = 0.5f;
				// The Adeamus blast gets a larger target radius of 0.8 instead of 0.5.
				if (group.GroupID == ProjectileType.AdeamusBlast)
				{
					Sphere.Radius = 0.8f;
				}
				if (group.Originator == Originator.Player)
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
							scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(
								Sphere, 0.1f))
							{
								scene.Sounds.Play(STR_EXPLOSION2, 0.2f);
								return true;
							}
						}
					}
				}
				else
				{
					for (int j = 0; j < scene.Level.Model.Map.Meshes.Length; j++)
					{
						if (scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Closed ||
							scene.Level.Model.Map.Meshes[j].DoorState == ObvofenMapDoorState.Opening)
						{
							if (scene.Level.Model.Map[scene.Level.Model.Map.Meshes[j].Name].Colliders.TestCollision(
								Sphere, 0.1f))
							{
								return true;
							}
						}
					}
				}


				if (group.Originator == Originator.Player)
				{
					for (int i = 0; i < collisionShips.Count; i++)
					{
						if (collisionShips[i].IsEnabled)
						{
							if (scene.bossScreen == null || collisionShips[i] != scene.bossScreen.Boss ||
							    scene.bossScreen.HasFlashed)
							{
								if (collisionShips[i] is SerpentineEntity)
								{
									foreach (var sphere in (collisionShips[i] as SerpentineEntity).PathPositions)
									{

										if (Sphere.Contains(sphere) != ContainmentType.Disjoint)
										{
											scene.Sounds.Play(STR_EXPLOSION, 0.5f);
											collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
											return true;
										}
									}
								}
								if (collisionShips[i] is ArmouredQueenEntity)
								{
									var ship = collisionShips[i] as ArmouredQueenEntity;
									if (ship.turretHealths[0] > 0 && Sphere.Contains(ship.turretSpheres[0]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.000");
										return true;
									}
									if (ship.turretHealths[1] > 0 && Sphere.Contains(ship.turretSpheres[1]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.001");
										return true;
									}
									if (ship.turretHealths[2] > 0 && Sphere.Contains(ship.turretSpheres[2]) != ContainmentType.Disjoint)
									{
										scene.Sounds.Play(STR_EXPLOSION, 0.5f);
										ship.TakeDamage(group.Damage, "Turret.002");
										return true;
									}
								}
								// Same full-containment rule for the body as the other
								// TestCollision overload.
								if (Sphere.Contains(collisionShips[i].Bounds) == ContainmentType.Contains)
								{
									scene.Sounds.Play(STR_EXPLOSION, 0.5f);
									collisionShips[i].TakeDamage(group.Damage, DamageSource.Player);
									return true;
								}
							}
						}
					}
				}
				else
				{
					if (Sphere.Contains(scene.PlayerShip.Position) != ContainmentType.Disjoint)
					{
						scene.Sounds.Play(STR_EXPLOSION, 0.5f);
						scene.PlayerShip.TakeDamage(group.Damage, DamageSource.Enemy);
						Engine.Input.Vibrate(true, true);
						wasPlayer = true;
						return true;
					}
				}
				return false;
			}
		}

		#endregion

		#region Originator Enum [Flag]

		/// <summary>
		/// Flags enum in which PlayerAndEnemy is the two bits combined. The collision tests compare
		/// with == Player, so any other value, PlayerAndEnemy included, takes the enemy branch and
		/// targets only the player ship.
		/// </summary>
		[Flags]
		public enum Originator
		{
			Player = 1,
			Enemy = 2,
			PlayerAndEnemy = 3
		}

		#endregion

		#region Group Struct

		/// <summary>
		/// Read-only description of one projectile type. Collision tests receive it by value, while
		/// Update passes the array element by reference to UpdateLogic.
		/// </summary>
		public struct Group
		{
			public readonly Texture2D Texture;
			public readonly short GroupID;
			public readonly string GroupName;
			/// <summary>
			/// Applied as-is per direct hit, and scaled by distance for splash targets.
			/// </summary>
			public readonly int Damage;
			public readonly Originator Originator;
			/// <summary>
			/// Units per frame, multiplied into Trajectory by the movement step; 0 leaves a slot in
			/// place.
			/// </summary>
			public readonly float Speed;
			public readonly GroupAction UpdateLogic;

			public Group(Texture2D texture, short groupId, string groupName, int damage, Originator originator,
				float speed, GroupAction updateLogic)
			{
				this.Texture = texture;
				this.GroupID = groupId;
				this.GroupName = groupName;
				this.Damage = damage;
				this.Originator = originator;
				this.Speed = speed;
				this.UpdateLogic = updateLogic;
			}
		}

		#endregion
	}
}
