// Stand-in for Mono.Android: Android.Runtime (JNI ownership, the binding attributes, IJavaObject
// and JavaCast).
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Ignored here: the handle and this value are never used by the Object constructor that takes
    /// them.
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public interface IJavaObject
    {
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string Signature { get; }

        public string Connector { get; }
    }

    public static class Extensions
    {
        /// <summary>Objects here are plain .NET objects, so the cast is a .NET cast.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // A plain .NET cast throws InvalidCastException when the object does not implement
            // TResult. Mono.Android's JavaCast checks against the Java type instead.
            return (TResult)instance;
        }
    }
}
