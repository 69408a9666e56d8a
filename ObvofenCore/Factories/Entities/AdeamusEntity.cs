using System;
using TalreNo;
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Factories.Weapons;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// A boss ringed by eight turning segments. Once its boss screen has flashed it switches every
    /// four seconds between raising its shield, which no shot gets through, and firing with the
    /// shield down. Each eighth of its health lost destroys a segment; below a third it is
    /// Exploding: the shield stays down and its weapon sprays shots from the intact segments. It
    /// leaves the Waver Charger behind when it dies.
    /// </summary>
    public class AdeamusEntity : ShipEntity
    {
        const string STR_MODEL_PATH = "Models/Bosses/Adeamus";
        const int SEGMENTS = 8;
        const float MAX_HEALTH = 1600f;

        public AdeamusState AD_State = AdeamusState.Shield;
        public bool[] isDestroyed = new bool[SEGMENTS];

        PickupEntity reward;

        TimeSpan stateAcc = TimeSpan.Zero;
        TimeSpan stateInterval = TimeSpan.FromSeconds(4);

        public AdeamusEntity(PlayScene owner, ObvofenMapEnemy enemy)
            : base(owner, STR_MODEL_PATH, 0.07f, 0.5f)
        {
            Position = enemy.Position;
            Bounds.Radius = 2.5f;
            Health = MAX_HEALTH;

            Weapons.Add(new AdeamusWeapon(Weapons, true));

            // The reward starts hidden and unpickable and is released in Die.
            if (!Engine.PlayerProfile.HasWaverCharger)
            {
                ObvofenMapPickup pickup = new ObvofenMapPickup(enemy.Position, ObvofenMapPickupType.WaverCharger);
                pickup.Bounds = new BoundingSphere(pickup.Bounds.Center, pickup.Bounds.Radius * 1.5f);
                pickup.CanPickup = false;
                owner.Entities.Add(reward = new PickupEntity(owner, pickup));
                owner.Level.Model.Map.AddPickup(pickup);
            }
        }

        public override void Update(GameTime gameTime)
        {
            Bounds.Center = Position;
            base.Update(gameTime);
            if (IsFrozen) return;

            if (!Owner.bossScreen.HasFlashed)
                return;

            // The segments turn about the centre, faster once the boss is breaking apart.
            float spin = AD_State == AdeamusState.Exploding ? 0.03f : 0.01f;
            for (int i = 0; i < SEGMENTS; i++)
                Model.Meshes[i].RotationY += spin;

            if (AD_State == AdeamusState.Exploding)
                return;

            stateAcc += gameTime.ElapsedGameTime;
            if (stateAcc > stateInterval)
            {
                stateAcc = TimeSpan.Zero;
                AD_State = AD_State == AdeamusState.Shield ? AdeamusState.Fire : AdeamusState.Shield;
            }
        }

        internal override void TakeDamage(float Damage, DamageSource source)
        {
            if (AD_State == AdeamusState.Shield)
                return;

            base.TakeDamage(Damage, source);

            // Segment i goes once the health falls below (8 - i) ninths of the full amount.
            for (int i = 0; i < SEGMENTS; i++)
            {
                if (!isDestroyed[i] && Health < MAX_HEALTH * (SEGMENTS - i) / (SEGMENTS + 1))
                {
                    isDestroyed[i] = true;
                    Vector3 segment = Position + Vector3.Transform(Vector3.Forward * 2, Matrix.CreateRotationY(MathHelper.PiOver4 * i + Model.Meshes[i].RotationY));
                    Owner.Explode(ref segment, 1.5f);
                }
            }

            if (Health < MAX_HEALTH / 3)
                AD_State = AdeamusState.Exploding;
        }

        public override void Die()
        {
            base.Die();
            Owner.Explode(3, ref Position, 5f);
            Owner.Explode(3, ref Position, 10f);
            Owner.Explode(3, ref Position, 15f);

            if (reward != null)
            {
                reward.Model.Meshes[0].Opacity = 1f;
                reward.Pickup.CanPickup = true;
            }

            Owner.Messages.Show("Boss Defeated: Adeamus", TimeSpan.FromSeconds(3));
            Owner.Level.Model.Map["Door.UnkeyedExit"].DoorState = ObvofenMapDoorState.Open;
        }
    }
}
