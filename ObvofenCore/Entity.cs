/*
 * Holds where a scene object sits and turns that into a world matrix. The rotation and scale part
 * is rebuilt only when RotationY or Scale has changed since the last read, and Position is then
 * written into the translation. Subclasses override Update and Draw, and free resources through
 * the protected Dispose overload.
 */
using System;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Managers;
using Obvofen.Core.Helpers;
using Microsoft.Xna.Framework;

namespace Obvofen.Core {
	public abstract class Entity: IDisposable {

		public readonly PlayScene Owner;
		public readonly Guid UID;
		public Vector3 Position;

		public Vector3 Scale {
			get {
				return _Scale;
			}
			set {
				// Y is always forced to 1, so setting (2, 3, 2) stores (2, 1, 2); only X and Z
				// scale.
				_Scale = new Vector3(value.X, 1, value.Z);
			}
		}
	
		public float RotationY;
		private Vector3 _Scale = Vector3.One;

		internal Matrix _World = Matrix.Identity;
		/// <summary>
		/// These start at the constructor's default values, so the first World read keeps the
		/// identity matrix without a rebuild.
		/// </summary>
		private Vector3 lastScale = Vector3.One;
		private float lastRotationY = 0f;
		private Vector3 lastPosition = Vector3.Zero;
		private float lastRotationYradians;

		public bool IsEnabled;
		public bool IsVisible;
		public int DrawOrder;

		public Matrix World {
			get {
				// Rotation and scale are rebuilt only when RotationY or Scale changed.
				if (this.lastRotationY != this.RotationY || this.lastScale != Scale) {
					this.lastRotationY = RotationY;
					this.lastRotationYradians = MathHelper.ToRadians(this.RotationY);
					this.lastScale = Scale;
					_World = Matrix.CreateRotationY(lastRotationYradians) * Matrix.CreateScale(Scale);
				}
				// A rebuild leaves zero translation, so this step must come after it to put
				// Position back.
				if (_World.Translation.FastEquals(ref this.Position) == false) {
					_World.Translation = this.Position;
				}
				return _World;
			}
		}

		public Entity(PlayScene owner) {
			this.Owner = owner;
			this.Position = Vector3.Zero;
			this.Scale = Vector3.One;
			this.RotationY = 0;
			this.IsEnabled = true;
			this.IsVisible = true;
		

			this.UID = Guid.NewGuid();
		}

		public virtual void Update(GameTime gameTime) { }
		public virtual void Draw (GameTime gameTime){ }

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
		}
	}
}
