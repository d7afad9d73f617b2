using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CalnoLia.Abstractions;

/// <summary>
/// Client of the launcher's launch API for one module on one machine.
/// </summary>
public sealed class ModuleLaunchClient
{
    private static readonly HttpClient Http = new();
    private readonly string _moduleUrl;
    private readonly string _hwid;

    public ModuleLaunchClient(string apiBaseUrl, string moduleId, string hwid)
    {
        _moduleUrl = $"{apiBaseUrl.TrimEnd('/')}/api/modules/{Uri.EscapeDataString(moduleId)}";
        _hwid = hwid;
    }

    /// <summary>
    /// Throws when the server can't be reached or answers an error.
    /// </summary>
    public async Task<ModuleLaunchState> GetLaunchStateAsync() =>
        await Http.GetFromJsonAsync<ModuleLaunchState>($"{_moduleUrl}/launch-state?hwid={Uri.EscapeDataString(_hwid)}")
        ?? throw new JsonException("빈 응답입니다.");

    public async Task<IReadOnlyList<ModuleAd>> GetAdsAsync() =>
        await Http.GetFromJsonAsync<List<ModuleAd>>($"{_moduleUrl}/ads") ?? [];

    public Task<ModuleActionResult> RegisterAdClickAsync(string offerCode) => PostAsync("ad-clicks", new { hwid = _hwid, offerCode });

    public Task<ModuleActionResult> ClaimStartAsync() => PostAsync("starts", new { hwid = _hwid });

    /// <summary>
    /// A refusal comes back as the server's own result; a server that can't be reached or gives no
    /// result comes back as Status false instead of an exception.
    /// </summary>
    private async Task<ModuleActionResult> PostAsync(string path, object body)
    {
        try
        {
            using var response = await Http.PostAsJsonAsync($"{_moduleUrl}/{path}", body);
            return await response.Content.ReadFromJsonAsync<ModuleActionResult>()
                ?? new ModuleActionResult(false, "서버 응답이 비어 있습니다.");
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            return new ModuleActionResult(false, "서버에 연결할 수 없습니다.");
        }
    }
}
