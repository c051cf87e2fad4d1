/*
 * Central configuration: builds every server API URL from one base address, and holds request
 * timeouts, app identity flags, the local content folder, diagram sizing limits and sound-effect
 * keys.
 */
using System;
using UnityEngine;

public static class Constants
{
    #region Server
    public static string ServerURL
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("LORLERIA_SERVER");
            return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080" : url.TrimEnd('/');
        }
    }
    /// <summary>
    /// Each endpoint path is the property's own name via nameof, so InitURL becomes ServerURL +
    /// "/api/InitURL", and renaming a property changes the URL it requests.
    /// </summary>
    static string Api(string name) => ServerURL + "/api/" + name;

    public static string GetAppBaseURL => Api(nameof(GetAppBaseURL));
    public static string InitURL => Api(nameof(InitURL));
    public static string LoginURL => Api(nameof(LoginURL));
    public static string LoginKeyURL => Api(nameof(LoginKeyURL));
    public static string DonwloadAuthURL => Api(nameof(DonwloadAuthURL));
    public static string DonwloadAuthCodeURL => Api(nameof(DonwloadAuthCodeURL));
    public static string DonwloadAuthCodeCancelURL => Api(nameof(DonwloadAuthCodeCancelURL));
    public static string urlInterestGet => Api(nameof(urlInterestGet));
    public static string urlInterestSet => Api(nameof(urlInterestSet));
    public static string urlMain => Api(nameof(urlMain));
    public static string urlMain2 => Api(nameof(urlMain2));
    public static string urlBookDetail => Api(nameof(urlBookDetail));
    public static string urlBookLike => Api(nameof(urlBookLike));
    public static string urlBookStart => Api(nameof(urlBookStart));
    public static string urlBookRead => Api(nameof(urlBookRead));
    public static string urlBookEnd => Api(nameof(urlBookEnd));
    public static string urlBookResult => Api(nameof(urlBookResult));
    public static string urlBookStemQuiz => Api(nameof(urlBookStemQuiz));
    public static string urlBookStemQuizStart => Api(nameof(urlBookStemQuizStart));
    public static string urlBookStemQuizAnswer => Api(nameof(urlBookStemQuizAnswer));
    public static string urlBookStemQuizEnd => Api(nameof(urlBookStemQuizEnd));
    public static string urlBookStemDiagram => Api(nameof(urlBookStemDiagram));
    public static string urlBookStemDiagramStart => Api(nameof(urlBookStemDiagramStart));
    public static string urlBookStemDiagramAnswer => Api(nameof(urlBookStemDiagramAnswer));
    public static string urlBookStemDiagramEnd => Api(nameof(urlBookStemDiagramEnd));
    public static string urlBookStemDiagramLocale => Api(nameof(urlBookStemDiagramLocale));
    public static string urlBookStemDiagramAudioPlay => Api(nameof(urlBookStemDiagramAudioPlay));
    public static string urlMyDiagram => Api(nameof(urlMyDiagram));
    public static string urlMyDiagramLocale => Api(nameof(urlMyDiagramLocale));
    public static string urlMyDiagramAudioPlay => Api(nameof(urlMyDiagramAudioPlay));
    public static string urlMyVoca => Api(nameof(urlMyVoca));
    public static string urlVocaAdd => Api(nameof(urlVocaAdd));
    public static string urlVocaBook => Api(nameof(urlVocaBook));
    public static string urlVocaRemove => Api(nameof(urlVocaRemove));
    public static string urlSearch => Api(nameof(urlSearch));
    public static string urlLanguage => Api(nameof(urlLanguage));
    public static string urlCalendar => Api(nameof(urlCalendar));
    public static string urlCollection => Api(nameof(urlCollection));
    public static string urlCourse => Api(nameof(urlCourse));

    /// <summary>
    /// These are static fields, not constants, so other code can reassign them at run time.
    /// </summary>
    public static int RequestTimeout = 30;
    public static int RequestConnectionTimeout = 10;
    #endregion

    #region App
    public const string AppID = "com.lorleria.stembook";
    public const string DevelopYn = "N";
    public static bool bIsSkipDeepLink = false;

    // 콘텐츠 저장 경로 ( / 로 끝남 )
    public static string ResourcePath => Application.persistentDataPath + "/";
    #endregion

    #region Diagram
    public const float fDiagramWidth = 420f;
    public const int maxCntDiagramShowListEdit = 35;
    public const int minCntDiagramShowListEdit = 5;
    public const int minCntDiagramShowListOrigin = 5;
    #endregion

    /// <summary>
    /// Each key's value equals its own name, and AppManager.PlayEffect loads the clip from
    /// Resources under whatever key it is given.
    /// </summary>
    public static class SoundEffectKey
    {
        public const string sound_common_button_default_in = "sound_common_button_default_in";
        public const string sound_common_sfx_error = "sound_common_sfx_error";
        public const string sound_lobby_sfx_touch = "sound_lobby_sfx_touch";
        public const string sound_study_map_sfx_character_in = "sound_study_map_sfx_character_in";
    }
}
