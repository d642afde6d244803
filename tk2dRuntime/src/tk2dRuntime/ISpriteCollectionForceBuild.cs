using UnityEngine;

namespace tk2dRuntime
{
    /// <summary>
    /// Interface to provide low level hooks for tk2dSpriteCollection.ForceBuild
    /// </summary>
    public interface ISpriteCollectionForceBuild
    {
        /// <summary>
        /// Return true to rebuild, or return false
        /// </summary>
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        /// <summary>
        /// ForceBuild includes BuildData if UsesSpriteCollection returns true
        /// </summary>
        void ForceBuild();
    }
}
