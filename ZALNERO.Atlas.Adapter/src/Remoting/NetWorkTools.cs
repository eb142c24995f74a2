/*
 * Builds the machine's fully qualified DNS name from its host name and its IP domain name.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace ZALNERO.Atlas.Adapter.Remoting
{
  public static class NetWorkTools
  {

    //
    // get full DNS name of machine
    //
    public static string GetFQDN()
    {
      string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
      
      string hostName = Dns.GetHostName();
      string fqdn = "" ;

      // Appends the domain unless the host name already contains it: host pc1 with domain
      // corp.local gives pc1.corp.local, and an empty domain returns the host name unchanged.
      if (!hostName.Contains(domainName) && domainName != "")
        fqdn = hostName + "." + domainName;
      else
        fqdn = hostName;

      return fqdn;
  }


  }



}
