/*
 * A MonoBehaviour whose empty Awake gives its GameObject no behaviour.
 */
using UnityEngine;

public class ExporterComponent : MonoBehaviour
{
    void Awake()
    {

    }



}
