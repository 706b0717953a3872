// Stand-in for Mono.Android's Android.Runtime namespace.
namespace Android.Runtime
{
    using System;

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        // Android copies library resource ids into the app's Resource class; here every id is
        // already final in one assembly, so there is nothing to update.
        public static void UpdateIdValues() { }
    }
}
