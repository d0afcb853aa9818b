/*
 * A delegate that receives a server event as a dictionary of objects keyed by string.
 */
using System.Collections.Generic;

namespace LanteTra.Network.ServerApi
{
    public delegate void ServerEventHandler(Dictionary<string, object> serverEvent);
}
