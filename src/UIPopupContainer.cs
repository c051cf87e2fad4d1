/*
 * Holds inspector-assigned label and button arrays for a popup layout.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupContainer : MonoBehaviour
{
    public TextMeshProUGUI[] Labels;
    public Button[] Buttons;
}
