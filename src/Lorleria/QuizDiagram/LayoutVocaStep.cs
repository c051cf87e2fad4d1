/*
 * Holds an array of VocaStepInfo items and has no behavior of its own.
 */
using UnityEngine;

namespace Lorleria.QuizDiagram {
    public class LayoutVocaStep : MonoBehaviour {
        public VocaStepInfo[] VocaStepInfos;
    }
}
