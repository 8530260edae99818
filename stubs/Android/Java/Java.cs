// Stands in for the Java interop types of .NET for Android (Mono.Android, Java.Interop): the root
// Java.Lang.Object, the exception the app catches, and the array wrapper a Java.Lang.Object[]
// becomes when passed where one Java object is expected.
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object
    {
        public static implicit operator Object(Object[] value) => new Java.Interop.JavaObjectArray<Object>(value);
    }

    public class IllegalArgumentException : System.Exception
    {
    }
}

namespace Java.Interop
{
    public class JavaObjectArray<T> : Java.Lang.Object
    {
        public JavaObjectArray(IList<T> items)
        {
            Items = items;
        }

        public IList<T> Items { get; }
    }
}
