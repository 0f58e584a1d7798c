// Stand-in for the Unity engine's enums, with the engine's own numbers.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only Space here; Unity's KeyCode lists every keyboard key, mouse button and joystick
        /// button.
        /// </summary>
        Space = 32
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum TextureFormat { RGB24 = 3 }
}
