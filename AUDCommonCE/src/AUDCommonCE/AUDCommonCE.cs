/*
 * Declares a delegate that reads a double value from a point of any type.
 */
namespace AUDCommonCE
{
    public delegate double GetValueDelegate<T>(T point);
}
