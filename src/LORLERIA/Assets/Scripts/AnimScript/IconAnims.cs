using System.Collections.Generic;
using UnityEngine;

namespace Lorleria
{
    // the animated icon prefabs of the topics, found by topic name
    public class IconAnims : MonoBehaviour
    {
        public List<GameObject> anims = new List<GameObject>();

        public GameObject FindAnim(string _name)
        {
            return anims.Find(anim => anim != null && anim.name.Equals(_name, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
