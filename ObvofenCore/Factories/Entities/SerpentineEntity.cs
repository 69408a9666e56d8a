/*
 * Moves an enemy made of several segments along a closed path built from a named mesh in the level
 * map. LoadPath turns the mesh's vertices into a dense list of points. Each Update then moves the
 * shared pathWeight forward, and IncrementWeight places every segment a little further along the
 * same loop. Draw renders the model once at each segment position. GetPosition finds a point on
 * the loop by interpolating between neighbouring path points, and it joins the last point back to
 * the first.
 */
using Obvofen.Core.Factories.Scenes;
using Obvofen.Core.Managers;
using TalreNo;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Obvofen.Core.Factories.Entities
{
    class SerpentineEntity : ShipEntity
    {
        private const string MODEL_ASSET = "Models/Circle_1x1";
        /// <summary>
        /// Points of the loop in travel order. LoadPath fills this array, and GetPosition
        /// interpolates between its entries.
        /// </summary>
        Vector3[] Path;
        string PathConstraint = "";
        const string SERPENTINE = "Serpentine";
        /// <summary>
        /// World position of each drawn segment. The constructor replaces this array with one of
        /// length segments, and IncrementWeight rewrites it on every step.
        /// </summary>
        public Vector3[] PathPositions = new Vector3[7];
        public SerpentineEntity(PlayScene owner, Microsoft.Xna.Framework.Vector3 position, string pathConstraint,int segments)
            : base(owner, MODEL_ASSET, 0.07f, 0.5f)
        {
            Position = position;
            PathConstraint = pathConstraint;
            // On contact the player takes 2 damage and a white spark appears at the player's
            // position.
            Bump = () => { owner.PlayerShip.TakeDamage(2, DamageSource.Enemy);owner.Spark(ref owner.PlayerShip.Position, Color.White); };
            Health *= 2f;
            // Position follows PathPositions[6] in IncrementWeight, so segments must be at least
            // 7.
            PathPositions = new Vector3[segments];
            // LoadPath ends with a call to IncrementWeight, so the segment positions and Position
            // are set before the first Update.
            LoadPath();
        }
        private void LoadPath()
        {
            var mesh = Owner.Level.Model.Map[PathConstraint];
            var positions = new List<Vector3>();
            // Vertices are taken in index-list order, with repeated indices removed.
            var indices = mesh.Indices.Distinct().ToArray();
            for (int i = 0; i < indices.Length; i++)
            {
                var index = indices[i];
                var pos = Owner.Level.Model.Map.Positions[index];
                if (i == 0)
                {
                    positions.Add(pos);
                    continue;
                }
                var lastpos = positions.Last();
                float dist = Vector3.Distance(pos, lastpos);
                if (dist > 0.2f)
                {
                    // dz is the step as a fraction of the gap, which gives a point about every 0.1
                    // units. For example, dist = 1 gives dz = 0.1, so about nine points are
                    // inserted between lastpos and pos.
                    var dz = 0.2f / (dist * 2);
                    for (float j = 0; j < 1; j += dz)
                    {
                        var p = Vector3.Lerp(lastpos, pos, j);
                        float d1 = Vector3.Distance(p, lastpos);
                        float d2 = Vector3.Distance(p, pos);
                        // This drops the j = 0 sample, which would repeat lastpos, and any sample
                        // very close to pos.
                        if (d1 < dz || d2 < dz)
                            continue;
                        positions.Add(p);
                    }
                }
                positions.Add(pos);
            }
            // Distinct removes exact duplicate points, for example where the mesh returns to an
            // earlier vertex.
            Path = positions.Distinct().ToArray();
            IncrementWeight( 0.5f);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsFrozen) return;
            // At 0.0025 * 0.5 per update the head needs 800 updates to go once round the loop.
            IncrementWeight(0.5f);
            RotationY += 0.1f;
        }
        private void IncrementWeight(float value)
        {
            // pathWeight is the head's position on the loop, from 0 up to just under 1, and it
            // wraps to 0.
            pathWeight += 0.0025f * value;
            if (pathWeight >= 1)
                pathWeight = 0;
            for (int i = 0; i < PathPositions.Length; i++)
            {
                // Each segment is 0.025 further along the loop than the one before, and the sum is
                // wrapped past 1. For example, pathWeight 0.99 and i = 2 gives t = 0.04.
                var t = pathWeight + i * 0.025f;
                if (t > 1) t -= 1;
                PathPositions[i] = GetPosition(t);
            }
            Position = PathPositions[6];
        }

        Matrix world = Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(Vector3.Zero);

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < PathPositions.Length; i++)
            {
                // Every segment shares the same RotationY spin and the same 0.5 scale.
                world = Matrix.CreateScale(0.5f) * Matrix.CreateRotationY(RotationY) * Matrix.CreateTranslation(PathPositions[i]);
                Model.Draw(ref world, ref Owner.Camera);
            }
        }

        private Vector3 GetPosition(float weight)
        {
            // bpos is the path point just before weight. For example, 10 points and weight 0.37
            // give bpos 3 and cpos 4. The fractions are 0.3 and 0.4, so ct = 0.7 and the result
            // lies 70% of the way from Path[3] to Path[4].
            int bpos =(int)Math.Floor((Path.Length) * weight);
            int cpos = bpos + 1 >= Path.Length ? 0 : bpos + 1;
            float fracB = (float)bpos / (float)Path.Length;
            float fracC = (float)cpos / (float)Path.Length;
            // At the last point cpos wraps to 0. Setting fracC to 1 keeps frac positive, so weight
            // 0.95 with 10 points blends Path[9] into Path[0] at ct 0.5.
            if (fracC == 0 && bpos > 0)
                fracC = 1;
            var frac = fracC - fracB;
            var ct = (weight - fracB) / frac;
            return Vector3.Lerp(Path[bpos], Path[cpos], ct);
        }

    }
}
