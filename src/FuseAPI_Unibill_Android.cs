/*
 * Holds a single inspector flag, logging, on a component with no behaviour.
 */
using UnityEngine;
public class FuseAPI_Unibill_Android : MonoBehaviour
{
    public bool logging;
}
