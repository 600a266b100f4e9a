/*
 * Exercises ResolverRequest with FakeResolver, which sleeps for Delay and then returns fixed
 * records, or throws ResolverException when it has none. The tests expect resolvers to be asked in
 * ascending Priority until one answers, and records to come back sorted. They also expect
 * resolvers to be discoverable from an assembly, and HEAD checks against a local HttpListener to
 * choose between a last record and fresh ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bratador.Common.Resolver;
using Xunit;

namespace Bratador.Common.Tests
{
    public class FakeResolver : Resolver.Resolver
    {
        private readonly ResolverRecord[] _records;

        public int Delay;

        /// <summary>
        /// Assembly discovery needs this parameterless constructor; it yields the single record
        /// fake.
        /// </summary>
        public FakeResolver() : this("fake", 0, new ResolverRecord("fake"))
        {
        }

        public FakeResolver(string name, int priority, params ResolverRecord[] records)
        {
            Name = name;
            Priority = priority;
            _records = records;
        }

        public override ICollection<ResolverRecord> Resolve(int timeout)
        {
            Thread.Sleep(Delay);
            if (_records.Length == 0)
                throw new ResolverException(Name + " is down");
            return _records;
        }
    }

    public class ResolverTests
    {
        [Fact]
        public void AddResolverCreatesTheResolversOfAnAssembly()
        {
            var records = new ResolverRequest().AddResolver(typeof(FakeResolver).Assembly).Execute(1000);
            Assert.Equal("http://fake", Assert.Single(records).ToString());
        }

        [Fact]
        public void ExecuteAsksResolversInPriorityOrderUntilOneReturnsRecords()
        {
            // Trace: down (1) throws and is skipped, then found (2) answers, so late (3) is never
            // reached. The second found, at 0, does not answer, so a repeated name is expected to
            // be ignored.
            var records = new ResolverRequest()
                .AddResolver(new FakeResolver("late", 3, new ResolverRecord("late")))
                .AddResolver(new FakeResolver("found", 2, new ResolverRecord("b", 5), new ResolverRecord("a", 1)))
                .AddResolver(new FakeResolver("found", 0, new ResolverRecord("same-name")))
                .AddResolver(new FakeResolver("down", 1))
                .Execute(1000);
            Assert.Equal(new[] { "http://a", "http://b" }, records.Select(x => x.ToString()));
        }

        [Fact]
        public void ExecuteChecksLastAndResolvedRecordsWithHead()
        {
            var port = FreePort();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
                server.Start();
                Task.Run(async () =>
                {
                    while (server.IsListening)
                    {
                        var context = await server.GetContextAsync();
                        // Only HEAD gets 200; a check made with another method would fail.
                        context.Response.StatusCode = context.Request.HttpMethod == "HEAD" ? 200 : 405;
                        context.Response.Close();
                    }
                });
                var alive = new ResolverRecord("127.0.0.1:" + port);
                var dead = new ResolverRecord("127.0.0.1:" + FreePort());
                var request = new ResolverRequest()
                    .AddResolver(new FakeResolver("dead", 1, dead))
                    .AddResolver(new FakeResolver("alive", 2, alive));

                var stale = new ResolverRecord(dead.Host);
                // Without checking, the given last record is returned unchanged even though its
                // host is dead.
                Assert.Same(stale, Assert.Single(request.Execute(5000, false, stale)));
                var last = new ResolverRecord("127.0.0.1:" + port);
                Assert.Same(last, Assert.Single(request.Execute(5000, true, last)));
                // A failing last record is expected to give way to the first checked record that
                // answers, which is alive.
                Assert.Same(alive, Assert.Single(request.Execute(5000, true, dead)));
                var slow = new ResolverRequest().AddResolver(new FakeResolver("slow", 0, dead) { Delay = 100 });
                // The resolver sleeps 100 against a timeout of 50, so nothing is expected back.
                Assert.Empty(slow.Execute(50, true));
            }
        }

        [Fact]
        public void RecordParsesFormatsAndComparesHosts()
        {
            var record = ResolverRecord.FromString("https://example.com/path");
            Assert.Equal("example.com", record.Host);
            Assert.True(record.Https);
            Assert.Equal("https://example.com", new ResolverRecord("Example.COM", 1, true).ToString());
            Assert.True(record.Equals(new ResolverRecord("EXAMPLE.com")));
            Assert.False(record.Equals(new ResolverRecord("example.org")));
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free port, which is released again for the caller to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
