/*
 * Holds a ship's weapons as a list with one selected index. NextWeapon and PreviousWeapon move the
 * index round the list and wrap at each end. They pass over disabled weapons by calling themselves
 * again, and the check that at least one weapon is enabled guarantees the recursion stops. Update
 * only advances the selected weapon.
 */
using Obvofen.Core.Factories.Entities;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obvofen.Core.Managers
{
    public sealed class WeaponManager : List<Weapon>
    {
        public ShipEntity Master { get; set; }
        public int SelectedIndex { get; set; }
        /// <summary>
        /// The upper bound is not checked. An index of -1, as set by the SelectedWeapon setter for
        /// a weapon not in the list, means no selection.
        /// </summary>
        public bool HasSelection { get { return Count != 0 && SelectedIndex >= 0; } }
        public int EnabledCount { get { return this.Count(t => t.IsEnabled); } }
        public Weapon SelectedWeapon
        {
            get
            {
                if (HasSelection)
                {
                    return this[SelectedIndex];
                }
                return null;
            }
            // IndexOf returns -1 for a weapon not in the list, which clears the selection.
            set { SelectedIndex = IndexOf(value); }
        }
        public WeaponManager(ShipEntity master, params Weapon[] weapons)
        {
            Master = master;
            AddRange(weapons);
        }
        public void NextWeapon()
        {
            if (SelectedWeapon != null)
            {
                // The weapon being left is told it lost selection before the index moves. On
                // recursion this also happens to each disabled weapon that is passed over.
                SelectedWeapon.ChangedFrom();
            }
            // The first mesh of the ship's model goes back to white on every call, including when
            // there is nothing to select.
            Master.Model.Meshes[0].Diffuse = Color.White;
            if (Count == 0 || EnabledCount == 0)
            {
                return;
            }
            if (SelectedIndex + 1 >= Count)
            {
                SelectedIndex = 0;
            }
            else
            {
                SelectedIndex += 1;
            }
            if (!SelectedWeapon.IsEnabled)
            {
                // For example, with 3 weapons, index 2 and weapon 0 disabled, the index wraps to
                // 0, and the recursive call moves it to 1.
                NextWeapon();
            }
        }
        public void PreviousWeapon()
        {
            if (Count == 0 || EnabledCount == 0)
            {
                return;
            }
            if (SelectedIndex - 1 < 0)
            {
                SelectedIndex = Count - 1;
            }
            else
            {
                SelectedIndex -= 1;
            }
            if (!SelectedWeapon.IsEnabled)
            {
                PreviousWeapon();
            }
        }
        public void Update(GameTime gameTime)
        {
            if (HasSelection)
            {
                SelectedWeapon.Update(gameTime);
            }
        }

        /// <summary>
        /// With select false the current selection stays as it is.
        /// </summary>
        public void Add(Weapon weapon, bool select)
        {
            this.Add(weapon);
            if (select)
                SelectedWeapon = weapon;
        }
    }
}
