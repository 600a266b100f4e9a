/*
 * Queries registered resolvers in ascending Priority order for host records within one timeout in
 * milliseconds, optionally reusing a previous record first. With check set, records are probed by
 * an HTTP HEAD request and kept only on a 200 response. A failing resolver or probe is logged as a
 * warning and the search continues.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Bratador.Common.Resolver
{
    public class ResolverRequest
    {
        private static readonly Logger Log = Logger.GetLogger(typeof (ResolverRequest).Name);

        /// <summary>
        /// Instantiates each non-abstract IResolver type in the assembly through its parameterless
        /// constructor, and a type without one makes Activator throw.
        /// </summary>
        public ResolverRequest AddResolver(Assembly assembly)
        {
            var ifc = typeof (IResolver);
            foreach (var resolver in assembly.GetTypes()
                .Where(x => ifc.IsAssignableFrom(x) && !x.IsAbstract)
                .Select(Activator.CreateInstance)
                .OfType<IResolver>())
            {
                AddResolver(resolver);
            }
            return this;
        }

        public ResolverRequest AddResolver(IResolver resolver)
        {
            // A resolver whose Name is already registered is ignored, so the first one added wins.
            if (_resolvers.All(x => x.Name != resolver.Name))
                _resolvers.Add(resolver);
            return this;
        }

        public ICollection<ResolverRecord> Execute(int timeout, bool check = false, ResolverRecord last = null)
        {
            var rvalue = new List<ResolverRecord>();

            var time = 0;
            var turn = new Stopwatch();
            if (last != null)
            {
                // Without check, last is kept as is; with check it gets half the timeout, e.g.
                // 1500 of 3000 ms.
                if (!check || Check(last, timeout/2))
                {
                    rvalue.Add(last);
                }
            }
            if (rvalue.Count == 0)
            {
                foreach (var resolver in _resolvers.OrderBy(x => x.Priority))
                {
                    try
                    {
                        turn.Start();
                        rvalue.AddRange(resolver.Resolve(timeout - time));
                        turn.Stop();
                        // The stopwatch is never reset, so elapsed time accumulates across all
                        // resolvers and checks.
                        time = (int) turn.ElapsedMilliseconds;
                        if (time > timeout)
                        {
                            if (check) rvalue.Clear();
                            break;
                        }

                        if (rvalue.Count != 0 && check)
                        {
                            turn.Start();
                            // Each probe gets the remaining time split by record count and again
                            // by resolver count: 3000 total, 600 spent, 3 records and 2 resolvers
                            // give 2400/3/2 = 400 ms.
                            rvalue.RemoveAll(x => !Check(x, (timeout - time)/rvalue.Count/_resolvers.Count));
                            turn.Stop();
                        }
                        // The first resolver that leaves any records ends the search.
                        if (rvalue.Count != 0) break;
                    }
                    catch (Exception e)
                    {
                        Log.Warn(string.Format("Failed to resolve: name = {0} msg = {1}", resolver.Name, e.Message));
                    }
                }
            }
            return rvalue
                .OrderBy(x => x.Priority)
                .ToList();
        }

        private static bool Check(ResolverRecord record, int timeout)
        {
            var rvalue = false;
            try
            {
                var req = WebRequest.Create(record.ToString());
                req.Timeout = timeout;
                req.Method = "HEAD";
                using (var resp = (HttpWebResponse) req.GetResponse())
                {
                    rvalue = resp.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a timeout or an error status thrown by GetResponse,
                // leaves the result false.
                Log.Warn(string.Format("Failed to check the record: host = {0} msg = {1}", record.Host, e.Message));
            }
            return rvalue;
        }
        
        private readonly List<IResolver> _resolvers = new List<IResolver>();
    }
}
