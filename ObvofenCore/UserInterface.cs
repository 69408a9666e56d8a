#region Using Statements

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Obvofen.Core
{
    ///<summary>
    /// A root UIElement with all graphical functionality, it includes
    /// GraphicsDevice, SpriteBatch and ContentManager.
    ///</summary>
    public class UserInterface : UIElement
    {
        #region Properties

        /// <summary>
        /// Gets or sets the value indicating whether the
        /// root is scaled to fit the screen bounds.
        /// </summary>
        public bool IsScaled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the white square texture.
        /// </summary>
        internal Texture2D WhiteSquare
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the GraphicsDevice of this UserInterface.
        /// </summary>
        public GraphicsDevice device
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="SpriteBatch"/>
        /// should render textures in nearest neighbour.
        /// </summary>
        public bool NearestNeighbour
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the SpriteBatch instance of this UserInterface.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ContentManager of this UserInterface.
        /// </summary>
        public ContentManager Content
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the UIElement that currently has the input focus.
        /// </summary>
        public UIElement FocusedElement
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collection of fonts used by all elements.
        /// </summary>
        public UIFontCollection Fonts
        {
            get;
            private set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of UserInterface.
        /// </summary>
        /// <param name="services">
        /// An IServiceProvider containing services of the current Game.
        /// </param>
        /// <param name="titleSafeArea">
        /// A boolean value indicating whether the bounds of the UI will be
        /// equal to the titlesafearea (true) or the size of the viewport (false).
        /// </param>
        public UserInterface(IServiceProvider services, bool titleSafeArea)
            : base(null)
        {
            //Initialize the variables using the service provider
            //of the game.
            device = ((GraphicsDeviceManager)services.
                GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            // One SpriteBatch serves every element under this root; elements draw between
            // BeginDraw's Begin and End.
            SpriteBatch = new SpriteBatch(device);
            // Asset names passed to Load resolve under the "Content" directory.
            Content = new ContentManager(services, "Content");
            NearestNeighbour = true;
            Fonts = new UIFontCollection(this);
            // Children multiply their opacity by this value, so it starts fully opaque.
            Opacity = 1;
            // With titleSafeArea the bounds shrink to the region a TV is guaranteed to show;
            // otherwise they cover the whole viewport.
            Bounds = (titleSafeArea) ? device.Viewport.TitleSafeArea :
                device.Viewport.Bounds;
            WhiteSquare = Content.Load<Texture2D>("Sprites/WhiteSquare");
        }
        /// <summary>
        /// Updates the complete UI.
        /// </summary>
        /// <param name="gameTime">
        /// A GameTime instance containing timing info.
        /// </param>
        public void BeginUpdate(GameTime gameTime)
        {
            // A fully transparent UI skips updating all of its children, not just drawing them.
            if (Opacity == 0)
                return;
            // OrderBy is a stable sort, so children with equal DrawOrder keep the order they were
            // added in.
            var orderedChildren = Children.OrderBy(t => t.DrawOrder);
            foreach (UIElement element in orderedChildren)
                element.Update(gameTime, this);
        }
        /// <summary>
        /// Draws the complete UI.
        /// </summary>
        /// <param name="gameTime">
        /// A GameTime instance containing timing info.
        /// </param>
        public void BeginDraw(GameTime gameTime)
        {
            if (Opacity == 0)
                return;

            //Calculate the scalar value of the screen resolution.
            float resolutionScaleX = (Engine.BackBuffer.Width > 1366f) ?
                Engine.BackBuffer.Width / 1366f : 1;
            float resolutionScaleY = (Engine.BackBuffer.Height > 768f) ?
                Engine.BackBuffer.Height / 768f : 1;

            //Calculate a matrix based on the screen resolution.
            Matrix resolutionMatrix = Matrix.CreateScale(resolutionScaleX, resolutionScaleY, 1);

            //Determine which sampler state should be used.
            SamplerState samplerState = NearestNeighbour ? SamplerState.PointClamp : SamplerState.AnisotropicClamp;

            //Start the SpriteBatch.
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, samplerState, DepthStencilState.Default, RasterizerState.CullNone, null, resolutionMatrix);

            //Draw all elements.
            var orderedChildren = Children.OrderBy(t => t.DrawOrder);
            foreach (UIElement element in orderedChildren)
                element.Draw(gameTime, this);
            //End the SpriteBath.
            SpriteBatch.End();
        }

        /// <summary>
        /// Sets the focus to a specific child.
        /// </summary>
        /// <param name="child">The UIElement that you want to
        /// give the input focus.</param>
        public void SetFocus(UIElement child)
        {
            // The old element is told which element takes focus before the switch, and the new one
            // is told which lost it; on the first call it receives null.
            UIElement oldelement;
            if (FocusedElement != null)
            {
                oldelement = FocusedElement;
                FocusedElement.LostFocus(child);
            }
            else
                oldelement = null;

            FocusedElement = child;

            // child must not be null; the call is made on the newly focused element.
            FocusedElement.GotFocus(oldelement);
        }
        #endregion
    }
}
