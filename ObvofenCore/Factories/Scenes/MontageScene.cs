using System;
using Obvofen.Core.Factories.Elements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Factories.Scenes
{
    /// <summary>
    /// The opening of a new full game: the story's first lines are typed out over a dark screen to
    /// the shorter cut of the Doors theme and fade away, then the first level starts. A skips it.
    /// </summary>
    public sealed class MontageScene : Scene
    {
        private const string STR_NARRATION = "The aliens have swarmed Obvofen, and one ship is left to fight its way through.";

        private TypeWriterElement typer;

        public MontageScene()
            : base("Montage")
        {
            MusicTracks.Add("Obvofen_Doors_Shorter");
            MusicTrackIndex = 0;
        }

        public override void LoadContent()
        {
            UI.Children.Add(typer = new TypeWriterElement(UI, UI.Fonts.WascoSans, UIFontSize.Bold16, STR_NARRATION, "") { CenterPoint = new Vector2(683, 384) });

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Once fully typed, the story fades out over about 200 frames.
            bool typed = typer.ShownCharCount == STR_NARRATION.Length;
            if (typed && typer.Opacity > 0)
                typer.Opacity -= 0.005f;

            if (Engine.Input.IsClicked(Buttons.A) || (typed && typer.Opacity <= 0))
            {
                Engine.Music.Stop();
                RuleSet.CreateInstance(RuleSetType.SingleCampaign);
                Engine.Scenes.Add(new PlayScene(Engine.PlayerProfile.Levels[0]), true);
                Engine.Scenes.Remove(this);
            }
        }
    }
}
