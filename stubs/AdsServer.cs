// Small working replacement for the in-house ads server (AdsController.ADS_URL, getAds2.php), on
// loopback only. It answers the list request (lang, app, so) with the ads of its data folder, each
// PNG there with the three links of the .txt file of the same name, and serves the folder's files
// under /ads/, where the listed image addresses point.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

public class AdsServer {
	HttpListener listener = new HttpListener();
	string folder;
	/// <summary>Where it listens, ending in a slash.</summary>
	public string address;

	/// <summary>Listens on a free loopback port; the data folder defaults to the ads/ shipped beside the program.</summary>
	public AdsServer (string folder = null) {
		this.folder = folder ?? Path.Combine(AppContext.BaseDirectory, "ads");
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(address);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve () {
		while (true) {
			HttpListenerContext context = listener.GetContext();
			string path = context.Request.Url.AbsolutePath;
			string file = Path.Combine(folder, Path.GetFileName(path));
			Console.WriteLine("Ads server: GET " + context.Request.Url.PathAndQuery);
			if (path.EndsWith("/getAds2.php")) {
				string[] images = Directory.GetFiles(folder, "*.png").OrderBy(image => image).ToArray();
				context.Response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(new {
					images = images.Select(image => address + "ads/" + Path.GetFileName(image)),
					urls = images.Select(image => new { urls = File.ReadAllLines(Path.ChangeExtension(image, ".txt")) })
				}));
			} else if (path.StartsWith("/ads/") && File.Exists(file)) {
				context.Response.OutputStream.Write(File.ReadAllBytes(file));
			} else {
				context.Response.StatusCode = 404;
			}
			context.Response.Close();
		}
	}
}
