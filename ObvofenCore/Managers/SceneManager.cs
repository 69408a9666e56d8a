/*
 * Keeps the game's scenes in a list where names are unique, and tracks a current scene that alone
 * receives Update and Draw calls. Adding can also select a scene, and removing or clearing unloads
 * and disposes scenes. Callers switch scenes by adding the new one with selection first and
 * removing the old one afterwards, so CurrentScene has moved off the old scene before it is
 * disposed. Selecting does not require the scene to be in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Managers
{
    public sealed class SceneManager : IList<Scene>
    {
        /// <summary>
        /// Sets only the initial list capacity; more scenes can still be added.
        /// </summary>
        private const Int32 SCENE_CAPACITY = 20;

        private List<Scene> _Items;
        public Scene CurrentScene { get; private set; }
        
        public SceneManager()
        {
            this._Items = new List<Scene>(SCENE_CAPACITY);
        }

        public Int32 IndexOf(Scene item)
        {
            return this._Items.IndexOf(item);
        }

        public void Insert(Int32 index, Scene item)
        {
            // Uniqueness is by Name, not by reference, so a second instance carrying the same name
            // is rejected.
            if (Contains(item.Name)) throw new ArgumentException("Can't add a scene with a name that's already stored");
            this._Items.Insert(index, item);
        }

        public Scene this[Int32 index]
        {
            get
            {
                return this._Items[index];
            }

            set
            {
                throw new InvalidOperationException("Can't replace scene's like that");
            }
        }

        public Scene this[String sceneName]
        {
            get
            {
                // Returns null when no scene has that name.
                return this.FirstOrDefault(t => t.Name == sceneName);
            }
        }

        public void Add(Scene item)
        {
            if (this.Contains(item.Name)) throw new ArgumentException("Can't add a scene with a name that's already stored");
            this._Items.Add(item);
        }

        public void Add(Scene item, Boolean select)
        {
            if (this.Contains(item.Name)) throw new ArgumentException("Can't add a scene with a name that's already stored");
            this._Items.Add(item);

            if (select) this.SelectScene(item);
        }

        public void Clear()
        {
            for (Int32 i = 0; i < this._Items.Count; i++)
            {
                this._Items[i].UnloadContent();
                this._Items[i].Dispose();
            }

            // CurrentScene is left as it was.
            this._Items.Clear();
        }

        public Boolean Contains(String sceneName)
        {
            return this._Items.Count(t => t.Name == sceneName) > 0;
        }

        public Boolean Contains(Scene item)
        {
            return this.Contains(item.Name);
        }

        public void CopyTo(Scene[] array, Int32 arrayIndex)
        {
            this._Items.CopyTo(array, arrayIndex);
        }

        public Int32 Count
        {
            get { return this._Items.Count; }
        }

        public Boolean IsReadOnly
        {
            get { return ((IList<Scene>)this._Items).IsReadOnly; }
        }

        public Boolean Remove(Scene item)
        {
            // A scene not found by name is still unloaded and disposed before this returns false.
            if (!this.Contains(item.Name)) 
            {
                if (item != null)
                {
                    item.UnloadContent();
                    item.Dispose();
                }
                return false;
            }

            item.UnloadContent();
            item.Dispose();
            
            // CurrentScene is not changed here, so select a replacement before removing the
            // current scene.
            return this._Items.Remove(item);
        }

        public Boolean Remove(String sceneName)
        {
            if (!this.Contains(sceneName)) return false;

            this[sceneName].UnloadContent();
            this[sceneName].Dispose();

            return this._Items.Remove(this[sceneName]);
        }

        public void RemoveAt(Int32 index)
        {
            // Like Remove, this unloads and disposes the scene.
            this._Items[index].UnloadContent();
            this._Items[index].Dispose();
            // Checks no names, and an index outside the list throws before anything is unloaded.
            this._Items.RemoveAt(index);
        }

        public IEnumerator<Scene> GetEnumerator()
        {
            return this._Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._Items.GetEnumerator();
        }

        // Scene Manager specific

        public void SelectScene(Scene newScene)
        {
            // A null scene, such as the result of an unknown name passed to the string overload,
            // leaves the selection unchanged.
            if (newScene == null) return;
            Scene oldScene = this.CurrentScene;
            this.CurrentScene = newScene;

            // LostFocus runs after CurrentScene has already switched, then GotFocus runs on the
            // new scene. Selecting the current scene again calls both on it.
            if (oldScene != null) oldScene.LostFocus(oldScene);
            newScene.GotFocus(newScene);
        }

        public void SelectScene(String newSceneName)
        {
            this.SelectScene(this[newSceneName]);
        }

        public void Update(GameTime gameTime)
        {
            // Update the scene if it's loaded
            if (CurrentScene != null && !Engine.IsPaused && CurrentScene.IsContentLoaded)
            {
                CurrentScene.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime)
        {
            // Draw the current scene if it's loaded (Even when paused)
            if (CurrentScene != null && CurrentScene.IsContentLoaded)
            {
                CurrentScene.Draw(gameTime);
            }
        }
    }
}
