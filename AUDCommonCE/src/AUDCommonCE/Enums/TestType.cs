/*
 * Test types numbered from 1; Undefined is -1 and no member is 0, so default(TestType) names no
 * member.
 */
namespace AUDCommonCE.Enums
{
    public enum TestType
    {
        Undefined = -1,
        Tone = 1,
        Speech = 2,
        MLD = 3,
        Weber = 4,
        SISI = 5,
        HLS = 6,
        MHA = 7,
        Knaster = 8,
        QuickSIN = 9,
        HighFrequency = 10,
        TEN = 11,
        ABLB = 12,
        ToneDecay = 13,
        BkbSin = 14
    }
}
