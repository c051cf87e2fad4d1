/*
 * Shows the sprite for one VocaType in a given VocaProgress state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.QuizDiagram
{
    public class VocaStepInfo : MonoBehaviour
    {
        public GameObject objArrow;

        [SerializeField] Image imgVocaStep;
        [SerializeField] Sprite[] _spritesPicture;
        [SerializeField] Sprite[] _spritesTyping;
        [SerializeField] Sprite[] _spritesListening;
        [SerializeField] Sprite[] _spritesSpeaking;

        /// <summary>
        /// Picks the sprite array by type, with any type other than Picture, Typing or Listening
        /// using the speaking sprites. It indexes that array by the status's integer value, so each
        /// array needs an entry for every status used.
        /// </summary>
        public void SetVocaStepImage(VocaType _type, VocaProgress _status)
        {
            imgVocaStep.sprite =
                _type == VocaType.Picture
                ? _spritesPicture[(int)_status]
                : _type == VocaType.Typing
                    ? _spritesTyping[(int)_status]
                    : _type == VocaType.Listening
                        ? _spritesListening[(int)_status]
                        : _spritesSpeaking[(int)_status];

            // Resizes the image to the chosen sprite's own size.
            imgVocaStep.SetNativeSize();
        }
    }
}
