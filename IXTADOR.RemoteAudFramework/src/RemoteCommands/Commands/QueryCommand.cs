/*
 * Sub-command carrying the QueryType to query.
 */
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    using System.Xml.Serialization;

    public class QueryCommand : SubCommand
    {
        public QueryType Query
        {
            get;
            set;
        }
    }
}
