using System;
using AUDCommonCE.Enums;
using IXTADOR.Common;
using Xunit;
using static AudLogic.RoutingRestrictions;

namespace AudLogic.Tests
{
    /// <summary>
    /// Expected cells are read off the tables by hand: the index is group * 3 + ear slot (Left 0,
    /// Right 1, Both 2); groups are phones 0, speakers 1, insert pair 2, mastoid bone 3, forehead 4.
    /// </summary>
    public class RoutingRestrictionsTests
    {
        [Theory]
        // row 6 (insert pair, left), column 1 (phone, right)
        [InlineData(EarSide.Left, OutputChannel.InsertPairLeft, OutputChannel.MonauralRight, RouteAction.Valid)]
        // row 10 (mastoid bone, right), column 4 (speaker, right)
        [InlineData(EarSide.Right, OutputChannel.BoneMastoid, OutputChannel.SoundfieldRight, RouteAction.Def)]
        // row 14 (forehead, both), column 6 (insert pair, left)
        [InlineData(EarSide.Both, OutputChannel.BoneForehead, OutputChannel.InsertPairLeft, RouteAction.InvL)]
        public void Channel1RoutingReadsItsTableRowForTheRequestedEar(EarSide side, OutputChannel output1,
            OutputChannel output2, RouteAction expected)
        {
            Assert.Equal(expected, RouteActionsCh1(side, output1, output2, false));
        }

        [Theory]
        // row 0 (phone, left), column 3 (speaker, left)
        [InlineData(EarSide.Left, OutputChannel.MonauralLeft, OutputChannel.SoundfieldLeft, RouteAction.Def)]
        // row 12 (forehead collapses to its first slot), column 4 (speaker, right)
        [InlineData(EarSide.Right, OutputChannel.BoneForehead, OutputChannel.SoundfieldRight, RouteAction.ZipR)]
        // row 7 (insert pair, right), column 11 (mastoid bone, both)
        [InlineData(EarSide.Both, OutputChannel.InsertPairRight, OutputChannel.BoneMastoid, RouteAction.Invalid)]
        // row 0, column 14 (forehead, both): the expansion columns only channel 2 reaches
        [InlineData(EarSide.Both, OutputChannel.MonauralLeft, OutputChannel.BoneForehead, RouteAction.LInv)]
        public void Channel2RoutingReadsItsTableColumnForTheRequestedEar(EarSide side, OutputChannel output1,
            OutputChannel output2, RouteAction expected)
        {
            Assert.Equal(expected, RouteActionsCh2(side, output1, output2, false));
        }

        [Fact]
        public void AutoEarSwitchTurnsValidIntoDefWhenTheOtherEarIsValidToo()
        {
            Assert.Equal(RouteAction.Valid,
                RouteActionsCh1(EarSide.Right, OutputChannel.MonauralLeft, OutputChannel.MonauralRight, false));
            Assert.Equal(RouteAction.Def,
                RouteActionsCh1(EarSide.Right, OutputChannel.MonauralLeft, OutputChannel.MonauralRight, true));
            // A cell that is not Valid is returned as it is.
            Assert.Equal(RouteAction.ZipR,
                RouteActionsCh2(EarSide.Right, OutputChannel.BoneForehead, OutputChannel.SoundfieldRight, true));
        }

        [Fact]
        public void UndefinedEarAndOutputsWithoutAGroupAreRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                RouteActionsCh1(EarSide.Undefined, OutputChannel.MonauralLeft, OutputChannel.MonauralRight, false));
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                RouteActionsCh2(EarSide.Left, OutputChannel.A, OutputChannel.MonauralRight, false));
        }
    }
}
