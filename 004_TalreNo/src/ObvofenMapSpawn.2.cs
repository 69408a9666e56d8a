using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalreNo
{
    public sealed class ObvofenMapSpawn
    {
        /// <summary>
        /// Lets XNA content serialization handle Position; the parameterless constructor supports
        /// that path.
        /// </summary>
        [ContentSerializer]
        public Vector3 Position { get; set; }
        public ObvofenMapSpawn()
        {
            this.Position = Vector3.Zero;
        }
        public ObvofenMapSpawn(Vector3 pos)
        {
            this.Position = pos;
        }
    }
}
