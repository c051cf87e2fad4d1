/*
 * A selectable word chip for a word bank that sizes itself to its text, shows selection and active
 * state through text color and a highlight box, and plays hover animations. SetData loads a word,
 * resets the chip to its minimum size with preferred-width fitting and calls MakeWord. MakeWord's
 * coroutine waits for layout and, if the text is too wide, pins the width and narrows it to the
 * longest wrapped line. Callers can poll bIsLoadingComplete to know when sizing has finished.
 * Awake must run before SetData because it caches the RectTransform and layout padding.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lorleria;
using Lorleria.Http;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WordBankItem : MonoBehaviour
{
	[HideInInspector]
	public TextMeshProUGUI textWord;

	[SerializeField]
	private Image imgSelectedBox;

	[SerializeField]
	private Image imgMask;

	public bool bIsLoadingComplete;

	public bool bIsSelected;

	public bool bIsActive = true;

	/// <summary>
	/// colorActive and colorDefault hold the same value, so selection shows through imgSelectedBox
	/// rather than text color.
	/// </summary>
	private Color colorActive = Extention.hexToColor("#2E2E2E");

	private Color colorDefault = Extention.hexToColor("#2E2E2E");

	private Color colorDeactive = Extention.hexToColor("#D6D6D6");

	/// <summary>
	/// Width limit before text wraps; CoMakeWord and CoRefleshWordWidth overwrite it with the
	/// measured width, and later calls start from that value.
	/// </summary>
	public float fMaxWidth = 164f;

	public float fMinWidth = 164f;

	public float fMinHeight = 70f;

	private int offsetTextWidth = 40;

	public bool bIsLocaleMode;

	public string id;

	public string strWord;

	public string strLocaleWord;

	public RectTransform rectTf;

	[SerializeField]
	private Sprite spriteSelect;

	[SerializeField]
	private Sprite spriteHover;

	private void Awake()
	{
		rectTf = base.transform.GetComponent<RectTransform>();
		fMinWidth = base.transform.GetComponent<LayoutElement>().minWidth;
		fMinHeight = base.transform.GetComponent<LayoutElement>().minHeight;
		// Horizontal padding added back when the chip is sized from a measured text line length.
		offsetTextWidth = base.transform.GetComponent<HorizontalLayoutGroup>().padding.left;
		offsetTextWidth += base.transform.GetComponent<HorizontalLayoutGroup>().padding.right;
	}

	/// <summary>
	/// When enabling, _localeData must be non-null; when disabling it may be omitted and the locale
	/// text is cleared.
	/// </summary>
	public void EnableLocaleData(bool bIsEnable, DiagramQuestionDao _localeData = null)
	{
        bIsLocaleMode = bIsEnable;
        strLocaleWord = (bIsLocaleMode ? _localeData.wordLocale : "");
        textWord.text = ((!bIsLocaleMode) ? strWord : strLocaleWord);
    }
	public void SetData(DiagramQuestionDao _word)
	{
		rectTf.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		rectTf.sizeDelta = new Vector2(fMinWidth, fMinHeight);
		id = _word.textId;
		strWord = _word.word;
		strLocaleWord = _word.wordLocale;
		textWord.color = colorDefault;
		textWord.text = ((!bIsLocaleMode) ? strWord : strLocaleWord);
		MakeWord();
	}

	public void MakeWord()
	{
        Debug.Log($"MakeWord fMaxWidth {fMaxWidth} ");
        rectTf.GetComponent<CanvasGroup>().alpha = 0f;
        bIsLoadingComplete = false;
        StartCoroutine(CoMakeWord());
    }

	private IEnumerator CoMakeWord()
	{
        yield return new WaitForFixedUpdate();
        // Each WaitForFixedUpdate gives layout and TextMeshPro a chance to update before rect and
        // line info are read.
        if (rectTf.rect.width < fMaxWidth)
        {
            bIsLoadingComplete = true;
        }
        else
        {
            Debug.Log($"rectTf sizeDelta {rectTf.sizeDelta.x} ");
            rectTf.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            rectTf.sizeDelta = new Vector2(fMaxWidth, fMinHeight);
            yield return new WaitForFixedUpdate();
            Debug.Log($"after rectTf sizeDelta {rectTf.sizeDelta.x} ");
            Debug.Log($"textWord {textWord.text} lineCount {textWord.textInfo.lineCount}");
            if (textWord.textInfo.lineCount > 1)
            {
                yield return new WaitForFixedUpdate();
                float num = 0f;
                TMP_LineInfo[] lineInfo = textWord.textInfo.lineInfo;
                foreach (TMP_LineInfo tMP_LineInfo in lineInfo)
                {
                    if (tMP_LineInfo.length > num)
                    {
                        num = tMP_LineInfo.length;
                    }
                    Debug.Log($"Line Info length {tMP_LineInfo.length} width {tMP_LineInfo.width} wordCount {tMP_LineInfo.wordCount}  characterCount {tMP_LineInfo.characterCount} ");
                }
                // Longest line plus padding plus a 10-unit margin; e.g. a 120 line with 20+20
                // padding gives 170.
                fMaxWidth = num + (float)offsetTextWidth + 10f;
                rectTf.sizeDelta = new Vector2(fMaxWidth, fMinHeight);
                yield return new WaitForFixedUpdate();
            }
            bIsLoadingComplete = true;
        }
        // Auto-sizing is turned on only when the text still needs three or more lines.
        textWord.enableAutoSizing = textWord.textInfo.lineCount > 2;
        bIsActive = true;
        bIsSelected = false;
        rectTf.GetComponent<CanvasGroup>().DOKill();
        // The chip was hidden in MakeWord and fades back in once sizing is done; DOKill stops a
        // fade left over from an earlier call.
        rectTf.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
    }

	public void RefleshWordWidth()
	{
        Debug.Log("RefleshWordWidth");
        bIsLoadingComplete = false;
        StartCoroutine(CoRefleshWordWidth());
    }

	/// <summary>
	/// Re-measures a wrapped word without resetting its size first, using the same width formula as
	/// CoMakeWord.
	/// </summary>
	private IEnumerator CoRefleshWordWidth()
	{
        yield return new WaitForFixedUpdate();
        if (textWord.textInfo.lineCount > 1)
        {
            float num = 0f;
            TMP_LineInfo[] lineInfo = textWord.textInfo.lineInfo;
            foreach (TMP_LineInfo tMP_LineInfo in lineInfo)
            {
                if (tMP_LineInfo.length > num)
                {
                    num = tMP_LineInfo.length;
                }
                Debug.Log($"Line Info length {tMP_LineInfo.length} width {tMP_LineInfo.width} wordCount {tMP_LineInfo.wordCount}  characterCount {tMP_LineInfo.characterCount} ");
            }
            fMaxWidth = num + (float)offsetTextWidth + 10f;
            rectTf.sizeDelta = new Vector2(fMaxWidth, fMinHeight);
            yield return new WaitForFixedUpdate();
            Debug.Log($"<color=green>RefleshWordWidth {fMaxWidth}</color>");
        }
        bIsLoadingComplete = true;
    }

	/// <summary>
	/// Clicks on inactive chips are ignored.
	/// </summary>
	public void OnClickItem(bool _bIsSelected)
	{
		if (bIsActive)
		{
			SelectedItem(_bIsSelected);
		}
	}

	public void SetActiveItem(bool _bIsActive)
	{
		bIsActive = _bIsActive;
		// Deactivating also clears the selection so an inactive chip never stays highlighted.
		if (!bIsActive)
		{
			bIsSelected = false;
			imgSelectedBox.enabled = false;
		}
		textWord.color = (bIsActive ? (bIsSelected ? colorActive : colorDefault) : colorDeactive);
       
    }

	public void UnSelectedItem()
	{
		bIsSelected = false;
		imgSelectedBox.enabled = false;
		textWord.color = (bIsActive ? (bIsSelected ? colorActive : colorDefault) : colorDeactive);
    }

	public void SelectedItem(bool _bIsSelected)
	{
		bIsSelected = _bIsSelected;
		imgSelectedBox.enabled = bIsSelected;
		imgSelectedBox.overrideSprite = spriteSelect;
		if (bIsSelected)
		{
			// Kills any hover fade that would otherwise hide the box, and restores the full-size
			// offsets that HoverItem insets.
			imgSelectedBox.DOKill();
			imgSelectedBox.color = new Color(1f, 1f, 1f, 1f);
			imgSelectedBox.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
			imgSelectedBox.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
		}
		textWord.color = (bIsSelected ? colorActive : colorDefault);
	}

	public void DisableObject()
	{
        textWord.text = "";
        base.gameObject.SetActive(value: false);
    }

	/// <summary>
	/// Shows a brief inset highlight and disables the box when done. With the mask effect, the mask
	/// fills over 0.3s and the box fades out after 0.2s; otherwise the box fades in over 0.3s and
	/// then out.
	/// </summary>
	public void HoverItem(bool _bIsMaskEffect = false)
	{
		imgSelectedBox.enabled = true;
		imgSelectedBox.overrideSprite = spriteHover;
		imgSelectedBox.color = new Color(1f, 1f, 1f, 0f);
		if (_bIsMaskEffect)
		{
			imgSelectedBox.color = new Color(1f, 1f, 1f, 1f);
			imgMask.fillAmount = 0f;
			imgMask.DOFillAmount(1f, 0.3f).SetEase(Ease.Linear).SetLoops(1, LoopType.Restart)
				.OnComplete(delegate
				{
					imgSelectedBox.DOFade(0f, 0.1f).SetDelay(0.2f).OnComplete(delegate
					{
						imgSelectedBox.enabled = false;
					});
				});
		}
		else
		{
			imgSelectedBox.DOFade(1f, 0.3f).OnComplete(delegate
			{
				imgSelectedBox.DOFade(0f, 0.1f).OnComplete(delegate
				{
					imgSelectedBox.enabled = false;
				});
			});
		}
		imgSelectedBox.GetComponent<RectTransform>().offsetMax = new Vector2(-6f, -3f);
		imgSelectedBox.GetComponent<RectTransform>().offsetMin = new Vector2(6f, 9f);
	}

	/// <summary>
	/// Cuts off any hover or selection tween at once and hides the box.
	/// </summary>
	public void StopHoverItem()
	{
		imgSelectedBox.DOKill();
		imgSelectedBox.enabled = false;
	}
}
