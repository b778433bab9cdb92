// Stand-in for the BepInEx mod loader's log source: one console line a message.
using System;
namespace BepInEx.Logging;

public class ManualLogSource
{
    public ManualLogSource(string sourceName)
    {
        SourceName = sourceName;
    }

    public string SourceName { get; }

    public void LogInfo(object data) => Write("Info", data);

    public void LogWarning(object data) => Write("Warning", data);

    public void LogError(object data) => Write("Error", data);

    void Write(string level, object data) => Console.WriteLine($"[{level}: {SourceName}] {data}");
}
