using TMPro;
using UnityEngine;
using UnityEngine.UI;

// 팝업의 라벨, 버튼 묶음
public class UIPopupContainer : MonoBehaviour
{
    public TextMeshProUGUI[] Labels;
    public Button[] Buttons;
}
