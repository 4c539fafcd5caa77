using System;

namespace UtilsLibrary.Tools
{
    /// <summary>
    /// Int arrays to bytes and back: 4 bytes an int in BitConverter order, no header.
    /// </summary>
    public static class Convert
    {
        public static byte[] ArrayIntToByte(int[] values)
        {
            byte[] bytes = new byte[values.Length * sizeof(int)];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static int[] ArrayByteToInt(byte[] bytes)
        {
            int[] values = new int[bytes.Length / sizeof(int)];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * sizeof(int));
            return values;
        }
    }
}
