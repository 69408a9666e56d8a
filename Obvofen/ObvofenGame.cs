/*
 * Hosts the game loop: registers the graphics manager as a service, adds gamer-services and
 * virtual gamepad components, and forwards loading, unloading, update and draw to the static
 * Engine.
 */
using Obvofen.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Obvofen
{
    public class ObvofenGame : Game
    {
        public ObvofenGame()
        {
            var graphics = new GraphicsDeviceManager(this);
            // Registered in the container that LoadContent later passes to Engine.Initialize.
            Services.AddService(typeof(GraphicsDeviceManager), graphics);
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this));
            Components.Add(new Microsoft.Xna.Framework.Input.VirtualGamePad(this));
        }

        public ObvofenGame(bool debug)
            : this()
        {
            if (debug)
            {
                // Set only when the debug constructor receives true.
                Guide.SimulateTrialMode = true;
            }
        }

        protected override void LoadContent()
        {
            // Initialization precedes Engine.LoadContent so the engine has the services and game
            // first.
            Engine.Initialize(Services, this);
            Engine.LoadContent();
        }

        protected override void UnloadContent()
        {
            Engine.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            Engine.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            Engine.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
