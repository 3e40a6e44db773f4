// Stand-in for the game server and the cross-promotion ad service, one ASP.NET Core app on
// loopback. The game's fixed addresses reach it through http_proxy. The game server keeps each
// account's name, save, owner device id and device count, answers a load with the JSON of
// net_data_c and stores saves and purchase records; the ad service answers with the ad list in
// ads.json and serves blank PNG pictures 800 px wide.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class Account
{
	public string account_id, name = "", data = "";
	public int device_id, total_device;
}

public static class GameServer
{
	public static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
	public static readonly List<Dictionary<string, string>> Purchases = new List<Dictionary<string, string>>();

	public static void Main(string[] args) => Start(args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080").WaitForShutdown();

	public static WebApplication Start(string url)
	{
		var builder = WebApplication.CreateBuilder();
		builder.Logging.ClearProviders();
		WebApplication app = builder.Build();
		app.Urls.Add(url);
		app.MapPost("/w2tank_server/load", (HttpRequest r) =>
		{
			lock (Accounts)
			{
				Account a = Accounts.TryGetValue(r.Form["account"], out Account found) ? found : new Account { account_id = r.Form["account"] };
				Log("load " + a.account_id + (a.data.Length > 0 ? " (save of device " + a.device_id + ")" : " (no save)"));
				return Results.Json(a, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
			}
		});
		app.MapPost("/w2tank_server/save", (HttpRequest r) =>
		{
			lock (Accounts)
			{
				string id = r.Form["account"];
				if (!Accounts.TryGetValue(id, out Account a)) Accounts[id] = a = new Account { account_id = id };
				a.name = r.Form["name"];
				a.data = r.Form["data"];
				a.device_id = int.Parse(r.Form["device_id"]);
				a.total_device = Math.Max(a.total_device, a.device_id);
				Log("save " + id + " from device " + a.device_id);
				return "ok";
			}
		});
		app.MapPost("/w2tank_server/record_iap", (HttpRequest r) =>
		{
			lock (Purchases) Purchases.Add(r.Form.ToDictionary(f => f.Key, f => f.Value.ToString()));
			Log("purchase " + r.Form["product_id"] + " by " + r.Form["account"]);
			return "ok";
		});
		app.MapPost("/adservice/ad.php", () => Results.Text(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ads.json")), "application/json"));
		app.MapGet("/adservice/pic/{name}", (string name) => Results.Bytes(BlankPng(800, 400), "image/png"));
		app.Start();
		return app;
	}

	static void Log(string s) => Console.WriteLine("[server] " + s);

	/// <summary>A blank grey PNG of the given size.</summary>
	public static byte[] BlankPng(int width, int height)
	{
		var raw = new MemoryStream();
		using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			for (int y = 0; y < height; y++) { z.WriteByte(0); z.Write(Enumerable.Repeat((byte)128, width).ToArray()); }
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
		Chunk(png, "IDAT", raw.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

	static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		s.Write(BigEndian(data.Length));
		s.Write(body);
		s.Write(BigEndian((int)Crc(body)));
	}

	static uint Crc(byte[] bytes)
	{
		uint c = 0xFFFFFFFF;
		foreach (byte b in bytes)
		{
			c ^= b;
			for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
		}
		return c ^ 0xFFFFFFFF;
	}
}
