/*
 * Age groups, with Undefined as -1 and Adult and three child groups as 0 to 3.
 */
namespace AUDCommonCE.Enums
{
    public enum BkbAgeGroups
    {
        Undefined = -1,
        Adult = 0,
        Child56 = 1,
        Child710 = 2,
        Child1114 = 3
    }
}
