using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Bit-level reader and writer over a byte buffer.
/// </summary>
sealed class BitStream
{
    /// <summary>
    /// Assigned array – memory area.
    /// </summary>
    protected byte[] Buffer;
    /// <summary>
    /// Number of usable bits in the inner array.
    /// </summary>
    protected int BitCapacity;
    /// <summary>
    /// Current bit index.
    /// </summary>
    protected int BitPosition;
    /// <summary>
    /// Creates an empty object.
    /// </summary>
    public BitStream()
    {
    }
    /// <summary>
    /// Create a bit stream over an existing array.
    /// </summary>
    /// <param name="buffer">The inner memory array.</param>
    /// <param name="bitCount">Amount of usable bits in buffer.</param>
    public BitStream(byte[] buffer, int bitCount)
    {
        Attach(buffer, bitCount);
    }
    /// <summary>
    /// Default finaliser.
    /// </summary>
    ~BitStream()
    {
    }

    /// <summary>
    /// Allocate a new array able to hold the given number of bits.
    /// </summary>
    /// <param name="bitCount">The desired bit size to store, in bits.</param>
    public void Allocate(int bitCount)
    {
        //we need to reinitialize the array since the current bit data length may have changed too
        Buffer = new byte[bitCount + 7 >> 3];
        BitCapacity = bitCount;
        BitPosition = 0;
        return;
    }
    /// <summary>
    /// Use an existing array as bit storage.
    /// </summary>
    /// <param name="buffer">Inner array to use.</param>
    /// <param name="bitCount">Amount of usable bits in buffer.</param>
    public void Attach(byte[] buffer, int bitCount)
    {
        // The caller's array is used directly, not copied, so writes change it. Its length is not
        // checked against bitCount.
        Buffer = buffer;
        BitCapacity = bitCount;
        BitPosition = 0;
        return;
    }
    /// <summary>
    /// Read bits from the current position and store them in the target array.
    /// </summary>
    /// <param name="target">Storage array.</param>
    /// <param name="bitCount">Number of bits to read.</param>
    /// <returns>Bits read.</returns>
    public int ReadBits(byte[] target, int bitCount)
    {
        //Do not read out of bounds
        if (bitCount + BitPosition > BitCapacity)
        {
            // Reads stop at BitCapacity itself, not at the byte boundary that WriteBits allows.
            bitCount = BitCapacity - BitPosition;
        }
        if (bitCount <= 0)
        {
            return 0;
        }
        int bitsRead = bitCount;

        // Mask for the valid low bits of the last partial target byte; for 13 bits it is 0x1F on
        // target[1]. It is zero when the count is a whole number of bytes, and then no masking
        // happens.
        byte lastMask = (byte)((1 << (bitsRead & 7)) - 1);

        int sourceIndex = BitPosition >> 3;
        int byteCount = bitCount + 7 >> 3;

        int targetIndex = 0;
        // Bits are packed least significant first, so a position of 11 starts at bit 3 of byte 1.
        int shift = BitPosition & 7;
        int backShift = 8 - shift;

        if (shift == 0)
        {
            // With aligned input, whole bytes are copied, including the last partial one. The mask
            // below then clears its unused high bits.
            while (byteCount-- > 0)
            {
                target[targetIndex++] = Buffer[sourceIndex++];
            }
            BitPosition += bitCount;
            if (lastMask > 0)
            {
                target[bitsRead >> 3] = (byte)(target[bitsRead >> 3] & lastMask);
            }
            return bitsRead;
        }

        // The carry holds the 8 - shift bits of the first source byte that still belong to the
        // result.
        byte carry = (byte)(Buffer[sourceIndex] >> shift);
        BitPosition += bitCount;
        // The loop is strict so that a final byte of up to 8 bits goes through the tail code
        // below.
        while (bitCount > 8)
        {
            byte next = Buffer[++sourceIndex];
            target[targetIndex++] = (byte)(carry | next << backShift);
            carry = (byte)(next >> shift);
            bitCount -= 8;
        }
        if (bitCount > 0)
        {
            // If the carry already has all the remaining bits, the next source byte is never read.
            // This keeps the read inside the buffer at its end.
            if (bitCount <= backShift)
            {
                target[targetIndex] = (byte)carry;
                if (lastMask > 0)
                {
                    target[bitsRead >> 3] = (byte)(target[bitsRead >> 3] & lastMask);
                }
                return bitsRead;
            }
            // The remaining bits span into the following source byte, so its low bits fill the top
            // of this target byte.
            target[targetIndex] = (byte)(carry | Buffer[sourceIndex + 1] << backShift);
        }
        // zero out unused bits of last byte, if needed
        if (lastMask > 0)
        {
            target[bitsRead >> 3] = (byte)(target[bitsRead >> 3] & lastMask);
        }
        return bitsRead;
    }
    /// <summary>
    /// Store bits from the source array at the current position.
    /// </summary>
    /// <param name="source">Bit array.</param>
    /// <param name="bitCount">Number of bits to read from array.</param>
    /// <returns>Number of bits copied from source.</returns>
    public int WriteBits(byte[] source, int bitCount)
    {
        // Writes may reach the end of the last byte, past BitCapacity. For 13 bits the limit is
        // 16, which lets AlignToByte pad the final byte.
        int limit = BitCapacity + 7 >> 3 << 3;
        if (bitCount + BitPosition > limit)
            bitCount = limit - BitPosition;
        if (bitCount <= 0)
            return 0;
        int bitsWritten = bitCount;

        int offset = BitPosition & 7;
        int freeBits = 8 - offset;
        int sourceIndex = 0;
        int targetIndex = BitPosition >> 3;

        // The field fits in the current byte. With offset 3 and 4 bits the mask is 0x78, so the
        // neighbouring bits are kept and extra source bits are dropped.
        if (freeBits >= bitCount)
        { // all bits can be accommodated in current byte
            byte headMask;
            headMask = (byte)(((1 << bitCount) - 1) << offset);
            Buffer[targetIndex] = (byte)((Buffer[targetIndex] & ~headMask) | ((source[sourceIndex] << offset) & headMask));
            BitPosition += bitCount;
            return bitsWritten;
        }
        if (offset == 0)
        {
            // current byte is empty
            BitPosition += bitCount;
            while (bitCount >= 8)
            {
                Buffer[targetIndex++] = source[sourceIndex++];
                bitCount -= 8;
            }
            if (bitCount > 0)
            {
                byte tailMask;
                // Only the low bitCount bits of the last source byte are taken; the higher bits
                // already in the buffer stay.
                tailMask = (byte)((1 << bitCount) - 1);
                Buffer[targetIndex] = (byte)((source[sourceIndex] & tailMask) | (Buffer[targetIndex] & ~tailMask));
            }
            return bitsWritten;
        }

        byte next;
        // The carry starts with the bits already written below the position, so they are rewritten
        // unchanged.
        byte carry = (byte)(Buffer[targetIndex] & (byte)((1 << offset) - 1));
        // The mask covers the bits up to the last written one in the final byte. From position 3
        // with 10 bits, the last bit is 12, giving 0x1F.
        byte endMask = (byte)(255 >> (7 - ((BitPosition + bitCount - 1) & 7)));
        BitPosition += bitCount;
        while (bitCount >= 8)
        {
            next = source[sourceIndex++];
            Buffer[targetIndex++] = (byte)(carry | (next << offset));
            // The top offset bits of this source byte move into the low bits of the next target
            // byte.
            carry = (byte)(next >> freeBits);
            bitCount -= 8;
        }
        if (bitCount == 0)
        {
            if (targetIndex < Buffer.Length)
                Buffer[targetIndex] = (byte)((Buffer[targetIndex] & ~endMask) | (carry & endMask));
            return bitsWritten;
        }
        // The remaining source bits and the carry both fit into the current target byte.
        if (bitCount <= freeBits)
        {
            if (targetIndex < Buffer.Length)
                Buffer[targetIndex] = (byte)((Buffer[targetIndex] & ~endMask) | ((carry | (source[sourceIndex] << offset)) & endMask));
            return bitsWritten;
        }
        // The remaining bits straddle two target bytes.
        next = source[sourceIndex];
        Buffer[targetIndex++] = (byte)(carry | (next << offset));
        Buffer[targetIndex] = (byte)((Buffer[targetIndex] & ~endMask) | ((next >> freeBits) & endMask));
        return bitsWritten;

    }
    /// <summary>
    /// Set the bit pointer to the given position from the start.
    /// </summary>
    /// <param name="bits">Number of bits to seek to.</param>
    /// <returns>Previous bit position.</returns>
    public int SeekTo(int bits)
    {
        return SeekBits(bits, false);
    }
    /// <summary>
    /// Set the bit pointer to the given position from the start, or move it
    /// from the current position.
    /// </summary>
    /// <param name="bits">Number of bits to seek to.</param>
    /// <param name="relative">True if adding bits to current position.</param>
    /// <returns>Previous bit position.</returns>
    public int SeekBits(int bits, bool relative)
    {
        int previous = BitPosition;
        // The position is stored as given, without range checks. Reads and writes clamp their
        // counts against the capacity.
        BitPosition = relative ? BitPosition + bits : bits;
        return previous;
    }
    /// <summary>
    /// Return the number of bits allocated.
    /// </summary>
    public int GetBitCapacity()
    {
        return (BitCapacity);
    }

    /// <summary>
    /// Pad with zero bits up to the next byte boundary, if not
    /// already aligned.
    /// </summary>
    public void AlignToByte()
    {
        byte[] padding;
        byte[] zero = new byte[1];
        padding = zero;
        // The padding is 1 to 7 zero bits, taken from the single zero byte.
        if ((BitPosition & 7) > 0)
        {
            WriteBits(padding, 8 - (BitPosition & 7));
        }
    }
    /// <summary>
    /// Return the inner array.
    /// </summary>
    /// <returns>Stored array.</returns>
    public byte[] GetBuffer()
    {
        return Buffer;
    }
    /// <summary>
    /// Reset buffer for encoding.
    /// </summary>
    public void ClearBuffer()
    {
        // Only the bytes that cover BitCapacity are cleared; the rest of an attached larger array
        // is left as is.
        int num = BitCapacity + 7 >> 3;
        for (int index = 0; index < num; index++)
        {
            Buffer[index] = 0;
        }
        return;
    }
    /// <summary>
    /// Fill the inner array with random bytes.
    /// </summary>
    public void Randomize()
    {
        using (RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider())
        {
            // This fills the whole array, including bytes beyond BitCapacity.
            generator.GetBytes(Buffer);
        }
        return;
    }
    /// <summary>
    /// Return the number of bits allocated in the bit object.
    /// </summary>
    /// <returns></returns>
    public int GetCapacity()
    {
        return (BitCapacity);
    }
}

/// <summary>
/// Holds a state block together with its level and window size.
/// </summary>
sealed class Codec
{
    /// <summary>
    /// The level in use.
    /// </summary>
    private ad.Level level;
    /// <summary>
    /// The window size belonging to the level.
    /// </summary>
    private uint windowSize;
    /// <summary>
    /// The state block.
    /// </summary>
    private StateBlock state;
    /// <summary>
    /// Create an empty Codec object.
    /// </summary>
    public Codec()
    {
    }
    /// <summary>
    /// Create a copy of the given object.
    /// </summary>
    /// <param name="other"></param>
    public Codec(Codec other)
    {
        level = other.level;
        windowSize = other.windowSize;
        // The state reference is assigned, not rebuilt.
        state = other.state;
    }
    /// <summary>
    /// Create a codec from a level and input data.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="data"></param>
    public Codec(ad.Level level, byte[] data)
    {
        Initialize(level, data);
    }
    /// <summary>
    /// Default finaliser.
    /// </summary>
    ~Codec()
    {
    }

    /// <summary>
    /// Build the state block from the input data and store the level.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="data"></param>
    public void Initialize(ad.Level level, byte[] data)
    {
        uint[] words;
        ad.gt(data, out words);
        // Each call replaces the state with a new block.
        state = new StateBlock();
        state.ch(words, (uint)words.Length);
        // Runs after the state is built. For a level outside 0 to 9, the level is still stored but
        // the window size keeps its previous value, which is 0 in a new object.
        ApplyLevel(level);
    }
    /// <summary>
    /// Convert the state block back into bytes.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public void Finish(ad.Level level, out byte[] data)
    {
        // The level argument is overwritten and not used.
        level = this.level;
        uint[] words;
        state.ch(out words);
        ad.gt(words, state.kk(), out data);
    }
    /// <summary>
    /// Store the level and its window size.
    /// </summary>
    /// <param name="value">The level.</param>
    private void ApplyLevel(ad.Level value)
    {
        level = value;
        switch (level)
        {
            // Leaves windowSize unchanged for unlisted levels.
            default:
                {
                    return;
                }
            case (ad.Level)0:
                {
                    // Resulting sizes by level: 54, 73, 79, 91, 97, 100, 120, 131, 141 and 161.
                    // They rise with the level.
                    windowSize = 22u + 32u;
                    return;
                }
            case (ad.Level)1:
                {
                    windowSize = 12u + 61u;
                    return;
                }
            case (ad.Level)2:
                {
                    windowSize = 7u + 72u;
                    return;
                }
            case (ad.Level)3:
                {
                    windowSize = 12u + 79u;
                    return;
                }
            case (ad.Level)4:
                {
                    windowSize = 6u + 91u;
                    return;
                }
            case (ad.Level)5:
                {
                    windowSize = 3u + 97u;
                    return;
                }
            case (ad.Level)6:
                {
                    windowSize = 11u + 109u;
                    return;
                }
            case (ad.Level)7:
                {
                    windowSize = 10u + 121u;
                    return;
                }
            case (ad.Level)8:
                {
                    windowSize = 10u + 131u;
                    return;
                }
            case (ad.Level)9:
                {
                    windowSize = 20u + 141u;
                    return;
                }
        }
    }
    /// <summary>
    /// Return the window size.
    /// </summary>
    public uint GetWindowSize()
    {
        return windowSize;
    }
    /// <summary>
    /// Return the state block.
    /// </summary>
    /// <returns></returns>
    public StateBlock GetState()
    {
        return state;
    }
    /// <summary>
    /// Set the state block.
    /// </summary>
    /// <param name="value"></param>
    public void SetState(StateBlock value)
    {
        state = value;
    }

    /// <summary>
    /// Return the level.
    /// </summary>
    /// <returns></returns>
    public ad.Level GetLevel()
    {
        return level;
    }
    /// <summary>
    /// Set the level.
    /// </summary>
    /// <param name="value">The level to use.</param>
    public void SetLevel(ad.Level value)
    {
        ApplyLevel(value);
    }
}
