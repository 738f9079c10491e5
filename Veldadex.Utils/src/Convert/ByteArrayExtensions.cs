/*
 * Converts a sequence of ints to bytes and back, four bytes per int in the machine's native byte
 * order via BitConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Veldadex.Utils.Convert {
    public static class ByteArrayExtensions {
        public static IEnumerable<byte> ToBytes(this IEnumerable<int> intValues) =>
            intValues.SelectMany(i => BitConverter.GetBytes(i));
        public static IEnumerable<int> ToIntValues(this IEnumerable<byte> bytes) =>
            bytes.Buffer(4).Select(i => BitConverter.ToInt32(i.ToArray(), 0));
    }
}
