using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Nova.SampleFrameWork.Utilities
{
    /// <summary>
    /// Array helpers; each returns a new array holding the same element references.
    /// </summary>
    public static class ArrayUtils
    {
        /// <summary>
        /// first, then second, in a new array.
        /// </summary>
        public static T[] Append<T>(T[] first, T[] second)
        {
            T[] result = new T[first.Length + second.Length];
            Array.Copy(first, result, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }

        public static T[] AppendRefrence<T>(this T[] array, T item)
        {
            return Append(array, new[] { item });
        }

        public static T[] AppendRefrence<T>(this T[] array, T[] items)
        {
            return Append(array, items);
        }

        /// <summary>
        /// A new array with source's elements.
        /// </summary>
        public static T[] CopyRefrence<T>(this T[] array, T[] source)
        {
            return (T[])source.Clone();
        }

        public static T[] SliceRefrence<T>(this T[] array, int start)
        {
            return array.SliceRefrence(start, array.Length);
        }

        /// <summary>
        /// The elements from start up to, not including, end.
        /// </summary>
        public static T[] SliceRefrence<T>(this T[] array, int start, int end)
        {
            return array[start..end];
        }
    }

    public static class ZipUtils
    {
        /// <summary>
        /// The entries of a zip archive, name to bytes, in archive order; null or empty data gives
        /// no entries.
        /// </summary>
        public static Dictionary<string, byte[]> DecompressionData(byte[] data)
        {
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
            if (data == null || data.Length == 0)
            {
                return entries;
            }

            using (ZipArchive archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using (Stream stream = entry.Open())
                    {
                        MemoryStream content = new MemoryStream();
                        stream.CopyTo(content);
                        entries.Add(entry.FullName, content.ToArray());
                    }
                }
            }
            return entries;
        }
    }
}

namespace Nova.SampleFrameWork.Utilities.PrimitiveTypeOperation
{
    public static class ByteOperation
    {
        /// <summary>
        /// source with bits startBit to endBit (inclusive) replaced by the low bits of value.
        /// </summary>
        public static byte SetBitsValue(byte source, int startBit, int endBit, int value)
        {
            int mask = ((1 << (endBit - startBit + 1)) - 1) << startBit;
            return (byte)((source & ~mask) | ((value << startBit) & mask));
        }
    }
}
