/*
 * Holds a transport's name and the list of transfer format names it supports; only code in the
 * same assembly can construct it.
 */
using System.Collections.Generic;

namespace BestHTTP.SignalRCore.Messages
{
    public sealed class SupportedTransport
    {
        public string Name { get; private set; }
        public List<string> SupportedFormats { get; private set; }

        internal SupportedTransport(string transportName, List<string> transferFormats) {
            this.Name = transportName;
            this.SupportedFormats = transferFormats;
        }
    }
}
