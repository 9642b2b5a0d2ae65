using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanterex.Communication.Udp.Portable
{
	/// <summary>
	/// Extension class for byte array data
	/// </summary>
    public static class ByteArrayExtensions
    {
		private static readonly int[] Empty = new int[0];

        /// <summary>
        /// Checks if any matching of supplied byte data found in the set
        /// </summary>
        /// <param name="self">Set of bytes</param>
        /// <param name="candidate">Set to identify</param>
        /// <returns>Array of integer representing byte array data</returns>
        public static int[] Locate(this byte[] self, byte[] candidate)
        {
            // Null or empty inputs, or a candidate longer than the data, give the shared empty
            // array.
            if (IsEmptyLocate(self, candidate))
            {
                return Empty;
            }

            var list = new List<int>();

            // Overlapping matches are all reported, so locating { 0 } in { 0, 0, 5 } gives { 0, 1
            // }.
            for (int i = 0; i < self.Length; i++)
            {
                if (!IsMatch(self, i, candidate))
                {
                    continue;
                }

                list.Add(i);
            }

            // An empty result is a new array here, never the shared Empty instance.
            return list.Count == 0 ? new int[0] : list.ToArray();
        }

        static bool IsMatch(byte[] array, int position, byte[] candidate)
        {
            // A match cannot start within candidate.Length - 1 bytes of the end, which keeps
            // array[position + i] in range.
            if (candidate.Length > (array.Length - position))
            {
                return false;
            }

            for (int i = 0; i < candidate.Length; i++)
            {
                if (array[position + i] != candidate[i])
                {
                    return false;
                }
            }

            return true;
        }

        static bool IsEmptyLocate(byte[] array, byte[] candidate)
        {
            return array == null
                || candidate == null
                || array.Length == 0
                || candidate.Length == 0
                || candidate.Length > array.Length;
        }
    }
}
