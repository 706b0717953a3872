/*
 * Turns a .NET string into bytes through Java's String.getBytes, which encodes with the platform's
 * default charset.
 */
using System;
using Java.Lang;
namespace IxdeTia.Extensions
{
   public static class JavaStringExtensions
    {
        public static byte[] ToJavaByteArray(this string value)
        {
            using (var javaString = new Java.Lang.String(value.ToCharArray()))
            {
                return javaString.GetBytes();
            }
        }
    }
}
