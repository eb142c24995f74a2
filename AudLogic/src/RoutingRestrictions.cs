/*
 * Decides whether an output chosen for channel one and an output chosen for channel two may be
 * used together, answering with a RouteAction read from one of two fixed lookup tables.
 * OutputToXducerGroup turns an output channel and an ear side into a table index: the transducer
 * group times three, plus 0 for Left, 1 for Right or 2 for Both. RouteActionsCh1 indexes its table
 * with the requested side for channel one and channel two's own side; RouteActionsCh2 does the
 * reverse on the other table. In both tables channel one picks the row and channel two picks the
 * column. When auto ear switching is on and the lookup gives Valid, a second lookup with the
 * opposite side for the non-requested channel can turn the answer into Def.
 */
using System;
using IXTADOR.Common;
using AUDCommonCE.Enums;

namespace AudLogic
{
    /// <summary>
    /// This class manages the channel one and channel two routing tables.
    /// </summary>
    public static class RoutingRestrictions
    {

        /// <summary>
        /// Xducer group mapping
        /// </summary>
        private enum XducerGroupMapping
        {
            /// <summary>
            /// Mapping of Rows and coulumn groups
            /// </summary>
            RowColUndefined = -1,

            /// <summary>
            /// LfPhone and HfPhone share the value 0, so both monaural outputs and Soundfield1/2
            /// land in the same block of indices 0–2; the other groups follow in blocks of three:
            /// speaker 3–5, insert pair 6–8, mastoid bone 9–11, forehead bone 12–14.
            /// </summary>
            RowColLfPhone = 0,
            RowColHfPhone = 0,
            RowColSpeaker = 1,
            RowColInsertPair = 2,
            RowColBoneMastoid = 3,
            /// <summary>
            /// As the highest group, BoneForehead sets the table sizes: the Ch1 table has 15 rows
            /// but only 13 columns, and the Ch2 table has 13 rows and 15 columns, because the
            /// channel looked up with hasSingleEarSide true can reach only index 12 for this group.
            /// </summary>
            RowColBoneForehead = 4
        }

        /// <summary>
        /// Route Action
        /// </summary>
        public enum RouteAction
        {
            /// <summary>
            /// Valid is the only result the auto ear switch step reacts to, and Def is the value it
            /// puts in its place when the opposite-side lookup is also Valid.
            /// </summary>
            Valid/*no conflict*/,
            Def/*auto set*/,
            Same/*same actions*/,
            Invalid,
            X/* output pair not used*/,
            /// <summary>
            /// In both tables the Zip and Inv values appear only where one of the two outputs is
            /// BoneForehead; the L or R form follows whether the other output sits in a left or
            /// right slot, and its Both slot gives Invalid.
            /// </summary>
            ZipL,/*expansion Left Only*/
            ZipR,/*expansion Right Only*/
            LZip,/*expansion Left with Zip Right*/
            RZip,/*expansion Right with Zip Left*/
            LInv,/*expansion Left with invert of other LeftRight output action*/
            RInv,/*expansion Right with invert of other LeftRight output action*/
            InvL,/*Invert of other LeftRight output action for expansion Left Only*/
            InvR,/*Invert of other LeftRight output action for expansion Right Only*/
        }

        /// <summary>
        /// Stride of the index formula: three slots per group, one for each of Left, Right and
        /// Both, which must match the three-wide blocks in both tables.
        /// </summary>
        private static int groupMemberCount = 3;
        #region XducerGroup To Audiometric Output Channel Conversion functions

        /// <summary>
        /// Builds a table index from the group of inOutputChannel and the slot of earSide. The side
        /// comes from the caller, not from the channel, so InsertPairLeft with EarSide.Right also
        /// gives 2*3+1 = 7. It throws ArgumentOutOfRangeException for an output without a group and
        /// for EarSide.Undefined. Example: BoneForehead with EarSide.Both gives 4*3+2 = 14, but
        /// with hasSingleEarSide true it gives 4*3+0 = 12.
        /// </summary>
        private static int OutputToXducerGroup(OutputChannel inOutputChannel, EarSide earSide, bool hasSingleEarSide)
        {
            // Starts at the -1 sentinel so that an output matched by no case below can be detected
            // after the switch.
            XducerGroupMapping XducerGroup = XducerGroupMapping.RowColUndefined;

            switch (inOutputChannel)
            {
                case OutputChannel.MonauralLeft:
                case OutputChannel.Soundfield1:
                    XducerGroup = XducerGroupMapping.RowColLfPhone;
                    break;
                // Right-side monaural and Soundfield2 get the same group value as their left
                // counterparts, so for these outputs only earSide separates left from right.
                case OutputChannel.MonauralRight:
                case OutputChannel.Soundfield2:
                    XducerGroup = XducerGroupMapping.RowColHfPhone;
                    break;
                // Bone250 is treated as a mastoid bone output and shares indices 9–11.
                case OutputChannel.BoneMastoid:
                case OutputChannel.Bone250:
                    XducerGroup = XducerGroupMapping.RowColBoneMastoid;
                    break;
                case OutputChannel.BoneForehead:
                    XducerGroup = XducerGroupMapping.RowColBoneForehead;
                    break;
                // All four speaker outputs, direct or not, share indices 3–5; their left or right
                // slot again comes only from earSide.
                case OutputChannel.SoundfieldLeft:
                case OutputChannel.SoundfieldRight:
                case OutputChannel.SoundfieldDirectLeft:
                case OutputChannel.SoundfieldDirectRight:
                    XducerGroup = XducerGroupMapping.RowColSpeaker;
                    break;
                case OutputChannel.InsertPairLeft:
                case OutputChannel.InsertPairRight:
                    XducerGroup = XducerGroupMapping.RowColInsertPair;
                    break;
            }

            // Any OutputChannel not listed above stops here, before the table lookup could go out
            // of range.
            if (XducerGroup == XducerGroupMapping.RowColUndefined)
            {
                throw new ArgumentOutOfRangeException("outputChannel cannot be converted to XducerGroupMapping:" + inOutputChannel.ToString());
            }

            // An EarSide value not handled in the switch below leaves the slot at 0, the Left
            // position.
            int inEarSide = 0;

            switch (earSide)
            {
                case EarSide.Undefined:
                    // Undefined throws even for BoneForehead with hasSingleEarSide, because this
                    // switch runs before the override below.
                    throw new ArgumentOutOfRangeException("Undefined Earside in Speach Routing Restrictions.");
                case EarSide.Right:
                    inEarSide = 1;
                    break;
                case EarSide.Left:
                    inEarSide = 0;
                    break;
                case EarSide.Both:
                    inEarSide = 2;
                    break;
            }

            // Only BoneForehead is pinned to slot 0, so on the side looked up this way indices 13
            // and 14 never occur, which is why one dimension of each table stops at 13 entries.
            if (hasSingleEarSide && inOutputChannel == OutputChannel.BoneForehead)
            {
                inEarSide = 0;
            }

            // Example: SoundfieldRight with EarSide.Right gives 1*3+1 = 4; MonauralLeft with
            // EarSide.Both gives 0*3+2 = 2.
            return ((int)XducerGroup * groupMemberCount) + inEarSide;
        }

        #endregion

        /// <summary>
        /// RouteActionsCh1
        /// </summary>
        /// <param name="requestedRoutingSide"></param>
        /// <param name="outputChannel1"></param>
        /// <param name="outputChannel2"></param>
        /// <returns>RouteAction</returns>
        public static RouteAction RouteActionsCh1(EarSide requestedRoutingSide, OutputChannel outputChannel1, OutputChannel outputChannel2, bool doAutoEarSwitch)
        {
            // Channel one takes the requested side without pinning, so it can reach any of the 15
            // rows, 0 to 14.
            int outputChannel1Index = OutputToXducerGroup(outputChannel1, requestedRoutingSide, false);
            // Channel two takes its own side from GetEarSide and is pinned for BoneForehead, so it
            // reaches only columns 0 to 12, within the 13 columns of the Ch1 table.
            int outputChannel2Index = OutputToXducerGroup(outputChannel2, outputChannel2.GetEarSide(), true);

            // Example: SoundfieldLeft requested on Left gives row 3; InsertPairRight, if
            // GetEarSide returns Right, gives column 7, and row 3 column 7 holds Valid.
            RouteAction action = Ch1RoutingRouteActionArrayNormalMode[outputChannel1Index, outputChannel2Index];

            //If valid combination, the other column is checked as well
            if (doAutoEarSwitch && action == RouteAction.Valid)
            {
                // Only Left maps to Right here; Right and Both both map to Left.
                EarSide otheEarSide = requestedRoutingSide == EarSide.Left ? EarSide.Right : EarSide.Left;

                // Only channel two's column is recomputed with the opposite side; channel one's
                // row stays as it was.
                int otherOutputChannel2Index = OutputToXducerGroup(outputChannel2, otheEarSide, true);

                // Continuing the example: the opposite side of Left is Right, so InsertPairRight
                // again gives column 7, which is Valid, and the result becomes Def. Whenever
                // channel two's own side already equals the opposite side, this repeats the first
                // lookup, so a Valid result always becomes Def.
                if (Ch1RoutingRouteActionArrayNormalMode[outputChannel1Index, otherOutputChannel2Index] == RouteAction.Valid)
                {
                    // Def is returned only when channel two would also be Valid on the side
                    // opposite the requested one.
                    action = RouteAction.Def;
                }
            }
            // Any table value other than Valid comes back unchanged; Valid stays Valid when auto
            // switching is off or when the opposite-side lookup is not Valid.
            return action;
        }

        /// <summary>
        /// RouteActionsCh2
        /// </summary>
        /// <param name="requestedRoutingSide"></param>
        /// <param name="outputChannel1"></param>
        /// <param name="outputChannel2"></param>
        /// <returns>RouteAction</returns>
        public static RouteAction RouteActionsCh2(EarSide requestedRoutingSide, OutputChannel outputChannel1, OutputChannel outputChannel2, bool doAutoEarSwitch)
        {
            // Mirror of RouteActionsCh1: here channel one takes its own side and is pinned for
            // BoneForehead, so it reaches only rows 0 to 12, within the 13 rows of the Ch2 table.
            int outputChannel1Index = OutputToXducerGroup(outputChannel1, outputChannel1.GetEarSide(), true);
            // Channel two takes the requested side without pinning and can reach any of the 15
            // columns, 0 to 14.
            int outputChannel2Index = OutputToXducerGroup(outputChannel2, requestedRoutingSide, false);
            // Example: MonauralLeft, if GetEarSide returns Left, gives row 0; BoneForehead
            // requested on Right gives column 13, and row 0 column 13 holds LInv. Columns 12–14
            // hold the same value in every row, so the requested side does not change the answer
            // for BoneForehead on channel two.
            RouteAction action = Ch2RouteActionArrayNormalMode[outputChannel1Index, outputChannel2Index];

            //If valid combination, the other column is checked as well
            if (doAutoEarSwitch && action == RouteAction.Valid)
            {
                // As in RouteActionsCh1, only a Left request maps to Right; Right and Both map to
                // Left.
                EarSide otheEarSide = requestedRoutingSide == EarSide.Left ? EarSide.Right : EarSide.Left;

                // Here channel one's row is recomputed with the opposite side and pinned for
                // BoneForehead, while channel two's column stays fixed.
                int otherOutputChannel1Index = OutputToXducerGroup(outputChannel1, otheEarSide, true);

                // If channel one's own side already equals the opposite side, this repeats the
                // first lookup, so the Valid result becomes Def.
                if (Ch2RouteActionArrayNormalMode[otherOutputChannel1Index, outputChannel2Index] == RouteAction.Valid)
                {
                    action = RouteAction.Def;
                }
            }
            // As in RouteActionsCh1, only a Valid result can be changed to Def; every other table
            // value is returned as read.
            return action;
        }

        /// <summary>
        /// Routes action array for Ch1
        /// </summary>
        static readonly RouteAction[,] Ch1RoutingRouteActionArrayNormalMode =
        {
            {RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.LZip},

            {RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.RZip},

            {RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid},

            {RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.LZip},

            {RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.RZip},

            {RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid},

            {RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.LZip},

            {RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.RZip},

            {RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid},

            {RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Same, RouteAction.Invalid,
                                                RouteAction.X},

            {RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Same, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.X},

            {RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.X},

            {RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.X, RouteAction.X, RouteAction.X,
                                                RouteAction.Invalid},

            {RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.X, RouteAction.X, RouteAction.X,
                                                RouteAction.Invalid},

            {RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.InvL, RouteAction.InvR, RouteAction.Invalid,
                                                RouteAction.X, RouteAction.X, RouteAction.X,
                                                RouteAction.Invalid}
        };

        /// <summary>
        /// Routes action array for Ch2
        /// </summary>
        static readonly RouteAction[,] Ch2RouteActionArrayNormalMode =
        {
            {RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.LInv, RouteAction.LInv, RouteAction.LInv},

            {RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.RInv, RouteAction.RInv, RouteAction.RInv},

            {RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid},

            {RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.LInv, RouteAction.LInv, RouteAction.LInv},

            {RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.RInv, RouteAction.RInv, RouteAction.RInv},

            {RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid},

            {RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.LInv, RouteAction.LInv, RouteAction.LInv},

            {RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.RInv, RouteAction.RInv, RouteAction.RInv},

            {RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Valid, RouteAction.Valid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid},

            {RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Def, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Same, RouteAction.Invalid,
                                                RouteAction.X, RouteAction.X, RouteAction.X},

            {RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Valid, RouteAction.Def, RouteAction.Invalid,
                                                RouteAction.Same, RouteAction.Valid, RouteAction.Invalid,
                                                RouteAction.X, RouteAction.X, RouteAction.X},

            {RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid,
                                                RouteAction.X, RouteAction.X, RouteAction.X},

            {RouteAction.ZipL, RouteAction.ZipR, RouteAction.Invalid,
                                                RouteAction.ZipL, RouteAction.ZipR, RouteAction.Invalid,
                                                RouteAction.ZipL, RouteAction.ZipR, RouteAction.Invalid,
                                                RouteAction.X, RouteAction.X, RouteAction.X,
                                                RouteAction.Invalid, RouteAction.Invalid, RouteAction.Invalid}
        };
    }
}
