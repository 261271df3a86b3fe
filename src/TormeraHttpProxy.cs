using System;
using System.Net;
using System.Net.Http;

public partial class TormeraHttpProxy
{
    /// <summary>
    /// How long a proxy that was read stays in use, in milliseconds.
    /// </summary>
    const ulong ProxyCheckIntervalMs = 60 * 1000;

    /// <summary>
    /// An http address to ask the system proxy about.
    /// </summary>
    static readonly Uri ProxyProbeAddress = new Uri("http://www.example.com/");

    /// <summary>
    /// Reads the system proxy again when no check was made yet or the last one is too old.
    /// </summary>
    void EnsureProxyIsRecentEnough()
    {
        ulong now = (ulong)Environment.TickCount64;
        if (lastProxyCheck != 0 && now - lastProxyCheck < ProxyCheckIntervalMs)
            return;

        IWebProxy systemProxy = HttpClient.DefaultProxy;
        currentTormeraProxyUri = systemProxy.IsBypassed(ProxyProbeAddress) ? null : systemProxy.GetProxy(ProxyProbeAddress);
        currentTormeraProxyString = currentTormeraProxyUri == null ? string.Empty : $"{currentTormeraProxyUri.Host}:{currentTormeraProxyUri.Port}";
        lastProxyCheck = now;
    }
}
