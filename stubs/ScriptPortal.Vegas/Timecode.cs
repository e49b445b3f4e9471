// Stand-in for the video editor's scripting API (ScriptPortal.Vegas): a time value in
// milliseconds, written from the calls that the extension makes. Not the editor's own code.
using System;
using System.Collections.Generic;

namespace ScriptPortal.Vegas
{
    public class Timecode : IComparable<Timecode>
    {
        readonly double milliseconds;

        public Timecode() : this(0) { }

        public Timecode(double milliseconds)
        {
            this.milliseconds = milliseconds;
        }

        public static Timecode FromMilliseconds(double milliseconds)
        {
            return new Timecode(milliseconds);
        }

        public double ToMilliseconds()
        {
            return milliseconds;
        }

        public int CompareTo(Timecode other)
        {
            return milliseconds.CompareTo(other.milliseconds);
        }

        public static Timecode operator +(Timecode a, Timecode b) { return new Timecode(a.milliseconds + b.milliseconds); }
        public static Timecode operator -(Timecode a, Timecode b) { return new Timecode(a.milliseconds - b.milliseconds); }
        public static bool operator <(Timecode a, Timecode b) { return a.milliseconds < b.milliseconds; }
        public static bool operator >(Timecode a, Timecode b) { return a.milliseconds > b.milliseconds; }
        public static bool operator <=(Timecode a, Timecode b) { return a.milliseconds <= b.milliseconds; }
        public static bool operator >=(Timecode a, Timecode b) { return a.milliseconds >= b.milliseconds; }

        public static bool operator ==(Timecode a, Timecode b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.milliseconds == b.milliseconds;
        }

        public static bool operator !=(Timecode a, Timecode b) { return !(a == b); }

        public override bool Equals(object obj)
        {
            return obj is Timecode other && this == other;
        }

        public override int GetHashCode()
        {
            return milliseconds.GetHashCode();
        }

        public override string ToString()
        {
            // This stub writes the milliseconds followed by " ms", unlike Vegas, whose Timecode
            // formats the time as a timecode string.
            return milliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ms";
        }
    }

    static class TimeOrder
    {
        /// <summary>Inserts item after every element whose time is not later than its own.</summary>
        internal static void InsertInOrder<T>(this List<T> list, T item, Func<T, Timecode> time)
        {
            int index = list.FindIndex(other => time(other) > time(item));
            list.Insert(index < 0 ? list.Count : index, item);
        }
    }
}
