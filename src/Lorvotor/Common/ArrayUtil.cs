/*
 * Static helpers for arrays and sequences: one writes a single value into every slot of an array,
 * one picks the smallest element of a sequence through IComparable, and two search an inclusive
 * index range of a byte array for a byte, forward or backward, returning its index or -1.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Lorvotor.Common {
    public static class ArrayUtil {
        public static void Fill(Array array, Object o) {
            for (int i = 0; i < array.Length; i++) {
                array.SetValue(o, i);
            }
        }

        /// <summary>
        /// Returns default(T) for an empty sequence and the first element when T does not implement
        /// IComparable; otherwise the loop enumerates the sequence again from its start, so the
        /// first element is compared with itself harmlessly.
        /// </summary>
        public static T Min<T>(IEnumerable<T> list) {
            IEnumerator<T> first = list.GetEnumerator();
            if (!first.MoveNext()) {
                return default(T);
            }
            if (!typeof(IComparable).IsAssignableFrom(typeof(T))) {
                return first.Current;
            }
            T min = first.Current;
            foreach (T o in list) {
                IComparable min2 = (IComparable)min;
                IComparable current = (IComparable)o;
                // If the current minimum is null, no comparison is made, so a null minimum is
                // never replaced.
                if (min2 != null && min2.CompareTo(current) > 0) {
                    min = o;
                }
            }
            return min;
        }

        /// <summary>
        /// Both start and end are inclusive; for example start 2, end 2 checks only buff[2], and
        /// end 1 with start 2 returns -1 without reading the array.
        /// </summary>
        public static int IndexOfByte(byte[] buff, byte b, int start, int end) {
            if (end < start) {
                return -1;
            }
            for (int i = start; i <= end; i++) {
                if (buff[i] == b) {
                    return i;
                }
            }
            return -1;
        }

        public static int LastIndexOfByte(byte[] buff, byte b, int start, int end) {
            if (end < start) {
                return -1;
            }
            for (int i = end; i >= start; i--) {
                if (buff[i] == b) {
                    return i;
                }
            }
            return -1;
        }    
    }
}
