/*
 * Encrypts the first command-line argument, prints the cipher bytes as space-separated hex and
 * then the decrypted text, and hands the remaining arguments to a resolver request. AddResolver
 * picks up ArgumentResolver from this assembly. ArgumentResolver reads the static Hosts array only
 * when Resolve runs, so Main must fill Hosts before calling Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bratador.Common.Resolver;

namespace Bratador.Common.Example
{
    public class ArgumentResolver : Resolver.Resolver
    {
        public ArgumentResolver()
        {
            Name = "arguments";
        }

        public override ICollection<ResolverRecord> Resolve(int timeout)
        {
            // Each host string becomes one record. With only the text argument given, Hosts is
            // empty and an empty list comes back.
            return Program.Hosts.Select(host => new ResolverRecord(host)).ToList();
        }
    }

    public static class Program
    {
        private static readonly Logger Log = Logger.GetLogger("Example");

        internal static string[] Hosts = new string[0];

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("dotnet run --project example -- \"<text>\" <host[:port]>...");
                return;
            }

            Log.Info("Encrypting the text with the default password");
            var cipher = Convert.EncryptString(args[0], Encoding.UTF8);
            Console.WriteLine(Convert.BytesToString(cipher, " "));
            Console.WriteLine(Convert.DecryptString(cipher, Encoding.UTF8));

            // Everything after the text is a host, for example "a:80 b" gives two records.
            Hosts = args.Skip(1).ToArray();
            Log.Info(string.Format("Resolving and checking {0} host(s)", Hosts.Length));
            var records = new ResolverRequest()
                .AddResolver(typeof(Program).Assembly)
                .Execute(5000, check: true);
            foreach (var record in records)
                Console.WriteLine(record);
        }
    }
}
