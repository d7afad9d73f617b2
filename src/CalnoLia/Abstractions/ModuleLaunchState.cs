namespace CalnoLia.Abstractions;

/// <summary>
/// StartsPerAdClick is how many starts one registered ad click grants.
/// </summary>
public sealed record ModuleLaunchState(bool RequiresAdClick, int StartsPerAdClick, int RemainingStarts, bool IsUnlimited, string? Message = null);

public sealed record ModuleAd(string OfferCode, string ClickUrl);

public sealed record ModuleActionResult(bool Status, string Message);
