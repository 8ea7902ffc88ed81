/*
 * Changes the scene's fog when the player walks into or out of a room's trigger. SetRoomDimensions
 * must be called first: it converts the room's grid origin to world units, records the current fog
 * end distance as the normal value, derives a room-specific distance and fills the room's cell
 * positions. Entering lerps fog toward the room value and leaving lerps it back. Static fields let
 * a new transition stop whichever room's transition is still running.
 */
using System.Collections;
using UnityEngine;

public class OnRoomEntered : MonoBehaviour
{
    /// <summary>
    /// Static, so every room shares one coroutine handle. Entering a new room stops the previous
    /// room's lerp through the room that started it, since only that component can stop it.
    /// </summary>
    private static Coroutine _currentFogLerp;      // Shared so only one fog change runs at a time
    private static OnRoomEntered _fogLerpRoom;
    private bool _exitTriggerArmed;
    private Collider thisRoomsCollider;

    [Header("Grid Settings")]
    private int _gridCellSize;
    private int _gridWidth;
    private int _gridDepth;

    [Header("Room Settings")]
    private Vector3 _roomStartPointOnGrid;
    private int _roomWidth;
    private int _roomDepth;

    [Header("Fog Settings")]
    private float _normalFogEndDistance;
    private float _thisRoomsFogEndDistance;
    private float _fogChangeSpeed = 6f;

    private Vector3[] _thisRoomsCellPositions;

    private void Awake()
    {
        this.thisRoomsCollider = this.gameObject.GetComponent<Collider>() ?? this.thisRoomsCollider;
    }

    public void SetRoomDimensions(Vector3 roomStartPointOnGrid, int roomWidth, int roomDepth, int gridCellSize, int gridWidth, int gridDepth, float fogChangeSpeed)
    {
        this._fogChangeSpeed = fogChangeSpeed;
        this._roomWidth = roomWidth;
        this._roomDepth = roomDepth;
        this._gridCellSize = gridCellSize;

        // Convert grid coordinates to world positions
        this._roomStartPointOnGrid.x = roomStartPointOnGrid.x * this._gridCellSize;
        this._roomStartPointOnGrid.z = roomStartPointOnGrid.z * this._gridCellSize;

        this._gridWidth = gridWidth;
        this._gridDepth = gridDepth;

        // The fog distance is read at setup time, so this must run while fog is at its normal
        // value, not during another room's transition.
        this._normalFogEndDistance = RenderSettings.fogEndDistance;
        // The room's fog distance grows with its area: a 3 by 4 room gives 3 * 4 + 2 = 14.
        this._thisRoomsFogEndDistance = this._roomDepth * this._roomWidth + 2;

        this.GetRoomPositions();
    }

    private void GetRoomPositions()
    {
        // Cells are stored width-major at height 1: in a 2 by 3 room, indices 0 to 2 hold
        // widthIndex 0 with depthIndex 0, 1 and 2.
        int cellCount = this._roomWidth * this._roomDepth;
        this._thisRoomsCellPositions = new Vector3[cellCount];

        int index = 0;
        for (int widthIndex = 0; widthIndex < this._roomWidth; widthIndex++)
        {
            for (int depthIndex = 0; depthIndex < this._roomDepth; depthIndex++)
            {
                this._thisRoomsCellPositions[index] = new Vector3(
                    this._roomStartPointOnGrid.x + widthIndex * this._gridCellSize,
                    1f,
                    this._roomStartPointOnGrid.z + depthIndex * this._gridCellSize);
                index++;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Any collider arms the exit, but only the player's exit consumes the armed flag.
        this._exitTriggerArmed = true;

        if (other.gameObject.tag == "Player")
        {
            if (_currentFogLerp != null && _fogLerpRoom != null)
            {
                _fogLerpRoom.StopCoroutine(_currentFogLerp);
                _currentFogLerp = null;
            }

            // Fog closes in faster than it clears
            _fogLerpRoom = this;
            // With a fogChangeSpeed of 6, the entry lerp lasts 3 s and the exit lerp 6 s. Both
            // start from this room's stored values, not from the fog's current value.
            _currentFogLerp = StartCoroutine(LerpFogEndDistance(this._normalFogEndDistance, this._thisRoomsFogEndDistance, this._fogChangeSpeed / 2f));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // An exit counts only if some collider has entered since the last player exit, so one
        // entry cannot trigger two restore lerps.
        if (!this._exitTriggerArmed || other.gameObject.tag != "Player") { return; }

        this._exitTriggerArmed = false;

        if (other.gameObject.tag == "Player")
        {
            if (_currentFogLerp != null && _fogLerpRoom != null)
            {
                _fogLerpRoom.StopCoroutine(_currentFogLerp);
                _currentFogLerp = null;
            }

            _fogLerpRoom = this;
            _currentFogLerp = StartCoroutine(LerpFogEndDistance(this._thisRoomsFogEndDistance, this._normalFogEndDistance, this._fogChangeSpeed));
        }
    }

    private IEnumerator LerpFogEndDistance(float startValue, float endValue, float duration)
    {
        float elapsedTime = 0f;

        // A duration of 0 or less skips the loop and sets the end value at once; Time.deltaTime
        // makes the lerp follow scaled game time.
        while (elapsedTime < duration)
        {
            RenderSettings.fogEndDistance = Mathf.Lerp(startValue, endValue, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        RenderSettings.fogEndDistance = endValue;
    }
}
