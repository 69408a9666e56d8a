/*
 * Base for a level's win and lose rules. CreateInstance builds the subclass for a RuleSetType, and
 * Initialize must give it the PlayScene before Update or either end method runs, since both read
 * Owner. CompleteLevel and AbortLevel write the time, the result and the kill count to the scene's
 * labels. Both are guarded by IsComplete, so whichever runs first fixes the outcome.
 */
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Obvofen.Core
{
    public abstract class RuleSet
    {

        public PlayScene Owner { get; private set; }

        public RuleSetType Type { get; private set; }

        public bool IsInitialized { get; private set; }

        public bool IsComplete { get; private set; }

        public int enemiesRemaining { get; private set; }
        public TimeSpan timeTaken { get; private set; }

        public RuleSet(RuleSetType type)
        {
            Type = type;
        }

        public void Initialize(PlayScene owner)
        {
            Owner = owner;
            IsInitialized = true;
        }
        public static RuleSet CreateInstance(RuleSetType type)
        {
            switch (type)
            {
                // Only SingleCampaign has a rule class. Every other type returns null.
                case RuleSetType.SingleCampaign: return new Obvofen.Core.Factories.RuleSets.SingleCampaignRules();
            }
            return null;
        }


        public abstract void Update(GameTime gameTime);

        /// <summary>
        /// By default a death has no effect on the rules.
        /// </summary>
        public virtual void NotifyDeath(Entity entity, bool isPlayer)
        {
        }

        private const string STR_END_LEVEL = "EndLevel";
        public bool failed;
        public void CompleteLevel()
        {
            if (!IsComplete)
            {
                Owner.Sounds.Play(STR_END_LEVEL);

                var time = Owner.SceneTime;
                // Whole minutes and seconds are shown, so an hour counts as 60 minutes.
                var minutes = ((int)time.TotalMinutes).ToString().PadLeft(2, '0');
                // Seconds is the 0 to 59 part, so 75 minutes and 5 seconds shows as "75:05".
                var seconds = time.Seconds.ToString().PadLeft(2, '0');
                Owner.LabelTimeTaken.Text = minutes + ":" + seconds;

                Owner.LabelStageResult.Text = "Stage Complete";

                var maxEnemies = Owner.Level.Model.Map.Enemies.Length;
                // This keeps the scene time at the moment the level ended.
                timeTaken = TimeSpan.FromTicks(Owner.SceneTime.Ticks);
                // Enemies left are the enabled entries in ProjectilePool.collisionShips, and kills
                // are the map's enemy count minus that. For example, 12 map enemies with 4 still
                // enabled shows "8 of 12".
                enemiesRemaining = Obvofen.Core.Pooling.ProjectilePool.collisionShips.Count(t => t.IsEnabled);
                Owner.LabelKills.Text = string.Format("{0} of {1}", maxEnemies - enemiesRemaining, maxEnemies);
                IsComplete = true;
            }
        }

        /// <summary>
        /// Does the same as CompleteLevel, but without the sound. It shows "Stage Failed", renames
        /// the first menu button to "Restart Level" and sets failed.
        /// </summary>
        internal void AbortLevel()
        {
            if (!IsComplete)
            {
                var time = Owner.SceneTime;
                var minutes = ((int)time.TotalMinutes).ToString().PadLeft(2, '0');
                var seconds = time.Seconds.ToString().PadLeft(2, '0');
                Owner.LabelTimeTaken.Text = minutes + ":" + seconds;

                Owner.LabelStageResult.Text = "Stage Failed";

                var maxEnemies = Owner.Level.Model.Map.Enemies.Length;
                timeTaken = TimeSpan.FromTicks(Owner.SceneTime.Ticks);
                enemiesRemaining = Obvofen.Core.Pooling.ProjectilePool.collisionShips.Count(t => t.IsEnabled);
                Owner.LabelKills.Text = string.Format("{0} of {1}", maxEnemies - enemiesRemaining, maxEnemies);
                Owner.MenuButtons[0].Text = "Restart Level";
                failed = true;
                IsComplete = true;
            }
        }
    }
}
