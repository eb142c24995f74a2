/*
 * Extension predicates that sort SymbolConductionTypes into air conduction (Phone, HFPhone,
 * InsertPhone), bone conduction (BC, BCForehead) and free field (FF, FFAided, FFCI). A separate
 * check matches unaided free field, which is FF alone. AllValues lists UnDefined plus these eight
 * values; each of the eight falls into exactly one of the three groups, and UnDefined falls into
 * none.
 */
using System.Collections.Generic;
using System.Collections.Generic;

namespace EvnoVik
{
    /// <summary>
    /// SymbolConduction
    /// </summary>
    public static class SymbolConductionTypesExtension
    {
        /// <summary>
        /// AC conduction type
        /// </summary>
        /// <param name="conduction"></param>
        /// <returns></returns>
        public static bool IsACConduction(this SymbolConductionTypes conduction)
        {
            // Any value not listed, including UnDefined, BC and all free-field types, reaches
            // default and returns false.
            switch (conduction)
            {
                case SymbolConductionTypes.Phone:
                case SymbolConductionTypes.HFPhone:
                case SymbolConductionTypes.InsertPhone:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsBCConduction(this SymbolConductionTypes conduction)
        {
            // Mastoid and forehead placement both count as bone conduction.
            if (conduction == SymbolConductionTypes.BC || 
                conduction == SymbolConductionTypes.BCForehead)
            {
                return true;
            }
            return false;
        }

        public static bool IsFFConduction(this SymbolConductionTypes conduction)
        {
            switch (conduction)
            {
                // Aided and cochlear-implant free field count here as well as plain FF.
                case SymbolConductionTypes.FF:
                case SymbolConductionTypes.FFAided:
                case SymbolConductionTypes.FFCI:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsUnaidedFFConduction(this SymbolConductionTypes conduction)
        {
            // Unlike IsFFConduction, FFAided and FFCI return false here; only plain FF is unaided.
            if (conduction == SymbolConductionTypes.FF)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The nine entries follow the order shown, with UnDefined first, so code that iterates
        /// this list meets UnDefined before any real conduction type.
        /// </summary>
        public static List<SymbolConductionTypes> AllValues =
            new List<SymbolConductionTypes>()
        {
            SymbolConductionTypes.UnDefined,
            SymbolConductionTypes.Phone,
            SymbolConductionTypes.HFPhone,
            SymbolConductionTypes.InsertPhone,
            SymbolConductionTypes.BC,
            SymbolConductionTypes.BCForehead,
            SymbolConductionTypes.FF,
            SymbolConductionTypes.FFAided,
            SymbolConductionTypes.FFCI
        };
    }
}
