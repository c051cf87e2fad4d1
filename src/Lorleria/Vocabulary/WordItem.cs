/*
 * Displays one word row: SetData fills the topic, book, word and date texts, and SetTopicName
 * replaces any previous topic icon with a new instance of the animation found for that topic name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lorleria.Vocabulary
{
    public class WordItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textTopicName;
        [SerializeField] private TextMeshProUGUI textBookName;
        [SerializeField] private TextMeshProUGUI textWord;
        [SerializeField] private TextMeshProUGUI textDate;
        [SerializeField] private IconAnims iconAnims;
        [SerializeField] private Transform tfIconContainer;
        public Button btnSelect;
        public GameObject goSelectOnImage;
        public GameObject goBgSelectedItem;

        public void SetData(Http.BookWordDao data)
        {
            SetTopicName(data.topicName);
            textBookName.text = data.bookName;
            textWord.text = data.word;
            textDate.text = data.inputDate;
        }

        public void SetTopicName(string _name, float _scale = 1f)
        {
            textTopicName.text = _name;

            // Iterates backwards while destroying; Destroy takes effect at the end of the frame,
            // so the children are still present during the loop.
            for (int i = tfIconContainer.childCount-1; i >= 0 ; i--)
            {
                Destroy(tfIconContainer.GetChild(i).gameObject);
            }

            var icon = iconAnims.FindAnim(_name);
            // When no animation matches the name, the container is left empty.
            if (icon != null)
            {
                var iconAnimInstance = Instantiate(icon, tfIconContainer);
                // Uniform scale; SetData passes no scale, so the default of 1 applies.
                iconAnimInstance.transform.localScale = Vector3.one * _scale;
            }
        }
    }
}
