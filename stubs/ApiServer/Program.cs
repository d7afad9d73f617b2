// Stand-in for the launcher's launch API (launch state, ads, ad clicks, start claims), a service of
// the launcher's maker that can't be had here. It keeps in memory, per module id and hwid, the starts
// left: none at first, StartsPerAdClick more for each click on its one ad, one fewer for each start.
// Nothing lets a start pass without an ad click.
const int StartsPerAdClick = 3;
const string OfferCode = "local-ad";

var starts = new Dictionary<(string ModuleId, string Hwid), int>();

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

app.MapGet("/api/modules/{moduleId}/launch-state", (string moduleId, string hwid) =>
{
    int left;
    lock (starts)
    {
        left = starts.GetValueOrDefault((moduleId, hwid));
    }

    return new
    {
        requiresAdClick = left == 0,
        startsPerAdClick = StartsPerAdClick,
        remainingStarts = left,
        isUnlimited = false,
        message = left == 0 ? "광고를 클릭하면 시작할 수 있습니다." : $"남은 시작 횟수: {left}",
    };
});

app.MapGet("/api/modules/{moduleId}/ads", (string moduleId, HttpRequest request) =>
    new[] { new { offerCode = OfferCode, clickUrl = $"{request.Scheme}://{request.Host}/ads/{OfferCode}" } });

app.MapGet("/ads/{offerCode}", (string offerCode) =>
    Results.Content($"<!DOCTYPE html><meta charset=\"utf-8\"><title>광고</title><p>광고 {offerCode}</p>", "text/html; charset=utf-8"));

app.MapPost("/api/modules/{moduleId}/ad-clicks", (string moduleId, AdClick click) =>
{
    if (click.OfferCode != OfferCode)
    {
        return new { status = false, message = "알 수 없는 광고입니다." };
    }

    lock (starts)
    {
        starts[(moduleId, click.Hwid)] = starts.GetValueOrDefault((moduleId, click.Hwid)) + StartsPerAdClick;
    }

    return new { status = true, message = $"시작 {StartsPerAdClick}회가 충전되었습니다." };
});

app.MapPost("/api/modules/{moduleId}/starts", (string moduleId, StartClaim claim) =>
{
    lock (starts)
    {
        var left = starts.GetValueOrDefault((moduleId, claim.Hwid));
        if (left == 0)
        {
            return new { status = false, message = "먼저 광고를 클릭해 주세요." };
        }

        starts[(moduleId, claim.Hwid)] = left - 1;
        return new { status = true, message = $"남은 시작 횟수: {left - 1}" };
    }
});

app.Run(app.Configuration["urls"] is null ? "http://127.0.0.1:5100" : null);

record AdClick(string Hwid, string OfferCode);

record StartClaim(string Hwid);
