/*
 * Immutable host record with a priority and an http or https flag, convertible to and from a URL
 * string.
 */
using System;

namespace Bratador.Common.Resolver
{
    public sealed class ResolverRecord : IEquatable<ResolverRecord>, IComparable<ResolverRecord>
    {
        public string Host { get; private set; }
        public int Priority { get; private set; }
        public bool Https { get; private set; }

        public ResolverRecord(string host, int priority = -100, bool https = false)
        {
            Host = host;
            Priority = priority;
            Https = https;
        }

        public static ResolverRecord FromString(string value)
        {
            var uri = new Uri(value);
            // Only host and scheme are kept, so port, path and query are dropped, and an
            // unparsable string throws from the Uri constructor.
            return new ResolverRecord(uri.Host, -100, uri.Scheme.Equals("https", StringComparison.CurrentCultureIgnoreCase));
        }

        public override string ToString()
        {
            return string.Format("{0}://{1}", Https ? "https" : "http", Host.ToLower());
        }

        public bool Equals(ResolverRecord other)
        {
            // Equality looks only at the host, ignoring case, so records that differ in priority
            // or scheme count as equal.
            return other != null && other.Host.Equals(Host, StringComparison.CurrentCultureIgnoreCase);
        }
        
        public int CompareTo(ResolverRecord other)
        {
            return Priority.CompareTo(other.Priority);
        }
    }
}
