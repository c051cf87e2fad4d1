/*
 * Holds inspector references for the friends frame: four count labels for users, friends, trophies
 * and stars, an MVA button and a play object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Lorleria.Main{
public class FrameFriends : MonoBehaviour
{
    public TextMeshProUGUI textCntUser;
    public TextMeshProUGUI textCntFriend;
    public TextMeshProUGUI textCntTrophy;
    public TextMeshProUGUI textCntStar;
    public Button btnMva;
    public GameObject objPlay;
}
}
