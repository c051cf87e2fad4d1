namespace Lorleria.QuizDiagram
{
    // 퀴즈 유형 B, C, D : Picture, E : Typing, F : Listening, 그 외 : Speaking
    public enum VocaType
    {
        Picture,
        Typing,
        Listening,
        Speaking,
    }

    // VocaStepInfo 스프라이트 인덱스
    public enum VocaProgress
    {
        /// <summary>
        /// Values are used as sprite indexes, so their order must match the sprite array.
        /// </summary>
        Ready,
        Current,
        Complete,
    }
}
