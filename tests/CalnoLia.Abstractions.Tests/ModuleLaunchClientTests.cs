using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace CalnoLia.Abstractions.Tests;

/// <summary>
/// Starts the launch API stand-in (stubs/ApiServer) on a free loopback port for the tests of a class.
/// </summary>
public sealed class ApiServerFixture : IDisposable
{
    private readonly Process _server;

    public ApiServerFixture()
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ApiServer.dll"));
        start.ArgumentList.Add("--urls");
        // Port 0 lets the system pick a free port; the real one is read from the startup log.
        start.ArgumentList.Add("http://127.0.0.1:0");
        _server = Process.Start(start)!;

        const string listening = "Now listening on: ";
        string? line;
        // Blocks until the server logs its address; if the output ends first, line is null and the
        // constructor throws.
        while ((line = _server.StandardOutput.ReadLine()) is not null && !line.Contains(listening))
        {
        }

        BaseUrl = line?[(line.IndexOf(listening) + listening.Length)..].Trim()
            ?? throw new InvalidOperationException("The stand-in API server did not start.");
        // Its request log keeps coming; reading it on keeps the pipe from filling up.
        _ = _server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
    }

    public string BaseUrl { get; }

    /// <summary>
    /// Descendants are killed too, so no server outlives the test class.
    /// </summary>
    public void Dispose() => _server.Kill(entireProcessTree: true);
}

public sealed class ModuleLaunchClientTests(ApiServerFixture server) : IClassFixture<ApiServerFixture>
{
    private const string ModuleId = "네이버게시글조회기";

    /// <summary>
    /// A fresh random hwid per call keeps tests from sharing launch state on the one server.
    /// </summary>
    private ModuleLaunchClient NewMachine() => new(server.BaseUrl, ModuleId, "hwid " + Guid.NewGuid());

    [Fact]
    public async Task GateNeedsAnAdClickForEveryThreeStarts()
    {
        var client = NewMachine();
        Assert.True((await client.GetLaunchStateAsync()).RequiresAdClick);
        Assert.False((await client.ClaimStartAsync()).Status);

        var ad = Assert.Single(await client.GetAdsAsync());
        Assert.True((await client.RegisterAdClickAsync(ad.OfferCode)).Status);
        var state = await client.GetLaunchStateAsync();
        Assert.False(state.RequiresAdClick);
        Assert.Equal(3, state.RemainingStarts);

        for (var i = 0; i < state.StartsPerAdClick; i++)
        {
            Assert.True((await client.ClaimStartAsync()).Status);
        }

        Assert.True((await client.GetLaunchStateAsync()).RequiresAdClick);
        var refused = await client.ClaimStartAsync();
        Assert.False(refused.Status);
        Assert.False(string.IsNullOrWhiteSpace(refused.Message));
    }

    [Fact]
    public async Task UnknownOfferCodeAddsNoStart()
    {
        var client = NewMachine();
        var result = await client.RegisterAdClickAsync("no-such-ad");

        Assert.False(result.Status);
        Assert.False(string.IsNullOrWhiteSpace(result.Message));
        Assert.True((await client.GetLaunchStateAsync()).RequiresAdClick);
        Assert.False((await client.ClaimStartAsync()).Status);
    }

    [Fact]
    public async Task UnreachableServerThrowsOnStateAndRefusesTheStart()
    {
        // Binding port 0 and then stopping leaves a free port with nothing listening, so
        // connections are refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var client = new ModuleLaunchClient($"http://127.0.0.1:{port}", ModuleId, "hwid");

        await Assert.ThrowsAsync<HttpRequestException>(client.GetLaunchStateAsync);
        // Unlike the state query, a failed claim comes back as a refused result rather than an
        // exception.
        var result = await client.ClaimStartAsync();
        Assert.False(result.Status);
        Assert.False(string.IsNullOrWhiteSpace(result.Message));
    }
}
