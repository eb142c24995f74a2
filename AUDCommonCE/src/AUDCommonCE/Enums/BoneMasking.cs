/*
 * Four bone-masking choices numbered 0 to 3, with Off last.
 */
namespace AUDCommonCE.Enums
{
    public enum BoneMasking
    {
        InsertMasking = 0,
        InsertPhones = 1,
        HeadPhones = 2,
        Off = 3,
    }
}
