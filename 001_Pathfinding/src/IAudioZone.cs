/*
 * Zone reporting how strongly it influences a given world position.
 */
using UnityEngine;
public interface IAudioZone
{

    float GetInfluence(Vector3 position);

}
