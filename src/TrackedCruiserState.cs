using System.Collections.Generic;
namespace CruiserDisconnectFix;
/// <summary>
/// A vehicle matched to a departing player, with why it matched and the seats to release.
/// </summary>
internal sealed class TrackedCruiserState
{
    internal VehicleController Vehicle { get; set; }

    internal float LastMatchedTime { get; set; }

    internal List<string> MatchReasons { get; } = new List<string>();

    internal List<InteractTrigger> SeatTriggers { get; } = new List<InteractTrigger>();

    /// <summary>Set once the vanilla network release has gone out for this state.</summary>
    internal bool NetworkSeatReleaseSent { get; set; }
}
