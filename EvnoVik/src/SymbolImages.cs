/*
 * Defines two parallel enumerations that name each symbol image by its position in the image set:
 * one from the right-ear view and one from the left-ear view. It also holds one static slot for
 * the active symbol set. Both enums list their entries in the same order, so a member's integer
 * value is its index. Per-ear entries such as SymRight_AC and SymLeft_AC share a position, and the
 * side-neutral SymLeftRight, Weber and BC_NoSide entries carry identical values in both. Inserting
 * or moving one entry shifts every later index, so both enums must change together.
 */
namespace EvnoVik
{
    public static class SymbolImages
    {
        /* The order here must follow the ImageSet order */
        public enum TEST_SYMBOL_RightEar
        {
            /// <summary>
            /// -1 lies outside the valid range and marks a side that no branch filled; the first
            /// real entry starts at 0.
            /// </summary>
            SymRight_Undefined = -1,

            SymRight_AC,
            SymRight_AC_VT,
            SymRight_ACmasked,
            SymRight_ACmasked_VT,
            SymRight_BC,
            SymRight_BC_VT,
            SymRight_BCmasked,
            SymRight_BCmasked_VT,
            SymRight_BCforeheadMasked,
            SymRight_BCforeheadMasked_VT,
            SymRight_SF_Colored,
            SymRight_SFmasked,
            SymRight_SFaided_Colored,
            SymRight_SFcochlear_Colored,
            SymRight_MCL,
            SymRight_UCL,
            SymRight_TEN,
            SymRight_Tinn,
            /// <summary>
            /// Both Weber directions sit in this right-ear list at 18 and 19, and the left-ear list
            /// repeats them at the same values.
            /// </summary>
            SymRight_Weber,
            SymLeft_Weber,
            /// <summary>
            /// Side-neutral entries begin here at 20 and run through Sym_BC_NoSide_VT at 31.
            /// </summary>
            SymLeftRight_AC,
            SymLeftRight_SF,
            SymLeftRight_SFaided,
            SymLeftRight_SFcochlear,
            SymLeftRight_BCforehead,
            SymLeftRight_BCforehead_VT,
            SymLeftRight_MCL,
            SymLeftRight_UCL,
            SymLeftRight_Tinn,
            SymLeftRight_Weber,
            Sym_BC_NoSide,
            Sym_BC_NoSide_VT,

            // Non-Responses
            SymRight_AC_noResponse,
            /// <summary>
            /// Per-ear no-response entries fill 32 to 44, starting with SymRight_AC_noResponse just
            /// above.
            /// </summary>
            SymRight_ACmasked_noResponse,
            SymRight_BC_noResponse,
            SymRight_BCmasked_noResponse,
            SymRight_BCforeheadMasked_noResponse,
            SymRight_SF_noResponse_Colored,
            SymRight_SFmasked_noResponse,
            SymRight_SFaided_noResponse_Colored,
            SymRight_SFcochlear_noResponse_Colored,
            SymRight_MCL_noResponse,
            SymRight_UCL_noResponse,
            SymRight_TEN_noResponse,
            SymRight_Tinn_noResponse,
            /// <summary>
            /// Shared no-response entries run from 45 up to Sym_BC_NoSide_noResponse at 54.
            /// </summary>
            SymLeftRight_AC_noResponse,
            SymLeftRight_SF_noResponse,
            SymLeftRight_SFaided_noResponse,
            SymLeftRight_SFcochlear_noResponse,
            SymLeftRight_BCforehead_noResponse,
            SymLeftRight_MCL_noResponse,
            SymLeftRight_UCL_noResponse,
            SymLeftRight_Tinn_noResponse,
            SymLeftRight_Weber_noResponse,
            Sym_BC_NoSide_noResponse,

            /// <summary>
            /// Counting from 0, this lands at 55, one past the last real entry.
            /// </summary>
            SymCount, // make sure all used symbols are less than this.
        }

        /* The order here must follow the ImageSet order */
        public enum TEST_SYMBOL_LeftEar
        {
            /// <summary>
            /// Mirrors the right-ear list value for value; only the per-ear names differ, so a cast
            /// of either enum gives the same index for the same position.
            /// </summary>
            SymLeft_Undefined = -1,

            SymLeft_AC,
            SymLeft_AC_VT,
            SymLeft_ACmasked,
            SymLeft_ACmasked_VT,
            SymLeft_BC,
            SymLeft_BC_VT,
            SymLeft_BCmasked,
            SymLeft_BCmasked_VT,
            SymLeft_BCforeheadMasked,
            SymLeft_BCforeheadMasked_VT,
            SymLeft_SF_Colored,
            SymLeft_SFmasked,
            SymLeft_SFaided_Colored,
            SymLeft_SFcochlear_Colored,
            SymLeft_MCL,
            SymLeft_UCL,
            SymLeft_TEN,
            SymLeft_Tinn,
            SymRight_Weber,
            SymLeft_Weber,
            SymLeftRight_AC,
            SymLeftRight_SF,
            SymLeftRight_SFaided,
            SymLeftRight_SFcochlear,
            SymLeftRight_BCforehead,
            SymLeftRight_BCforehead_VT,
            SymLeftRight_MCL,
            SymLeftRight_UCL,
            SymLeftRight_Tinn,
            SymLeftRight_Weber,
            Sym_BC_NoSide,
            Sym_BC_NoSide_VT,

            // Non-Responses
            SymLeft_AC_noResponse,
            SymLeft_ACmasked_noResponse,
            SymLeft_BC_noResponse,
            SymLeft_BCmasked_noResponse,
            SymLeft_BCforeheadMasked_noResponse,
            SymLeft_SF_noResponse_Colored,
            SymLeft_SFmasked_noResponse,
            SymLeft_SFaided_noResponse_Colored,
            SymLeft_SFcochlear_noResponse_Colored,
            SymLeft_MCL_noResponse,
            SymLeft_UCL_noResponse,
            SymLeft_TEN_noResponse,
            SymLeft_Tinn_noResponse,
            SymLeftRight_AC_noResponse,
            SymLeftRight_SF_noResponse,
            SymLeftRight_SFaided_noResponse,
            SymLeftRight_SFcochlear_noResponse,
            SymLeftRight_BCforehead_noResponse,
            SymLeftRight_MCL_noResponse,
            SymLeftRight_UCL_noResponse,
            SymLeftRight_Tinn_noResponse,
            SymLeftRight_Weber_noResponse,
            Sym_BC_NoSide_noResponse,

            SymCount, // make sure all used symbols are less than this.
        }

        /// <summary>
        /// One static value shared by every caller; as an interface-typed property it stays null
        /// until something assigns it.
        /// </summary>
        public static ISymbolSetInfo SymbolSet { get; set; }
    }
}
