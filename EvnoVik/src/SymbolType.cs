/*
 * Turns the traits of a plotted test point into an integer position in the symbol image set. Those
 * traits are the route ear, masking, bilateral, no-response, vibrotactile and point status. Each
 * getter starts a right-ear and a left-ear enum variable at their Undefined value, fills at most
 * the one matching the route, and passes both to DecideSideIndex, which returns whichever was set.
 * The plain, aided and cochlear sound-field getters and the MCL, UCL and tinnitus getters load
 * eight candidate values into an ImageIndexStruct and share one of two selector methods. The class
 * keeps no state, and a result of -1 means no symbol was chosen.
 */
namespace EvnoVik
{
    /// <summary>
    /// Maps test points to indexes in the symbol image set
    /// </summary>
    public static class SymbolType
    {
        /* Get the image index for the AC symbol. */
        public static int GetACImageIndex(EarSide route, bool masked, bool isBilateral, bool isNR, bool isVibrotactile)
        {
            // Vibrotactile is checked first, and without it the call falls to the four-argument
            // overload. With it, isBilateral and isNR are not read, and only route and masked
            // choose between AC_VT (1) and ACmasked_VT (3).
            if (!isVibrotactile)
            {
                return GetACImageIndex(route, masked, isBilateral, isNR);
            }
            else
            {
                // Both sides start at Undefined (-1) so DecideSideIndex can tell which one a
                // branch filled. Only Left and Right are tested in this branch, so any other
                // EarSide value leaves both unset and the method returns -1.
                SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
                SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

                if (route == EarSide.Left)
                {
                    leftImageIndex = (masked) ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_ACmasked_VT : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_AC_VT;
                }
                else if (route == EarSide.Right)
                {
                    rightImageIndex = (masked) ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_ACmasked_VT : SymbolImages.TEST_SYMBOL_RightEar.SymRight_AC_VT;
                }

                return DecideSideIndex(rightImageIndex, leftImageIndex);
            }
        }

        /* Get the image index for the AC symbol. */
        public static int GetACImageIndex(EarSide route, bool masked, bool isBilateral, bool isNR)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;


            // Bilateral is checked before masked. A bilateral point gets the shared
            // SymLeftRight_AC (20) or SymLeftRight_AC_noResponse (45) on either route, and masked
            // is never read.
            if (isBilateral)
            {
                // Here and in every later getter, any route that is not Left falls to the
                // right-ear enum, not only EarSide.Right.
                if (route == EarSide.Left)
                    leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_AC_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_AC;
                else
                    rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_AC_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_AC;
            }
            else
            {
                if (route == EarSide.Left)
                {
                    if (!masked)
                        leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_AC_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_AC;
                    else
                        leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_ACmasked_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_ACmasked;
                }
                else
                {
                    // Example: Right, masked and not NR gives SymRight_ACmasked, index 2; the same
                    // with isNR gives SymRight_ACmasked_noResponse, index 33.
                    if (!masked)
                        rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_AC_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymRight_AC;
                    else
                        rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_ACmasked_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymRight_ACmasked;
                }
            }
            // The returned int carries no side: SymRight_AC and SymLeft_AC both come out as 0, so
            // the ear cannot be recovered from the index alone.
            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }



        /// <summary>
        /// Vibrotactile bone conduction ignores isNR. isUnassigned is checked before masked, giving
        /// Sym_BC_NoSide_VT (31), otherwise BC_VT (5) or BCmasked_VT (7) on the chosen side.
        /// </summary>
        public static int GetBCImageIndex(EarSide route, bool masked, bool isNR, bool isUnassigned, bool isVibrotactile)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;
            if (isVibrotactile)
            {
                if (route == EarSide.Left)
                {
                    leftImageIndex = isUnassigned ? SymbolImages.TEST_SYMBOL_LeftEar.Sym_BC_NoSide_VT : (!masked) ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BC_VT : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BCmasked_VT;
                }
                else
                {
                    rightImageIndex = isUnassigned ? SymbolImages.TEST_SYMBOL_RightEar.Sym_BC_NoSide_VT : (!masked) ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_BC_VT : SymbolImages.TEST_SYMBOL_RightEar.SymRight_BCmasked_VT;
                }
                return DecideSideIndex(rightImageIndex, leftImageIndex);
            }
            else
            {
                // isNR is only passed on along this path, so no-response bone-conduction symbols
                // come only from non-vibrotactile points.
                return GetBCImageIndex(route, masked, isNR, isUnassigned);
            }
        }
        /// <summary>
        /// isUnassigned defaults to false and outranks masked. An unassigned point gets
        /// Sym_BC_NoSide (30) or its no-response form (54) on either route, the same values
        /// GetBCUnassignedImageIndex returns. Otherwise unmasked gives BC (4, NR 34) and masked
        /// gives BCmasked (6, NR 35).
        /// </summary>
        public static int GetBCImageIndex(EarSide route, bool masked, bool isNR, bool isUnassigned = false)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (route == EarSide.Left)
            {
                if (isUnassigned)
                    leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.Sym_BC_NoSide_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.Sym_BC_NoSide;
                else if (!masked)
                    leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BC_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BC;
                else
                    leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BCmasked_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BCmasked;
            }
            else
            {
                if(isUnassigned)
                    rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.Sym_BC_NoSide_noResponse : SymbolImages.TEST_SYMBOL_RightEar.Sym_BC_NoSide;
                else if (!masked)
                    rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_BC_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymRight_BC;
                else
                    rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_BCmasked_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymRight_BCmasked;
            }

            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }

        /// <summary>
        /// With vibrotactile set, isNR is not read. Unmasked gives the shared
        /// SymLeftRight_BCforehead_VT (25), so both routes return the same index, while masked
        /// gives the per-ear BCforeheadMasked_VT (9).
        /// </summary>
        public static int GetBCForeheadImageIndex(EarSide route, bool masked, bool isNR, bool isVibrotactile)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (isVibrotactile)
            {
                if (route == EarSide.Left)
                {
                    leftImageIndex = (masked) ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BCforeheadMasked_VT : SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_BCforehead_VT;
                }
                else
                {
                    rightImageIndex = (masked) ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_BCforeheadMasked_VT : SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_BCforehead_VT;
                }

                return DecideSideIndex(rightImageIndex, leftImageIndex);
            }
            else
            {
                return GetBCForeheadImageIndex(route, masked, isNR);
            }
        }

        /// <summary>
        /// Unmasked forehead points take the shared SymLeftRight_BCforehead entries (24, or 49 for
        /// no response), so left and right return the same index. Only masked points use the
        /// per-ear BCforeheadMasked entries (8, or 36).
        /// </summary>
        public static int GetBCForeheadImageIndex(EarSide route, bool masked, bool isNR)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (route == EarSide.Left)
            {
                if (!masked)
                    leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_BCforehead_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_BCforehead;
                else
                    leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BCforeheadMasked_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_BCforeheadMasked;
            }
            else
            {
                if (!masked)
                    rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_BCforehead_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_BCforehead;
                else
                    rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_BCforeheadMasked_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymRight_BCforeheadMasked;
            }

            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }

        /// <summary>
        /// Route only decides which enum names the value; both give Sym_BC_NoSide at 30, or 54 when
        /// isNR is set.
        /// </summary>
        public static int GetBCUnassignedImageIndex(EarSide route, bool isNR)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (route == EarSide.Left)
                leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.Sym_BC_NoSide_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.Sym_BC_NoSide;
            else
                rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.Sym_BC_NoSide_noResponse : SymbolImages.TEST_SYMBOL_RightEar.Sym_BC_NoSide;

            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }

        /// <summary>
        /// Masking is checked first and bypasses isBilateral and the occluded statuses. Only
        /// PointStatus.NoResponse picks SFmasked_noResponse (38), and any other status gives
        /// SFmasked (11).
        /// </summary>
        public static int GetFFImageIndex(EarSide route, bool masked, bool isBilateral, PointStatus pStatus)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (masked)
            {
                if (route == EarSide.Left)
                    leftImageIndex = pStatus == PointStatus.NoResponse ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SFmasked_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SFmasked;
                else
                    rightImageIndex = pStatus == PointStatus.NoResponse ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_SFmasked_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymRight_SFmasked;

                return DecideSideIndex(rightImageIndex, leftImageIndex);
            }

            // Unmasked points go to DoGetHTLSFImageIndex with the plain SF set. The Colored slots
            // hold per-ear entries and the Black slots the shared SymLeftRight ones.
            ImageIndexStruct imageIndexStruct = new ImageIndexStruct
            {
                ColoredLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SF_Colored,
                ColoredNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SF_noResponse_Colored,

                ColoredRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_SF_Colored,
                ColoredNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_SF_noResponse_Colored,

                BlackLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_SF,
                BlackNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_SF_noResponse,

                BlackRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_SF,
                BlackNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_SF_noResponse
            };
            return DoGetHTLSFImageIndex(route, isBilateral, pStatus, imageIndexStruct);
        }

        /// <summary>
        /// Takes the right value unless it is still Undefined, otherwise the left value as it
        /// stands, so when neither was set the left Undefined yields -1. Every caller fills at most
        /// one side, so the check order matters only for that unset case.
        /// </summary>
        private static int DecideSideIndex(SymbolImages.TEST_SYMBOL_RightEar rightImageIndex, SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex)
        {
            int imageIndex = -1;
            if (rightImageIndex == SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined)
                imageIndex = (int)leftImageIndex;

            else
                imageIndex = (int)rightImageIndex;
            return imageIndex;
        }

        /// <summary>
        /// Aided sound-field points use the same selection as the unmasked path of GetFFImageIndex,
        /// but with the SFaided entries and no masked variant.
        /// </summary>
        public static int GetFFAidedImageIndex(EarSide route, bool isBilateral, PointStatus pStatus)
        {
            ImageIndexStruct imageIndexStruct = new ImageIndexStruct
            {
                ColoredLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SFaided_Colored,
                ColoredNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SFaided_noResponse_Colored,

                ColoredRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_SFaided_Colored,
                ColoredNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_SFaided_noResponse_Colored,

                BlackLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_SFaided,
                BlackNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_SFaided_noResponse,

                BlackRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_SFaided,
                BlackNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_SFaided_noResponse
            };
            return DoGetHTLSFImageIndex(route, isBilateral, pStatus, imageIndexStruct);
        }

        /// <summary>
        /// Cochlear sound-field points follow the aided pattern, loading the SFcochlear entries
        /// instead.
        /// </summary>
        public static int GetFFCIImageIndex(EarSide route, bool isBilateral, PointStatus pStatus)
        {
            ImageIndexStruct imageIndexStruct = new ImageIndexStruct
            {
                ColoredLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SFcochlear_Colored,
                ColoredNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SFcochlear_noResponse_Colored,

                ColoredRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_SFcochlear_Colored,
                ColoredNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_SFcochlear_noResponse_Colored,

                BlackLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_SFcochlear,
                BlackNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_SFcochlear_noResponse,

                BlackRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_SFcochlear,
                BlackNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_SFcochlear_noResponse
            };
            return DoGetHTLSFImageIndex(route, isBilateral, pStatus, imageIndexStruct);

        }

        /// <summary>
        /// Bilateral points take a Black entry and choose the no-response one only for
        /// PointStatus.NoResponse, so NonTestEarOccludedNoResponse maps to the plain Black entry
        /// there. For non-bilateral points, Normal and NoResponse give Black entries and the two
        /// occluded statuses give Colored ones.
        /// </summary>
        private static int DoGetHTLSFImageIndex(EarSide route, bool isBilateral, PointStatus pStatus, 
            ImageIndexStruct ImageIndexStruct)
        {
            // SF same sound in both ears
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (isBilateral)
            {
                if (route == EarSide.Left)
                    leftImageIndex = pStatus == PointStatus.NoResponse ? ImageIndexStruct.BlackNRLeft : ImageIndexStruct.BlackLeft;
                else
                    rightImageIndex = pStatus == PointStatus.NoResponse ? ImageIndexStruct.BlackNRRight : ImageIndexStruct.BlackRight;
            }
            else
            {
                if (route == EarSide.Left)
                {
                    // A status outside these four cases leaves the index Undefined, so the method
                    // returns -1.
                    switch (pStatus)
                    {
                        case PointStatus.Normal:
                            leftImageIndex = ImageIndexStruct.BlackLeft;
                            break;

                        case PointStatus.NoResponse:
                            leftImageIndex = ImageIndexStruct.BlackNRLeft;
                            break;

                        case PointStatus.NonTestEarOccluded:
                            leftImageIndex = ImageIndexStruct.ColoredLeft;
                            break;

                        case PointStatus.NonTestEarOccludedNoResponse:
                            leftImageIndex = ImageIndexStruct.ColoredNRLeft;
                            break;
                    }

                }
                else
                {
                    switch (pStatus)
                    {
                        case PointStatus.Normal:
                            rightImageIndex = ImageIndexStruct.BlackRight;
                            break;

                        case PointStatus.NoResponse:
                            rightImageIndex = ImageIndexStruct.BlackNRRight;
                            break;

                        // Example: GetFFAidedImageIndex(Right, false, NonTestEarOccluded) lands
                        // here and returns SymRight_SFaided_Colored, 12. With isBilateral true and
                        // NoResponse it would instead return SymLeftRight_SFaided_noResponse, 47.
                        case PointStatus.NonTestEarOccluded:
                            rightImageIndex = ImageIndexStruct.ColoredRight;
                            break;

                        case PointStatus.NonTestEarOccludedNoResponse:
                            rightImageIndex = ImageIndexStruct.ColoredNRRight;
                            break;
                    }
                }
            }

            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }

        /// <summary>
        /// Same shape as DoGetHTLSFImageIndex except for useSF. On a non-bilateral point with
        /// Normal or NoResponse status, true picks the Black entry and false the Colored one.
        /// Occluded statuses pick Colored regardless of useSF, and bilateral points pick Black
        /// regardless of useSF.
        /// </summary>
        private static int DoGetMclUclTinnImageIndex(EarSide route, bool isBilateral, bool useSF, PointStatus pStatus, 
            ImageIndexStruct ImageIndexStruct)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (isBilateral)
            {
                if (route == EarSide.Left)
                    leftImageIndex = pStatus == PointStatus.NoResponse ? ImageIndexStruct.BlackNRLeft : ImageIndexStruct.BlackLeft;
                else
                    rightImageIndex = pStatus == PointStatus.NoResponse ? ImageIndexStruct.BlackNRRight : ImageIndexStruct.BlackRight;
            }
            else
            {
                if (route == EarSide.Left)
                {
                    switch (pStatus)
                    {
                        case PointStatus.Normal:
                            // Example: GetMclImageIndex(Left, false, false, Normal) gives
                            // SymLeft_MCL, 14; with useSF true it gives SymLeftRight_MCL, 26.
                            leftImageIndex = useSF ? ImageIndexStruct.BlackLeft : ImageIndexStruct.ColoredLeft;
                            break;

                        case PointStatus.NoResponse:
                            leftImageIndex = useSF ? ImageIndexStruct.BlackNRLeft : ImageIndexStruct.ColoredNRLeft;
                            break;

                        case PointStatus.NonTestEarOccluded:
                            leftImageIndex = ImageIndexStruct.ColoredLeft;
                            break;

                        case PointStatus.NonTestEarOccludedNoResponse:
                            leftImageIndex = ImageIndexStruct.ColoredNRLeft;
                            break;
                    }

                }
                else
                {
                    switch (pStatus)
                    {
                        case PointStatus.Normal:
                            rightImageIndex = useSF ? ImageIndexStruct.BlackRight : ImageIndexStruct.ColoredRight;
                            break;

                        case PointStatus.NoResponse:
                            rightImageIndex = useSF ? ImageIndexStruct.BlackNRRight : ImageIndexStruct.ColoredNRRight;
                            break;

                        case PointStatus.NonTestEarOccluded:
                            rightImageIndex = ImageIndexStruct.ColoredRight;
                            break;

                        case PointStatus.NonTestEarOccludedNoResponse:
                            rightImageIndex = ImageIndexStruct.ColoredNRRight;
                            break;
                    }
                }
            }
            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }

        /// <summary>
        /// The MCL, UCL and tinnitus getters differ only in the eight entries they load. Colored
        /// slots get the per-ear symbols and Black slots the shared SymLeftRight ones.
        /// </summary>
        public static int GetMclImageIndex(EarSide route, bool isBilateral, bool useSF, PointStatus pStatus)
        {
            ImageIndexStruct imageIndexStruct = new ImageIndexStruct
            {
                ColoredLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_MCL,
                ColoredNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_MCL_noResponse,

                ColoredRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_MCL,
                ColoredNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_MCL_noResponse,

                BlackLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_MCL,
                BlackNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_MCL_noResponse,

                BlackRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_MCL,
                BlackNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_MCL_noResponse
            };
            return DoGetMclUclTinnImageIndex(route, isBilateral, useSF, pStatus, imageIndexStruct);
        }

        /// <summary>
        /// Loads the UCL entries: per-ear 15 and 42 in the Colored slots, shared 27 and 51 in the
        /// Black slots.
        /// </summary>
        public static int GetUclImageIndex(EarSide route, bool isBilateral, bool useSF, PointStatus pStatus)
        {
            ImageIndexStruct imageIndexStruct = new ImageIndexStruct
            {
                ColoredLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_UCL,
                ColoredNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_UCL_noResponse,

                ColoredRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_UCL,
                ColoredNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_UCL_noResponse,

                BlackLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_UCL,
                BlackNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_UCL_noResponse,

                BlackRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_UCL,
                BlackNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_UCL_noResponse
            };
            return DoGetMclUclTinnImageIndex(route, isBilateral, useSF, pStatus, imageIndexStruct);
        }

        /// <summary>
        /// Loads the tinnitus entries: per-ear 17 and 44 in the Colored slots, shared 28 and 52 in
        /// the Black slots.
        /// </summary>
        public static int GetTinnImageIndex(EarSide route, bool isBilateral, bool useSF, PointStatus pStatus)
        {
            ImageIndexStruct imageIndexStruct = new ImageIndexStruct
            {
                ColoredLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Tinn,
                ColoredNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Tinn_noResponse,

                ColoredRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Tinn,
                ColoredNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Tinn_noResponse,

                BlackLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_Tinn,
                BlackNRLeft = SymbolImages.TEST_SYMBOL_LeftEar.SymLeftRight_Tinn_noResponse,

                BlackRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_Tinn,
                BlackNRRight = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_Tinn_noResponse
            };
            return DoGetMclUclTinnImageIndex(route, isBilateral, useSF, pStatus, imageIndexStruct);
        }

        /// <summary>
        /// TEN has no shared or masked form, so the route only picks the per-ear entry, 16, or its
        /// no-response form, 43.
        /// </summary>
        public static int GetTenImageIndex(EarSide route, bool isNR)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            if (route == EarSide.Left)
            {
                leftImageIndex = isNR ? SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_TEN_noResponse : SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_TEN;
            }
            else
            {
                rightImageIndex = isNR ? SymbolImages.TEST_SYMBOL_RightEar.SymRight_TEN_noResponse : SymbolImages.TEST_SYMBOL_RightEar.SymRight_TEN;
            }

            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }

        /// <summary>
        /// Only non-left routes assign a value, so a Left route returns -1. The no-response check
        /// runs before WeberLeft and WeberRight, and any other status falls through to the shared
        /// SymLeftRight_Weber (29).
        /// </summary>
        public static int GetWeberImageIndex(EarSide route, PointStatus pStatus)
        {
            SymbolImages.TEST_SYMBOL_RightEar rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            SymbolImages.TEST_SYMBOL_LeftEar leftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;

            bool isNR = (pStatus == PointStatus.NoResponse);

            if (route != EarSide.Left)
            {
                if (isNR)
                    rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_Weber_noResponse;
                else if (pStatus == PointStatus.WeberLeft)
                    rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymLeft_Weber;
                else if (pStatus == PointStatus.WeberRight)
                    rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Weber;
                else
                    rightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_Weber;
            }

            return DecideSideIndex(rightImageIndex, leftImageIndex);
        }

        /// <summary>
        /// Bundles the eight candidate values for one symbol family, four per ear, so the two
        /// selector methods can serve several families. In every caller the Black slots carry
        /// shared SymLeftRight entries and the Colored slots per-ear ones.
        /// </summary>
        class ImageIndexStruct
        {
            public SymbolImages.TEST_SYMBOL_LeftEar ColoredLeft;
            /// <summary>
            /// Each NR field is the no-response counterpart of the field just above it.
            /// </summary>
            public SymbolImages.TEST_SYMBOL_LeftEar ColoredNRLeft;

            public SymbolImages.TEST_SYMBOL_RightEar ColoredRight;
            public SymbolImages.TEST_SYMBOL_RightEar ColoredNRRight;

            public SymbolImages.TEST_SYMBOL_LeftEar BlackLeft;
            public SymbolImages.TEST_SYMBOL_LeftEar BlackNRLeft;

            public SymbolImages.TEST_SYMBOL_RightEar BlackRight;
            public SymbolImages.TEST_SYMBOL_RightEar BlackNRRight;
        }
    }
}
