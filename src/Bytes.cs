/*
 * Converts between strings and byte arrays by copying the raw memory of the chars, two bytes per
 * UTF-16 code unit in the machine's byte order, with no encoding step in between.
 */
using System;
using UnityEngine;

namespace Oblerio
{
	public static class Bytes
	{
		public static byte[] StringToBytes(string str)
		{
			// Two bytes per char, so "AB" gives a 4-byte array.
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		public static string BytesToString(byte[] bytes)
		{
			// Halves the byte count, so 4 bytes give back 2 chars.
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
	}
}
