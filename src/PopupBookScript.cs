/*
 * Positions the popup's first child each time the popup is enabled, choosing offsets by whether
 * the popup is large and whether the app is in portrait mode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupBookScript : MonoBehaviour
{
	private void OnEnable()
	{
		this.RefleshSize();
	}

	public void RefleshSize()
	{
		// The large layout insets the child's bottom by 262.6 in portrait or 92.6 otherwise, and
		// its top by 119. The small layout moves it to (-60, 300) or (-60, 130).
		if (this.bIsLarge)
		{
			RectTransform component = base.transform.GetChild(0).GetComponent<RectTransform>();
			component.offsetMin = new Vector2(component.offsetMin.x, Lorleria.AppManager.Instance.bIsPortraitMode ? 262.6f : 92.6f);
			component.offsetMax = new Vector2(component.offsetMax.x, -119f);
			return;
		}
		base.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(-60f, (float)(Lorleria.AppManager.Instance.bIsPortraitMode ? 300 : 130));
	}

	public Button btnChangePopup;

	public TextMeshProUGUI textTitle;

	public TextMeshProUGUI textTitleSub;

	public TextMeshProUGUI textScript;

	public ScrollRect scrollRect;

	public bool bIsLarge;
}
