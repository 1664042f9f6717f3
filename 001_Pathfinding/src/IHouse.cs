/*
 * Structure that houses characters in rooms: it checks for free or reserved rooms, reserves and
 * unreserves rooms per character, and occupies and releases them, with events when a room is
 * occupied or released. It also gives an inside point and its working and operational state.
 */
using System;
public interface IHouse : IStructure, IDestroyable, IDestroyed
{
    event EventHandler<RoomEventArgs> RoomOccupied;
    event EventHandler<RoomEventArgs> RoomReleased;
    bool IsOpperational();
    UnityEngine.Vector3 GetInsidePoint();

    bool HasFreeRoom();
    bool HasReservedRoom(ICharacter character);
    bool OccupyRoom(ICharacter character);
    void ReserveRoom(ICharacter character);
    void ReleaseRoomReservation(ICharacter character);
    void ReleaseRoom(ICharacter character);

    bool IsWorking { get; }
}
