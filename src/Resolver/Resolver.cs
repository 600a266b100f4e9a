/*
 * Base resolver whose Name and Priority are set by subclasses; comparison uses Priority alone, so
 * lower values sort first.
 */
using System;
using System.Collections.Generic;

namespace Bratador.Common.Resolver
{
    public abstract class Resolver : IResolver
    {
        public string Name { get; protected set; }
        public int Priority { get; protected set; }

        public abstract ICollection<ResolverRecord> Resolve(int timeout);

        public int CompareTo(IResolver other)
        {
            return Priority.CompareTo(other.Priority);
        }
    }
}
