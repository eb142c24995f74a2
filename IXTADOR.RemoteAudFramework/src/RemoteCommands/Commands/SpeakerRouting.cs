/*
 * Parses a four-character speaker map into a list of output channels. Each position switches on
 * one speaker when it holds its own digit, and the list is padded so it always has at least three
 * entries.
 */
using System.Collections.Generic;
using AUDCommonCE.Enums;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public class SpeakerRouting : SubCommand
    {
        private readonly int routingCount;
        private readonly IList<OutputChannel> channelRoutingList = new List<OutputChannel>(3);

        public SpeakerRouting(string map)
        {
            // The map needs at least four characters. Position 0 must be '1' for front, position 1
            // '2' for right, position 2 '3' for left and position 3 '4' for rear; any other
            // character leaves that speaker out.
            if (map[0] == '1')
            {
                this.channelRoutingList.Add(OutputChannel.SpeakerFront);
            }

            if (map[1] == '2')
            {
                this.channelRoutingList.Add(OutputChannel.SpeakerRight);
            }

            if (map[2] == '3')
            {
                this.channelRoutingList.Add(OutputChannel.SpeakerLeft);
            }

            if (map[3] == '4')
            {
                this.channelRoutingList.Add(OutputChannel.SpeakerRear);
            }

            this.routingCount = this.channelRoutingList.Count;

            // Padding comes after the count, so RoutingCount counts only real speakers. For
            // example, "1200" gives Front and Right plus one NotAssigned, with a count of 2.
            // "1234" gives four entries and is not padded.
            while (this.channelRoutingList.Count < 3)
            {
                this.channelRoutingList.Add(OutputChannel.NotAssigned);
            }
            
            this.SpeakerRoutingMap = map;
        }

        public string SpeakerRoutingMap { get; private set; }

        public IEnumerable<OutputChannel> RoutingList => this.channelRoutingList;

        public int RoutingCount => this.routingCount;

        /// <summary>
        /// Valid only for 1 to 3 speakers. "0000" (count 0) and "1234" (count 4) both fail.
        /// </summary>
        public bool ValidRouting => this.routingCount > 0 && this.routingCount < 4;
    }
}
