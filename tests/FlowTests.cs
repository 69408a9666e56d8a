/*
 * Drives the shared game through its menus and levels in trial mode, and each test starts from the
 * intro because the constructor restarts the flow. Input goes through GameHost's Press, FlyTo and
 * pad calls, which step frames on the game's own thread. Checks of scenes, the profile and
 * settings run through GameHost.Invoke so they happen on that thread too.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core;
using Obvofen.Core.Factories.Scenes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvofen.Tests
{
    /// <summary>
    /// The game as Program.Main builds it, its flow started afresh for each job and driven
    /// through the pad stand-in, in trial.
    /// </summary>
    [Collection("Game")]
    public class FlowTests
    {
        /// <summary>
        /// Shared by every test of the "Game" collection: xUnit makes a new FlowTests for each test
        /// but hands each one the same host.
        /// </summary>
        private readonly GameHost host;

        public FlowTests(GameHost host)
        {
            this.host = host;
            // Without this, a test would begin wherever the previous test left the scenes, profile
            // and settings.
            host.Restart();
        }

        /// <summary>
        /// A on the main menu's first entry opens the roster menu, and A on that menu's first entry
        /// starts level one; the wait ends only once the play scene's state reads Playing.
        /// </summary>
        private static void StartLevelOne(GameHost host)
        {
            host.StartToMainMenu();
            host.Press(Buttons.A);
            host.WaitForScene("RosterMenu");
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is PlayScene && host.Play.State == PlayScene.PlaySceneState.Playing);
        }

        [Fact]
        public void StartReachesPressStartThenTheMainMenu()
        {
            // The intro and the logo are skipped with A, "Press Start" waits for Start.
            host.StartToMainMenu();
            // Nothing in this class sets Guide.Purchased, so the game stays in trial and Start
            // reaches the menu with no gamer signed in.
            Assert.True(Engine.IsTrial);
            Assert.Null(Engine.XboxGamer);
        }

        [Fact]
        public void MainMenuOpensTheLevelSelectWhichStartsLevelOne()
        {
            StartLevelOne(host);
            Assert.Equal("Level 1", host.Play.LevelProfile.Title);
        }

        [Fact]
        public void FlyingLevelOneToItsFinishCompletesItAndNextLevelStartsLevelTwo()
        {
            StartLevelOne(host);
            // The first stop picks up the map's first key. FlyTo stops within 0.3 in the ground
            // plane, so the 0.5 check at the second stop leaves room.
            host.FlyTo(2, -8);
            Assert.True(host.Invoke(() => host.Play.Level.Model.Map.Keys[0].PickedUp));
            host.FlyTo(6, -9);
            Assert.InRange(Vector3.Distance(new Vector3(6, 0, -9), host.Invoke(() => host.Play.PlayerShip.Position)), 0, 0.5f);
            host.FlyTo(6, -16);
            host.RunUntil(() => host.Play.State == PlayScene.PlaySceneState.Complete);

            // Up then A picks "Next Level >" on the stage complete panel, the same choice
            // FinishLevel makes.
            host.Press(Buttons.DPadUp);
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is PlayScene && host.Play.LevelProfile.Title == "Level 2");
            Assert.True(Engine.PlayerProfile.Levels[0].IsComplete);
        }

        [Fact]
        public void OptionsChangeTheSoundVolume()
        {
            host.StartToMainMenu();
            // Restart's fresh LoadContent sets the volume to 0.2; the last argument compares to
            // three decimal places.
            Assert.Equal(0.2f, Engine.Settings.SoundVolume, 3);
            // Down, A, A, Down leads into Options, then Audio, then the volume row.
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.A);
            host.Press(Buttons.A);
            host.Press(Buttons.DPadDown);
            // A held direction steps as the menu's 500 ms timer runs out, which a tap may also
            // meet before its click, so the test holds right until the first step.
            host.Invoke(() => host.Pad.SetButton(Buttons.DPadRight, true));
            // One step raises 0.2 to 0.25, so waiting just past 0.21 and then releasing stops
            // before a second step.
            host.RunUntil(() => Engine.Settings.SoundVolume > 0.21f);
            host.Invoke(() => host.Pad.SetButton(Buttons.DPadRight, false));
            Assert.Equal(0.25f, Engine.Settings.SoundVolume, 3);
            // The setting is also pushed to SoundEffect.MasterVolume.
            Assert.Equal(0.25f, SoundEffect.MasterVolume, 3);
        }

        [Fact]
        public void ATrackThatIsNotLoadedPlaysNothingAndLeavesTheScenesRunning()
        {
            host.StartToMainMenu();
            host.Invoke(() =>
            {
                // The scene only carries a track list here, and the using disposes it once the
                // music manager has read it.
                using (var scene = new ControlSetupScene())
                {
                    scene.MusicTracks.Add("Not_A_Track");
                    Engine.Music.LoadScene(scene);
                }
                // This assert runs on the game thread, and Invoke rethrows its failure in the
                // test.
                Assert.False(Engine.Music.WaitingForPlay);
            });
        }

        [Fact]
        public void BuyGameInTrialBuysNothingAndReturnsToTheMenu()
        {
            host.StartToMainMenu();
            // Two downs reach the third main menu entry, which opens the marketplace.
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is MarketplaceScene);
            // In trial the marketplace goes back to the main menu by itself, and the game stays in
            // trial.
            host.WaitForScene("MainMenu");
            Assert.True(Engine.IsTrial);
        }

        [Fact]
        public void FinishingLevelFiveInTrialOpensTheEndOfTheDemo()
        {
            host.StartToMainMenu();
            host.Invoke(() =>
            {
                // Marks levels 1 to 4 complete, so level 5 (index 4) is the one that gets
                // finished.
                for (int i = 0; i < 4; i++)
                    Engine.PlayerProfile.Levels[i].IsComplete = true;
            });
            host.FinishLevel(4);
            // In trial, "Next Level >" after level 5 leads to the end-of-demo scene.
            host.RunUntil(() => host.Scene is EndDemoScene);
        }
    }
}
