/*
 * Lets the user pan and pinch-zoom a UI image by touch, and double-tap to reset it or toggle the
 * viewer's menu. Update handles single-finger drags and then calls checkForMultiTouch for
 * two-finger pinches. Both paths share the RectTransform, the bIsSizeZoomOut flag and the viewer's
 * bIsLockMenuOnOff flag. While zoomed, LockActionButton disables page swiping and the next and
 * previous buttons, and it restores them on reset. Any move that leaves the rect pulled inside its
 * anchors is undone or snapped back, using IsRectTransformInsideScreen.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PinchAndDragImage : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	private void Awake()
	{
		this.rectTf = base.transform.GetComponent<RectTransform>();
		// The largest size allowed in ClampDesiredScale is the longer screen side, so 1920x1080
		// gives 1920 on both axes.
		this.MAXSCALE = (float)Mathf.Max(Screen.width, Screen.height);
		// initialScale and originalPos are set to zero here, so every reset returns the size and
		// local position to zero.
		this.initialScale = Vector2.zero;
		this.originalPos = Vector2.zero;
		this.mainCam = Camera.main;
	}

	private void OnEnable()
	{
		this.mainCam = Camera.main;
		this.bIsSizeZoomOut = false;
		this.rectTf.sizeDelta = this.initialScale;
		this.rectTf.localPosition = this.originalPos;
		this.rectTf.localScale = Vector3.one;
	}

	private void OnDisable()
	{
		this.bIsSizeZoomOut = false;
		this.rectTf.sizeDelta = this.initialScale;
		this.rectTf.position = this.originalPos;
		this.rectTf.localScale = Vector3.one;
		this.LockActionButton(false);
	}

	private void Update()
	{
		// All input is ignored while the large popup is open.
		if (this.ebookViewerScript.popupBookScriptMax.activeSelf)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			this.isMousePressed = true;
			Debug.Log("isMousePressed " + this.isMousePressed.ToString());
			// lastMousePosition is only seeded when a touch has just begun, so mouse-only presses
			// keep the previous value.
			if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
			{
				this.lastMousePosition = Input.GetTouch(0).position;
			}
			this.startTime = Time.time;
			// A press while zoomed locks the menu toggle up front, so the tap is not treated as a
			// menu tap before we know whether it is a drag.
			if (this.bIsSizeZoomOut)
			{
				this.ebookViewerScript.bIsLockMenuOnOff = true;
			}
			else
			{
				this.ebookViewerScript.bIsLockMenuOnOff = false;
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			this.isMousePressed = false;
			Debug.Log("isMousePressed " + this.isMousePressed.ToString());
			if (this.bIsSizeZoomOut)
			{
				// While zoomed, only a hold longer than 0.3s unlocks the menu toggle on release,
				// so a quick tap leaves it locked.
				if (Time.time - this.startTime > 0.3f)
				{
					this.ebookViewerScript.bIsLockMenuOnOff = false;
				}
			}
			else
			{
				this.ebookViewerScript.bIsLockMenuOnOff = false;
			}
		}
		// Touches that started over skipRectTf while the small popup is open don't pan or pinch
		// the image.
		if (this.ebookViewerScript.popupBookScriptMin.activeSelf && RectTransformUtility.RectangleContainsScreenPoint(this.skipRectTf, this.lastMousePosition, this.mainCam))
		{
			return;
		}
		if (this.isMousePressed && this.bIsSizeZoomOut && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			Touch touch = Input.GetTouch(0);
			Vector2 position = touch.position;
			// The image follows the finger's movement since the last frame, for example from
			// (100,200) to (110,195) moves it by (10,-5).
			Vector2 vector = position - this.lastMousePosition;
			Vector3 localPosition = this.rectTf.localPosition + new Vector3(vector.x, vector.y, this.rectTf.localPosition.z);
			Vector3 localPosition2 = this.rectTf.localPosition;
			this.rectTf.localPosition = localPosition;
			Debug.Log("Drag " + vector.ToString());
			Debug.Log("rect.localPosition  " + this.rectTf.localPosition.ToString());
			float num = Time.time - this.startTime;
			// The move is rolled back to the previous position if it would expose an edge.
			if (!this.IsRectTransformInsideScreen(this.rectTf))
			{
				this.rectTf.localPosition = localPosition2;
				Debug.Log("IsRectTransformInsideSreen false rect.position  " + this.rectTf.localPosition.ToString());
			}
			this.lastMousePosition = position;
			// Only drags that have lasted between 0.1s and 0.3s since the press unlock the menu
			// toggle; any other duration keeps it locked.
			if (num >= 0.1f && num <= 0.3f)
			{
				this.ebookViewerScript.bIsLockMenuOnOff = false;
			}
			else
			{
				this.ebookViewerScript.bIsLockMenuOnOff = true;
			}
			Debug.Log("isMousePressed " + this.isMousePressed.ToString());
		}
		this.checkForMultiTouch();
	}

	private void checkForMultiTouch()
	{
		if (Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
		{
			Debug.Log("MultiTouch Input.touchCount " + Input.touchCount.ToString());
			// Finger spread now is compared with the spread one frame earlier, rebuilt by
			// subtracting each touch's deltaPosition.
			this.midPoint = new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x) / 2f, (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y) / 2f);
			this.curDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
			this.prevDist = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
			// A positive value means the fingers moved apart. For example, 200 now and 190 before
			// gives 10, so sizeDelta grows by (10,10) when zoomSpeed is 1.
			float num = this.curDist.magnitude - this.prevDist.magnitude;
			Vector2 vector = Vector2.one * (num * this.zoomSpeed);
			// Visual scale is nudged by spread * deltaTime * 0.1, kept within 1 to 2.5, and eased
			// toward that target at ten times deltaTime.
			float num2 = this.rectTf.localScale.x + num * Time.deltaTime * 0.1f;
			num2 = Mathf.Clamp(num2, 1f, 2.5f);
			this.rectTf.localScale = Vector3.Lerp(this.rectTf.localScale, new Vector3(num2, num2, 1f), Time.deltaTime * 10f);
			Debug.Log("rectTf.localScale " + this.rectTf.localScale.ToString());
			Debug.Log("delta " + vector.ToString());
			Vector2 vector2 = this.rectTf.sizeDelta + vector;
			Debug.Log("desiredScale " + vector2.ToString());
			vector2 = this.ClampDesiredScale(vector2);
			Debug.Log("ClampDesiredScale " + vector2.ToString());
			this.rectTf.sizeDelta = vector2;
			Debug.Log("rectTf.sizeDelta " + this.rectTf.sizeDelta.ToString());
			// If the resize pulls an edge inside the anchors, that side is pinned back to its
			// anchor and the opposite edge is placed a full size away.
			if (!this.IsRectTransformInsideScreen(this.rectTf))
			{
				Vector2 offsetMax = this.rectTf.offsetMax;
				Vector2 offsetMin = this.rectTf.offsetMin;
				if (this.rectTf.offsetMax.y <= 0f)
				{
					offsetMax.y = 0f;
					offsetMin.y = -vector2.y;
					this.rectTf.offsetMax = offsetMax;
					this.rectTf.offsetMin = offsetMin;
				}
				else if (this.rectTf.offsetMin.y >= 0f)
				{
					offsetMax.y = vector2.y;
					offsetMin.y = 0f;
					this.rectTf.offsetMax = offsetMax;
					this.rectTf.offsetMin = offsetMin;
				}
				if (this.rectTf.offsetMin.x >= 0f)
				{
					offsetMax.x = vector2.x;
					offsetMin.x = 0f;
					this.rectTf.offsetMax = offsetMax;
					this.rectTf.offsetMin = offsetMin;
				}
				else if (this.rectTf.offsetMax.x <= 0f)
				{
					offsetMax.x = 0f;
					offsetMin.x = -vector2.x;
					this.rectTf.offsetMax = offsetMax;
					this.rectTf.offsetMin = offsetMin;
				}
			}
			this.ebookViewerScript.bIsLockMenuOnOff = true;
			return;
		}
		// Lifting one of two fingers ends the pinch. The image counts as zoomed unless its clamped
		// size equals initialScale.
		if (Input.touchCount == 2 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended))
		{
			this.ebookViewerScript.bIsLockMenuOnOff = false;
			// ClampDesiredScale itself sets bIsSizeZoomOut and locks the buttons, so the unzoomed
			// branch below has to clear both again.
			if (this.ClampDesiredScale(this.rectTf.sizeDelta) == this.initialScale)
			{
				this.bIsSizeZoomOut = false;
				this.LockActionButton(false);
				return;
			}
			this.bIsSizeZoomOut = true;
			if (!this.bIsLockButton)
			{
				this.LockActionButton(true);
			}
		}
	}

	/// <summary>
	/// Keeps each axis between initialScale and MAXSCALE, for example (2500,300) with initialScale
	/// zero and MAXSCALE 1920 gives (1920,300).
	/// </summary>
	private Vector2 ClampDesiredScale(Vector2 desiredScale)
	{
		desiredScale = Vector2.Max(this.initialScale, desiredScale);
		desiredScale = Vector2.Min(new Vector2(this.MAXSCALE, this.MAXSCALE), desiredScale);
		this.bIsSizeZoomOut = true;
		if (!this.bIsLockButton)
		{
			this.LockActionButton(true);
		}
		return desiredScale;
	}

	/// <summary>
	/// Does nothing when no viewer is assigned; otherwise it stores the lock state and hides or
	/// shows the page buttons to match.
	/// </summary>
	public void LockActionButton(bool _bIsLock)
	{
		Debug.Log(string.Format("LockActionButton {0}", _bIsLock));
		if (this.ebookViewerScript == null)
		{
			return;
		}
		this.bIsLockButton = _bIsLock;
		if (this.bIsLockButton)
		{
			this.ebookViewerScript.bIsLockSwape = true;
			this.ebookViewerScript.objBtnNextScreen.SetActive(false);
			this.ebookViewerScript.objBtnPrevScreen.SetActive(false);
			return;
		}
		this.ebookViewerScript.bIsLockSwape = false;
		this.ebookViewerScript.objBtnNextScreen.SetActive(true);
		this.ebookViewerScript.objBtnPrevScreen.SetActive(true);
	}

	/// <summary>
	/// Counts the sides where the rect sits inside its anchor edge: positive left or bottom offset,
	/// or negative right or top offset. It returns true only when that count is zero.
	/// </summary>
	private bool IsRectTransformInsideScreen(RectTransform rectTransform)
	{
		Debug.Log("Left " + rectTransform.offsetMin.x.ToString());
		Debug.Log("Right " + rectTransform.offsetMax.x.ToString());
		Debug.Log("Top " + rectTransform.offsetMax.y.ToString());
		Debug.Log("Bottom " + rectTransform.offsetMin.y.ToString());
		int num = 0;
		if (rectTransform.offsetMin.x > 0f)
		{
			num++;
		}
		if (rectTransform.offsetMax.x < 0f)
		{
			num++;
		}
		if (rectTransform.offsetMax.y < 0f)
		{
			num++;
		}
		if (rectTransform.offsetMin.y > 0f)
		{
			num++;
		}
		Debug.Log("_failCorners " + num.ToString());
		return num == 0;
	}

	public bool IsRectTransformInsideScrollView()
	{
		// Tests the current pointer against skipRectTf using Camera.main.
		return RectTransformUtility.RectangleContainsScreenPoint(this.skipRectTf, Input.mousePosition, Camera.main);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Taps are counted; the first tap records the time, and a second tap within clickdelay
		// (0.5s) counts as a double tap.
		this.clicked += 1f;
		if (this.clicked == 1f)
		{
			this.clicktime = Time.time;
		}
		if (this.clicked > 1f && Time.time - this.clicktime < this.clickdelay)
		{
			this.clicked = 0f;
			this.clicktime = 0f;
			Debug.Log("Double Click: " + base.GetComponent<RectTransform>().name);
			// A double tap while zoomed restores the scale, size and position and unlocks the
			// buttons. When not zoomed, it toggles the viewer's menu instead.
			if (this.bIsSizeZoomOut)
			{
				this.rectTf.localScale = Vector3.one;
				this.rectTf.sizeDelta = this.initialScale;
				this.rectTf.localPosition = this.originalPos;
				this.bIsSizeZoomOut = false;
				this.LockActionButton(false);
				return;
			}
			if (!this.bIsSizeZoomOut)
			{
				this.ebookViewerScript.ClickMenuOnOff();
				return;
			}
		}
		else if (this.clicked > 2f || Time.time - this.clicktime > 1f)
		{
			this.clicked = 0f;
		}
	}

	public Lorleria.EbookViewerScript ebookViewerScript;

	private Vector2 originalPos;

	private Vector2 ScreenSize;

	private bool isMousePressed;

	private bool bIsLockButton;

	private bool bIsSizeZoomOut;

	public const float MAX_CLICK_TIME = 0.3f;

	public const float MIN_CLICK_TIME = 0.1f;

	/// <summary>
	/// Overwritten in Awake with the longer screen side.
	/// </summary>
	private float MAXSCALE = 1000f;

	private float MIN_SCALE = 1f;

	private Vector2 prevDist = new Vector2(0f, 0f);

	private Vector2 curDist = new Vector2(0f, 0f);

	private Vector2 midPoint = new Vector2(0f, 0f);

	[SerializeField]
	private float zoomSpeed = 1f;

	private float startTime;

	/// <summary>
	/// Its serialized value is replaced with zero in Awake.
	/// </summary>
	[SerializeField]
	private Vector2 initialScale;

	private RectTransform rectTf;

	[SerializeField]
	private RectTransform skipRectTf;

	private Camera mainCam;

	private Vector2 lastMousePosition = new Vector2(0f, 0f);

	private float clicked;

	private float clicktime;

	private float clickdelay = 0.5f;
}
