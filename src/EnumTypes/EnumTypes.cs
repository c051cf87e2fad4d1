namespace EnumTypes
{
    // 0 : en, 1 : ko, 2 : enko (설정 팝업 버튼 순서와 같음)
    public enum DiagramLanguageMode
    {
        En = 0,
        Kr = 1,
        EnKr = 2,
        /// <summary>
        /// Alias of EnKr, so both names share the value 2.
        /// </summary>
        Both = EnKr,
    }

    // PlayerPrefs 기본값 0 = Auto (play "Y")
    public enum DiagramAudioPlayMode
    {
        Auto = 0,
        Manual = 1,
    }
}
