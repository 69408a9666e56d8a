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
        private readonly GameHost host;

        public FlowTests(GameHost host)
        {
            this.host = host;
            host.Restart();
        }

        private static PlayScene Play(GameHost host)
        {
            return (PlayScene)host.Scene;
        }

        /// <summary>
        /// Flies the ship straight at a point of the map with the left stick, heading unchanged,
        /// until it gets there or the play stops.
        /// </summary>
        private static void FlyTo(GameHost host, float x, float z)
        {
            host.Invoke(() =>
            {
                var ship = Play(host).PlayerShip;
                for (int i = 0; i < 600 && Play(host).State == PlayScene.PlaySceneState.Playing && Vector2.Distance(new Vector2(ship.Position.X, ship.Position.Z), new Vector2(x, z)) > 0.3f; i++)
                {
                    var dx = x - ship.Position.X;
                    var dz = z - ship.Position.Z;
                    host.Pad.SetSticks(new Vector2(MathHelper.Clamp(dx * 3, -1, 1), dz < -0.1f ? 1 : dz > 0.1f ? -1 : 0), Vector2.Zero, 0, 0);
                    host.Game.RunOneFrame();
                }
                host.Pad.Release();
            });
        }

        private static void StartLevelOne(GameHost host)
        {
            host.StartToMainMenu();
            host.Press(Buttons.A);
            host.WaitForScene("RosterMenu");
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is PlayScene && Play(host).State == PlayScene.PlaySceneState.Playing);
        }

        [Fact]
        public void StartReachesPressStartThenTheMainMenu()
        {
            // The intro and the logo are skipped with A, "Press Start" waits for Start.
            host.StartToMainMenu();
            Assert.True(Engine.IsTrial);
            Assert.Null(Engine.XboxGamer);
        }

        [Fact]
        public void MainMenuOpensTheLevelSelectWhichStartsLevelOne()
        {
            StartLevelOne(host);
            Assert.Equal("Level 1", Play(host).LevelProfile.Title);
        }

        [Fact]
        public void FlyingLevelOneToItsFinishCompletesItAndNextLevelStartsLevelTwo()
        {
            StartLevelOne(host);
            FlyTo(host, 2, -8);
            Assert.True(host.Invoke(() => Play(host).Level.Model.Map.Keys[0].PickedUp));
            FlyTo(host, 6, -9);
            Assert.InRange(Vector3.Distance(new Vector3(6, 0, -9), host.Invoke(() => Play(host).PlayerShip.Position)), 0, 0.5f);
            FlyTo(host, 6, -16);
            host.RunUntil(() => Play(host).State == PlayScene.PlaySceneState.Complete);

            host.Press(Buttons.DPadUp);
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is PlayScene && Play(host).LevelProfile.Title == "Level 2");
            Assert.True(Engine.PlayerProfile.Levels[0].IsComplete);
        }

        [Fact]
        public void OptionsChangeTheSoundVolume()
        {
            host.StartToMainMenu();
            Assert.Equal(0.2f, Engine.Settings.SoundVolume, 3);
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.A);
            host.Press(Buttons.A);
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.DPadRight);
            Assert.Equal(0.25f, Engine.Settings.SoundVolume, 3);
            Assert.Equal(0.25f, SoundEffect.MasterVolume, 3);
        }

        [Fact]
        public void BuyGameInTrialBuysNothingAndReturnsToTheMenu()
        {
            host.StartToMainMenu();
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is MarketplaceScene);
            host.WaitForScene("MainMenu");
            Assert.True(Engine.IsTrial);
        }

        [Fact]
        public void FinishingLevelFiveInTrialOpensTheEndOfTheDemo()
        {
            host.StartToMainMenu();
            host.Invoke(() =>
            {
                for (int i = 0; i < 4; i++)
                    Engine.PlayerProfile.Levels[i].IsComplete = true;
                RuleSet.CreateInstance(RuleSetType.SingleCampaign);
                Engine.Scenes.Add(new PlayScene(Engine.PlayerProfile.Levels[4]), true);
            });
            host.RunUntil(() => Play(host).State == PlayScene.PlaySceneState.Playing);
            host.Invoke(() => Play(host).PlayerShip.Position = Play(host).Level.Model.Map.FinishPoint.Center);
            host.RunUntil(() => Play(host).State == PlayScene.PlaySceneState.Complete);
            host.Press(Buttons.DPadUp);
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is EndDemoScene);
        }
    }
}
