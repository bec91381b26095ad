// Stands for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject) on a device: the Java calls the game makes
// are answered from this machine's settings (java.util.Locale.getDefault() is the current culture).
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        readonly object target;

        internal AndroidJavaObject(string className, object target) { this.className = className; this.target = target; }

        /// <summary>
        /// Arguments are ignored here, unlike Unity, which passes them to the Java method; only the
        /// two Locale calls below get an answer.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, false);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, true);

        object Invoke(string methodName, bool isStatic)
        {
            switch (className + (isStatic ? "." : "#") + methodName)
            {
                case "java.util.Locale.getDefault":
                    return new AndroidJavaObject(className, CultureInfo.CurrentCulture);
                case "java.util.Locale#getCountry":
                    var culture = (CultureInfo)target;
                    return culture.Name.Length == 0 || culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName;
                default:
                    throw new MissingMethodException(className, methodName);
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null) { }
    }
}
