/*
 * Data contract for a client registration record: four string members that DataContract-aware
 * serializers read and write, nested in an otherwise empty outer class.
 */
using System.Runtime.Serialization;

namespace ElteLix.ManagedPrintServices.Client.Agent.Common.Integration;

internal class MfpClientIntegration
{
    [DataContract]
    internal class Registration
    {

        [DataMember]
        public string CustomerId { get; set; }
        [DataMember]
        public string ClientId   { get; set; }
        [DataMember]
        public string SiteKey    { get; set; }
        [DataMember]
        public string PrivateRsaKey    { get; set; }
    }

}
