// The stand-in game server: Unity's game servers are not here, so this console program speaks the game API on
// loopback the way the client code writes it (form fields s/c/ec/t, Library.Aes128 with its checksum, MessagePack,
// the X-BINARY-STATUS header, the common-key exchange and the key derived at login), keeps the players' state in
// memory seeded from the files under data/, and serves the asset list and bundles from data/assets.
// Usage: GameServer [--http-port N] [--https-port N] [--data DIR]   (port 0 picks a free one)
// It prints "listening http=N https=M" once both ports answer. GET /state on either port shows the state as JSON.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int httpPort = 0, httpsPort = 0;
			string data = Path.Combine(AppContext.BaseDirectory, "data");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--http-port": httpPort = int.Parse(args[i + 1]); break;
					case "--https-port": httpsPort = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return;
				}
			}

			var state = State.Load(data);
			var router = new Router(state, data);

			var builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			X509Certificate2 cert = SelfSignedCertificate();
			builder.WebHost.ConfigureKestrel(k =>
			{
				k.Listen(IPAddress.Loopback, httpPort);
				k.Listen(IPAddress.Loopback, httpsPort, l => l.UseHttps(cert));
			});
			var app = builder.Build();
			app.Run(router.Handle);
			app.Start();

			var ports = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses
				.Select(a => new Uri(a.Replace("[::]", "localhost"))).ToList();
			Console.WriteLine("listening http=" + ports.First(u => u.Scheme == "http").Port + " https=" + ports.First(u => u.Scheme == "https").Port);
			Console.Out.Flush();
			app.WaitForShutdown();
		}

		// A certificate made at start; the engine stand-in trusts it only for the hosts that UNITY_HOST_MAP points here.
		static X509Certificate2 SelfSignedCertificate()
		{
			using (RSA rsa = RSA.Create(2048))
			{
				var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				using (X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30)))
					return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
			}
		}
	}
}
