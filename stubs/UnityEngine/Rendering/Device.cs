// The engine stand-in: device services (vibration, movies, on-screen keyboard, caches, sleep, Java calls) do nothing and give defaults.
using System;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static void Vibrate() { }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => true;
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation }

    /// <summary>There is no on-screen keyboard: one opened is never shown.</summary>
    public class TouchScreenKeyboard
    {
        public static bool hideInput;
        public string text;
        public bool active;
        public bool done;
        public bool wasCanceled;

        private TouchScreenKeyboard(string text) { this.text = text; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
            => new TouchScreenKeyboard(text);
    }

    public static class Caching
    {
        public static bool ready => true;

        public static bool ClearCache() => true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>There is no Java: calls do nothing and give defaults.</summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject() { }

        public T GetStatic<T>(string fieldName) => default;

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => default;

        public T CallStatic<T>(string methodName, params object[] args) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public delegate void AndroidJavaRunnable();
}
