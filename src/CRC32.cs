/// <summary>
/// CRC-32 of downloaded and saved files, compared with the decimal values in the asset list.
/// </summary>
public static class CRC32
{
	public static uint CountCrc(byte[] arrByte)
	{
		return System.IO.Hashing.Crc32.HashToUInt32(arrByte);
	}
}
