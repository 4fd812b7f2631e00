// Stand-in for the Java.* part of Mono.Android (Java.Lang, Java.IO, Java.Util) the app calls.
using System;

namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    /// <summary>Root of every bound type; wraps a .NET value when converted from int or string.</summary>
    public class Object : IDisposable
    {
        internal object Value;

        public Object()
        {
        }

        internal Object(object value)
        {
            Value = value;
        }

        /// <summary>
        /// Empty here; in Mono.Android, Dispose releases the object's JNI reference.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString()
        {
            return Value != null ? Convert.ToString(Value) : base.ToString();
        }

        public static implicit operator Object(int value)
        {
            // Mono.Android converts an int to a Java.Lang.Integer; here it becomes a plain Object
            // holding the number.
            return new Object(value);
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new String(value);
        }

        public static explicit operator int(Object value)
        {
            // A wrapped number converts; a string or any other object does not (as in Mono.Android).
            return value == null ? 0 : Convert.ToInt32(value.Value is string || value.Value == null ? (object)value : value.Value);
        }

        public static explicit operator float(Object value)
        {
            return value == null ? 0 : Convert.ToSingle(value.Value is string || value.Value == null ? (object)value : value.Value);
        }

        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string value) : base(value)
        {
        }
    }

    public class Runnable : Object
    {
        private readonly Action action;

        public Runnable(Action action)
        {
            this.action = action;
        }

        public void Run()
        {
            action?.Invoke();
        }
    }

    public sealed class Class : Object
    {
        internal Type Type;

        public static Class FromType(Type type)
        {
            return new Class { Type = type };
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        internal string Path;

        public File(string path)
        {
            Path = path;
        }
    }
}

namespace Java.Util
{
    public sealed class Objects : Java.Lang.Object
    {
        public static Java.Lang.Object RequireNonNull(Java.Lang.Object obj)
        {
            // Java throws NullPointerException here; this stub throws a .NET
            // NullReferenceException.
            if (obj == null)
                throw new NullReferenceException();
            return obj;
        }
    }
}
