/*
 * Contract for a named, prioritised source of host records queried with a timeout.
 */
using System;
using System.Collections.Generic;

namespace Bratador.Common.Resolver
{
    public interface IResolver : IComparable<IResolver>
    {
        string Name { get; }
        int Priority { get; }
        ICollection<ResolverRecord> Resolve(int timeout);
    }
}
