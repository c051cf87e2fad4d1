// Stand-in for the Drawing UI Texture package (not the original code): the canvas the reader draws on with a finger.
// Nothing draws on it here (no touch painting), so Clear() has no strokes to wipe.
using UnityEngine;

namespace LS.DrawTexture.Runtime
{
    public class DrawTextureUI : MonoBehaviour
    {
        public void Clear() { }
    }
}
