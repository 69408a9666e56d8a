using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Obvofen.Core;
using Obvofen.Core.Factories.Elements;
using Obvofen.Core.Factories.Scenes;
using Xunit;

namespace Obvofen.Tests
{
    /// <summary>
    /// The full game, which begins only once a test's own call makes the Guide stand-in answer
    /// purchased: sign-in, the storage stand-in's folder, saving and loading the profile.
    /// </summary>
    [Collection("Game")]
    public class FullGameTests : IDisposable
    {
        private readonly GameHost host;
        private readonly string storage = Path.Combine(Path.GetTempPath(), "obvofen-storage-" + Guid.NewGuid().ToString("N"));

        public FullGameTests(GameHost host)
        {
            this.host = host;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", storage);
            Guide.Purchased = true;
            host.Restart();
        }

        public void Dispose()
        {
            Guide.Purchased = false;
            host.Invoke(() => SignedInGamer.SignOut(PlayerIndex.One));
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", null);
            if (Directory.Exists(storage))
                Directory.Delete(storage, true);
            else if (File.Exists(storage))
                File.Delete(storage);
        }

        private string ProfileFile
        {
            get { return Path.Combine(storage, "Obvofen", "player.diz"); }
        }

        /// <summary>
        /// Presses Start; with nobody signed in the game asks the Guide for a sign-in, and the
        /// gamer signs in through the stand-in's event. The profile then loads from storage.
        /// </summary>
        private void SignInToMainMenu()
        {
            host.WaitForScene("eldelin_intro");
            host.Press(Buttons.A);
            host.WaitForScene("LogoScene");
            host.Press(Buttons.A);
            host.WaitForScene("SelectController");
            host.Press(Buttons.Start);
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
            {
                Assert.IsType<SelectControllerScene>(host.Scene);
                host.Invoke(() => SignedInGamer.SignIn(PlayerIndex.One));
            }
            host.WaitForScene("MainMenu");
            Assert.NotNull(Engine.XboxGamer);
        }

        [Fact]
        public void FinishedLevelIsSavedAndANewStartLoadsItBack()
        {
            SignInToMainMenu();
            Assert.True(File.Exists(ProfileFile));

            host.Invoke(() => Engine.PlayerProfile.Levels[0].HasStar = true);
            host.FinishLevel(0);
            host.RunUntil(() => host.Scene is PlayScene && host.Play.LevelProfile.Title == "Level 2");
            Assert.Contains("Level 1,NewLevels/Level01,1,1,", File.ReadAllText(ProfileFile));

            host.Restart();
            Assert.False(Engine.PlayerProfile.Levels[0].IsComplete);
            SignInToMainMenu();
            Assert.True(Engine.PlayerProfile.Levels[0].IsComplete);
            Assert.Equal(1, Engine.PlayerProfile.Stars);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FailedSaveShowsTheErrorScene(bool profileIsAFolder)
        {
            SignInToMainMenu();
            if (profileIsAFolder)
            {
                // No stream opens the profile: its file is now a folder.
                File.Delete(ProfileFile);
                Directory.CreateDirectory(ProfileFile);
            }
            else
            {
                // The device goes away: its folder is now a plain file.
                Directory.Delete(storage, true);
                File.WriteAllText(storage, "");
            }

            // Options, Audio, "< Back" saves the settings.
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.A);
            host.Press(Buttons.A);
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.DPadDown);
            host.Press(Buttons.A);
            host.WaitForScene("SelectController");
            Assert.False(Engine.PlayerProfile.IsSaved);
        }

        [Fact]
        public void SigningOutReturnsToTheControllerScene()
        {
            SignInToMainMenu();
            host.Invoke(() => SignedInGamer.SignOut(PlayerIndex.One));
            host.WaitForScene("SelectController");

            // Signed in again before Start, the gamer moves straight on.
            host.Invoke(() => SignedInGamer.SignIn(PlayerIndex.One));
            host.Press(Buttons.Start);
            host.WaitForScene("MainMenu");
            host.Invoke(() => SignedInGamer.SignOut(PlayerIndex.One));
            host.WaitForScene("SelectController");
            // A sign-in that no controller scene asked for leaves the game's gamer as it was.
            var gamer = host.Invoke(() => SignedInGamer.SignIn(PlayerIndex.One));
            Assert.NotSame(gamer, Engine.XboxGamer);
        }

        [Fact]
        public void NewGameRunsTheMontageIntoPlay()
        {
            SignInToMainMenu();
            host.Press(Buttons.A);
            host.RunUntil(() => host.Scene is MontageScene);
            host.RunUntil(() => host.Scene is PlayScene && host.Play.State == PlayScene.PlaySceneState.Playing, 3000);
            Assert.Equal("Level 1", host.Play.LevelProfile.Title);
        }

        [Fact]
        public void FinishingTheLastLevelShowsTheEnding()
        {
            SignInToMainMenu();
            host.Invoke(() =>
            {
                for (int i = 0; i < 29; i++)
                    Engine.PlayerProfile.Levels[i].IsComplete = true;
            });
            host.FinishLevel(29);
            host.RunUntil(() => host.Scene is EndGameScene && !Engine.Music.WaitingForPlay);

            // Played on past 205 s, the narration, faded before the credits, stays hidden.
            host.Invoke(() =>
            {
                var ending = (EndGameScene)host.Scene;
                var narration = ending.UI.Children.OfType<TypeWriterElement>().Single();
                var second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));
                for (int i = 0; i < 208; i++)
                    ending.Update(second);
                Assert.Same(ending, host.Scene);
                Assert.Equal(0f, narration.Opacity);
            });
        }
    }
}
