/*
 * Sub-command holding the speaker routing for channels 1 and 2. Each map string and its parsed
 * SpeakerRouting are kept in sync in both directions, so setting either one updates the other.
 */
namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    using System.Xml.Serialization;

    internal class SpeakerLeftRightCommand : SubCommand
    {
        private string channel1Map;
        private string channel2Map;

        private SpeakerRouting channel1Routing;
        private SpeakerRouting channel2Routing;

        public string Channel1Map
        {
            get => this.channel1Map;
            set
            {
                this.channel1Map = value;
                // Parsing happens in the setter, so the map must meet SpeakerRouting's length rule
                // when it is assigned.
                this.channel1Routing = new SpeakerRouting(this.channel1Map);
            }
        }

        public string Channel2Map
        {
            get => this.channel2Map;
            set
            {
                this.channel2Map = value;
                this.channel2Routing = new SpeakerRouting(this.channel2Map);
            }
        }

        public SpeakerRouting Channel1Routing
        {
            get => this.channel1Routing;
            set
            {
                this.channel1Routing = value;
                // Takes the map back from the routing object so the string and the object describe
                // the same routing. The value must not be null.
                this.channel1Map = value.SpeakerRoutingMap;
            }
        }

        public SpeakerRouting Channel2Routing
        {
            get => this.channel2Routing;
            set
            {
                this.channel2Routing = value;
                this.channel2Map = value.SpeakerRoutingMap;
            }
        }

        public bool HasValidRouting
        {
            get
            {
                // Both routings must already be set. Each one must route to between 1 and 3
                // speakers.
                if (!this.channel1Routing.ValidRouting || !this.channel2Routing.ValidRouting)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
