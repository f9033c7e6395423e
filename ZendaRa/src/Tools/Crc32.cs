/*
 * Computes the CRC-32 checksum as a HashAlgorithm. The constructor seeds the register, and
 * HashCore folds each byte into it with one lookup in a 256-entry table that is built once per
 * process. HashFinal complements the register and returns its four bytes, most significant first.
 * HashAlgorithm calls Initialize after finishing each hash, so one instance can hash several
 * inputs in turn.
 */
using System;
using System.Security.Cryptography;

namespace ZendaRa.Tools
{
    /// <summary>
    /// The standard CRC-32 (polynomial 0xEDB88320 reflected, seed and final XOR 0xFFFFFFFF) as a
    /// HashAlgorithm. The hash is the 4 bytes of the CRC, most significant first.
    /// </summary>
    public class Crc32 : HashAlgorithm
    {
        private static readonly uint[] Table = CreateTable();

        private uint _crc;

        public Crc32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        public override void Initialize()
        {
            _crc = 0xFFFFFFFF;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
            {
                _crc = (_crc >> 8) ^ Table[(_crc ^ array[i]) & 0xFF];
            }
        }

        protected override byte[] HashFinal()
        {
            // For the standard check input "123456789" the complemented value is 0xCBF43926, which
            // comes out as the bytes CB F4 39 26.
            uint value = ~_crc;
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint entry = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    entry = (entry & 1) != 0 ? (entry >> 1) ^ 0xEDB88320 : entry >> 1;
                }
                table[i] = entry;
            }
            return table;
        }
    }
}
