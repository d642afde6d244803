using System;

/// <summary>
/// CRC32 (IEEE 802.3, reflected polynomial 0xEDB88320), as used by zip and png. Thread-safe: the
/// table is built once and each call keeps its state in locals.
/// </summary>
public class CChecksumCalculator
{
    private static readonly CChecksumCalculator s_Instance = new CChecksumCalculator();
    private readonly uint[] m_Table = new uint[256];

    public static CChecksumCalculator Instance
    {
        get { return s_Instance; }
    }

    private CChecksumCalculator()
    {
        for (uint i = 0; i < 256; ++i)
        {
            uint crc = i;
            for (int bit = 0; bit < 8; ++bit)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            m_Table[i] = crc;
        }
    }

    public uint ComputeChecksum(byte[] _Data)
    {
        uint crc = 0xFFFFFFFFu;
        for (int i = 0; i < _Data.Length; ++i)
            crc = m_Table[(crc ^ _Data[i]) & 0xFF] ^ (crc >> 8);
        return ~crc;
    }

    /// <summary>
    /// The checksum as 4 bytes: in BitConverter's order when _bBitConverterOrder is true (so it
    /// equals BitConverter.GetBytes(ComputeChecksum(_Data))), most significant byte first otherwise.
    /// </summary>
    public byte[] ComputeChecksumBytes(byte[] _Data, bool _bBitConverterOrder)
    {
        byte[] result = BitConverter.GetBytes(ComputeChecksum(_Data));
        if (!_bBitConverterOrder && BitConverter.IsLittleEndian)
            Array.Reverse(result);
        return result;
    }
}
