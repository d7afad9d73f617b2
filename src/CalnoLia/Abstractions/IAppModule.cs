namespace CalnoLia.Abstractions;

/// <summary>
/// A module that the launcher loads and starts with its host context.
/// </summary>
public interface IAppModule
{
    string AppName { get; }

    void Execute(object context);

    void Terminate();
}
