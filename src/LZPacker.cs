/*
 * Compresses and restores byte arrays with a small LZ77-style scheme. The output starts with a
 * 5-byte header holding a magic number and the 24-bit original length, followed by literal runs
 * and back-references. Encode greedily takes the longest earlier match found by FindLongestMatch
 * at each position, and otherwise grows a literal run. Decode reads the magic number to choose the
 * bit layout, then replays the tokens. Both call initLzParams first; it sets the static fields
 * that decide how a back-reference splits bits between distance and length.
 */
using UnityEngine;

public static class LZPacker {
    /// <summary>
    /// Current format: 5 length bits, giving match lengths 2 to 33 and distances up to 1023.
    /// </summary>
    private const int LZ_MAGIC_NUMBER = 30857;
    private const int LZ_LENGTH_BITS = 5;
    private const int LZ_MIN_WORD_LENGTH = 3;

    /// <summary>
    /// Older format that Decode still accepts: 6 length bits, so lengths run 2 to 65 but distances
    /// only up to 511.
    /// </summary>
    private const int LZ_MAGIC_NUMBER_SAVE_VERSION_1 = 30855;
    private const int LZ_LENGTH_BITS_SAVE_VERSION_1 = 6;
    private const int LZ_MIN_WORD_LENGTH_SAVE_VERSION_1 = 3;

    private static int lzLengthBits;
    private static int lzLengthMask;
    private static int lzMaxDistance;
    private static int lzMinWordLength;
    private static int lzMaxWorldLength;


    /// <summary>
    /// Distance and length share 15 bits, and lengthBits of them hold the length. With 5 bits the
    /// mask is 31, the maximum distance is 1 &lt;&lt; 10 = 1024 (a window 1023 bytes back) and the
    /// maximum length is 32 + 3 - 2 = 33, stored as length minus 2.
    /// </summary>
    private static void initLzParams(int lengthBits, int minWordLength) {
        lzLengthBits = lengthBits;
        lzMinWordLength = minWordLength;

        lzLengthMask = (1 << lzLengthBits) - 1;
        lzMaxDistance = 1 << (15 - lzLengthBits);
        lzMaxWorldLength = (1 << lzLengthBits) + lzMinWordLength - 2;
    }

    /// <summary>
    /// Scans each start from searchFrom to searchTo - minMatchLength against the pattern. It
    /// returns the first full-length match at once. Otherwise it returns the earliest start of the
    /// longest match, or -1 when no match reaches minMatchLength, because the best length starts at
    /// minMatchLength - 1. A match may run past searchTo into the pattern itself.
    /// </summary>
    private static int FindLongestMatch(byte[] buffer, int searchFrom, int searchTo, int patternPosition, int patternLength, int minMatchLength, out int matchLength) {
        int currentMaxMatchLength = minMatchLength - 1;
        int currentMaxMatchStart = -1;

        int matchIndex;
        int searchStart = searchFrom;
        for (; searchStart <= searchTo - minMatchLength; searchStart++) {
            matchIndex = 0;
            while (matchIndex < patternLength && buffer[searchStart + matchIndex] == buffer[patternPosition + matchIndex]) {
                matchIndex++;
            }
            if (matchIndex >= patternLength) {
                matchLength = patternLength;
                return searchStart;
            }
            if (matchIndex > currentMaxMatchLength) {
                currentMaxMatchLength = matchIndex;
                currentMaxMatchStart = searchStart;
            }
        }

        matchLength = currentMaxMatchLength;
        return currentMaxMatchStart;
    }


    public static int Encode(byte[] inputBuffer, int inputBufferSize, out byte[] outputBuffer) {
        int outputPointer = 0;
        int copyLength = 0;

        initLzParams(5, 3);

        int preferredMinWordLength;
        int maxWordLength;
        int matchLength;
        int distance;
        int startIndex;
        int matchStart;

        // The worst case is all literals: one count byte per 128 input bytes plus the 5-byte
        // header. For example, 256 bytes need at most 263 bytes, within the 264 allocated.
        int outputBufferSize = 6 + (int)(inputBufferSize * 129.0f / 128.0f);
        outputBuffer = new byte[outputBufferSize];

        outputBuffer[outputPointer++] = (byte)(LZ_MAGIC_NUMBER & 0xff);
        outputBuffer[outputPointer++] = (byte)(LZ_MAGIC_NUMBER >> 8 & 0xff);
        // The length is stored in three little-endian bytes, so only inputs under 16 MiB
        // round-trip.
        outputBuffer[outputPointer++] = (byte)(inputBufferSize & 0xff);
        outputBuffer[outputPointer++] = (byte)(inputBufferSize >> 8 & 0xff);
        outputBuffer[outputPointer++] = (byte)(inputBufferSize >> 16 & 0xff);

        for (int inputPointer = 0; inputPointer < inputBufferSize; inputPointer++) {
            // A pending literal run needs a match of 3 bytes or more, because ending the run and
            // starting a new one costs an extra count byte. With no run pending, 2 bytes are
            // enough.
            preferredMinWordLength = copyLength > 0 ? lzMinWordLength : lzMinWordLength - 1;
            maxWordLength = Mathf.Min(inputBufferSize - inputPointer, lzMaxWorldLength);

            if (maxWordLength >= preferredMinWordLength) {
                startIndex = Mathf.Max(0, inputPointer - (lzMaxDistance - 1));
                matchStart = FindLongestMatch(inputBuffer, startIndex, inputPointer, inputPointer, maxWordLength, preferredMinWordLength, out matchLength);
                if (matchStart >= 0) {
                    // Flush the pending literals first, so the decoder meets them before the
                    // reference.
                    if (copyLength > 0) {
                        outputBuffer[outputPointer++] = (byte)(copyLength - 1);
                        for (int i = 0; i < copyLength; i++) {
                            outputBuffer[outputPointer++] = inputBuffer[inputPointer - copyLength + i];
                        }
                        copyLength = 0;
                    }

                    distance = inputPointer - matchStart;
                    // Byte one has the high bit set and holds distance bits 0-6. Byte two holds
                    // the remaining distance bits above the length field, which stores the length
                    // minus 2. Example, distance 200 and length 10: 0xC8, then (1 << 5) | 8 =
                    // 0x28.
                    outputBuffer[outputPointer++] = (byte)((distance & 0x7f) | 0x80);
                    outputBuffer[outputPointer] = (byte)((distance >> 7 << lzLengthBits) & (lzLengthMask ^ 0xff));
                    outputBuffer[outputPointer++] |= (byte)((matchLength - (lzMinWordLength - 1)) & lzLengthMask);
                    // Skip the matched bytes; the loop increment supplies the last step.
                    inputPointer += matchLength - 1;

                    continue;
                }
            }

            copyLength++;
            // A count byte holds at most 127 (128 literals) with its high bit clear. This run
            // includes the current byte, which is why the offsets run from 1 to copyLength.
            if (copyLength >= 128) {
                outputBuffer[outputPointer++] = (byte)(copyLength - 1);
                for (int i = 1; i <= copyLength; i++) {
                    outputBuffer[outputPointer++] = inputBuffer[inputPointer - copyLength + i];
                }
                copyLength = 0;
            }
        }

        if (copyLength > 0) {
            outputBuffer[outputPointer++] = (byte)(copyLength - 1);
            for (int i = 0; i < copyLength; i++) {
                outputBuffer[outputPointer++] = inputBuffer[inputBufferSize - copyLength + i];
            }
        }

        return outputPointer;
    }

    public static int Decode(byte[] inputBuffer, int inputBufferSize, out byte[] outputBuffer) {
        int outputPointer = 0;

        if (inputBuffer == null) {
            outputBuffer = new byte[0];
            return 0;
        }
        // Reads stay inside the array even if the caller passes a larger size.
        inputBufferSize = Mathf.Min(inputBufferSize, inputBuffer.Length);

        // The version-1 magic is tested first. Any other header gives an empty array and 0.
        if (inputBufferSize >= 5 && inputBuffer[0] == LZ_MAGIC_NUMBER_SAVE_VERSION_1 % 256 && inputBuffer[1] == LZ_MAGIC_NUMBER_SAVE_VERSION_1 / 256) {
            initLzParams(LZ_LENGTH_BITS_SAVE_VERSION_1, LZ_MIN_WORD_LENGTH_SAVE_VERSION_1);
        } else if (inputBufferSize >= 5 && inputBuffer[0] == LZ_MAGIC_NUMBER % 256 && inputBuffer[1] == LZ_MAGIC_NUMBER / 256) {
            initLzParams(LZ_LENGTH_BITS, LZ_MIN_WORD_LENGTH);
        } else {
            outputBuffer = new byte[0];
            return 0;
        }

        int distance;
        int copyLength;
        int matchStart;
        // The output is sized from the header. The return value can be smaller if the stream ends
        // early.
        int outputBufferSize = inputBuffer[2] | inputBuffer[3] << 8 | inputBuffer[4] << 16;

        outputBuffer = new byte[outputBufferSize];

        for (int inputPointer = 5; inputPointer < inputBufferSize; inputPointer++) {
            if ((inputBuffer[inputPointer] & 0x80) == 0x00) {
                int copyCounter = inputBuffer[inputPointer] + 1;
                // Reject a run that reads past the input or overflows the declared size.
                if (inputPointer + copyCounter >= inputBufferSize || outputPointer + copyCounter > outputBufferSize) {
                    outputBuffer = new byte[0];
                    return 0;
                }
                for (int i = 0; i < copyCounter; i++) {
                    outputBuffer[outputPointer++] = inputBuffer[++inputPointer];
                }
            } else {
                if (inputPointer + 1 >= inputBufferSize) {
                    outputBuffer = new byte[0];
                    return 0;
                }
                // Rebuild the distance from the low 7 bits plus the upper bits of byte two. The
                // length adds back the minimum minus one.
                distance = (inputBuffer[inputPointer] & 0x7f) | ((inputBuffer[++inputPointer] & (lzLengthMask ^ 0xff)) >> lzLengthBits << 7);
                copyLength = (inputBuffer[inputPointer] & lzLengthMask) + (lzMinWordLength - 1);
                matchStart = outputPointer - distance;
                if (distance < 1 || matchStart < 0 || outputPointer + copyLength > outputBufferSize) {
                    outputBuffer = new byte[0];
                    return 0;
                }
                // Copying forward one byte at a time lets a reference overlap its own output; for
                // example, distance 1 with length 5 repeats the last byte five times.
                for (int i = 0; i < copyLength; i++) {
                    outputBuffer[outputPointer++] = outputBuffer[matchStart + i];
                }
            }
        }

        return outputPointer;
    }
}
