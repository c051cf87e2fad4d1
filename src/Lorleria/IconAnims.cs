/*
 * Looks up a topic icon animation object by its name, ignoring case.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorleria
{
    // 주제 아이콘 애니메이션 프리팹 (이름 = 주제명)
    public class IconAnims : MonoBehaviour
    {
        public List<GameObject> anims = new List<GameObject>();

        public GameObject FindAnim(string _name)
        {
            // Null or destroyed entries are skipped, the first match wins, and no match returns
            // null.
            return anims.Find(anim => anim != null && anim.name.Equals(_name, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
