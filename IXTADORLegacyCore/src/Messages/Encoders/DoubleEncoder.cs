using System;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Writes a number as a whole count of its resolution in decimal: with resolution 0.001, 0.45 is
/// written as 450.
/// </summary>
public class DoubleEncoder : IEncoder<double>
{
    private readonly IntEncoder intEncoder;
    private readonly decimal resolution;

    public DoubleEncoder(int numberOfCharacters, double resolution)
    {
        intEncoder = new IntEncoder(numberOfCharacters);
        this.resolution = (decimal) resolution;
    }

    public int NumberOfCharacters => intEncoder.NumberOfCharacters;

    public void Encode(TextWriter textWriter, double value) =>
        intEncoder.Encode(textWriter, (int) Math.Round((decimal) value / resolution));

    public double Decode(TextReader textReader) => (double) (intEncoder.Decode(textReader) * resolution);
}
