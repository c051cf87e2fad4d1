namespace Lorleria.QuizDiagram
{
    // BookQuizDiagramScript casts the quiz category to it: B, C, D -> 0, E -> 1, F -> 2, other -> 3 (VocaStepInfo's 4th sprite set)
    public enum VocaType
    {
        Picture,
        Typing,
        Listening,
        Speaking,
    }

    // index of VocaStepInfo's sprites; BookQuizDiagramScript: 0 a step still to come, 1 the current step, 2 a step done
    public enum VocaProgress
    {
        Ready,
        Current,
        Complete,
    }
}
