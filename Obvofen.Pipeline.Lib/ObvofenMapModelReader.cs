using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Content;
using TalreNo;
using TalreNo.Modelling;

namespace Obvofen.Pipeline.Lib
{
    /// <summary>
    /// Reads a built level: its GMF text, compiled into a model with the map compiler.
    /// </summary>
    public class ObvofenMapModelReader : ContentTypeReader<ObvofenMapModel>
    {
        /// <summary>
        /// The width of a level's lines, in world units.
        /// </summary>
        public const float LineThickness = 0.1f;

        protected override ObvofenMapModel Read(ContentReader input, ObvofenMapModel existingInstance)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(input.ReadString())))
                return new ObvofenMapModel(ObvofenMap.Load(stream), LineThickness);
        }
    }
}
