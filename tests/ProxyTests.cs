/*
 * Checks that TormeraHttpProxy reports HttpClient.DefaultProxy as host:port and keeps a value it
 * has read for ProxyCheckIntervalMs. The system proxy is replaced for the test and restored in
 * finally.
 */
using System.Net;
using System.Net.Http;
using Xunit;

public class ProxyTests
{
    [Fact]
    public void ProxyValueIsTheSystemProxyOrEmpty()
    {
        IWebProxy systemProxy = HttpClient.DefaultProxy;
        try
        {
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:3128");
            TormeraHttpProxy proxy = new TormeraHttpProxy();
            Assert.Equal("127.0.0.1:3128", proxy.getHttpProxyValue());

            // A WebProxy with no address bypasses every host; the first instance is expected to
            // keep its 60-second value, while a new one reads again and gets the empty string.
            HttpClient.DefaultProxy = new WebProxy();
            Assert.Equal("127.0.0.1:3128", proxy.getHttpProxyValue());
            Assert.Equal(string.Empty, new TormeraHttpProxy().getHttpProxyValue());
        }
        finally
        {
            HttpClient.DefaultProxy = systemProxy;
        }
    }
}
