/*
 * Converts text between a 36-symbol alphabet and a 32-symbol alphabet by regrouping bits.
 * EncodeText upper-cases the input, turns each character into its 6-bit index, pads the bit stream
 * with zeros to a multiple of five and emits one symbol per 5-bit group. DecodeText reads 5 bits
 * per symbol and regroups them into 6-bit indices. Both use static tables built once by the static
 * constructor. For example, "AB" encodes to "ACA", which decodes back to "AB".
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.Tools
{
	class HumanBase32
	{
		/// <summary>
		/// 36 symbols: the index 0–35 of a plain character is its 6-bit value.
		/// </summary>
		private static char[] encodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();
		/// <summary>
		/// 32 symbols, one for each 5-bit value of the encoded form.
		/// </summary>
		private static char[] decodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789".ToCharArray();

		public const int Base = 32;

		private static Dictionary<char, int> _encodingDictionary = new Dictionary<char, int>();
		private static Dictionary<int, char> _decodingDictionary = new Dictionary<int, char>();

		private static Dictionary<int, char> _encodingDictionary2 = new Dictionary<int, char>();
		private static Dictionary<char, int> _decodingDictionary2 = new Dictionary<char, int>();

		/// <summary>
		/// Builds a char-to-index table and an index-to-char table for each of the two alphabets.
		/// </summary>
		static HumanBase32()
		{
			FillDecodingDictionary();
			FillEncodingDictionary();
			FillDecodingDictionary2();
			FillEncodingDictionary2();
		}

		private static void FillEncodingDictionary()
		{
			for (int i = 0; i < encodeChars.Length; i++)
			{
				_encodingDictionary.Add(encodeChars[i], i);
			}
		}

		private static void FillDecodingDictionary()
		{
			for (int i = 0; i < decodeChars.Length; i++)
			{
				_decodingDictionary.Add(i, decodeChars[i]);
			}
		}


		private static void FillEncodingDictionary2()
		{
			for (int i = 0; i < encodeChars.Length; i++)
			{
				_encodingDictionary2.Add(i, encodeChars[i]);
			}
		}

		private static void FillDecodingDictionary2()
		{
			for (int i = 0; i < decodeChars.Length; i++)
			{
				_decodingDictionary2.Add(decodeChars[i], i);
			}
		}


		public static string EncodeText(string text)
		{
			return EncodeTextCore(ref text);
		}

		public static string DecodeText(string text)
		{
			return DecodeTextCore(ref text);
		}

		private static string EncodeTextCore(ref string text)
		{
			var result = "";
			text = text.ToUpper();
			int rawInputLength = text.Length;
			char[] rawInput = text.ToCharArray();
			const int keyCharLength = 6;
			const int encodedKeyCharLength = 5;
			var inputData = new Queue<bool>();
			for (var i = 0; i < rawInputLength; i++)
			{
				int ecHar = 0;
				// A character outside the 36-symbol alphabet, such as '-' or a space, leaves ecHar
				// at 0 and so encodes like 'A'.
				_encodingDictionary.TryGetValue(rawInput[i], out ecHar);
				for (var j = 0; j < keyCharLength; j++)
				{
					// Bits are queued least significant first, six per input character.
					inputData.Enqueue(((ecHar >> j) & 1) > 0);
				}
			}

			if (inputData.Count > 0)
			{
				// Pads with zero bits up to a multiple of 5: 2 characters give 12 bits, padded to
				// 15, which yields 3 output symbols.
				if ((inputData.Count % encodedKeyCharLength) != 0)
				{
					var fillVoola = encodedKeyCharLength - (inputData.Count % encodedKeyCharLength);
					// Fill with falses
					for (var i = 0; i < fillVoola; i++)
					{
						inputData.Enqueue(false);
					}

				}
			}

			var counter = 0;

			while (inputData.Count >= encodedKeyCharLength)
			{
				var sq = 0;
				for (var j = 0; j < encodedKeyCharLength; j++)
				{
					// Rebuilds each 5-bit value least significant first, so it lies in 0–31 and
					// always has a symbol.
					sq |= (inputData.Dequeue() ? 1 : 0) << j;
				}
				char ch = '#';
				_decodingDictionary.TryGetValue(sq, out ch);
				result = result + new string(ch, 1);

				counter++;
			}

			return result;

		}


		private static string DecodeTextCore(ref string text)
		{
			var result = "";
			text = text.ToUpper();

			const int keyCharLength = 6;
			const int encodedKeyCharLength = 5;

			var rawInputLength = text.Length;
			var rawInput = text.ToCharArray();

			var outputData = new Queue<bool>();

			for (var i = 0; i < rawInputLength; i++)
			{
				int ecHar = 0;
				// A character outside the 32-symbol alphabet, such as 'I' or '0', decodes as value
				// 0.
				_decodingDictionary2.TryGetValue(rawInput[i], out ecHar);

				for (var j = 0; j < encodedKeyCharLength; j++)
				{
					outputData.Enqueue(((ecHar >> j) & 1) > 0);
				}
			}

			var counter = 0;
			// Fewer than 6 leftover bits are dropped; "ACA" gives 15 bits, which become "AB" plus
			// 3 unused bits.
			while (outputData.Count >= keyCharLength)
			{
				var sq = 0;
				for (var j = 0; j < keyCharLength; j++)
				{
					sq |= (outputData.Dequeue() ? 1 : 0) << j;
				}
				char ch = '#';
				// Values 36–63 have no entry in the table, so ch becomes '\0' for them.
				_encodingDictionary2.TryGetValue(sq, out ch);
				result = result + new string(ch, 1);

				counter++;
			}

			return result;
		}



	}
}
