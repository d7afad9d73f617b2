using System.Runtime.InteropServices;
using System.Text;

namespace App.Strings
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        internal static byte[] EncodedBytes;
        internal static string[] DecodedStrings;

        /// <summary>
        /// Decodes one slice of the buffer as UTF-8 and stores the result in the cache slot, so
        /// later calls for the same index skip decoding. The offset and count are byte positions,
        /// not character positions. One character can take several bytes, so the count is not the
        /// string's length.
        /// </summary>
        private static string Decode(int index, int offset, int count)
        {
            // Throws if the offset plus count runs past the end of EncodedBytes. Each accessor's
            // pair must therefore stay within the 1000 bytes the buffer holds.
            string text = Encoding.UTF8.GetString(EncodedBytes, offset, count);
            // There is no lock. Two threads that miss the cache together both decode the same
            // slice and both write the slot. The stored values are equal, so the later write only
            // replaces the earlier one.
            DecodedStrings[index] = text;
            return text;
        }
        public static string DecodedText00()
        {
            // A null slot means the string has not been decoded yet. After the first call, the
            // slot holds the decoded string and is returned as is.
            return DecodedStrings[0] ?? Decode(0, 0, 55);
        }
        public static string DecodedText01()
        {
            // The offsets run back to back: each one is the previous offset plus the previous
            // count. Here 0 + 55 gives 55, and the next entry starts at 55 + 70 = 125. Changing
            // one entry's length means shifting every later offset by the same amount.
            return DecodedStrings[1] ?? Decode(1, 55, 70);
        }
        public static string DecodedText02()
        {
            return DecodedStrings[2] ?? Decode(2, 125, 3);
        }

        public static string DecodedText03()
        {
            return DecodedStrings[3] ?? Decode(3, 128, 111);
        }

        public static string DecodedText04()
        {
            return DecodedStrings[4] ?? Decode(4, 239, 46);
        }

        public static string DecodedText05()
        {
            return DecodedStrings[5] ?? Decode(5, 285, 15);
        }

        public static string DecodedText06()
        {
            return DecodedStrings[6] ?? Decode(6, 300, 35);
        }

        public static string DecodedText07()
        {
            return DecodedStrings[7] ?? Decode(7, 335, 23);
        }

        public static string DecodedText08()
        {
            return DecodedStrings[8] ?? Decode(8, 358, 10);
        }

        public static string DecodedText09()
        {
            // A one-byte slice, so it decodes to a single character from the single-byte range of
            // UTF-8.
            return DecodedStrings[9] ?? Decode(9, 368, 1);
        }

        public static string DecodedText10()
        {
            return DecodedStrings[10] ?? Decode(10, 369, 10);
        }

        public static string DecodedText11()
        {
            return DecodedStrings[11] ?? Decode(11, 379, 1);
        }

        public static string DecodedText12()
        {
            return DecodedStrings[12] ?? Decode(12, 380, 12);
        }

        public static string DecodedText13()
        {
            return DecodedStrings[13] ?? Decode(13, 392, 36);
        }

        public static string DecodedText14()
        {
            return DecodedStrings[14] ?? Decode(14, 428, 19);
        }

        public static string DecodedText15()
        {
            return DecodedStrings[15] ?? Decode(15, 447, 4);
        }

        public static string DecodedText16()
        {
            return DecodedStrings[16] ?? Decode(16, 451, 22);
        }

        public static string DecodedText17()
        {
            return DecodedStrings[17] ?? Decode(17, 473, 1);
        }

        public static string DecodedText18()
        {
            return DecodedStrings[18] ?? Decode(18, 474, 15);
        }
        public static string DecodedText19()
        {
            return DecodedStrings[19] ?? Decode(19, 489, 15);
        }

        public static string DecodedText20()
        {
            return DecodedStrings[20] ?? Decode(20, 504, 15);
        }

        public static string DecodedText21()
        {
            return DecodedStrings[21] ?? Decode(21, 519, 15);
        }

        public static string DecodedText22()
        {
            return DecodedStrings[22] ?? Decode(22, 534, 16);
        }

        public static string DecodedText23()
        {
            // This entry runs from byte 550 to 629, and the next entry starts at 630 = 550 + 80.
            return DecodedStrings[23] ?? Decode(23, 550, 80);
        }

        public static string DecodedText24()
        {
            return DecodedStrings[24] ?? Decode(24, 630, 9);
        }

        public static string DecodedText25()
        {
            return DecodedStrings[25] ?? Decode(25, 639, 16);
        }
        public static string DecodedText26()
        {
            return DecodedStrings[26] ?? Decode(26, 655, 6);
        }

        public static string DecodedText27()
        {
            return DecodedStrings[27] ?? Decode(27, 661, 27);
        }

        public static string DecodedText28()
        {
            return DecodedStrings[28] ?? Decode(28, 688, 10);
        }

        public static string DecodedText29()
        {
            return DecodedStrings[29] ?? Decode(29, 698, 39);
        }

        public static string DecodedText30()
        {
            return DecodedStrings[30] ?? Decode(30, 737, 4);
        }

        public static string DecodedText31()
        {
            return DecodedStrings[31] ?? Decode(31, 741, 8);
        }

        public static string DecodedText32()
        {
            return DecodedStrings[32] ?? Decode(32, 749, 17);
        }

        public static string DecodedText33()
        {
            return DecodedStrings[33] ?? Decode(33, 766, 11);
        }

        public static string DecodedText34()
        {
            return DecodedStrings[34] ?? Decode(34, 777, 11);
        }

        public static string DecodedText35()
        {
            return DecodedStrings[35] ?? Decode(35, 788, 18);
        }

        public static string DecodedText36()
        {
            return DecodedStrings[36] ?? Decode(36, 806, 11);
        }

        public static string DecodedText37()
        {
            return DecodedStrings[37] ?? Decode(37, 817, 6);
        }

        public static string DecodedText38()
        {
            return DecodedStrings[38] ?? Decode(38, 823, 49);
        }

        public static string DecodedText39()
        {
            return DecodedStrings[39] ?? Decode(39, 872, 46);
        }

        public static string DecodedText40()
        {
            return DecodedStrings[40] ?? Decode(40, 918, 27);
        }

        public static string DecodedText41()
        {
            return DecodedStrings[41] ?? Decode(41, 945, 29);
        }

        public static string DecodedText42()
        {
            return DecodedStrings[42] ?? Decode(42, 974, 13);
        }

        public static string DecodedText43()
        {
            // The last entry ends at 987 + 13 = 1000, which is exactly the length of EncodedBytes.
            // An entry added after this one needs its bytes appended to the buffer and a new cache
            // slot.
            return DecodedStrings[43] ?? Decode(43, 987, 13);
        }

        /// <summary>
        /// The static constructor runs before the first accessor call, so the cache array and the
        /// decoded buffer both exist before Decode reads them.
        /// </summary>
        static StringTable()
        {
            // Holds one slot per accessor, indices 0 to 43. An index of 44 or more would throw, so
            // adding an accessor means growing this array too.
            DecodedStrings = new string[44];
            // Holds every entry's bytes in one encoded buffer. It is still encoded here and is
            // only turned into UTF-8 by the loop that follows.
            EncodedBytes = new byte[] { 194, 223, 220, 217, 221, 149, 131, 130, 192, 207, 207, 198, 136, 201, 197, 211, 223, 201, 150, 218, 209, 210, 147, 237, 221, 192, 196, 229, 223, 195, 216, 208, 198, 226, 251, 253, 207, 252, 245, 227, 225, 173, 238, 224, 240, 226, 246, 186, 248, 247, 247, 254, 215, 251, 161, 187, 228, 250, 245, 230, 242, 246, 224, 240, 215, 205, 139, 156, 156, 157, 137, 131, 150, 179, 129, 134, 131, 218, 213, 195, 153, 154, 140, 156, 153, 144, 142, 132, 188, 156, 205, 193, 208, 135, 149, 135, 175, 165, 188, 138, 175, 187, 169, 170, 173, 177, 185, 143, 169, 250, 226, 166, 181, 174, 182, 173, 142, 186, 174, 141, 179, 180, 181, 236, 227, 144, 145, 129, 103, 68, 82, 64, 66, 67, 77, 2, 23, 13, 16, 1, 14, 112, 77, 75, 94, 84, 79, 74, 30, 113, 104, 29, 3, 3, 30, 1, 13, 23, 99, 92, 100, 61, 60, 50, 46, 119, 58, 57, 43, 35, 65, 113, 118, 107, 97, 82, 127, 121, 83, 112, 106, 48, 41, 46, 37, 61, 35, 39, 54, 63, 95, 93, 62, 38, 36, 69, 78, 3, 5, 6, 7, 67, 39, 4, 5, 12, 11, 76, 90, 56, 16, 11, 17, 18, 25, 82, 67, 65, 64, 95, 70, 89, 68, 91, 122, 107, 27, 40, 40, 46, 62, 36, 109, 118, 115, 118, 104, 116, 114, 36, 42, 43, 52, 48, 61, 62, 40, 52, 61, 61, 127, 59, 37, 56, 58, 121, 138, 223, 205, 209, 218, 128, 198, 204, 212, 194, 211, 194, 212, 206, 212, 209, 150, 155, 146, 150, 148, 132, 156, 204, 143, 131, 158, 129, 135, 246, 215, 214, 239, 251, 252, 164, 194, 238, 226, 234, 247, 226, 231, 228, 237, 232, 169, 206, 200, 183, 243, 246, 165, 238, 161, 173, 188, 170, 188, 244, 248, 186, 193, 198, 209, 154, 213, 217, 192, 215, 192, 136, 140, 216, 145, 220, 214, 201, 211, 141, 142, 143, 136, 138, 196, 208, 211, 159, 158, 156, 151, 223, 152, 150, 130, 144, 184, 229, 171, 166, 163, 224, 190, 168, 177, 182, 172, 181, 133, 168, 160, 160, 137, 175, 183, 173, 191, 179, 159, 178, 167, 189, 164, 225, 58, 118, 100, 56, 176, 167, 196, 162, 138, 194, 160, 133, 206, 131, 160, 205, 184, 130, 201, 176, 154, 27, 211, 180, 142, 211, 161, 137, 223, 183, 128, 219, 134, 183, 20, 217, 157, 141, 228, 131, 187, 228, 135, 133, 233, 136, 164, 47, 127, 126, 125, 124, 55, 86, 85, 52, 122, 123, 60, 85, 90, 62, 125, 124, 59, 100, 103, 59, 9, 24, 30, 133, 251, 235, 128, 240, 214, 136, 244, 245, 74, 141, 214, 233, 150, 240, 228, 147, 198, 255, 144, 245, 234, 95, 156, 209, 246, 155, 234, 208, 106, 167, 209, 205, 165, 236, 192, 119, 98, 175, 224, 193, 170, 217, 225, 101, 182, 194, 220, 178, 253, 211, 125, 87, 190, 243, 208, 189, 200, 242, 116, 185, 50, 15, 67, 12, 54, 149, 140, 65, 2, 35, 76, 63, 3, 135, 72, 46, 30, 86, 52, 17, 132, 159, 80, 25, 35, 95, 23, 49, 150, 91, 46, 33, 102, 57, 37, 98, 30, 39, 163, 221, 240, 236, 231, 243, 231, 234, 195, 234, 254, 205, 170, 183, 211, 240, 248, 232, 254, 246, 227, 191, 125, 19, 48, 121, 119, 95, 3, 91, 106, 5, 94, 97, 14, 104, 124, 11, 94, 103, 8, 68, 74, 22, 98, 117, 20, 71, 76, 198, 145, 156, 157, 129, 153, 153, 145, 155, 190, 228, 175, 172, 160, 170, 190, 172, 182, 166, 164, 182, 175, 169, 160, 170, 173, 245, 160, 184, 179, 179, 255, 155, 148, 235, 146, 228, 149, 145, 226, 55, 188, 157, 8, 195, 154, 190, 198, 158, 130, 207, 171, 189, 202, 185, 181, 201, 177, 167, 212, 167, 175, 212, 184, 153, 222, 174, 132, 218, 132, 179, 222, 135, 134, 231, 131, 149, 228, 183, 140, 225, 163, 179, 237, 155, 138, 237, 188, 181, 91, 107, 113, 91, 127, 108, 121, 72, 96, 127, 120, 101, 98, 103, 103, 47, 69, 68, 24, 27, 1, 8, 30, 12, 15, 78, 7, 14, 2, 74, 5, 21, 19, 85, 23, 31, 24, 22, 31, 20, 19, 31, 3, 24, 2, 18, 90, 30, 56, 3, 63, 32, 42, 2, 35, 41, 55, 47, 37, 8, 34, 10, 43, 33, 47, 55, 61, 29, 55, 44, 44, 49, 51, 42, 30, 48, 59, 50, 29, 54, 197, 197, 236, 200, 218, 206, 249, 223, 206, 248, 232, 233, 156, 202, 201, 159, 201, 200, 229, 153, 158, 146, 156, 87, 0, 63, 92, 58, 42, 93, 12, 53, 170, 103, 0, 17, 180, 175, 172, 160, 162, 111, 24, 37, 109, 34, 28, 191, 186, 119, 0, 61, 117, 58, 4, 119, 38, 2, 122, 34, 54, 123, 31, 9, 6, 117, 121, 5, 121, 127, 204, 1, 96, 79, 12, 123, 79, 10, 113, 69, 218, 17, 76, 104, 20, 76, 92, 23, 66, 115, 208, 29, 97, 113, 24, 127, 127, 32, 67, 65, 37, 68, 104, 227, 46, 72, 100, 44, 80, 78, 228, 41, 89, 90, 53, 90, 66, 52, 121, 97, 242, 56, 102, 89, 61, 72, 120, 57, 178, 143, 196, 142, 174, 15, 199, 135, 153, 206, 182, 169, 202, 173, 145, 206, 177, 179, 211, 178, 154, 17, 208, 160, 134, 216, 159, 137, 22, 219, 191, 145, 231, 157, 129, 41, 226, 171, 157, 225, 156, 134, 235, 138, 142, 236, 143, 161, 52, 241, 171, 157, 242, 191, 137, 241, 143, 151, 48, 253, 136, 146, 255, 181, 207, 134, 253, 221, 130, 204, 208, 129, 230, 219, 140, 251, 242, 73, 136, 196, 202, 150, 226, 245, 94, 147, 247, 225, 158, 237, 225, 157, 215, 199, 153, 239, 198, 107, 164, 208, 202, 164, 239, 193 };
            // Decodes the whole buffer in place once, before any accessor can run, so every later
            // read sees plain UTF-8 bytes. Each byte is XORed with its own index and with 170.
            // Byte 0 becomes 194 ^ 0 ^ 170, and byte 1 becomes 223 ^ 1 ^ 170. Because the key
            // depends on position, reordering, inserting or removing bytes changes how every
            // following byte decodes.
            for (int index = 0; index < EncodedBytes.Length; index++)
            {
                EncodedBytes[index] = (byte)(EncodedBytes[index] ^ index ^ 170);
            }
        }

    }
}
