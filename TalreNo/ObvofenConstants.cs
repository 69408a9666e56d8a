using System;

using Microsoft.Xna.Framework;

namespace TalreNo
{
    public sealed class ObvofenConstants
    {
        public const string Char_Version = "GMFVertV100";
        public const string Char_Metadata = "GMFMetaV100";
        public const string Char_Format = "GMFBodyV100";

        public const string Str_ContentManager = "ObvofenMapContentManager";
    }

    /// <summary>
    /// A linked container between a Obvofen mesh template and a renderable
    /// mesh in a ObvofenMap.
    /// </summary>
    public struct ObvofenMapEdge
    {
        public string Name;
        public short Index;
    }
}
