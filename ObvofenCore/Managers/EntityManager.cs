/*
 * Holds a scene's entities in a list capped at 150, exposes it as an IList, and runs their
 * per-frame update and draw. Update runs only while the owning scene is Playing. Both Update and
 * Draw stop as soon as the scene starts unloading. ListShips gathers every ShipEntity except the
 * player's, either into a caller's list or into the shared ProjectilePool.collisionShips list.
 */
using System.Collections.Generic;
using Obvofen.Core.Factories.Scenes;
using Microsoft.Xna.Framework;
using Obvofen.Core.Pooling;
using System;
using Obvofen.Core.Factories.Entities;

namespace Obvofen.Core.Managers
{
    public class EntityManager : IList<Entity>, IDisposable
    {
        /// <summary>
        /// Add refuses the 151st entity; the list is also preallocated to this size.
        /// </summary>
        private const int ENTITY_CAPACITY = 150;
        private List<Entity> _Items;
        private PlayScene _Owner;
        
        public EntityManager(PlayScene owner)
        {
            _Owner = owner;
            _Items = new List<Entity>(ENTITY_CAPACITY);
        }

        public int IndexOf(Entity item)
        {
            return _Items.IndexOf(item);
        }

        public void Insert(int index, Entity item)
        {
            _Items.Insert(index, item);
        }

        public Entity this[int index]
        {
            get { return _Items[index]; }
            // Assigning by index always throws InvalidOperationException.
            set { throw new InvalidOperationException("Can't replace entities like that"); }
        }

        public void Add(Entity item)
        {
            // With 150 entities already held, Add throws OverflowException and leaves the list
            // unchanged.
            if (_Items.Count == ENTITY_CAPACITY)
                throw new OverflowException("You can only load " + ENTITY_CAPACITY + " entities.");

            _Items.Add(item);
        }

        public void Clear()
        {
            _Items.Clear();
        }

        public bool Contains(Entity item)
        {
            return _Items.Contains(item);
        }

        public void CopyTo(Entity[] array, int arrayIndex)
        {
            _Items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _Items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Entity item)
        {
            return _Items.Remove(item);
        }

        public void RemoveAt(int index)
        {
             _Items.RemoveAt(index);
        }

        #region IEnumerable

        public IEnumerator<Entity> GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returns at once if ents already holds anything, so the caller must empty it to get a
        /// fresh list. Ships are matched against the player by UID, not by reference.
        /// </summary>
        public void ListShips(ref List<ShipEntity> ents, PlayScene scene)
        {
            if (ents.Count > 0)
                return;

            ents.Clear();

            for (int i = 0; i < _Items.Count; i++)
            {
                ShipEntity ent = _Items[i] as ShipEntity;
                if (ent != null)
                {
                    if (ent.UID != scene.PlayerShip.UID)
                        ents.Add(ent);
                }
            }
        }

        /// <summary>
        /// Refills the shared collisionShips list when it is empty or when its first ship belongs
        /// to another scene. Otherwise the list is left alone, so ships added since the last fill
        /// appear only after something else empties it.
        /// </summary>
        public void ListShips()
        {
            //No entities, exit.
            if (_Items.Count == 0)
                return;

            //The static list is cleared. Time to get it filled again.
            if (ProjectilePool.collisionShips.Count == 0)
            {
                ProjectilePool.collisionShips.Clear();

                for (int i = 0; i < _Items.Count; i++)
                {
                    ShipEntity ent = _Items[i] as ShipEntity;
                    if (ent != null)
                    {
                        if (ent.UID != _Owner.PlayerShip.UID)
                            ProjectilePool.collisionShips.Add(ent);
                    }
                }

                return;
            }

            //List was not cleared, but it may be for a different scene.
            if (ProjectilePool.collisionShips[0].Owner != _Owner)
            {
                ProjectilePool.collisionShips.Clear();

                for (int i = 0; i < _Items.Count; i++)
                {
                    ShipEntity ent = _Items[i] as ShipEntity;
                    if (ent != null)
                    {
                        if (ent.UID != _Owner.PlayerShip.UID)
                            ProjectilePool.collisionShips.Add(ent);
                    }
                }
            }

        }

        internal void Update(GameTime gameTime)
        {
            // Entities are not updated at all unless the owner is in the Playing state.
            if (_Owner.State != PlayScene.PlaySceneState.Playing)
                return;

            for (int i = 0; i < _Items.Count; i++)
            {
                //A scene can be unloaded if entity files change (for real-time editing)
                if (_Owner.SceneUnloading)
                    return;

                // Disabled entities are skipped but stay in the list. Count is re-read on each
                // pass, so entities added during an update are updated in the same frame.
                if (_Items[i].IsEnabled)
                    _Items[i].Update(gameTime);
            }
        }

        internal void Draw(GameTime gameTime)
        {
            for (int i = 0; i < _Items.Count; i++)
            {
                //A scene can be unloaded if entity files change (for real-time editing)
                if (_Owner.SceneUnloading)
                    return;

                // Visibility is checked separately from IsEnabled, so a disabled entity can still
                // be drawn.
                if (_Items[i].IsVisible)
                    _Items[i].Draw(gameTime);
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes every entity but leaves them all in the list.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            for (int i = 0; i < _Items.Count; i++)
                _Items[i].Dispose();
        }
        #endregion
    }
}
