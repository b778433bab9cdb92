// Stand-in for the game's player: the fields the plugin reads or writes, and plain methods that
// print one line naming themselves and their arguments.
using System;
using UnityEngine;
namespace GameNetcodeStuff;

public class PlayerControllerB : MonoBehaviour
{
    public ulong OwnerClientId;
    public ulong playerClientId;
    public string playerUsername;
    public InteractTrigger currentTriggerInAnimationWith;
    public bool inVehicleAnimation;
    public bool inSpecialInteractAnimation;
    public bool isClimbingLadder;
    public Transform physicsParent;
    public Transform overridePhysicsParent;

    public void CancelSpecialTriggerAnimations() =>
        Console.WriteLine($"Game: PlayerControllerB.CancelSpecialTriggerAnimations() on {name}");

    public void TeleportPlayer(Vector3 pos, bool withRotation = false, float rot = 0f)
    {
        Console.WriteLine($"Game: PlayerControllerB.TeleportPlayer({pos}, {withRotation}, {rot}) on {name}");
        transform.position = pos;
    }
}
