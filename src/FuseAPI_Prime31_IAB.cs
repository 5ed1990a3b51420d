/*
 * Holds a single inspector flag, logging, on a component with no behaviour.
 */
using UnityEngine;
public class FuseAPI_Prime31_IAB : MonoBehaviour
{
    public bool logging;
}
