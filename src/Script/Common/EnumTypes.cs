namespace EnumTypes
{
    // Order fixed by the code: BookQuizDiagramScript's note "0 : en, 1 : ko, 2 : enko" and DiagramScript's label
    // `(int)languageMode == 0 ? "EN"`; the setting popup's button index is cast to this. Both is the name DiagramScript
    // gives the "en_kr" locale that BookQuizDiagramScript calls EnKr: one mode, two names.
    public enum DiagramLanguageMode
    {
        En = 0,
        Kr = 1,
        EnKr = 2,
        Both = EnKr,
    }

    // Order fixed by the defaults: PlayerPrefs.GetInt(key, 0) in DiagramScript/DiagramMatchObject and
    // GetInt(key, (int)Auto) in BookQuizDiagramScript, both meaning "play" = "Y" (Auto).
    public enum DiagramAudioPlayMode
    {
        Auto = 0,
        Manual = 1,
    }
}
