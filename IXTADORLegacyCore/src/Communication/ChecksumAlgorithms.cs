/*
 * Adds every byte into a one-byte checksum that wraps modulo 256.
 */
namespace ValbeLia.Instruments.Legacy.Communication;

public static class ChecksumAlgorithms
{
    public static int CalculateArithmeticSumChecksum(byte[] datumToChecksum)
    {
        // A byte accumulator wraps on overflow, so 200 + 100 gives 44; null input returns 0.
        byte checksum = 0;

        if (datumToChecksum == null)
            return checksum;
        foreach (var datum in datumToChecksum)
        {
            checksum += datum;
        }
        return checksum;
    }
}
