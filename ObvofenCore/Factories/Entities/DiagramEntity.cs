using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core.Factories.Scenes;

namespace Obvofen.Core.Factories.Entities {
	public class DiagramEntity: Entity {

		public DiagramModel Model { get; set; }

		/// <summary>
		/// Initiates a new instance of DiagramEntity that uses the DiagramModel.
		/// </summary>
		/// <param name="owner">The entity will be drawn to this scene.</param>
		/// <param name="model">The diagram model, from content manager.</param>
		public DiagramEntity(PlayScene owner, DiagramModel model): base(owner) {
			this.Model = model;
		}

		public override void Draw(GameTime gameTime) {
			// Copied into a local because a property result cannot be passed by ref.
			Matrix worldMatrix = this.World;
			Model.Draw(ref worldMatrix, ref this.Owner.Camera);
			base.Draw(gameTime);
		}

		protected override void Dispose(bool disposing) {
			// Model is cleared after disposal so a second Dispose call does nothing.
			if (disposing && Model != null) {
				Model.Dispose();
				Model = null;
			}
		}

	}
}
