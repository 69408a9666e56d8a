using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data in a Obvofen game map file.
    /// </summary>
    public sealed class ObvofenMap
    {

        #region Constants

        internal const string STR_GMF_VER = "@@VERSION_1_0";

        #endregion

        #region Fields

        private string _name;
        /// <summary>
        /// Gets or sets the name of the map.
        /// </summary>
        [ContentSerializer]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        private string _author;
        /// <summary>
        /// Gets or sets the author of the map.
        /// </summary>
        [ContentSerializer]
        public string Author
        {
            get { return this._author; }
            set { this._author = value; }
        }

        private Vector3[] _positions;
        /// <summary>
        /// Gets or sets the full array of positions used by 
        /// the mesh units that compose the map.
        /// </summary>
        /// <remarks>
        /// When meshes in <see cref="Meshes"/> are parsed,
        /// indices of edges link up with this array
        /// of vertex positions.
        /// </remarks>
        [ContentSerializer]
        public Vector3[] Positions
        {
            get { return this._positions; }
            set { this._positions = value; }
        }

        private ObvofenMapMesh[] _meshes;
        /// <summary>
        /// Gets or sets the array that defines what ObvofenMapMesh 
        /// object make up the shape of the map.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapMesh[] Meshes
        {
            get { return this._meshes; }
            set { this._meshes = value; }
        }

        private ObvofenMapKey[] _keys;
        /// <summary>
        /// Gets or sets the array that defines what ObvofenMapKey 
        /// objects are within the map.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapKey[] Keys
        {
            get { return this._keys; }
            set { this._keys = value; }
        }

        private ObvofenMapEnemy[] _enemies;
        /// <summary>
        /// Gets or sets the array that defines what ObvofenMapEnemy 
        /// objects are within the map.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapEnemy[] Enemies
        {
            get { return this._enemies; }
            set { this._enemies = value; }
        }

        private ObvofenMapSpawn[] _spawnPoints;
        /// <summary>
        /// Gets or sets the array that defines what ObvofenMapSpawn 
        /// objects are within the map.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapSpawn[] SpawnPoints
        {
            get { return this._spawnPoints; }
            set { this._spawnPoints = value; }
        }

        private ObvofenMapPickup[] _pickups;
        /// <summary>
        /// Gets or sets the array that defines what ObvofenMapPickup
        /// objects are within the map.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapPickup[] Pickups
        {
            get { return this._pickups; }
            set { this._pickups = value; }
        }

        /// <summary>
        /// A public field rather than a property. ImportObj sets a sphere of radius 2 at the origin
        /// when no _init.lev is found beside the OBJ.
        /// </summary>
        [ContentSerializer]
        public BoundingSphere FinishPoint;

        /// <summary>
        /// Only the positions overload of SetData recomputes this; assigning Positions directly
        /// leaves it unchanged.
        /// </summary>
        private BoundingBox _bounds;
        /// <summary>
        /// Gets the boundaries of the map.
        /// </summary>
        [ContentSerializer]
        public BoundingBox Bounds
        {
            get { return this._bounds; }
            private set { this._bounds = value; }
        }

        #endregion

        #region Indexers

        /// <summary>
        /// Searches <see cref="Meshes"/> with given mesh name and returns first instance.
        /// </summary>
        /// <param name="meshName"><see cref="ObvofenMapMesh.Name"/></param>
        /// <returns></returns>
        public ObvofenMapMesh this[string meshName]
        {
            // Finds the first instance of a mesh with that name
            get
            {
                // Exact, case-sensitive match; returns null when no mesh has the name.
                return this.Meshes.FirstOrDefault(x => x.Name == meshName);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenMap class.
        /// </summary>
        public ObvofenMap()
        {
            // Arrays start empty rather than null, so the Add and Remove methods can copy them
            // without checks.
            this.Name = "";
            this.Author = "";

            this.Positions = new Vector3[0];
            this.Meshes = new ObvofenMapMesh[0];
            this.Keys = new ObvofenMapKey[0];
            this.Enemies = new ObvofenMapEnemy[0];
            this.SpawnPoints = new ObvofenMapSpawn[0];
            this.Pickups = new ObvofenMapPickup[0];
        }

        #endregion

        #region Data Management Methods

        /// <summary>
        /// Sets positions, meshes, and keys.
        /// </summary>
        /// <param name="newPositions"></param>
        /// <param name="newMeshes"></param>
        internal void SetData(IEnumerable<Vector3> newPositions, IEnumerable<ObvofenMapMesh> newMeshes,
            IEnumerable<ObvofenMapKey> newKeys)
        {
            // Meshes and keys are stored sorted by name. ImportObj's key and door guess relies on
            // this order for keys.
            this.Positions = newPositions.ToArray();
            this.Meshes = newMeshes.OrderBy(x => x.Name).ToArray();
            this.Keys = newKeys.OrderBy(x => x.Name).ToArray();

            this.Bounds = BoundingBox.CreateFromPoints(newPositions);
        }

        /// <summary>
        /// Sets the enemies.
        /// </summary>
        /// <param name="newEnemies"></param>
        internal void SetData(IEnumerable<ObvofenMapEnemy> newEnemies)
        {
            // Replaces the enemy list instead of appending to it.
            this.Enemies = newEnemies.ToArray();
        }

        /// <summary>
        /// Sets the finish point of this map.
        /// </summary>
        /// <param name="newSphere"></param>
        internal void SetFinishPoint(BoundingSphere newSphere)
        {
            this.FinishPoint = newSphere;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an enemy to the map.
        /// </summary>
        /// <param name="enemy"></param>
        public void AddEnemy(ObvofenMapEnemy enemy)
        {
            // Each add or remove builds a new array, so a reference to the old array held
            // elsewhere does not see the change.
            var enemies = this.Enemies.ToList();
            enemies.Add(enemy);

            this.Enemies = enemies.ToArray();
        }

        /// <summary>
        /// Adds a spawn point to the map.
        /// </summary>
        /// <param name="position"></param>
        public void AddSpawnPoint(Vector3 position)
        {
            var spawns = this.SpawnPoints.ToList();
            spawns.Add(new ObvofenMapSpawn(position));

            this.SpawnPoints = spawns.ToArray();
        }

        public void AddPickup(ObvofenMapPickup pickup)
        {
            var pickups = this.Pickups.ToList();
            pickups.Add(pickup);

            this.Pickups = pickups.ToArray();
        }

        /// <summary>
        /// Removes the enemy specified.
        /// </summary>
        /// <param name="enemy"></param>
        public void RemoveEnemy(ObvofenMapEnemy enemy)
        {
            var enemies = this.Enemies.ToList();
            // These classes do not override Equals, so only the same instance is removed, and only
            // its first occurrence; an absent item leaves the array unchanged.
            enemies.Remove(enemy);

            this.Enemies = enemies.ToArray();
        }

        public void RemovePickup(ObvofenMapPickup pickup)
        {
            var pickups = this.Pickups.ToList();
            pickups.Remove(pickup);

            this.Pickups = pickups.ToArray();
        }

        /// <summary>
        /// Removes the specified spawn point.
        /// </summary>
        /// <param name="spawn"></param>
        public void RemoveSpawnPoint(ObvofenMapSpawn spawn)
        {
            var spawns = this.SpawnPoints.ToList();
            // AddSpawnPoint wraps positions in new instances, so the spawn passed here must be one
            // taken from SpawnPoints.
            spawns.Remove(spawn);

            this.SpawnPoints = spawns.ToArray();
        }

        /// <summary>
        /// Imports from a legacy OBJ file.
        /// </summary>
        /// <param name="filename"></param>
        /// <remarks>When _init.lev is not found, key and door associations are guessed.</remarks>
        public void ImportObj(string filename)
        {
            // The reader fills positions, meshes and keys through SetData before the LEV file or
            // the guessing step adjusts keys.
            using (var reader = ObvofenLegacyObjReader.FromFile(filename))
                reader.ImportObj(this);

            // Get _init.lev file
            var file = new FileInfo(filename);
            // The LEV file must sit in the same directory as the OBJ and be named exactly
            // _init.lev.
            var path = Path.Combine(file.DirectoryName, "_init.lev");

            if (File.Exists(path))
            {
                this.ImportLev(path);
            }
            else
            {
                // Guess key associations on keys and doors
                var doors = this.Meshes.Where(x => x.Name.ToLower().StartsWith("door")).
                    OrderBy(x => x.Name).ToArray();

                var colors = new[] 
                { 
                    Color.Red, Color.Green, Color.Blue, 
                    Color.Yellow, Color.Orange, Color.Purple
                };

                // Keys beyond the number of doors keep an empty DoorName and no colour. The colours
                // array has six entries, which repeat from the seventh pair on.
                for (int i = 0; i < this.Keys.Length; i++)
                {
                    if (doors.Length > i)
                    {
                        this.Keys[i].DoorName = doors[i].Name;
                        this.Keys[i].Color = colors[i % colors.Length];
                    }
                }

                this.FinishPoint = new BoundingSphere(Vector3.Zero, 2);
            }
        }

        /// <summary>
        /// Imports a legacy Obvofen LEV file.
        /// </summary>
        /// <param name="filename"></param>
        /// <remarks>Make sure you have the same file in the same directory named as the OBJ.</remarks>
        public void ImportLev(string filename)
        {
            using (var reader = ObvofenLegacyLevReader.FromFile(filename))
                reader.ImportLev(this);
        }

        public void Save(string filename)
        {
            using (var writer = new GMFWriter(filename))
                writer.WriteMap(this);
        }

        public void Save(Stream stream)
        {
            using (var writer = new GMFWriter(stream))
                writer.WriteMap(this);
        }

        #endregion

        #region Load Methods (static)

        /// <summary>
        /// Loads a ObvofenMap from a GMF file.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static ObvofenMap Load(string filename)
        {
            ObvofenMap map = null;

            using (var reader = new GMFReader(filename))
                map = reader.ReadMap();

            return map;
        }

        public static ObvofenMap Load(Stream stream)
        {
            ObvofenMap map = null;

            using (var reader = new GMFReader(stream))
                map = reader.ReadMap();

            return map;
        }

        #endregion

        #region Collider Methods

        /// <summary>
        /// Replaces every mesh's Colliders with traits chosen from its name prefix. Imported meshes
        /// have no Colliders until this runs.
        /// </summary>
        public void BuildColliders()
        {
            foreach (var mesh in this.Meshes)
                mesh.Colliders = new ObvofenMapCollisionMap(this, mesh.Name);
        }

        #endregion

    }
}
