using System;
using System.IO;

/// <summary>
/// Binary writes and reads of single values at the stream's current position, as used by
/// CAudioManager.Serialize/DeSerialize. int and float take 4 bytes, bool 1 byte (BitConverter
/// layout), so each Read mirrors the Write of the same type.
/// </summary>
public static class CMemoryStreamExtensions
{
    public static void WriteToStream(this MemoryStream _ms, int _Value)
    {
        byte[] bytes = BitConverter.GetBytes(_Value);
        _ms.Write(bytes, 0, bytes.Length);
    }

    public static void WriteToStream(this MemoryStream _ms, float _Value)
    {
        byte[] bytes = BitConverter.GetBytes(_Value);
        _ms.Write(bytes, 0, bytes.Length);
    }

    public static void WriteToStream(this MemoryStream _ms, bool _Value)
    {
        byte[] bytes = BitConverter.GetBytes(_Value);
        _ms.Write(bytes, 0, bytes.Length);
    }

    public static int ReadFromStreamInt(this MemoryStream _ms)
    {
        return BitConverter.ToInt32(ReadBytes(_ms, 4), 0);
    }

    public static float ReadFromStreamFloat(this MemoryStream _ms)
    {
        return BitConverter.ToSingle(ReadBytes(_ms, 4), 0);
    }

    public static bool ReadFromStreamBool(this MemoryStream _ms)
    {
        return BitConverter.ToBoolean(ReadBytes(_ms, 1), 0);
    }

    /// <summary>
    /// Throws EndOfStreamException when fewer bytes are left than the value needs.
    /// </summary>
    private static byte[] ReadBytes(MemoryStream _ms, int _Count)
    {
        byte[] bytes = new byte[_Count];
        if (_ms.Read(bytes, 0, _Count) != _Count)
            throw new EndOfStreamException("MemoryStream ends before the value");
        return bytes;
    }
}
