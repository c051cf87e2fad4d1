/*
 * One topic button: it shows the topic name, switches between selected and default looks, owns an
 * icon instance looked up from IconAnims by name, and can make that icon and its label blink.
 * FrameOtherBooks calls SetTopicName to fill it and PlayAnim to start or stop the highlight.
 */
using System;
using DG.Tweening;
using Lorleria.Http;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Lorleria.Main
{
    /// <summary>
    /// <text-scroll> 주제어 뷰 아이템
    /// </summary>
    public class TopicItem : MonoBehaviour
    {
        public TextMeshProUGUI textTopicName;
        private Color colorActive = Color.white;
        private Color colorDefault = Extention.hexToColor("#45484F");
        
        public SeriesDao daoSeriesData;
        public TopicDao daoTopicData;
        public int curSeriesMaxCnt = 5;
        public TextMeshProUGUI textTopicCnt;
        public Transform tfIconContainer;


        public int topicCnt;
        
        public bool bIsSelect = false;

        [SerializeField]
        private Sprite spriteActive;
        [SerializeField]
        private Sprite spriteDefault;
        private Image imgBg;

        private string topicName = "";

        /// <summary>
        /// imgBg stays null when the object has no Image, and SetToggleOnOff then only changes the
        /// text colour.
        /// </summary>
        private void Awake()
        {
            imgBg = transform.GetComponent<Image>();
        }

        /// <summary> meta 값으로 기본 setting</summary>
        public void SetToggleOnOff(bool _bIsOn)
        {
            if (imgBg !=null)
            {
                // overrideSprite is swapped, leaving the Image's own sprite unchanged.
                imgBg.overrideSprite = _bIsOn ? spriteActive : spriteDefault;
            }
            
            textTopicName.color = _bIsOn ? colorActive : colorDefault;
        }

        public void DisableItem()
        {
            textTopicName.transform.parent.gameObject.SetActive(false);
        }

        [SerializeField]
        private IconAnims iconAnims;
        public Transform tfIcon = null;
        /// <summary>
        /// A new icon is created only while the container is empty.
        /// </summary>
        public void SetTopicName(string _name, float _scale = 1.0f)
        {
            topicName = _name;
            textTopicName.text = _name;

            // icon setting
            if (tfIconContainer.childCount == 0)
            {
                GameObject _inst = iconAnims.FindAnim(_name);
                if (_inst != null)
                {
                    GameObject goIcon = Instantiate(_inst, tfIconContainer);
                    tfIcon = goIcon.transform;
                    tfIcon.localScale = Vector3.one * _scale;
                    goIcon.name = _name;
                    tfIconContainer.parent.gameObject.SetActive(true);
                }
            }
            else if ( tfIcon != null && !tfIcon.name.Equals(_name))
            {
                // The icon GameObject is named after its topic, so a name mismatch on a reused
                // item means the topic changed and the old icon is replaced; a matching name keeps
                // the existing icon.
                Destroy(tfIcon.gameObject);
                GameObject _inst = iconAnims.FindAnim(_name);
                if (_inst != null)
                {
                    GameObject goIcon = Instantiate(_inst, tfIconContainer);
                    tfIcon = goIcon.transform;
                    tfIcon.localScale = Vector3.one * _scale;
                    goIcon.name = _name;
                    tfIconContainer.parent.gameObject.SetActive(true);
                }
            }
            if (tfIcon != null)
            {
                tfIconContainer.parent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Needs an Animator on the icon; items without an icon are ignored.
        /// </summary>
        public void PlayAnim(bool bEnable)
        {
            if(tfIcon == null) return;
            
            var _color = textTopicName.color;
            if (bEnable)
            {
                // Loops forever, fading the label's alpha to 0.1 and back over 0.7 seconds each
                // way.
                textTopicName.DOFade(0.1f, 0.7f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
               // Only a running Animator is reset: Rebind returns the icon to its default pose,
               // the fade tween is killed, and the label's alpha goes back to 1 with its colour
               // kept.
               if (tfIcon.GetComponent<Animator>().enabled)
               {
                   tfIcon.GetComponent<Animator>().Rebind();
                   textTopicName.DOKill();
                   _color.a = 1.0f;
                   textTopicName.color = _color;
               }

               tfIcon.GetComponent<Animator>().StopPlayback();
            }
            // The Animator is enabled only while highlighted, so the icon stays still otherwise.
            tfIcon.GetComponent<Animator>().enabled = bEnable;
        }
    }
}
