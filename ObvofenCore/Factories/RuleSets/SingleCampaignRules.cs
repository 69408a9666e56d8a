/*
 * Rules for campaign play. On every update the level completes once the player's position lies
 * inside the map's finish area, and the player's death ends the level through PlayScene.EndLevel.
 */
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework;
using System;

namespace Obvofen.Core.Factories.RuleSets
{
    public class SingleCampaignRules : RuleSet
    {
        public SingleCampaignRules()
            : base(RuleSetType.SingleCampaign)
        {
        }
        BoundingSphere bs = new BoundingSphere(Vector3.Zero, 0.1f);
        public override void Update(GameTime gameTime)
        {
            // This runs on every update while the player stays inside. CompleteLevel only acts on
            // its first call, so the sound and the result labels are produced once.
            if (IsInFinishArea)
            {
                CompleteLevel();
            }
        }
        public bool IsInFinishArea
        {
            get
            {
                // Only ContainmentType.Contains counts as being in the finish area.
                if (Owner.Level.Model.Map.FinishPoint.Contains(Owner.PlayerShip.Position) == Microsoft.Xna.Framework.ContainmentType.Contains)
                    return true;
                return false;
            }
        }

        public override void NotifyDeath(Entity entity, bool isPlayer)
        {
            if (isPlayer)
            {
                Owner.EndLevel(false, false);
            }
        }
    }
}
